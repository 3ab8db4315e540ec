/*
 * Routes the logging library's output to Unity's console. ConfigureLog4net installs UnityAppender
 * at start in any build, and UnityAppender maps each level to Unity's error, warning or plain log
 * call. NullAppender drops every message.
 */
using UnityEngine;

using System;
using Blocksters.Logger;

public class ConfigureLog4net : MonoBehaviour
{
	void Start ()
	{
		if (UnityEngine.Debug.isDebugBuild) {
			LogManager.Configure (new UnityAppender ());
		} else {
			LogManager.Configure (new UnityAppender ());
			// In a non-debug build, a custom level is built only so its name can appear in the
			// start message.
			var level = new Level (10000, "CUSTOM", "CUSTOM");

			Debug.Log ("Initialized Logging system " + level.DisplayName);
		}
	}

}

public class NullAppender : IAppender
{

	public virtual void Log (Type type, Level level, object message, Exception ex)
	{
	}
}

public class UnityAppender : IAppender
{

	public virtual void Log (Type type, Level level, object message, Exception ex)
	{
		if (level == null) {
			UnityEngine.Debug.LogWarning ("got null level with message " + message);
			return;
		}

		if (level >= Level.Error) {
			UnityEngine.Debug.LogError (message);
		} else if (level >= Level.Warn) {
			UnityEngine.Debug.LogWarning (message);
		} else {
			UnityEngine.Debug.Log (message);
		}
	}
}
