// Stand-in for Unity UI's Selectable and ColorBlock (UnityEngine.UI)
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock {
			get {
				return new ColorBlock {
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
					pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
					disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
					colorMultiplier = 1f,
					fadeDuration = 0.1f
				};
			}
		}
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

		public Transition transition { get; set; } = Transition.ColorTint;

		// Unity's editor points a new Selectable at the Graphic on its object; prefabs here are not
		// made in the editor, so that Graphic is taken when none was set.
		public Graphic targetGraphic {
			get {
				if (m_TargetGraphic == null) {
					m_TargetGraphic = GetComponent<Graphic>();
				}
				return m_TargetGraphic;
			}
			set { m_TargetGraphic = value; }
		}

		public bool interactable {
			get { return m_Interactable; }
			set {
				if (m_Interactable == value) {
					return;
				}
				m_Interactable = value;
				// Re-enabling always tints Normal here; Unity would restore a highlighted or
				// pressed tint if the pointer still held it.
				DoStateTransition(value ? SelectionState.Normal : SelectionState.Disabled, false);
			}
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			// Unlike Unity, the SpriteSwap and Animation transitions do nothing here.
			if (!gameObject.activeInHierarchy || transition != Transition.ColorTint || targetGraphic == null) {
				return;
			}
			Color color;
			switch (state) {
				case SelectionState.Highlighted: color = colors.highlightedColor; break;
				case SelectionState.Pressed: color = colors.pressedColor; break;
				case SelectionState.Disabled: color = colors.disabledColor; break;
				default: color = colors.normalColor; break;
			}
			targetGraphic.CrossFadeColor(color * colors.colorMultiplier, instant ? 0f : colors.fadeDuration, true, true);
		}
	}
}
