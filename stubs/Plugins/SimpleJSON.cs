// Stand-in for SimpleJSON (the Unity JSON library): a node tree read with System.Text.Json.
// A missing key or index gives a placeholder that equals null, reads as "" and 0, and joins
// its parent when something is assigned to it.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		// "" (or blanks) gives null; malformed text throws, as the library does
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON))
				return null;
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
			{
				return JSONNode.From(doc.RootElement);
			}
		}
	}

	public class JSONNode
	{
		internal enum Kind { Object, Array, String, Number, Bool, Null, Missing }

		internal Kind kind;
		string text;
		OrderedDictionary<string, JSONNode> fields;
		// where a placeholder joins when assigned
		JSONNode parent;
		string parentKey;
		int parentIndex;

		// a new node is an empty object
		public JSONNode()
		{
			kind = Kind.Object;
			fields = new OrderedDictionary<string, JSONNode>();
		}

		internal JSONNode(Kind k, string t)
		{
			kind = k;
			text = t;
		}

		static JSONNode Placeholder(JSONNode parent, string key, int index)
		{
			JSONNode n = new JSONNode(Kind.Missing, null);
			n.parent = parent;
			n.parentKey = key;
			n.parentIndex = index;
			return n;
		}

		internal static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONNode o = new JSONNode();
					foreach (JsonProperty p in e.EnumerateObject())
						o.fields[p.Name] = From(p.Value);
					return o;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
						a.Add(From(item));
					return a;
				case JsonValueKind.String: return new JSONNode(Kind.String, e.GetString());
				case JsonValueKind.Number: return new JSONNode(Kind.Number, e.GetRawText());
				case JsonValueKind.True: return new JSONNode(Kind.Bool, "true");
				case JsonValueKind.False: return new JSONNode(Kind.Bool, "false");
				default: return new JSONNode(Kind.Null, "null");
			}
		}

		// a placeholder that gets a value becomes real and joins its parent
		void Join()
		{
			if (parent is null)
				return;
			JSONNode p = parent;
			parent = null;
			if (parentKey != null)
				p[parentKey] = this;
			else
				p[parentIndex] = this;
		}

		void SetLeaf(Kind k, string t)
		{
			if (this is JSONArray)
				return;
			bool missing = kind == Kind.Missing;
			kind = k;
			text = t;
			fields = null;
			if (missing)
				Join();
		}

		public JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				if (fields != null && fields.TryGetValue(aKey, out n))
					return n;
				return Placeholder(this, aKey, -1);
			}
			set
			{
				if (kind == Kind.Missing)
				{
					kind = Kind.Object;
					fields = new OrderedDictionary<string, JSONNode>();
					Join();
				}
				if (fields != null)
					fields[aKey] = value ?? new JSONNode(Kind.Null, "null");
			}
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return Placeholder(this, null, aIndex); }
			set
			{
				if (kind == Kind.Missing)
					AsArray[aIndex] = value;
			}
		}

		public virtual int Count
		{
			get { return fields != null ? fields.Count : 0; }
		}

		// a string, a number's text, "true"/"false", "null"; "" for objects, arrays and missing nodes
		public string Value
		{
			get { return text ?? string.Empty; }
		}

		public int AsInt
		{
			get { return (int)AsDouble(); }
			set { SetLeaf(Kind.Number, value.ToString(CultureInfo.InvariantCulture)); }
		}

		public float AsFloat
		{
			get { return (float)AsDouble(); }
		}

		public bool AsBool
		{
			get
			{
				bool b;
				return bool.TryParse(Value, out b) ? b : AsDouble() != 0;
			}
		}

		double AsDouble()
		{
			double d;
			return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		// the array itself; a missing node becomes an empty array in its parent; otherwise null
		public JSONArray AsArray
		{
			get
			{
				if (kind != Kind.Missing)
					return this as JSONArray;
				JSONArray a = new JSONArray();
				if (parent is not null)
				{
					if (parentKey != null)
						parent[parentKey] = a;
					else
						parent[parentIndex] = a;
				}
				return a;
			}
		}

		// a missing node and a JSON null equal null
		static bool IsNull(object o)
		{
			JSONNode n = o as JSONNode;
			return o is null || (n is not null && (n.kind == Kind.Missing || n.kind == Kind.Null));
		}

		public static bool operator ==(JSONNode a, object b)
		{
			return IsNull(a) && IsNull(b) || ReferenceEquals(a, b);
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
			return base.GetHashCode();
		}

		public static implicit operator string(JSONNode d)
		{
			return ReferenceEquals(d, null) ? null : d.Value;
		}

		// JSON text ("" for a missing node)
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal virtual void Write(StringBuilder sb)
		{
			switch (kind)
			{
				case Kind.Object:
					sb.Append('{');
					bool first = true;
					foreach (KeyValuePair<string, JSONNode> kv in fields)
					{
						if (!first)
							sb.Append(',');
						first = false;
						sb.Append(JsonSerializer.Serialize(kv.Key)).Append(':');
						kv.Value.Write(sb);
					}
					sb.Append('}');
					break;
				case Kind.String: sb.Append(JsonSerializer.Serialize(text)); break;
				case Kind.Missing: break;
				default: sb.Append(text); break;
			}
		}
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		List<JSONNode> items = new List<JSONNode>();

		public JSONArray() : base(Kind.Array, null)
		{
		}

		// out of range: a placeholder on get, an append on set
		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < items.Count ? items[aIndex] : base[aIndex]; }
			set
			{
				if (ReferenceEquals(value, null))
					value = new JSONNode(Kind.Null, "null");
				if (aIndex >= 0 && aIndex < items.Count)
					items[aIndex] = value;
				else
					items.Add(value);
			}
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public void Add(JSONNode aItem)
		{
			this[-1] = aItem;
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				items[i].Write(sb);
			}
			sb.Append(']');
		}
	}
}
