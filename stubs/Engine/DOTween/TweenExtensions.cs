// Stand-in for DOTween (DG.Tweening), tweening library: tween control
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		/// <summary>Stops the tween for good (jumping to its end first when `complete`). Nested tweens are left to their sequence.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			TweenManager.KillTween(t, complete);
		}

		public static bool IsPlaying(this Tween t)
		{
			return t.active && t.playing;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			t.playing = false;
			return t;
		}

		/// <summary>Rewinds to the start and plays again; `changeDelayTo` ≥ 0 sets a new delay.</summary>
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (!t.active)
			{
				return;
			}
			if (changeDelayTo >= 0f)
			{
				t.delay = changeDelayTo;
			}
			t.Rewind();
			t.delayElapsed = includeDelay ? 0f : t.delay;
			t.playing = true;
		}
	}
}
