// Stand-in for UnityEngine's RectTransform (Unity engine): a Transform with a rectangle size for UI
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		internal RectTransform() { }

		Vector2 ParentSize
		{
			get
			{
				RectTransform p = m_Parent as RectTransform;
				return p != null ? p.rect.size : Vector2.zero;
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize;
				float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x;
				float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 ps = ParentSize;
			if (axis == Axis.Horizontal)
				sizeDelta = new Vector2(size - (anchorMax.x - anchorMin.x) * ps.x, sizeDelta.y);
			else
				sizeDelta = new Vector2(sizeDelta.x, size - (anchorMax.y - anchorMin.y) * ps.y);
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			RectTransform r = other as RectTransform;
			if (r == null)
				return;
			anchorMin = r.anchorMin;
			anchorMax = r.anchorMax;
			pivot = r.pivot;
			sizeDelta = r.sizeDelta;
		}
	}
}
