// Stand-in for TextMesh Pro's text components (TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public abstract class TMP_Text : MaskableGraphic
	{
		private string m_text = "";

		public virtual string text {
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public float fontSize { get; set; } = 36f;

		public virtual TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
	}

	// The UI (canvas) text.
	public class TextMeshProUGUI : TMP_Text
	{
	}

	// The 3D (mesh renderer) text.
	public class TextMeshPro : TMP_Text
	{
	}
}
