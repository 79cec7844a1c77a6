using System;
using UnityEngine;



/// <summary>
/// Texture2D load save.
/// </summary>
public static class Texture2DLoadSave {

	/// <summary>
	/// Save the specified Texture2D tex, using preferences key.
	/// </summary>
	/// <param name="tex">Texture to save</param>
	/// <param name="key">Preferences key to save under.</param>
	/// <remarks>Writes the texture, its dimensions, and current timestamp to preferences</remarks>
	public static void Save(Texture2D tex, string key) {
			// Stores the PNG as Base64 because PlayerPrefs holds only strings, ints and floats.
			byte[] bytes = tex.EncodeToPNG();
			string str = Convert.ToBase64String(bytes);
			PlayerPrefs.SetString(key,  str);
			PlayerPrefs.SetInt(key + "_w", tex.width);
			PlayerPrefs.SetInt(key + "_h", tex.height);
			// ToBinary keeps the DateTimeKind, so FromBinary restores the same local time for the
			// age check.
			PlayerPrefsX.SetLong(key + "_t", DateTime.Now.ToBinary());
	}

	/// <summary>
	///  Loads the given texture from preferences
	/// </summary>
	/// <returns>The texture, null if key not present, may mess up if not a valid save</returns>
	/// <param name="key">Preferences key</param>
	/// <param name="timestamp">Timestamp on save</param>
	/// <remarks>The DateTime timestamp of when saveinvoked is retrievable</remarks>
	public static Texture2D Load(string key, out DateTime timestamp) {
			// If the key is missing, timestamp stays at the FromBinary(0) value.
			timestamp = DateTime.FromBinary(0);
			if (!PlayerPrefs.HasKey(key))
					return null;
			
			string txtData = PlayerPrefs.GetString(key);
			int width = PlayerPrefs.GetInt(key + "_w");
			int height = PlayerPrefs.GetInt(key + "_h");
			timestamp = DateTime.FromBinary(PlayerPrefsX.GetLong(key + "_t"));
			byte[] bytes = Convert.FromBase64String(txtData);
			// The stored size only seeds the texture; LoadImage resizes it to the decoded PNG.
			Texture2D tex = new Texture2D(width, height);
			tex.LoadImage(bytes);
			return tex;
	}


	/// <summary>
	/// Delete the bitmap at the specified key.
	/// </summary>
	/// <param name="key">Preferences key</param>
	/// <remarks>Data at key is erased. Image cannot restored.</remarks>
	public static void Delete(string key) {
			// Only the image key is removed. The size and timestamp entries remain, but Load
			// ignores them once the main key is gone.
			PlayerPrefs.DeleteKey(key);
	}
}
