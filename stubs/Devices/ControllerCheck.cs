// Stand-in for the game pad presence check (device, not rebuilt): no pad is ever connected, so OnController is never raised.
using System;

public static class ControllerCheck
{
#pragma warning disable 67
	public static event Action<bool> OnController;
#pragma warning restore 67

	public static bool hasController { get { return false; } }
}
