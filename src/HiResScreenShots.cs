using UnityEngine;

// Screenshots at a chosen width (GameSettings.CameraResolution).
public class HiResScreenShots : MonoBehaviour
{
	public int resWidth;
}
