// Stand-in for the Boxit cloud storage client's AccountInfo (service, not rebuilt): the signed-in account.
namespace Boxit
{
	public class AccountInfo
	{
		public string Display_Name { get; set; }
	}
}
