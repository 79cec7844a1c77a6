// Stand-in for UnityEngine.AssetBundle: a bundle folder of prefab descriptions
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class AssetBundle
	{
		readonly string folder;

		internal AssetBundle(string folder)
		{
			this.folder = folder;
		}

		/// <summary>GameObjects load from &lt;bundle folder&gt;/&lt;assetPath&gt;.json as templates; a missing file gives null.</summary>
		public T LoadAsset<T>(string assetPath) where T : Object
		{
			string path = Path.Combine(folder, assetPath + ".json");
			if (typeof(T) != typeof(GameObject) || !File.Exists(path)) {
				return null;
			}
			return Resources.LoadPrefabFile(path) as T;
		}

		/// <summary>Blank sprites named by the JSON list &lt;bundle folder&gt;/&lt;assetPath&gt;.json; none if it is missing.</summary>
		public T[] LoadAssetWithSubAssets<T>(string assetPath) where T : Object
		{
			string path = Path.Combine(folder, assetPath + ".json");
			List<T> assets = new List<T>();
			if (typeof(T) == typeof(Sprite) && File.Exists(path)) {
				foreach (string name in JsonSerializer.Deserialize<string[]>(File.ReadAllText(path))) {
					assets.Add(Sprite.Placeholder(name) as T);
				}
			}
			return assets.ToArray();
		}
	}
}
