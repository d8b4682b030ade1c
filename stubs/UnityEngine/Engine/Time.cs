// Stand-in for the Unity engine: Time, the frame clock that the frame loop (Player) advances.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static float _deltaTime;
		private static float _unscaledDeltaTime;
		private static float _time;
		private static float _frameClock;
		private static int _frameCount;

		// false: realtimeSinceStartup counts the frames' unscaled time instead of the wall clock (for tests)
		public static bool realClock = true;

		public static float timeScale = 1f;

		public static float deltaTime
		{
			get { return _deltaTime; }
		}

		internal static float unscaledDeltaTime
		{
			get { return _unscaledDeltaTime; }
		}

		public static float time
		{
			get { return _time; }
		}

		public static int frameCount
		{
			get { return _frameCount; }
		}

		public static float realtimeSinceStartup
		{
			get { return realClock ? (float)clock.Elapsed.TotalSeconds : _frameClock; }
		}

		internal static void Advance(float unscaled)
		{
			_unscaledDeltaTime = unscaled;
			_deltaTime = unscaled * timeScale;
			_time += _deltaTime;
			_frameClock += unscaled;
			_frameCount++;
		}
	}
}
