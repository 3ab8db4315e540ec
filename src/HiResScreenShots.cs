using UnityEngine;

// Screenshots at a chosen width (GameSettings.CameraResolution). Capturing is rendering, not rebuilt.
public class HiResScreenShots : MonoBehaviour
{
	public int resWidth;
}
