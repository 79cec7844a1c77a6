// Stand-in for Unity UI's ScrollRect (UnityEngine.UI)
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;

		private Vector2 m_normalizedPosition = new Vector2(0f, 1f);

		public RectTransform content {
			get { return m_Content; }
			set { m_Content = value; }
		}

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		// (0, 1) is the top left. Setting it scrolls (the content is not moved here) and reports the
		// new position to onValueChanged, as a drag would.
		public Vector2 normalizedPosition {
			get { return m_normalizedPosition; }
			set {
				if (m_normalizedPosition == value) {
					return;
				}
				m_normalizedPosition = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
