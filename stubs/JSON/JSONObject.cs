// Stand-in for "JSONObject for Unity" (namespace JSON): a JSON tree keeping key order; parsing handed on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace JSON
{
	public class JSONObject
	{
		public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

		public Type type = Type.NULL;
		public List<JSONObject> list = new List<JSONObject>();
		public List<string> keys = new List<string>();
		public string str;
		public float n;
		public long i;
		public bool b;
		public bool useInt;

		public JSONObject() { }

		public JSONObject(Type t) { type = t; }

		// Text that is empty or not JSON gives a NULL object, as the original parser does for bad input.
		public JSONObject(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
					Read(doc.RootElement);
			}
			catch (JsonException)
			{
				type = Type.NULL;
				list.Clear();
				keys.Clear();
			}
		}

		JSONObject(JsonElement e) { Read(e); }

		void Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					type = Type.OBJECT;
					foreach (JsonProperty p in e.EnumerateObject())
					{
						keys.Add(p.Name);
						list.Add(new JSONObject(p.Value));
					}
					break;
				case JsonValueKind.Array:
					type = Type.ARRAY;
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(new JSONObject(item));
					break;
				case JsonValueKind.String:
					type = Type.STRING;
					str = e.GetString();
					break;
				case JsonValueKind.Number:
					type = Type.NUMBER;
					double d = e.GetDouble();
					n = (float)d;
					useInt = e.TryGetInt64(out i);
					if (!useInt)
						i = (long)d;
					break;
				case JsonValueKind.True:
				case JsonValueKind.False:
					type = Type.BOOL;
					b = e.GetBoolean();
					break;
			}
		}

		public static implicit operator bool(JSONObject o) => o != null;

		public int Count => list.Count;

		public JSONObject this[int index] => list[index];

		void MakeObject()
		{
			if (type == Type.OBJECT)
				return;
			keys.Clear();
			for (int k = 0; k < list.Count; k++)
				keys.Add(k.ToString(CultureInfo.InvariantCulture));
			type = Type.OBJECT;
		}

		// As the original: a null value adds nothing.
		public void AddField(string name, JSONObject obj)
		{
			if (obj == null)
				return;
			MakeObject();
			keys.Add(name);
			list.Add(obj);
		}

		public void AddField(string name, string val) => AddField(name, new JSONObject(Type.STRING) { str = val });
		public void AddField(string name, bool val) => AddField(name, new JSONObject(Type.BOOL) { b = val });
		public void AddField(string name, int val) => AddField(name, Number(val));
		public void AddField(string name, float val) => AddField(name, new JSONObject(Type.NUMBER) { n = val, i = (long)val });

		static JSONObject Number(long val) => new JSONObject(Type.NUMBER) { n = val, i = val, useInt = true };

		public void Add(JSONObject obj)
		{
			if (obj == null)
				return;
			if (type != Type.ARRAY)
			{
				type = Type.ARRAY;
				keys.Clear();
			}
			list.Add(obj);
		}

		public void Add(int val) => Add(Number(val));

		public void Clear()
		{
			type = Type.NULL;
			list.Clear();
			keys.Clear();
			str = null;
			n = 0;
			i = 0;
			b = false;
			useInt = false;
		}

		public JSONObject GetField(string name)
		{
			int index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
			return index >= 0 ? list[index] : null;
		}

		public bool HasField(string name) => GetField(name) != null;

		public bool GetField(ref string field, string name)
		{
			JSONObject o = GetField(name);
			if (o != null)
				field = o.str;
			return o != null;
		}

		public bool GetField(ref bool field, string name)
		{
			JSONObject o = GetField(name);
			if (o != null)
				field = o.b;
			return o != null;
		}

		public bool GetField(ref int field, string name)
		{
			JSONObject o = GetField(name);
			if (o != null)
				field = (int)o.i;
			return o != null;
		}

		public bool GetField(ref float field, string name)
		{
			JSONObject o = GetField(name);
			if (o != null)
				field = o.n;
			return o != null;
		}

		public string Print()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public override string ToString() => Print();

		void Write(StringBuilder sb)
		{
			switch (type)
			{
				case Type.STRING:
					WriteString(sb, str);
					break;
				case Type.NUMBER:
					sb.Append(useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString("R", CultureInfo.InvariantCulture));
					break;
				case Type.BOOL:
					sb.Append(b ? "true" : "false");
					break;
				case Type.OBJECT:
				case Type.ARRAY:
					bool obj = type == Type.OBJECT;
					sb.Append(obj ? '{' : '[');
					for (int k = 0; k < list.Count; k++)
					{
						if (k > 0)
							sb.Append(',');
						if (obj)
						{
							WriteString(sb, keys[k]);
							sb.Append(':');
						}
						list[k].Write(sb);
					}
					sb.Append(obj ? '}' : ']');
					break;
				// A BAKED object prints as null in this stub, unlike JSONObject for Unity, which
				// writes its str unchanged.
				default:
					sb.Append("null");
					break;
			}
		}

		static void WriteString(StringBuilder sb, string s)
		{
			if (s == null)
			{
				sb.Append("null");
				return;
			}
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
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
