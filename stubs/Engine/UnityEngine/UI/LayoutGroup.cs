// Stand-in for Unity UI's LayoutGroup, HorizontalLayoutGroup and LayoutUtility (UnityEngine.UI)
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] private RectOffset m_Padding = new RectOffset();

		public RectOffset padding {
			get { return m_Padding; }
		}
	}

	public class HorizontalLayoutGroup : LayoutGroup
	{
	}

	public static class LayoutUtility
	{
		// The preferred width the object's layout elements ask for: a Text's estimated width, else 0.
		public static float GetPreferredWidth(RectTransform rect)
		{
			Text text = rect.GetComponent<Text>();
			if (text == null || !text.enabled) {
				return 0f;
			}
			return new TextGenerator().GetPreferredWidth(text.text, text.GetGenerationSettings(Vector2.zero));
		}
	}
}
