// Stand-in for Unity's TextureFormat (engine, not rebuilt): kept and ignored.
namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}
}
