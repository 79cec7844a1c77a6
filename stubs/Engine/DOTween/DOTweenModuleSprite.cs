// Stand-in for DOTween (DG.Tweening), tweening library: SpriteRenderer shortcuts
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTweenModuleSprite
	{
		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			Tweener tween = DOTween.To(() => target.color, value => target.color = value, endValue, duration);
			tween.target = target;
			return tween;
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			Tweener tween = DOTween.To(() => target.color.a, value => { Color c = target.color; c.a = value; target.color = c; }, endValue, duration);
			tween.target = target;
			return tween;
		}
	}
}
