// Stand-in for Boomlagoon JSON (Boomlagoon.JSON), JSON object
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON
{
	/// <summary>
	/// A JSON object, keys in insertion order. The typed getters answer the type's default
	/// (null, 0, false) for a missing key or a value of another type.
	/// </summary>
	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		public JSONObject()
		{
		}

		/// <summary>Parses a JSON object; null when the text is not one.</summary>
		public static JSONObject Parse(string jsonString)
		{
			JSONValue value = JSONText.Parse(jsonString);
			return value != null ? value.Obj : null;
		}

		public void Add(string key, JSONValue value)
		{
			values.Add(key, value);
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		public JSONValue this[string key]
		{
			get { return GetValue(key); }
			set { values[key] = value; }
		}

		public JSONValue GetValue(string key)
		{
			JSONValue value;
			values.TryGetValue(key, out value);
			return value;
		}

		public string GetString(string key)
		{
			JSONValue value = GetValue(key);
			return value != null ? value.Str : null;
		}

		public double GetNumber(string key)
		{
			JSONValue value = GetValue(key);
			return value != null ? value.Number : 0;
		}

		public int GetInt(string key)
		{
			return (int)GetNumber(key);
		}

		public float GetFloat(string key)
		{
			return (float)GetNumber(key);
		}

		public bool GetBoolean(string key)
		{
			JSONValue value = GetValue(key);
			return value != null && value.Boolean;
		}

		public JSONObject GetObject(string key)
		{
			JSONValue value = GetValue(key);
			return value != null ? value.Obj : null;
		}

		public JSONArray GetArray(string key)
		{
			JSONValue value = GetValue(key);
			return value != null ? value.Array : null;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			JSONText.Write(new JSONValue(this), builder);
			return builder.ToString();
		}
	}
}
