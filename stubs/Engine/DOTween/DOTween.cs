// Stand-in for DOTween (DG.Tweening), tweening library: the DOTween and DOVirtual entry points and the tween manager
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float>(getter, setter, endValue, duration, TweenValues.Difference, TweenValues.Offset);
		}

		/// <summary>Values in between are rounded to the nearest int.</summary>
		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return new TweenerCore<int>(getter, setter, endValue, duration, (end, start) => end - start, (start, change, fraction) => (int)Math.Round(start + change * (double)fraction));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return new TweenerCore<Color>(getter, setter, endValue, duration, TweenValues.Difference, TweenValues.Offset);
		}

		/// <summary>Kills every tween (completing them first when `complete`); answers how many.</summary>
		public static int KillAll(bool complete = false)
		{
			return TweenManager.Kill(tween => true, complete);
		}

		/// <summary>Whether a running tween (not nested in a sequence) was made from `targetOrId`.</summary>
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			foreach (Tween tween in TweenManager.Active)
			{
				if (tween.active && Equals(tween.target, targetOrId) && (!alsoCheckIfIsPlaying || tween.playing))
				{
					return true;
				}
			}
			return false;
		}
	}

	public static class DOVirtual
	{
		/// <summary>Calls `callback` after `delay` seconds, of real time when `ignoreTimeScale`.</summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			Sequence sequence = DOTween.Sequence();
			sequence.duration = delay;
			sequence.onComplete = callback;
			sequence.ignoreTimeScale = ignoreTimeScale;
			return sequence;
		}
	}

	/// <summary>The arithmetic of the tweened value types.</summary>
	internal static class TweenValues
	{
		public static float Difference(float end, float start) { return end - start; }
		public static float Offset(float start, float change, float fraction) { return start + change * fraction; }
		public static Color Difference(Color end, Color start) { return end - start; }
		public static Color Offset(Color start, Color change, float fraction) { return start + change * fraction; }
		public static Vector3 Difference(Vector3 end, Vector3 start) { return end - start; }
		public static Vector3 Offset(Vector3 start, Vector3 change, float fraction) { return start + change * fraction; }

		/// <summary>End minus start angles, each axis brought within -180..180 (the shortest turn).</summary>
		public static Vector3 ShortestAngles(Vector3 end, Vector3 start)
		{
			return new Vector3(WrapAngle(end.x - start.x), WrapAngle(end.y - start.y), WrapAngle(end.z - start.z));
		}

		private static float WrapAngle(float angle)
		{
			angle %= 360f;
			if (angle > 180f)
			{
				angle -= 360f;
			}
			else if (angle < -180f)
			{
				angle += 360f;
			}
			return angle;
		}
	}

	/// <summary>
	/// Runs the tweens that are not nested in a sequence, each frame after the Updates
	/// (PlayerLoop.AfterUpdate): by Time.deltaTime, or Time.unscaledDeltaTime when set to
	/// ignore the time scale. A tween whose target was destroyed is killed without callbacks;
	/// PlayerLoop.Resetting kills them all.
	/// </summary>
	internal static class TweenManager
	{
		private static readonly List<Tween> active = new List<Tween>();

		static TweenManager()
		{
			PlayerLoop.AfterUpdate += Update;
			PlayerLoop.Resetting += () => Kill(tween => true, false);
		}

		public static IEnumerable<Tween> Active
		{
			get { return active; }
		}

		public static void Add(Tween tween)
		{
			active.Add(tween);
		}

		public static void Remove(Tween tween)
		{
			active.Remove(tween);
		}

		private static void Update()
		{
			foreach (Tween tween in active.ToArray())
			{
				if (!tween.active || !tween.playing)
				{
					continue;
				}
				if (tween.TargetDestroyed)
				{
					KillTween(tween, false);
					continue;
				}
				try
				{
					if (tween.Advance(tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
					{
						Finish(tween);
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("DOTween: an error inside a tween was taken care of and the tween killed: " + e);
					KillTween(tween, false);
				}
			}
		}

		private static void Finish(Tween tween)
		{
			tween.active = false;
			active.Remove(tween);
			Tween.Invoke(tween.onComplete);
		}

		/// <summary>Kills the running tweens that match; with `complete` they first jump to their end.</summary>
		public static int Kill(Predicate<Tween> match, bool complete)
		{
			int count = 0;
			foreach (Tween tween in active.ToArray())
			{
				if (tween.active && match(tween))
				{
					KillTween(tween, complete);
					count++;
				}
			}
			return count;
		}

		public static void KillTween(Tween tween, bool complete)
		{
			if (!tween.active || tween.isSequenced)
			{
				return;
			}
			if (complete && tween.loops >= 0 && !tween.TargetDestroyed)
			{
				tween.delayElapsed = tween.delay;
				tween.Goto(tween.duration * tween.loops);
				Finish(tween);
				return;
			}
			tween.active = false;
			active.Remove(tween);
		}
	}
}
