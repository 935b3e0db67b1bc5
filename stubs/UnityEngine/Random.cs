// Part of the engine stand-in: Unity's Random (int ranges exclude the maximum, float ranges include it).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		static int currentSeed;

		public static int seed { get { return currentSeed; } set { InitState(value); } }
		public static void InitState(int seed) { currentSeed = seed; rng = new System.Random(seed); }

		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

		public static int Range(int min, int max)
		{
			if (min < max) return rng.Next(min, max);
			if (min > max) return max + 1 + rng.Next(0, min - max);
			return min;
		}

		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
