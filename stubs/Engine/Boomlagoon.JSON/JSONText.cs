// Stand-in for Boomlagoon JSON (Boomlagoon.JSON), JSON text reader and writer
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON
{
	/// <summary>Reads JSON text into values and writes values back as compact JSON.</summary>
	internal static class JSONText
	{
		/// <summary>The value of the whole text; null when the text is not valid JSON.</summary>
		public static JSONValue Parse(string text)
		{
			if (text == null)
			{
				return null;
			}
			int pos = 0;
			JSONValue value = ReadValue(text, ref pos);
			if (value == null)
			{
				return null;
			}
			SkipWhitespace(text, ref pos);
			return pos == text.Length ? value : null;
		}

		private static void SkipWhitespace(string text, ref int pos)
		{
			while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r'))
			{
				pos++;
			}
		}

		private static bool ReadLiteral(string text, ref int pos, string literal)
		{
			if (string.CompareOrdinal(text, pos, literal, 0, literal.Length) != 0)
			{
				return false;
			}
			pos += literal.Length;
			return true;
		}

		private static JSONValue ReadValue(string text, ref int pos)
		{
			SkipWhitespace(text, ref pos);
			if (pos >= text.Length)
			{
				return null;
			}
			char c = text[pos];
			switch (c)
			{
			case '{':
				JSONObject obj = ReadObject(text, ref pos);
				return obj != null ? new JSONValue(obj) : null;
			case '[':
				JSONArray array = ReadArray(text, ref pos);
				return array != null ? new JSONValue(array) : null;
			case '"':
				string str = ReadString(text, ref pos);
				return str != null ? new JSONValue(str) : null;
			case 't':
				return ReadLiteral(text, ref pos, "true") ? new JSONValue(true) : null;
			case 'f':
				return ReadLiteral(text, ref pos, "false") ? new JSONValue(false) : null;
			case 'n':
				return ReadLiteral(text, ref pos, "null") ? new JSONValue(JSONValueType.Null) : null;
			default:
				if (c == '-' || (c >= '0' && c <= '9'))
				{
					return ReadNumber(text, ref pos);
				}
				return null;
			}
		}

		private static JSONObject ReadObject(string text, ref int pos)
		{
			JSONObject obj = new JSONObject();
			pos++;
			SkipWhitespace(text, ref pos);
			if (pos < text.Length && text[pos] == '}')
			{
				pos++;
				return obj;
			}
			while (true)
			{
				SkipWhitespace(text, ref pos);
				if (pos >= text.Length || text[pos] != '"')
				{
					return null;
				}
				string key = ReadString(text, ref pos);
				if (key == null)
				{
					return null;
				}
				SkipWhitespace(text, ref pos);
				if (pos >= text.Length || text[pos] != ':')
				{
					return null;
				}
				pos++;
				JSONValue value = ReadValue(text, ref pos);
				if (value == null)
				{
					return null;
				}
				obj[key] = value;
				SkipWhitespace(text, ref pos);
				if (pos >= text.Length)
				{
					return null;
				}
				if (text[pos] == ',')
				{
					pos++;
					continue;
				}
				if (text[pos] == '}')
				{
					pos++;
					return obj;
				}
				return null;
			}
		}

		private static JSONArray ReadArray(string text, ref int pos)
		{
			JSONArray array = new JSONArray();
			pos++;
			SkipWhitespace(text, ref pos);
			if (pos < text.Length && text[pos] == ']')
			{
				pos++;
				return array;
			}
			while (true)
			{
				JSONValue value = ReadValue(text, ref pos);
				if (value == null)
				{
					return null;
				}
				array.Add(value);
				SkipWhitespace(text, ref pos);
				if (pos >= text.Length)
				{
					return null;
				}
				if (text[pos] == ',')
				{
					pos++;
					continue;
				}
				if (text[pos] == ']')
				{
					pos++;
					return array;
				}
				return null;
			}
		}

		private static string ReadString(string text, ref int pos)
		{
			StringBuilder builder = new StringBuilder();
			pos++;
			while (pos < text.Length)
			{
				char c = text[pos++];
				if (c == '"')
				{
					return builder.ToString();
				}
				if (c != '\\')
				{
					builder.Append(c);
					continue;
				}
				if (pos >= text.Length)
				{
					return null;
				}
				char escape = text[pos++];
				switch (escape)
				{
				case '"': builder.Append('"'); break;
				case '\\': builder.Append('\\'); break;
				case '/': builder.Append('/'); break;
				case 'b': builder.Append('\b'); break;
				case 'f': builder.Append('\f'); break;
				case 'n': builder.Append('\n'); break;
				case 'r': builder.Append('\r'); break;
				case 't': builder.Append('\t'); break;
				case 'u':
					int code;
					if (pos + 4 > text.Length || !int.TryParse(text.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
					{
						return null;
					}
					builder.Append((char)code);
					pos += 4;
					break;
				default:
					return null;
				}
			}
			return null;
		}

		private static JSONValue ReadNumber(string text, ref int pos)
		{
			int start = pos;
			while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
			{
				pos++;
			}
			double number;
			if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return null;
			}
			return new JSONValue(number);
		}

		public static void Write(JSONValue value, StringBuilder builder)
		{
			if (value == null)
			{
				builder.Append("null");
				return;
			}
			switch (value.Type)
			{
			case JSONValueType.String:
				WriteString(value.Str, builder);
				break;
			case JSONValueType.Number:
				WriteNumber(value.Number, builder);
				break;
			case JSONValueType.Boolean:
				builder.Append(value.Boolean ? "true" : "false");
				break;
			case JSONValueType.Object:
				builder.Append('{');
				bool first = true;
				foreach (KeyValuePair<string, JSONValue> pair in value.Obj)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					WriteString(pair.Key, builder);
					builder.Append(':');
					Write(pair.Value, builder);
				}
				builder.Append('}');
				break;
			case JSONValueType.Array:
				builder.Append('[');
				for (int i = 0; i < value.Array.Length; i++)
				{
					if (i > 0)
					{
						builder.Append(',');
					}
					Write(value.Array[i], builder);
				}
				builder.Append(']');
				break;
			default:
				builder.Append("null");
				break;
			}
		}

		/// <summary>Whole numbers are written without a fraction ("5", not "5.0").</summary>
		private static void WriteNumber(double number, StringBuilder builder)
		{
			if (number == Math.Floor(number) && Math.Abs(number) < 1e15)
			{
				builder.Append(((long)number).ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				builder.Append(number.ToString("R", CultureInfo.InvariantCulture));
			}
		}

		private static void WriteString(string str, StringBuilder builder)
		{
			builder.Append('"');
			foreach (char c in str)
			{
				switch (c)
				{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				default:
					if (c < ' ')
					{
						builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					}
					else
					{
						builder.Append(c);
					}
					break;
				}
			}
			builder.Append('"');
		}
	}
}
