// Stand-in for the SimpleJSON library: JSON.Parse and JSONNode, with the parsing handed on to System.Text.Json.
// A missing key, an index out of range, a JSON null or unparsable text give a node whose Value is "" and that equals null.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			try { return new JSONNode(JsonNode.Parse(text ?? "")); }
			catch (JsonException) { return new JSONNode(null); }
		}
	}

	public class JSONNode
	{
		readonly JsonNode node;

		internal JSONNode(JsonNode node) { this.node = node; }

		public JSONNode this[string key]
		{
			get { return new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out JsonNode v) ? v : null); }
		}

		// On an array the n-th element, on an object its n-th value.
		public JSONNode this[int index]
		{
			get
			{
				if (index >= 0 && index < Count)
				{
					if (node is JsonArray a) return new JSONNode(a[index]);
					if (node is JsonObject o) return new JSONNode(o.GetAt(index).Value);
				}
				return new JSONNode(null);
			}
		}

		public int Count
		{
			get
			{
				if (node is JsonArray a) return a.Count;
				if (node is JsonObject o) return o.Count;
				return 0;
			}
		}

		// A string's text, a number's or a bool's JSON text; "" for anything else.
		public string Value
		{
			get
			{
				if (!(node is JsonValue v)) return "";
				return v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
			}
		}

		public int AsInt
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
			}
		}

		public bool AsBool
		{
			get
			{
				bool b;
				return bool.TryParse(Value, out b) && b;
			}
		}

		public static implicit operator string(JSONNode n)
		{
			return ReferenceEquals(n, null) || n.node == null ? null : n.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(b, null)) return ReferenceEquals(a, null) || a.node == null;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override bool Equals(object obj) { return this == obj; }

		public override int GetHashCode() { return base.GetHashCode(); }
	}
}
