// Stand-in for UnityEngine's LayerMask (Unity engine): layer names of the game's project settings
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers; the game's own layers get the next free numbers as they are first named.
		static readonly System.Collections.Generic.List<string> s_Layers = new System.Collections.Generic.List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI"
		};

		public static int NameToLayer(string layerName)
		{
			lock (s_Layers)
			{
				int i = s_Layers.IndexOf(layerName);
				if (i >= 0)
					return i;
				if (string.IsNullOrEmpty(layerName) || s_Layers.Count >= 32)
					return -1;
				s_Layers.Add(layerName);
				return s_Layers.Count - 1;
			}
		}
	}
}
