// Stand-in for DOTween (DG.Tweening), tweening library: UI (Graphic, Image, Text) shortcuts
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		private static Tweener ColorTween(Graphic target, Color endValue, float duration)
		{
			Tweener tween = DOTween.To(() => target.color, value => target.color = value, endValue, duration);
			tween.target = target;
			return tween;
		}

		private static Tweener FadeTween(Graphic target, float endValue, float duration)
		{
			Tweener tween = DOTween.To(() => target.color.a, value => { Color c = target.color; c.a = value; target.color = c; }, endValue, duration);
			tween.target = target;
			return tween;
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			return ColorTween(target, endValue, duration);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return FadeTween(target, endValue, duration);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return FadeTween(target, endValue, duration);
		}

		public static Tweener DOFade(this Text target, float endValue, float duration)
		{
			return FadeTween(target, endValue, duration);
		}
	}
}
