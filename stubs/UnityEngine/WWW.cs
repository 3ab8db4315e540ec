// Stand-in for Unity's WWW (engine, not rebuilt): file:// URLs are read for real; http(s) gets the answer put through Engine, else an empty text; done on the next frame.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class WWW
	{
		readonly string m_Text = "";
		readonly int startFrame = Engine.frame;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			string answer;
			if (url.StartsWith("file://")) {
				string path = url.Substring("file://".Length);
				if (File.Exists(path))
					m_Text = File.ReadAllText(path);
			} else if (Engine.webAnswers.TryGetValue(url, out answer)) {
				m_Text = answer;
			}
		}

		internal bool isDone { get { return Engine.frame > startFrame; } }

		public string text { get { return m_Text; } }

		// Images are not decoded: the texture keeps its size and pixels.
		public void LoadImageIntoTexture(Texture2D tex)
		{
		}
	}
}
