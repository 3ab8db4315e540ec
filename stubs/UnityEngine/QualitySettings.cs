// Stand-in for Unity's QualitySettings (engine, not rebuilt): nothing is drawn; the settings are kept.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
		public static int antiAliasing { get; set; }
		public static AnisotropicFiltering anisotropicFiltering { get; set; }
	}
}
