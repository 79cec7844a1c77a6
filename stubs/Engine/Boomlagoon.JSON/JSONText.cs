// Stand-in for Boomlagoon JSON (Boomlagoon.JSON), JSON text reader and writer
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	/// <summary>Reads JSON text into values and writes values back as compact JSON, through System.Text.Json.</summary>
	internal static class JSONText
	{
		/// <summary>The value of the whole text; null when the text is not valid JSON.</summary>
		public static JSONValue Parse(string text)
		{
			if (text == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(text))
				{
					return ToValue(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static JSONValue ToValue(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				JSONObject obj = new JSONObject();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					obj[property.Name] = ToValue(property.Value);
				}
				return new JSONValue(obj);
			case JsonValueKind.Array:
				JSONArray array = new JSONArray();
				foreach (JsonElement item in element.EnumerateArray())
				{
					array.Add(ToValue(item));
				}
				return new JSONValue(array);
			case JsonValueKind.String:
				return new JSONValue(element.GetString());
			case JsonValueKind.Number:
				return new JSONValue(element.GetDouble());
			case JsonValueKind.True:
				return new JSONValue(true);
			case JsonValueKind.False:
				return new JSONValue(false);
			default:
				return new JSONValue(JSONValueType.Null);
			}
		}

		/// <summary>Whole numbers are written without a fraction ("5", not "5.0").</summary>
		public static void Write(JSONValue value, StringBuilder builder)
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				WriteValue(writer, value);
			}
			builder.Append(Encoding.UTF8.GetString(stream.ToArray()));
		}

		private static void WriteValue(Utf8JsonWriter writer, JSONValue value)
		{
			switch (value == null ? JSONValueType.Null : value.Type)
			{
			case JSONValueType.String:
				writer.WriteStringValue(value.Str);
				break;
			case JSONValueType.Number:
				writer.WriteNumberValue(value.Number);
				break;
			case JSONValueType.Boolean:
				writer.WriteBooleanValue(value.Boolean);
				break;
			case JSONValueType.Object:
				writer.WriteStartObject();
				foreach (KeyValuePair<string, JSONValue> pair in value.Obj)
				{
					writer.WritePropertyName(pair.Key);
					WriteValue(writer, pair.Value);
				}
				writer.WriteEndObject();
				break;
			case JSONValueType.Array:
				writer.WriteStartArray();
				for (int i = 0; i < value.Array.Length; i++)
				{
					WriteValue(writer, value.Array[i]);
				}
				writer.WriteEndArray();
				break;
			default:
				writer.WriteNullValue();
				break;
			}
		}
	}
}
