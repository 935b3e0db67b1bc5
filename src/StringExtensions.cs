/// <summary>
/// String helpers of the text inputs.
/// </summary>
public static class StringExtensions
{
	/// <summary>
	/// The longest start of the text within the byte limit, counting one byte for an ASCII
	/// character and two for any other (a limit of 0 or less keeps the text whole).
	/// </summary>
	public static string SubstringInByte(this string text, int byteLimit)
	{
		if (byteLimit <= 0) {
			return text;
		}
		int bytes = 0;
		for (int i = 0; i < text.Length; i++) {
			bytes += text[i] < 0x80 ? 1 : 2;
			if (bytes > byteLimit) {
				return text.Substring(0, i);
			}
		}
		return text;
	}
}
