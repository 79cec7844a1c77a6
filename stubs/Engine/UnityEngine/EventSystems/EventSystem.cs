// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the current one and its selected object
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_current;

		private GameObject m_currentSelected;

		public static EventSystem current {
			get { return s_current != null ? s_current : null; }
			set { s_current = value; }
		}

		public GameObject currentSelectedGameObject {
			get { return m_currentSelected; }
		}

		// Called by the input stand-in (the player's clicks) as Unity's input module does on a press.
		public void SetSelectedGameObject(GameObject selected)
		{
			m_currentSelected = selected;
		}

		protected virtual void OnEnable()
		{
			if (s_current == null) {
				s_current = this;
			}
		}

		protected virtual void OnDisable()
		{
			if (s_current == this) {
				s_current = null;
			}
		}
	}
}
