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

		public RectTransform content {
			get { return m_Content; }
			set { m_Content = value; }
		}

		/// <summary>
		/// The stub itself never raises this event.
		/// </summary>
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
	}
}
