// Stand-in for Unity's Application (engine, not rebuilt): the data folder from GAME_DATA_PATH, the platform Engine sets, URLs and loaded levels recorded.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static RuntimePlatform m_Platform = RuntimePlatform.WindowsPlayer;
		internal static string m_LoadedLevelName = "";

		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static RuntimePlatform platform { get { return m_Platform; } }

		public static bool isPlaying { get { return true; } }

		public static string loadedLevelName { get { return m_LoadedLevelName; } }

		// No scenes are written: loading a level only records its name.
		public static void LoadLevel(string name)
		{
			m_LoadedLevelName = name;
		}

		public static void OpenURL(string url)
		{
			Engine.OpenedUrls.Add(url);
		}
	}
}
