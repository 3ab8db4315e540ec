// Stand-in for the Boxit cloud storage client's ROOT (service, not rebuilt): the app's folder; both names mean the same folder.
namespace Boxit
{
	public enum ROOT
	{
		SANDBOX,
		app_folder
	}
}
