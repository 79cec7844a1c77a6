// Stand-in for DOTween (DG.Tweening), tweening library: tweens, tweeners and sequences
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>The curves the project names. Every ease runs linear here.</summary>
	public enum Ease
	{
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InCubic,
		OutCubic,
		InOutQuint,
		InExpo,
		OutExpo,
		OutCirc,
		InBack,
		OutBack,
		OutElastic
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	public enum UpdateType
	{
		Normal
	}

	public enum RotateMode
	{
		/// <summary>Takes the shortest way to the end angles (each axis within 180 degrees).</summary>
		Fast,
		/// <summary>Turns by the full difference of the angles.</summary>
		FastBeyond360
	}

	/// <summary>
	/// A tween or sequence. Runs after its delay for duration × loops seconds (loops -1: forever),
	/// advanced each frame by the tween manager, or by its sequence when nested in one.
	/// </summary>
	public abstract class Tween
	{
		internal object target;
		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal bool isRelative;
		internal bool ignoreTimeScale;
		internal TweenCallback onComplete;

		internal bool active = true;
		internal bool playing = true;
		internal bool isSequenced;
		internal bool started;
		internal bool completeFired;
		internal float delayElapsed;
		internal float position;

		/// <summary>Delay plus all loops; what the tween occupies inside a sequence.</summary>
		internal float FullDuration
		{
			get { return delay + duration * (loops < 0 ? 1 : loops); }
		}

		/// <summary>True when the tween was made from a Unity object that has since been destroyed.</summary>
		internal bool TargetDestroyed
		{
			get
			{
				UnityEngine.Object unityTarget = target as UnityEngine.Object;
				return !ReferenceEquals(unityTarget, null) && unityTarget == null;
			}
		}

		/// <summary>Captures the start values, the first time the tween is rendered.</summary>
		internal abstract void Startup();

		/// <summary>Renders position t (0..duration) of loop number `loop`.</summary>
		internal abstract void Apply(int loop, float t);

		/// <summary>
		/// Renders `total` seconds after the delay (over all loops); true once every loop is done.
		/// </summary>
		internal bool Goto(float total)
		{
			position = total;
			int loop;
			float t;
			bool done;
			if (duration <= 0f)
			{
				loop = loops < 0 ? 0 : loops - 1;
				t = 0f;
				done = loops >= 0;
			}
			else
			{
				loop = (int)Math.Floor(total / duration);
				t = total - loop * duration;
				done = false;
				if (loops >= 0 && loop >= loops)
				{
					loop = loops - 1;
					t = duration;
					done = true;
				}
			}
			if (TargetDestroyed)
			{
				return done;
			}
			if (!started)
			{
				started = true;
				Startup();
			}
			Apply(loop, t);
			return done;
		}

		/// <summary>One frame for a tween the manager runs; true when it has just completed.</summary>
		internal bool Advance(float deltaTime)
		{
			if (delayElapsed < delay)
			{
				delayElapsed += deltaTime;
				if (delayElapsed < delay)
				{
					return false;
				}
				deltaTime = delayElapsed - delay;
			}
			return Goto(position + deltaTime);
		}

		/// <summary>Puts what the tween changed back to its start values (only once started).</summary>
		internal virtual void Rewind()
		{
			position = 0f;
			completeFired = false;
			if (started)
			{
				Goto(0f);
			}
		}

		internal static void Invoke(TweenCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			try
			{
				callback();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
			}
		}
	}

	/// <summary>A tween of one value from its start to an end value.</summary>
	public abstract class Tweener : Tween
	{
	}

	/// <summary>
	/// Tweens a value of type T through a getter and setter; `difference` gives end - start and
	/// `offset` gives start + change × fraction.
	/// </summary>
	internal sealed class TweenerCore<T> : Tweener
	{
		private readonly DOGetter<T> getter;
		private readonly DOSetter<T> setter;
		private readonly T endValue;
		private readonly Func<T, T, T> difference;
		private readonly Func<T, T, float, T> offset;
		private T startValue;
		private T changeValue;

		public TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, T> difference, Func<T, T, float, T> offset)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.difference = difference;
			this.offset = offset;
			TweenManager.Add(this);
		}

		internal override void Startup()
		{
			startValue = getter();
			changeValue = isRelative ? endValue : difference(endValue, startValue);
		}

		internal override void Apply(int loop, float t)
		{
			float fraction = duration > 0f ? t / duration : 1f;
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				fraction = 1f - fraction;
			}
			else if (loopType == LoopType.Incremental)
			{
				fraction += loop;
			}
			setter(offset(startValue, changeValue, fraction));
		}
	}

	/// <summary>
	/// Tweens and callbacks placed on a timeline. Nested tweens start (capture their start values)
	/// when the sequence first reaches them; callbacks run when the sequence passes them forwards.
	/// </summary>
	public sealed class Sequence : Tween
	{
		private struct Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
		}

		private readonly List<Item> items = new List<Item>();
		private int lastLoop = -1;
		private float lastRendered;

		internal Sequence()
		{
			TweenManager.Add(this);
		}

		internal void Place(float at, Tween tween)
		{
			TweenManager.Remove(tween);
			tween.isSequenced = true;
			if (tween.loops < 0)
			{
				tween.loops = 1;
			}
			items.Add(new Item { at = at, tween = tween });
			duration = Math.Max(duration, at + tween.FullDuration);
		}

		internal void PlaceCallback(float at, TweenCallback callback)
		{
			items.Add(new Item { at = at, callback = callback });
			duration = Math.Max(duration, at);
		}

		internal override void Startup()
		{
		}

		internal override void Apply(int loop, float t)
		{
			float p = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - t : t;
			float previous = loop == lastLoop ? lastRendered : -1f;
			lastLoop = loop;
			lastRendered = p;
			for (int i = 0; i < items.Count; i++)
			{
				Item item = items[i];
				if (item.tween != null)
				{
					GotoNested(item.tween, Math.Min(p - item.at, item.tween.FullDuration));
				}
				else if (previous < item.at && item.at <= p)
				{
					Invoke(item.callback);
				}
			}
		}

		private static void GotoNested(Tween tween, float local)
		{
			float afterDelay = local - tween.delay;
			if (afterDelay < 0f)
			{
				if (!tween.started)
				{
					return;
				}
				afterDelay = 0f;
			}
			bool done = tween.Goto(afterDelay);
			if (done && !tween.completeFired)
			{
				tween.completeFired = true;
				Invoke(tween.onComplete);
			}
			else if (!done)
			{
				tween.completeFired = false;
			}
		}

		internal override void Rewind()
		{
			position = 0f;
			completeFired = false;
			lastLoop = -1;
			for (int i = items.Count - 1; i >= 0; i--)
			{
				if (items[i].tween != null)
				{
					items[i].tween.Rewind();
				}
			}
		}
	}
}
