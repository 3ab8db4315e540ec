// Stand-in for Unity's SendMessageOptions (engine, not rebuilt).
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
