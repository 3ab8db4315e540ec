// Stand-in for the Xbox pad input (device, not rebuilt): no pad is connected, so no button, trigger or d-pad is ever pressed.
public static class XboxController
{
	public enum Button
	{
		A,
		B,
		X,
		Y,
		LB,
		RB,
		Back,
		Start,
		RightStick
	}

	public static bool GetButtonUp(Button button)
	{
		return false;
	}

	public static bool TriggerRightDown { get { return false; } }
	public static bool DPadUpUp { get { return false; } }
	public static bool DPadDownUp { get { return false; } }
	public static bool DPadLeftUp { get { return false; } }
	public static bool DPadRightUp { get { return false; } }
}
