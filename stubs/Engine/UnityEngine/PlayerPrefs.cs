// Stand-in for UnityEngine's PlayerPrefs (Unity engine): kept in <DataFolder>/PlayerPrefs.json
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object s_Lock = new object();
		static string s_DataFolder = "./PlayerData";
		static bool s_Loaded;
		static Dictionary<string, int> s_Ints = new Dictionary<string, int>();
		static Dictionary<string, string> s_Strings = new Dictionary<string, string>();

		class Store
		{
			public Dictionary<string, int> ints { get; set; }
			public Dictionary<string, string> strings { get; set; }
		}

		// Stand-in only: the folder holding PlayerPrefs.json (re-read on the next access).
		public static string DataFolder
		{
			get { return s_DataFolder; }
			set
			{
				lock (s_Lock)
				{
					s_DataFolder = value;
					s_Loaded = false;
				}
			}
		}

		static string FilePath { get { return Path.Combine(s_DataFolder, "PlayerPrefs.json"); } }

		internal static void Reload()
		{
			lock (s_Lock)
				s_Loaded = false;
		}

		static void EnsureLoaded()
		{
			if (s_Loaded)
				return;
			s_Loaded = true;
			s_Ints = new Dictionary<string, int>();
			s_Strings = new Dictionary<string, string>();
			if (!File.Exists(FilePath))
				return;
			Store store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath));
			if (store == null)
				return;
			if (store.ints != null)
				s_Ints = store.ints;
			if (store.strings != null)
				s_Strings = store.strings;
		}

		static void Write()
		{
			Directory.CreateDirectory(s_DataFolder);
			Store store = new Store { ints = s_Ints, strings = s_Strings };
			File.WriteAllText(FilePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
		}

		static void Remove(string key)
		{
			s_Ints.Remove(key);
			s_Strings.Remove(key);
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				int v;
				return s_Ints.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				string v;
				return s_Strings.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				Remove(key);
				s_Ints[key] = value;
				Write();
			}
		}

		public static void SetString(string key, string value)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				Remove(key);
				s_Strings[key] = value ?? "";
				Write();
			}
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				return s_Ints.ContainsKey(key) || s_Strings.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				Remove(key);
				Write();
			}
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				s_Ints.Clear();
				s_Strings.Clear();
				Write();
			}
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				Write();
			}
		}
	}
}
