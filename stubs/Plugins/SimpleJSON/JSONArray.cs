// Replaces SimpleJSON (a JSON library for Unity): its array node.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < list.Count ? list[index] : new JSONMissing(this, null); }
			set
			{
				if (index >= 0 && index < list.Count) list[index] = value;
				else list.Add(value);
			}
		}

		public override int Count { get { return list.Count; } }

		public override void Add(JSONNode item)
		{
			list.Add(item);
		}

		public override void Add(string key, JSONNode item)
		{
			list.Add(item);
		}

		public override JSONNode Remove(int index)
		{
			if (index < 0 || index >= list.Count) return null;
			JSONNode node = list[index];
			list.RemoveAt(index);
			return node;
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			// SimpleJSON's ToString puts spaces after brackets and commas; this text has none.
			return ToJSON();
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) sb.Append(',');
				if (list[i] is null) sb.Append("null");
				else list[i].Write(sb);
			}
			sb.Append(']');
		}
	}
}
