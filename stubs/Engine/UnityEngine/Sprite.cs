// Stand-in for Unity's Sprite: a blank placeholder that keeps its name and source texture
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}

		// Stand-in only: the blank sprite that Resources and asset bundles return for a sprite name.
		public static Sprite Placeholder(string name)
		{
			return new Sprite { name = name };
		}
	}
}
