// Stand-in for Unity's AnimationState (engine, not rebuilt): one clip's playback settings, kept and not played.
namespace UnityEngine
{
	public class AnimationState
	{
		public int layer { get; set; }
		public float speed { get; set; }

		public AnimationState()
		{
			speed = 1f;
		}
	}
}
