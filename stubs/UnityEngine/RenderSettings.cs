// Stand-in for Unity's RenderSettings (engine, not rebuilt): nothing is drawn; the fog settings are kept.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static float fogDensity { get; set; }
	}
}
