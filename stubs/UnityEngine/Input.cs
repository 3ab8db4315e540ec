// Stand-in for Unity's Input (engine, not rebuilt): buttons, touches and tilt as Engine sets them for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<string> pressed = new HashSet<string>();
		internal static readonly HashSet<string> released = new HashSet<string>();
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly HashSet<string> up = new HashSet<string>();
		internal static int touches;
		internal static Vector3 tilt;

		internal static void NextFrame()
		{
			down.Clear();
			up.Clear();
			down.UnionWith(pressed);
			up.UnionWith(released);
			held.UnionWith(pressed);
			held.ExceptWith(released);
			pressed.Clear();
			released.Clear();
		}

		internal static void Reset()
		{
			pressed.Clear();
			released.Clear();
			held.Clear();
			down.Clear();
			up.Clear();
			touches = 0;
			tilt = Vector3.zero;
		}

		public static bool GetButtonDown(string buttonName)
		{
			return down.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return up.Contains(buttonName);
		}

		public static bool GetMouseButton(int button)
		{
			return held.Contains("Mouse" + button);
		}

		public static int touchCount { get { return touches; } }

		// Touch screens are what the Android build runs on.
		public static bool multiTouchEnabled { get { return Application.platform == RuntimePlatform.Android; } }

		public static Vector3 acceleration { get { return tilt; } }
	}
}
