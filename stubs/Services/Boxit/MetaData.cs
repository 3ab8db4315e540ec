// Stand-in for the Boxit cloud storage client's MetaData (service, not rebuilt): one remote file or folder.
// Path starts with "/" and is relative to the app folder; Contents lists a folder's children.
using System;
using System.Collections.Generic;

namespace Boxit
{
	public class MetaData
	{
		public string Path { get; set; }
		public bool Is_Dir { get; set; }
		public bool Is_Deleted { get; set; }
		public DateTime UTCDateModified { get; set; }
		public List<MetaData> Contents { get; set; }
	}
}
