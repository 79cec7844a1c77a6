// Stand-in for UnityEngine's Time (Unity engine); advanced by PlayerLoop.Frame
namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		static float s_LevelLoadTime;

		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt)
		{
			if (dt < 0f)
				dt = 0f;
			unscaledDeltaTime = dt;
			deltaTime = dt * s_TimeScale;
			smoothDeltaTime = frameCount == 0 ? deltaTime : smoothDeltaTime * 0.8f + deltaTime * 0.2f;
			time += deltaTime;
			// Moves only when advanced here, unlike Unity's, which follows the real clock.
			realtimeSinceStartup += dt;
			frameCount++;
		}

		internal static void PassRealTime(float seconds)
		{
			if (seconds > 0f)
				realtimeSinceStartup += seconds;
		}

		internal static void LevelLoaded()
		{
			s_LevelLoadTime = time;
		}

		internal static void Reset()
		{
			s_TimeScale = 1f;
			time = 0f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			smoothDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			s_LevelLoadTime = 0f;
		}
	}
}
