// Stand-in for the "JSONObject" asset's JSONObject: a parsed JSON value. Arrays and objects keep
// their members in `list` (objects also their names, in the same order); GetField looks a member
// up by name and the ref overloads copy its value out, leaving the variable alone when it's missing.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public delegate void FieldNotFound(string name);

	enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public List<JSONObject> list = new List<JSONObject>();

	Type type = Type.NULL;
	readonly List<string> keys = new List<string>();
	string str;
	double n;

	/// <summary>Parses the text; text that isn't JSON gives a null value with no members.</summary>
	public JSONObject(string str)
	{
		if (string.IsNullOrEmpty(str))
			return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(str, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				Fill(doc.RootElement);
		}
		catch (JsonException)
		{
			type = Type.NULL;
		}
	}

	JSONObject(JsonElement element)
	{
		Fill(element);
	}

	void Fill(JsonElement e)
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
				n = e.GetDouble();
				str = e.GetRawText();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	/// <summary>The member of that name of an object, or null.</summary>
	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT)
			return null;
		int i = keys.IndexOf(name);
		return i >= 0 ? list[i] : null;
	}

	public bool GetField(ref string field, string name, FieldNotFound fail = null)
	{
		JSONObject obj = GetField(name);
		if (obj != null && (obj.type == Type.STRING || obj.type == Type.NUMBER))
		{
			field = obj.str;
			return true;
		}
		return NotFound(name, fail);
	}

	public bool GetField(ref int field, string name, FieldNotFound fail = null)
	{
		JSONObject obj = GetField(name);
		if (obj != null && obj.type == Type.NUMBER)
		{
			field = (int)obj.n;
			return true;
		}
		return NotFound(name, fail);
	}

	public bool GetField(ref float field, string name, FieldNotFound fail = null)
	{
		JSONObject obj = GetField(name);
		if (obj != null && obj.type == Type.NUMBER)
		{
			field = (float)obj.n;
			return true;
		}
		return NotFound(name, fail);
	}

	static bool NotFound(string name, FieldNotFound fail)
	{
		if (fail != null)
			fail(name);
		return false;
	}
}
