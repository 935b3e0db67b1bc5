// Part of the engine stand-in: Unity's Time (advances by a fixed step each frame that Engine.RunFrame runs).
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 30f;
		static double scaledTime;
		static double unscaledTimeValue;
		static int frames;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return Step * timeScale; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float fixedDeltaTime { get; set; } = Step;
		public static float time { get { return (float)scaledTime; } }
		public static float unscaledTime { get { return (float)unscaledTimeValue; } }
		/// <summary>
		/// Counted in fixed steps rather than wall-clock time, unlike Unity's realtimeSinceStartup.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaledTimeValue; } }
		public static int frameCount { get { return frames; } }

		internal static void Advance()
		{
			frames++;
			scaledTime += deltaTime;
			unscaledTimeValue += Step;
		}

		internal static void Reset()
		{
			frames = 0;
			scaledTime = 0;
			unscaledTimeValue = 0;
			timeScale = 1f;
		}
	}
}
