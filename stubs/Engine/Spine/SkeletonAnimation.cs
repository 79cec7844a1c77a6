// Stand-in for spine-unity's SkeletonRenderer (namespace Spine.Unity) and SkeletonAnimation (global, as src uses it)
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
	}
}

public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
	[System.NonSerialized] private Spine.AnimationState m_state;

	public Spine.AnimationState state {
		get {
			if (m_state == null) {
				m_state = new Spine.AnimationState();
			}
			return m_state;
		}
	}

	// The animation playing on track 0.
	public string AnimationName {
		get { return state.CurrentAnimationName(0); }
	}

	private void Update()
	{
		state.Update(Time.deltaTime);
	}
}
