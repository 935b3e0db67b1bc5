// Replaces SimpleJSON (a JSON library for Unity): the base of its node tree, written from the game's calls.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	// A bare JSONNode holds nothing: Value "", written as null.
	public class JSONNode
	{
		public virtual JSONNode this[int index]
		{
			get { return new JSONMissing(null, null); }
			set { }
		}

		public virtual JSONNode this[string key]
		{
			get { return new JSONMissing(null, null); }
			set { }
		}

		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public virtual int Count { get { return 0; } }

		public virtual void Add(string key, JSONNode item) { }

		public virtual void Add(JSONNode item) { }

		public virtual JSONNode Remove(string key) { return null; }

		public virtual JSONNode Remove(int index) { return null; }

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public virtual int AsInt
		{
			get
			{
				int i;
				// SimpleJSON gives 0 when the text is not a whole number; here it falls back to
				// the truncated double, so "2.7" gives 2.
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
				return (int)AsDouble;
			}
		}

		public virtual float AsFloat { get { return (float)AsDouble; } }

		public virtual double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
			}
		}

		public virtual bool AsBool
		{
			get
			{
				bool b;
				// SimpleJSON gives true for any non-empty text other than true or false, "0"
				// included; here such text is true only when it parses as a nonzero number.
				return bool.TryParse(Value, out b) ? b : AsDouble != 0;
			}
		}

		// A node that stands for no value: a missing child or a JSON null.
		internal virtual bool IsNull { get { return false; } }

		internal virtual void Write(StringBuilder sb)
		{
			sb.Append("null");
		}

		// A leaf gives its bare value, as the game's code reads it (DateTime.Parse, int.Parse,
		// comparisons); JSONClass and JSONArray give their JSON text.
		public override string ToString()
		{
			// SimpleJSON's leaf gives its text quoted and escaped instead.
			return Value;
		}

		internal string ToJSON()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public static JSONNode Parse(string text)
		{
			return JSON.Parse(text);
		}

		public static implicit operator JSONNode(string s)
		{
			return s == null ? null : new JSONData(s);
		}

		public static implicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			// In SimpleJSON only a missing child equals null, and a parsed JSON null is the text
			// "null"; here a parsed null also equals null.
			bool aNull = a is null || a.IsNull;
			bool bNull = b is null || (b is JSONNode && ((JSONNode)b).IsNull);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return IsNull ? 0 : base.GetHashCode();
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}

	// What an indexer gives for a child that is not there: equal to null, Value "", numbers 0.
	// Writing through it (set, Add, Value) creates the child in its owner and forwards to it after.
	internal class JSONMissing : JSONNode
	{
		JSONNode owner;
		string key;
		JSONNode made;

		internal JSONMissing(JSONNode owner, string key)
		{
			this.owner = owner;
			this.key = key;
		}

		JSONNode Make(JSONNode node)
		{
			if (made is null)
			{
				made = node;
				if (owner is null) { }
				else if (key == null) owner.Add(node);
				else owner[key] = node;
			}
			return made;
		}

		public override JSONNode this[int index]
		{
			get { return made is null ? new JSONMissing(this, null) : made[index]; }
			set { Make(new JSONArray())[index] = value; }
		}

		public override JSONNode this[string key]
		{
			get { return made is null ? new JSONMissing(this, key) : made[key]; }
			set { Make(new JSONClass())[key] = value; }
		}

		public override string Value
		{
			get { return made is null ? string.Empty : made.Value; }
			set
			{
				if (made is null) Make(new JSONData(value));
				else made.Value = value;
			}
		}

		public override int Count { get { return made is null ? 0 : made.Count; } }

		public override void Add(string key, JSONNode item) { Make(new JSONClass()).Add(key, item); }

		public override void Add(JSONNode item) { Make(new JSONArray()).Add(item); }

		public override JSONNode Remove(string key) { return made is null ? null : made.Remove(key); }

		public override JSONNode Remove(int index) { return made is null ? null : made.Remove(index); }

		public override JSONArray AsArray { get { return made is null ? new JSONArray() : made.AsArray; } }

		public override JSONClass AsObject { get { return made is null ? new JSONClass() : made.AsObject; } }

		internal override bool IsNull { get { return made is null || made.IsNull; } }

		internal override void Write(StringBuilder sb)
		{
			if (made is null) sb.Append("null");
			else made.Write(sb);
		}

		public override string ToString()
		{
			return made is null ? string.Empty : made.ToString();
		}
	}
}
