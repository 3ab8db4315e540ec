// Stand-in for Unity's Input (engine, not rebuilt): buttons as Engine presses them for the next frame; there is no touch screen and no tilt.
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

		public static int touchCount { get { return 0; } }

		// Touch screens are what the Android build runs on.
		public static bool multiTouchEnabled { get { return Application.platform == RuntimePlatform.Android; } }

		public static Vector3 acceleration { get { return Vector3.zero; } }
	}
}
