// Stand-in for Unity's AudioListener (engine, not rebuilt): no sound output; the master volume is kept.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}
