// Stand-in for Unity's Screen (engine, not rebuilt): a size, 1024x768 until SetResolution changes it.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int m_Width = 1024;
		internal static int m_Height = 768;
		internal static bool m_FullScreen;

		public static int width { get { return m_Width; } }

		public static int height { get { return m_Height; } }

		public static bool fullScreen { get { return m_FullScreen; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			m_Width = width;
			m_Height = height;
			m_FullScreen = fullscreen;
		}
	}
}
