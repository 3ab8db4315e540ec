// Stand-in for Unity's Handheld (engine, not rebuilt): no device to vibrate; each vibration is written to the log.
namespace UnityEngine
{
	public static class Handheld
	{
		public static void Vibrate()
		{
			Debug.Log("Handheld: vibrate");
		}
	}
}
