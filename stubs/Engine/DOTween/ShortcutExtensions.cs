// Stand-in for DOTween (DG.Tweening), tweening library: Transform and Component shortcuts
using System;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>Tweens made from a Transform have that Transform as their target.</summary>
	public static class ShortcutExtensions
	{
		private static Tweener Make(Transform target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, bool snapping)
		{
			Tweener tween = DOTween.To(getter, snapping ? (float value) => setter((float)Math.Round(value)) : setter, endValue, duration);
			tween.target = target;
			return tween;
		}

		private static Tweener Make(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping, Func<Vector3, Vector3, Vector3> difference)
		{
			DOSetter<Vector3> set = setter;
			if (snapping)
			{
				set = value => setter(new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z)));
			}
			Tweener tween = new TweenerCore<Vector3>(getter, set, endValue, duration, difference, TweenValues.Offset);
			tween.target = target;
			return tween;
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.position, value => target.position = value, endValue, duration, snapping, TweenValues.Difference);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.position.x, value => { Vector3 p = target.position; p.x = value; target.position = p; }, endValue, duration, snapping);
		}

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.position.z, value => { Vector3 p = target.position; p.z = value; target.position = p; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.localPosition, value => target.localPosition = value, endValue, duration, snapping, TweenValues.Difference);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.localPosition.x, value => { Vector3 p = target.localPosition; p.x = value; target.localPosition = p; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.localPosition.y, value => { Vector3 p = target.localPosition; p.y = value; target.localPosition = p; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.localPosition.z, value => { Vector3 p = target.localPosition; p.z = value; target.localPosition = p; }, endValue, duration, snapping);
		}

		/// <summary>Tweens the euler angles; RotateMode.Fast turns the shortest way unless relative.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Make(target, () => target.eulerAngles, value => target.eulerAngles = value, endValue, duration, false, Angles(mode));
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Make(target, () => target.localEulerAngles, value => target.localEulerAngles = value, endValue, duration, false, Angles(mode));
		}

		private static Func<Vector3, Vector3, Vector3> Angles(RotateMode mode)
		{
			// Only Fast gets special handling, so WorldAxisAdd and LocalAxisAdd fall to the plain
			// difference and this stub turns to endValue as absolute angles, where DOTween adds
			// endValue to the current rotation in those modes.
			return mode == RotateMode.Fast ? TweenValues.ShortestAngles : TweenValues.Difference;
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.localScale, value => target.localScale = value, endValue, duration, false, TweenValues.Difference);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		/// <summary>Kills the tweens made from this component (completing them first when `complete`); answers how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			// Tweens are matched by target alone, while DOTween's DOKill also kills tweens whose
			// id is this component.
			return TweenManager.Kill(tween => ReferenceEquals(tween.target, target), complete);
		}
	}
}
