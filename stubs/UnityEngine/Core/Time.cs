// Stand-in for UnityEngine (Unity engine): Time, stepped by the EngineHost player loop (a fixed frame of 1/60 s).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup => unscaledTime;
		static float fixedTime;
		const float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static float timeScale { get; set; } = 1f;
		static float levelLoadTime;

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
		internal static void BeginFrame(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
		}
		// Whether a FixedUpdate step is due before this frame's Update (advances fixedTime).
		internal static bool NextFixedStep()
		{
			if (timeScale <= 0f || fixedTime + fixedDeltaTime > time + deltaTime) return false;
			fixedTime += fixedDeltaTime;
			return true;
		}
		internal static void EndFrame()
		{
			time += deltaTime;
			unscaledTime += unscaledDeltaTime;
		}
		internal static void LevelLoaded() => levelLoadTime = time;
	}
}
