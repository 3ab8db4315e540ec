// Stand-in for the Boxit cloud storage client's Delta (service, not rebuilt): one page of remote changes since a cursor.
using System.Collections.Generic;

namespace Boxit
{
	public class Delta
	{
		public string Cursor { get; set; }
		public bool Has_More { get; set; }
		public List<DeltaEntry> Entries { get; set; }
	}
}
