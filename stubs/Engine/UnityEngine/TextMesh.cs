// Stand-in for Unity's legacy 3D text: TextMesh, Font and TextAnchor
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Font : Object
	{
		public Material material;
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text;
		public Font font;
		public int fontSize;
		public TextAnchor anchor;
		public Color color = Color.white;
	}
}
