// Stand-in for the look smoothing settings that the game's look scripts (MouseLook, MOGALook, TouchLook) share:
// with no mouse or stick here, the settings are only kept.
using UnityEngine;

public class LookSmoother
{
	public float timeAverage;
	public Vector2 MouseSensitivity = new Vector2(1f, 1f);
}
