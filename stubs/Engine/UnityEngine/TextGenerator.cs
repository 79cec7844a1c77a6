// Stand-in for Unity's TextGenerator and TextGenerationSettings (text measuring)
namespace UnityEngine
{
	public struct TextGenerationSettings
	{
		public int fontSize;
		public Vector2 generationExtents;
	}

	public class TextGenerator
	{
		// An estimate: each character is half the font size wide.
		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			return (str ?? "").Length * settings.fontSize * 0.5f;
		}
	}
}
