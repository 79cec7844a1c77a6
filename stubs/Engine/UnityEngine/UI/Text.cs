// Stand-in for Unity UI's Text (UnityEngine.UI)
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = "";

		public virtual string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public int fontSize { get; set; } = 14;

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			// Unity also fills font, colour and alignment.
			return new TextGenerationSettings { fontSize = fontSize, generationExtents = extents };
		}
	}
}
