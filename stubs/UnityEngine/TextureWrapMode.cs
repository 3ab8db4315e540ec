// Stand-in for Unity's TextureWrapMode (engine, not rebuilt): kept and ignored.
namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat = 0
	}
}
