/*
 * Holds a float as its raw bit pattern XORed with a random key drawn anew on each construction,
 * plus a check word over the masked bits and key. Each read recomputes the check and sets
 * SafeValue.corrupted on a mismatch, but still returns the decoded value. Assigning a plain float
 * goes through the implicit conversion, so every write gets a fresh key.
 */
using System;

/// <summary>
/// A float kept masked in memory (see SafeValue). The default value reads 0.
/// </summary>
[Serializable]
public struct SafeFloat : IEquatable<SafeFloat>, IComparable<SafeFloat>
{
	int masked;
	int key;
	int checkWord;

	public SafeFloat(float value)
	{
		key = SafeValue.newKey();
		// Masking the bits rather than the number makes the round trip exact, NaN and negative
		// zero included.
		masked = BitConverter.SingleToInt32Bits(value) ^ key;
		checkWord = SafeValue.check(masked, key);
	}

	public float value
	{
		get {
			if (SafeValue.check(masked, key) != checkWord) {
				SafeValue.corrupted = true;
			}
			return BitConverter.Int32BitsToSingle(masked ^ key);
		}
	}

	public static implicit operator float(SafeFloat v) { return v.value; }
	public static implicit operator SafeFloat(float v) { return new SafeFloat(v); }

	public bool Equals(SafeFloat other) { return value == other.value; }
	public override bool Equals(object obj) { return obj is SafeFloat && Equals((SafeFloat)obj); }
	public override int GetHashCode() { return value.GetHashCode(); }
	public int CompareTo(SafeFloat other) { return value.CompareTo(other.value); }
	public override string ToString() { return value.ToString(); }
	public string ToString(string format) { return value.ToString(format); }
}
