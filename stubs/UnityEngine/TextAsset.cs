// Stand-in for Unity's TextAsset (engine, not rebuilt): a file's contents; Unity makes them from the project's files, here a test or the example does.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data;

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text);
		}

		public TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}
}
