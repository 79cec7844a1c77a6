// Stand-in for the Spine runtime's AnimationState and TrackEntry (namespace Spine; pre-3.5 events)
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		internal string animationName;
		internal bool loop;
		// Seconds after the previous entry on the track started that this one starts.
		internal float delay;
		internal float time;
		internal TrackEntry next;

		public event AnimationState.CompleteDelegate Complete;

		internal void OnComplete(AnimationState state, int trackIndex, int loopCount)
		{
			if (Complete != null) {
				Complete(state, trackIndex, loopCount);
			}
		}
	}

	// Tracks of animations; every animation lasts AnimationDuration. Advanced by Update.
	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public const float AnimationDuration = 1f;

		private readonly List<TrackEntry> m_tracks = new List<TrackEntry>();

		// Replaces the track's current and queued animations.
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = new TrackEntry { animationName = animationName, loop = loop };
			SetCurrent(trackIndex, entry);
			return entry;
		}

		// Queues an animation after the track's last one. delay <= 0: it starts when the previous one
		// ends plus delay; > 0: delay seconds after the previous one starts.
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = new TrackEntry { animationName = animationName, loop = loop };
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) {
				entry.delay = delay;
				SetCurrent(trackIndex, entry);
				entry.time = -System.Math.Max(delay, 0f);
				return entry;
			}
			while (last.next != null) {
				last = last.next;
			}
			entry.delay = delay <= 0f ? delay + AnimationDuration : delay;
			last.next = entry;
			return entry;
		}

		internal TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < m_tracks.Count ? m_tracks[trackIndex] : null;
		}

		public void Update(float delta)
		{
			for (int i = 0; i < m_tracks.Count; i++) {
				TrackEntry current = m_tracks[i];
				if (current == null) {
					continue;
				}
				float lastTime = current.time;
				current.time += delta;
				while (current != null) {
					FireCompletes(i, current, lastTime);
					if (m_tracks[i] != current) {
						break;   // a Complete handler set another animation
					}
					TrackEntry next = current.next;
					if (next == null || current.time < next.delay) {
						break;
					}
					next.time = current.time - next.delay;
					m_tracks[i] = next;
					current = next;
					lastTime = 0f;
				}
			}
		}

		private void FireCompletes(int trackIndex, TrackEntry entry, float lastTime)
		{
			int before = (int)(System.Math.Max(lastTime, 0f) / AnimationDuration);
			int after = (int)(System.Math.Max(entry.time, 0f) / AnimationDuration);
			if (!entry.loop) {
				after = System.Math.Min(after, 1);
			}
			for (int count = before + 1; count <= after; count++) {
				entry.OnComplete(this, trackIndex, count);
				if (GetCurrent(trackIndex) != entry) {
					return;
				}
			}
		}

		private void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (m_tracks.Count <= trackIndex) {
				m_tracks.Add(null);
			}
			m_tracks[trackIndex] = entry;
		}

		internal string CurrentAnimationName(int trackIndex)
		{
			TrackEntry entry = GetCurrent(trackIndex);
			return entry != null ? entry.animationName : null;
		}
	}
}
