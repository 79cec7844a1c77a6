using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;

/// <summary>
/// Looks up display strings by key in Resources/Localization/strings (a JSON object of key to
/// English text). Texts used as format patterns carry {0}. An unknown key returns the key itself.
/// </summary>
public static class Localize
{
	private static Dictionary<string, string> strings;

	public static string Get(string key)
	{
		if (strings == null)
			Load();

		string value;
		return key != null && strings.TryGetValue(key, out value) ? value : key;
	}

	/// <summary>
	/// Same lookup for a string that goes into target (may be null); the English strings need no
	/// change of the component.
	/// </summary>
	public static string Get(string key, Text target)
	{
		return Get(key);
	}

	/// <summary>
	/// The strings are English, written left to right.
	/// </summary>
	public static bool IsRTL()
	{
		return false;
	}

	private static void Load()
	{
		strings = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>("Localization/strings");
		if (asset == null)
		{
			Debug.LogError("Localization/strings not found");
			return;
		}
		foreach (KeyValuePair<string, JSONValue> pair in JSONObject.Parse(asset.text))
		{
			strings[pair.Key] = pair.Value.Str;
		}
	}
}
