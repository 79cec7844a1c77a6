// Stand-in for Boomlagoon JSON (Boomlagoon.JSON), JSON array
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON
{
	public class JSONArray : IEnumerable<JSONValue>
	{
		private readonly List<JSONValue> values = new List<JSONValue>();

		public JSONArray()
		{
		}

		public void Add(JSONValue value)
		{
			values.Add(value);
		}

		public int Length
		{
			get { return values.Count; }
		}

		public JSONValue this[int index]
		{
			// This indexer only reads, whereas Boomlagoon's indexer can also replace an element.
			get { return values[index]; }
		}

		/// <summary>Every element's number as an int.</summary>
		public int[] ToIntArray()
		{
			int[] result = new int[values.Count];
			for (int i = 0; i < values.Count; i++)
			{
				result[i] = values[i].Int;
			}
			return result;
		}

		public IEnumerator<JSONValue> GetEnumerator()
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
