// Stand-in for UnityEngine's Resources (Unity engine): prefab descriptions and text files under <output>/Resources/
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// A prefab: an inactive template; Instantiate builds an active hierarchy from it.
		public static Object Load(string path)
		{
			return LoadPrefab(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		internal static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset))
			{
				foreach (string ext in new[] { ".json", ".txt", ".bytes", ".csv", ".xml" })
				{
					string file = Path.Combine(Root, path + ext);
					if (File.Exists(file))
						return new TextAsset(File.ReadAllText(file)) { name = LastSegment(path) };
				}
				return null;
			}
			if (type == typeof(Sprite))
				return Sprite.Placeholder(LastSegment(path));
			if (type == typeof(RuntimeAnimatorController))
				return new RuntimeAnimatorController { name = LastSegment(path) };
			GameObject prefab = LoadPrefab(path);
			if (prefab == null)
				return null;
			if (type.IsInstanceOfType(prefab))
				return prefab;
			if (typeof(Component).IsAssignableFrom(type))
				return prefab.GetComponent(type);
			return null;
		}

		// Resources/<path>.json holds a JSON array of sprite names.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string file = Path.Combine(Root, path + ".json");
			if (typeof(T) != typeof(Sprite) || !File.Exists(file))
				return new T[0];
			string[] names = JsonSerializer.Deserialize<string[]>(File.ReadAllText(file)) ?? new string[0];
			List<T> list = new List<T>();
			foreach (string n in names)
				list.Add((T)(Object)Sprite.Placeholder(n));
			return list.ToArray();
		}

		// Stand-in only: a prefab description file as an inactive template (asset bundles use this).
		public static GameObject LoadPrefabFile(string fullPath)
		{
			return PrefabLoader.Load(fullPath);
		}

		static GameObject LoadPrefab(string path)
		{
			lock (s_Prefabs)
			{
				GameObject prefab;
				if (s_Prefabs.TryGetValue(path, out prefab) && prefab != null)
					return prefab;
				string file = Path.Combine(Root, path + ".json");
				if (!File.Exists(file))
					return null;
				prefab = PrefabLoader.Load(file);
				s_Prefabs[path] = prefab;
				return prefab;
			}
		}

		internal static void ClearCache()
		{
			lock (s_Prefabs)
				s_Prefabs.Clear();
		}

		static string LastSegment(string path)
		{
			int i = path.LastIndexOf('/');
			return i >= 0 ? path.Substring(i + 1) : path;
		}
	}
}
