// Stand-in for Unity's Time (engine, not rebuilt): frame time set by Engine.RunFrame, scaled by timeScale; the real clock beside it.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal static float m_DeltaTime;
		internal static float m_TimeScale = 1f;
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float deltaTime { get { return m_DeltaTime; } }

		public static float time { get { return (float)Engine.time; } }

		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		public static float timeScale {
			get { return m_TimeScale; }
			set { m_TimeScale = value; }
		}
	}
}
