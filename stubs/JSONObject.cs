// A small replacement for the game's JSON library (JSONObject): a tree of values, parsed by System.Text.Json, printed by itself.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class JSONObject {
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public delegate void AddJSONContents(JSONObject self);

	public Type type = Type.NULL;
	/// <summary>
	/// The elements of an ARRAY, or the values of an OBJECT (parallel to keys).
	/// </summary>
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	/// <summary>
	/// The value of a NUMBER; a BOOL keeps 1 or 0 here.
	/// </summary>
	public float n;

	/// <summary>
	/// A new empty ARRAY on every read.
	/// </summary>
	public static JSONObject arr {
		get { return new JSONObject { type = Type.ARRAY }; }
	}

	/// <summary>
	/// A NULL object; the first Add or AddField makes it an ARRAY or an OBJECT.
	/// </summary>
	public static JSONObject Create() {
		return new JSONObject();
	}

	/// <summary>
	/// Parses JSON text. Text that does not parse gives a NULL object and a warning.
	/// </summary>
	public static JSONObject Create(string text) {
		try {
			using (JsonDocument doc = JsonDocument.Parse(text)) {
				return FromElement(doc.RootElement);
			}
		} catch (JsonException e) {
			Debug.LogWarning("JSONObject: could not parse the text: " + e.Message);
			return new JSONObject();
		}
	}

	/// <summary>
	/// The depth and the two flags are taken for the callers' sake and ignored: the whole text is parsed.
	/// </summary>
	public static JSONObject Create(string text, int depth, bool keepDeeper, bool strict) {
		return Create(text);
	}

	static JSONObject FromElement(JsonElement e) {
		JSONObject obj = new JSONObject();
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				obj.type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject()) {
					obj.keys.Add(p.Name);
					obj.list.Add(FromElement(p.Value));
				}
				break;
			case JsonValueKind.Array:
				obj.type = Type.ARRAY;
				foreach (JsonElement item in e.EnumerateArray()) {
					obj.list.Add(FromElement(item));
				}
				break;
			case JsonValueKind.String:
				obj.type = Type.STRING;
				obj.str = e.GetString();
				break;
			case JsonValueKind.Number:
				obj.type = Type.NUMBER;
				obj.n = (float) e.GetDouble();
				break;
			case JsonValueKind.True:
				obj.type = Type.BOOL;
				obj.n = 1;
				break;
			case JsonValueKind.False:
				obj.type = Type.BOOL;
				obj.n = 0;
				break;
		}
		return obj;
	}

	public void Add(JSONObject obj) {
		if (type == Type.NULL) {
			type = Type.ARRAY;
		}
		list.Add(obj);
	}

	public void Add(string val) {
		Add(new JSONObject { type = Type.STRING, str = val });
	}

	/// <summary>
	/// Adds a new element filled by the given delegate.
	/// </summary>
	public void Add(AddJSONContents content) {
		JSONObject obj = new JSONObject();
		content(obj);
		Add(obj);
	}

	public void AddField(string name, JSONObject obj) {
		if (type == Type.NULL) {
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj);
	}

	public void AddField(string name, string val) {
		AddField(name, new JSONObject { type = Type.STRING, str = val });
	}

	public void AddField(string name, float val) {
		AddField(name, new JSONObject { type = Type.NUMBER, n = val });
	}

	public void AddField(string name, int val) {
		AddField(name, new JSONObject { type = Type.NUMBER, n = val });
	}

	/// <summary>
	/// The value of the first field with this name, or null when there is none.
	/// </summary>
	public JSONObject GetField(string name) {
		int index = keys.IndexOf(name);
		if (index < 0) {
			return null;
		}
		return list[index];
	}

	public bool HasField(string name) {
		return keys.Contains(name);
	}

	/// <summary>
	/// An OBJECT as name to text: string values as they are, other values printed. Null for anything but an OBJECT.
	/// </summary>
	public Dictionary<string, string> ToDictionary() {
		if (type != Type.OBJECT) {
			return null;
		}
		Dictionary<string, string> result = new Dictionary<string, string>();
		for (int i = 0; i < keys.Count; i++) {
			result[keys[i]] = list[i].type == Type.STRING ? list[i].str : list[i].Print();
		}
		return result;
	}

	public string Print() {
		return Print(false);
	}

	/// <summary>
	/// Compact JSON, or indented with tabs when pretty.
	/// </summary>
	public string Print(bool pretty) {
		StringBuilder sb = new StringBuilder();
		PrintTo(sb, pretty, 0);
		return sb.ToString();
	}

	void PrintTo(StringBuilder sb, bool pretty, int depth) {
		switch (type) {
			case Type.NULL:
				sb.Append("null");
				break;
			case Type.STRING:
				PrintString(sb, str);
				break;
			case Type.NUMBER:
				sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL:
				sb.Append(n != 0 ? "true" : "false");
				break;
			case Type.ARRAY:
			case Type.OBJECT:
				bool isObject = type == Type.OBJECT;
				sb.Append(isObject ? '{' : '[');
				for (int i = 0; i < list.Count; i++) {
					if (i > 0) {
						sb.Append(',');
					}
					if (pretty) {
						NewLine(sb, depth + 1);
					}
					if (isObject) {
						PrintString(sb, keys[i]);
						sb.Append(pretty ? ": " : ":");
					}
					list[i].PrintTo(sb, pretty, depth + 1);
				}
				if (pretty && list.Count > 0) {
					NewLine(sb, depth);
				}
				sb.Append(isObject ? '}' : ']');
				break;
		}
	}

	static void NewLine(StringBuilder sb, int depth) {
		sb.Append('\n');
		sb.Append('\t', depth);
	}

	static void PrintString(StringBuilder sb, string s) {
		sb.Append('"');
		foreach (char c in s ?? "") {
			switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') {
						sb.Append("\\u").Append(((int) c).ToString("x4"));
					} else {
						sb.Append(c);
					}
					break;
			}
		}
		sb.Append('"');
	}
}
