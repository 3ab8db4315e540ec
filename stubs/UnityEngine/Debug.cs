// Stand-in for Unity's Debug (engine, not rebuilt): messages go to the console and to Engine.Log.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Logs messages to the console and Engine.Log; contexts are ignored and isDebugBuild is always
	/// true.
	/// </summary>
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message)
		{
			Write("", message);
		}

		public static void Log(object message, Object context)
		{
			Write("", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogError(object message, Object context)
		{
			Write("Error: ", message);
		}

		internal static void LogException(Exception e)
		{
			Write("Error: ", e);
		}

		static void Write(string level, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (Engine.Log)
				Engine.Log.Add(text);
			Console.WriteLine(level + text);
		}
	}
}
