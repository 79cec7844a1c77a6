// Stand-in for the PlayerPrefsX helper (global PlayerPrefsX): bools and longs over UnityEngine.PlayerPrefs
using System.Globalization;
using UnityEngine;

/// <summary>
/// Bools are stored as ints (1/0) under the plain key; longs as their decimal text.
/// </summary>
public static class PlayerPrefsX
{
	public static bool GetBool(string key)
	{
		return PlayerPrefs.GetInt(key) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static long GetLong(string key)
	{
		long value;
		return long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public static void SetLong(string key, long value)
	{
		PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}
}
