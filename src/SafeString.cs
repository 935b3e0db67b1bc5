/*
 * Stores the string as a char array with each char XORed with the key plus its index, so repeated
 * letters differ in memory. The check word folds the key and every masked char through
 * SafeValue.check. Each read decodes into a new string; a null string keeps a null array and reads
 * back null without a check.
 */
using System;

/// <summary>
/// A string kept masked in memory (see SafeValue). The default value reads as null.
/// </summary>
[Serializable]
public struct SafeString : IEquatable<SafeString>
{
	char[] masked;
	int key;
	int checkWord;

	public SafeString(string value)
	{
		key = SafeValue.newKey();
		masked = null;
		checkWord = 0;
		if (value != null) {
			masked = value.ToCharArray();
			for (int i = 0; i < masked.Length; i++) {
				// Example: key 5 masks index 2 with 7. The cast keeps only the low 16 bits, and
				// decoding with the same XOR restores them.
				masked[i] = (char)(masked[i] ^ (key + i));
			}
		}
		checkWord = sum();
	}

	int sum()
	{
		int s = key;
		if (masked != null) {
			foreach (char c in masked) {
				s = SafeValue.check(s, c);
			}
		}
		return s;
	}

	public string value
	{
		get {
			if (masked == null) {
				return null;
			}
			if (sum() != checkWord) {
				SafeValue.corrupted = true;
			}
			char[] plain = new char[masked.Length];
			for (int i = 0; i < plain.Length; i++) {
				plain[i] = (char)(masked[i] ^ (key + i));
			}
			return new string(plain);
		}
	}

	public static implicit operator string(SafeString v) { return v.value; }
	public static implicit operator SafeString(string v) { return new SafeString(v); }

	public bool Equals(SafeString other) { return value == other.value; }
	public override bool Equals(object obj) { return obj is SafeString && Equals((SafeString)obj); }
	public override int GetHashCode() { return value == null ? 0 : value.GetHashCode(); }
	public override string ToString() { return value; }
}
