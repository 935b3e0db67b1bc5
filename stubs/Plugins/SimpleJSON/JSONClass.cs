// Replaces SimpleJSON (a JSON library for Unity): its object node, keys kept in order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return dict.TryGetValue(key, out node) ? node : new JSONMissing(this, key);
			}
			set { dict[key] = value; }
		}

		public override JSONNode this[int index]
		{
			// SimpleJSON returns null for an index out of range; here a missing node that equals
			// null, reads as "" and 0, and keeps no writes.
			get { return index >= 0 && index < dict.Count ? dict.GetAt(index).Value : new JSONMissing(null, null); }
			set
			{
				if (index >= 0 && index < dict.Count) dict.SetAt(index, value);
			}
		}

		public override int Count { get { return dict.Count; } }

		public override void Add(string key, JSONNode item)
		{
			dict[key] = item;
		}

		public override JSONNode Remove(string key)
		{
			JSONNode node;
			return dict.Remove(key, out node) ? node : null;
		}

		public override JSONNode Remove(int index)
		{
			if (index < 0 || index >= dict.Count) return null;
			JSONNode node = dict.GetAt(index).Value;
			dict.RemoveAt(index);
			return node;
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			return dict.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return ToJSON();
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (var pair in dict)
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, pair.Key);
				sb.Append(':');
				if (pair.Value is null) sb.Append("null");
				else pair.Value.Write(sb);
			}
			sb.Append('}');
		}
	}
}
