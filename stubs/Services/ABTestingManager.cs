// Stand-in for the A/B testing service (service, not rebuilt): there is no experiment server, so it is never initialised,
// OnInit is never raised and every variant keeps its default value.
using System;

public static class ABTestingManager
{
#pragma warning disable 67
	public static event Action OnInit;
#pragma warning restore 67

	public static bool StatusDisabled { get { return true; } }

	public static float GetValue(string experiment, float defaultValue)
	{
		return defaultValue;
	}
}
