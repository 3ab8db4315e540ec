// Stand-in for the Boxit cloud storage client's DeltaEntry (service, not rebuilt): a remote path that changed, with its
// metadata, or null metadata when it was deleted.
namespace Boxit
{
	public class DeltaEntry
	{
		public string Path { get; set; }
		public MetaData MetaData { get; set; }
	}
}
