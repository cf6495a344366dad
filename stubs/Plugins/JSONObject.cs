// Stand-in for the JSONObject library: a JSON tree (objects keep their keys in order) parsed by
// System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	// Values of an array, or of an object in the order of keys.
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public float n;
	public bool b;

	public JSONObject()
	{
	}

	// Bad JSON gives a NULL object, as the library does.
	public JSONObject(string json)
	{
		try
		{
			using(JsonDocument doc = JsonDocument.Parse(json)) Read(doc.RootElement);
		}
		catch(JsonException e)
		{
			Debug.LogWarning("[JSONObject] bad JSON: " + e.Message);
		}
	}

	private JSONObject(JsonElement e)
	{
		Read(e);
	}

	private void Read(JsonElement e)
	{
		switch(e.ValueKind)
		{
			case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
			case JsonValueKind.Number: type = Type.NUMBER; n = (float)e.GetDouble(); break;
			case JsonValueKind.True:
			case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach(JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
				break;
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach(JsonProperty p in e.EnumerateObject())
				{
					keys.Add(p.Name);
					list.Add(new JSONObject(p.Value));
				}
				break;
		}
	}

	public int Count { get { return list.Count; } }

	public bool HasField(string name)
	{
		return keys.Contains(name);
	}

	public JSONObject this[string key]
	{
		get { int i = keys.IndexOf(key); return i >= 0 ? list[i] : null; }
	}

	public JSONObject this[int index]
	{
		get { return index >= 0 && index < list.Count ? list[index] : null; }
	}
}
