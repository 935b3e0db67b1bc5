using System;

/// <summary>
/// Shared state of SafeInt, SafeFloat and SafeString: each keeps its value masked in memory with a
/// per-value key and a check word. A value whose memory was changed from outside fails the check
/// and sets corrupted, which SceneSystem clears when a scene starts over.
/// </summary>
public static class SafeValue
{
	public static bool corrupted = false;

	static readonly Random random = new Random();

	public static int newKey()
	{
		lock (random) {
			return random.Next(1, int.MaxValue);
		}
	}

	public static int check(int masked, int key)
	{
		return unchecked(masked * 31 + key);
	}
}
