// Replaces NGUI (the engine's UI library): NGUIText, the text helpers: alignment and removal of the markup codes labels understand.
using System.Collections.Generic;
using System.Text;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	static readonly HashSet<string> Tags = new HashSet<string> {
		"-", "b", "/b", "i", "/i", "u", "/u", "s", "/s", "sub", "/sub", "sup", "/sup", "c", "/c", "/url" };

	// Removes colour codes ([rrggbb], [rrggbbaa], [-]), style codes ([b], [i], [u], [s], [sub], [sup], [c]) and links ([url=...], [/url]).
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int n = text[i] == '[' ? SymbolLength(text, i) : 0;
			if (n > 0) i += n;
			else sb.Append(text[i++]);
		}
		return sb.ToString();
	}

	static int SymbolLength(string text, int start)
	{
		int close = text.IndexOf(']', start);
		if (close < 0) return 0;
		string tag = text.Substring(start + 1, close - start - 1);
		bool known = Tags.Contains(tag) || tag.StartsWith("url=") || ((tag.Length == 6 || tag.Length == 8) && IsHex(tag));
		return known ? close - start + 1 : 0;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s)
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) return false;
		return true;
	}
}
