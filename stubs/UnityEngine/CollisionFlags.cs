// Stand-in for Unity's CollisionFlags (engine, not rebuilt): which sides a character move touched.
namespace UnityEngine
{
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}
}
