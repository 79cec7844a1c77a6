// Stand-in for Unity UI's Graphic, MaskableGraphic and VertexHelper (UnityEngine.UI)
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;

		// The tint a Selectable's transition gives (the canvas renderer's colour in Unity); it
		// multiplies with `color` when drawn, so `color` itself is left unchanged.
		private Color m_crossFadeColor = Color.white;

		public virtual Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}

		public RectTransform rectTransform {
			get { return transform as RectTransform; }
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			// Applied at once: nothing is drawn, so the fade's duration shows nowhere.
			m_crossFadeColor = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, m_crossFadeColor.a);
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			// The default mesh: one quad over the rect.
			vh.Clear();
			for (int i = 0; i < 4; i++) {
				vh.AddVert();
			}
		}

		// Unity rebuilds the mesh when the graphic is enabled.
		protected virtual void OnEnable()
		{
			OnPopulateMesh(new VertexHelper());
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class VertexHelper
	{
		private int m_vertCount;

		public void Clear()
		{
			m_vertCount = 0;
		}

		internal void AddVert()
		{
			m_vertCount++;
		}
	}
}
