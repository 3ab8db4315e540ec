// Stand-in for the game's analytics service (service, not rebuilt): each event or error is written to the log instead of being sent.
using UnityEngine;

public static class Analytics
{
	public static void LogEvent(string eventName, params string[] parameters)
	{
		Debug.Log("Analytics event: " + eventName + (parameters.Length > 0 ? " " + string.Join(", ", parameters) : ""));
	}

	public static void LogError(string eventName, string message, string source)
	{
		Debug.Log("Analytics error: " + eventName + " " + message + " (" + source + ")");
	}
}
