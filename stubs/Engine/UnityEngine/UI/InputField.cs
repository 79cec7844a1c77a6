// Stand-in for Unity UI's InputField (UnityEngine.UI)
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] private string m_Text = "";

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public string text {
			get { return m_Text; }
			// No character limit or validation, unlike Unity.
			set {
				value = value ?? "";
				if (m_Text == value) {
					return;
				}
				m_Text = value;
				onValueChanged.Invoke(m_Text);
			}
		}
	}
}
