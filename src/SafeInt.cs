/*
 * Stores the int XORed with a random per-value key, with a check word over both. XORing again with
 * the same key restores every int exactly. A check mismatch on read sets SafeValue.corrupted yet
 * still returns the decoded number.
 */
using System;

/// <summary>
/// An int kept masked in memory (see SafeValue). The default value reads 0.
/// </summary>
[Serializable]
public struct SafeInt : IEquatable<SafeInt>, IComparable<SafeInt>
{
	int masked;
	int key;
	int checkWord;

	public SafeInt(int value)
	{
		key = SafeValue.newKey();
		masked = value ^ key;
		checkWord = SafeValue.check(masked, key);
	}

	public int value
	{
		get {
			if (SafeValue.check(masked, key) != checkWord) {
				SafeValue.corrupted = true;
			}
			return masked ^ key;
		}
	}

	public static implicit operator int(SafeInt v) { return v.value; }
	public static implicit operator SafeInt(int v) { return new SafeInt(v); }

	/// <summary>
	/// Equality, hashing and ordering use decoded values, because two equal ints usually carry
	/// different keys and masks.
	/// </summary>
	public bool Equals(SafeInt other) { return value == other.value; }
	public override bool Equals(object obj) { return obj is SafeInt && Equals((SafeInt)obj); }
	public override int GetHashCode() { return value.GetHashCode(); }
	public int CompareTo(SafeInt other) { return value.CompareTo(other.value); }
	public override string ToString() { return value.ToString(); }
	public string ToString(string format) { return value.ToString(format); }
}
