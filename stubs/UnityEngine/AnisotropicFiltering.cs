// Stand-in for Unity's AnisotropicFiltering (engine, not rebuilt): a quality setting, kept and ignored.
namespace UnityEngine
{
	public enum AnisotropicFiltering
	{
		Disable = 0,
		Enable = 1
	}
}
