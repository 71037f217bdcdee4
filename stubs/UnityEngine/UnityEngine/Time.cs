// Stand-in for the Unity engine: Time, advanced by EngineLoop one fixed step a frame.
namespace UnityEngine
{
	public static class Time
	{
		private static float s_TimeScale = 1f;
		private static float s_LevelLoadTime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>Unscaled seconds since start; it moves with the frames, one fixed step each.</summary>
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad => time - s_LevelLoadTime;

		public static float timeScale
		{
			get => s_TimeScale;
			set
			{
				if (value < 0f)
				{
					Debug.LogWarning("Time.timeScale is out of range. Needs to be between 0 and 100.");
					return;
				}
				s_TimeScale = value;
			}
		}

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			unscaledTime += step;
			realtimeSinceStartup += step;
			deltaTime = step * s_TimeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void OnLevelLoaded() => s_LevelLoadTime = time;

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			s_TimeScale = 1f;
			s_LevelLoadTime = 0f;
		}
	}
}
