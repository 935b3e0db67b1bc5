// Replaces SimpleJSON (a JSON library for Unity): its leaf node (string, number, true/false, null).
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		string data;
		bool isString;
		bool isNull;

		public JSONData(string aData)
		{
			data = aData;
			isString = true;
		}

		public JSONData(int aData) { data = aData.ToString(CultureInfo.InvariantCulture); }

		public JSONData(long aData) { data = aData.ToString(CultureInfo.InvariantCulture); }

		public JSONData(float aData) { data = aData.ToString(CultureInfo.InvariantCulture); }

		public JSONData(double aData) { data = aData.ToString(CultureInfo.InvariantCulture); }

		public JSONData(bool aData) { data = aData ? "true" : "false"; }

		// A bare token from JSON text: a number, true, false or null.
		internal JSONData(string token, bool literal)
		{
			isNull = token == "null";
			data = isNull ? string.Empty : token;
		}

		public override string Value
		{
			get { return data ?? string.Empty; }
			set
			{
				data = value;
				if (isNull) { isNull = false; isString = true; }
			}
		}

		internal override bool IsNull { get { return isNull; } }

		internal override void Write(StringBuilder sb)
		{
			double d;
			// SimpleJSON of this kind writes every leaf as a quoted string; here parsed literals
			// and values from the non-string constructors are written bare.
			if (isNull) sb.Append("null");
			else if (!isString && (data == "true" || data == "false"
				|| double.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsInfinity(d) && !double.IsNaN(d)))
				sb.Append(data);
			else WriteString(sb, Value);
		}
	}
}
