// Stand-in for Unity's AudioClip (engine, not rebuilt): a sound asset with no samples here.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
