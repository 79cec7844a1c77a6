// Stand-in for Unity's Animator and RuntimeAnimatorController (states are recorded, not animated)
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	public class Animator : Behaviour
	{
		private string m_state;

		public void Play(string stateName)
		{
			m_state = stateName;
		}

		// Ends playback of a recording; none is recorded here.
		public void StopPlayback()
		{
		}

		// Back to the default state.
		public void Rebind()
		{
			m_state = null;
		}
	}
}
