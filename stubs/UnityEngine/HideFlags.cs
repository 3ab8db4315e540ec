// Stand-in for Unity's HideFlags (engine, not rebuilt): editor visibility flags, kept and ignored.
namespace UnityEngine
{
	public enum HideFlags
	{
		HideInHierarchy = 1
	}
}
