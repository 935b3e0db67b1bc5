// Replaces SimpleJSON (a JSON library for Unity): its parser, JSON text to a node tree.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		// Empty text gives null; keys and words may go unquoted; other text that is not JSON throws a FormatException.
		public static JSONNode Parse(string aJSON)
		{
			int pos = 0;
			SkipSpace(aJSON, ref pos);
			if (pos >= aJSON.Length) return null;
			JSONNode node = ReadValue(aJSON, ref pos);
			SkipSpace(aJSON, ref pos);
			// SimpleJSON skips much malformed text and throws a plain Exception only for
			// unbalanced brackets or quotes; here any point where the text stops matching, such as
			// trailing characters, throws a FormatException.
			if (pos < aJSON.Length) throw Error(aJSON, pos);
			return node;
		}

		static FormatException Error(string s, int pos)
		{
			return new FormatException("JSON parse error at " + pos + " of " + s.Length);
		}

		static void SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
		}

		static void Expect(string s, ref int pos, char c)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length || s[pos] != c) throw Error(s, pos);
			pos++;
		}

		static JSONNode ReadValue(string s, ref int pos)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length) throw Error(s, pos);
			char c = s[pos];
			if (c == '{')
			{
				var obj = new JSONClass();
				pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
				while (true)
				{
					SkipSpace(s, ref pos);
					if (pos >= s.Length) throw Error(s, pos);
					string key = s[pos] == '"' ? ReadString(s, ref pos) : ReadWord(s, ref pos);
					Expect(s, ref pos, ':');
					obj.Add(key, ReadValue(s, ref pos));
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				var arr = new JSONArray();
				pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
				while (true)
				{
					arr.Add(ReadValue(s, ref pos));
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',') { pos++; continue; }
					Expect(s, ref pos, ']');
					return arr;
				}
			}
			if (c == '"') return new JSONData(ReadString(s, ref pos));
			string token = ReadWord(s, ref pos);
			double d;
			// SimpleJSON keeps every unquoted token as text; here numbers, true, false and null
			// become literals, which are written bare.
			if (token == "true" || token == "false" || token == "null"
				|| double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return new JSONData(token, true);
			// A bare word, as in {_id:5d1f, id:8}, is text.
			return new JSONData(token);
		}

		static string ReadWord(string s, ref int pos)
		{
			int start = pos;
			while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.' || s[pos] == '_')) pos++;
			if (pos == start) throw Error(s, pos);
			return s.Substring(start, pos - start);
		}

		static string ReadString(string s, ref int pos)
		{
			var sb = new StringBuilder();
			pos++;
			while (true)
			{
				if (pos >= s.Length) throw Error(s, pos);
				char c = s[pos++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (pos >= s.Length) throw Error(s, pos);
				char e = s[pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (pos + 4 > s.Length) throw Error(s, pos);
						sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}
}
