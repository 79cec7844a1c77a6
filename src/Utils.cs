using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class Utils
{
	/// <summary>
	/// Tweens running on each Text by TweenText, so a new target replaces the old tween.
	/// </summary>
	private static Dictionary<Text, Tweener> textTweens = new Dictionary<Text, Tweener>();

	/// <summary>
	/// Calls action once after the given seconds of scaled game time. The call lives on a new
	/// child of parent carrying a DelayedCall component: destroying that child (or parent) cancels
	/// it. Returns the child.
	/// </summary>
	public static GameObject DelayedCall(Transform parent, float seconds, Action action)
	{
		GameObject holder = new GameObject("DelayedCall");
		holder.transform.SetParent(parent, false);
		global::DelayedCall call = holder.AddComponent<global::DelayedCall>();
		call.fireTime = Time.time + seconds;
		call.action = action;
		return holder;
	}

	public static void Destroy(GameObject gameObject)
	{
		Destroy(gameObject, 0f);
	}

	public static void Destroy(GameObject gameObject, float delay)
	{
		if (gameObject != null)
			UnityEngine.Object.Destroy(gameObject, delay);
	}

	/// <summary>
	/// Shortens numbers longer than maxDigits with K, M or B, keeping at most maxDigits digits and
	/// at most decimals of them after the point (cut, not rounded): 12345 with (3, 0) gives "12K",
	/// with (3, 1) "12.3K"; 999 with maxDigits 3 stays "999".
	/// </summary>
	public static string NumberToShortString(int number, int maxDigits = 3, int decimals = 1)
	{
		long value = Math.Abs((long)number);
		string sign = number < 0 ? "-" : string.Empty;
		if (value.ToString().Length <= Math.Max(maxDigits, 1))
			return sign + value;

		string[] suffixes = { "K", "M", "B" };
		int suffix = -1;
		double shortValue = value;
		while (suffix < suffixes.Length - 1 && ((long)shortValue).ToString().Length > Math.Max(maxDigits, 1))
		{
			shortValue /= 1000.0;
			suffix++;
		}

		int integerDigits = ((long)shortValue).ToString().Length;
		int shownDecimals = Math.Max(0, Math.Min(decimals, maxDigits - integerDigits));
		double scale = Math.Pow(10, shownDecimals);
		double cut = Math.Floor(shortValue * scale) / scale;
		return sign + cut.ToString(shownDecimals == 0 ? "0" : "0." + new string('#', shownDecimals), System.Globalization.CultureInfo.InvariantCulture) + suffixes[suffix];
	}

	/// <summary>
	/// Countdown text with the given number of units, starting at the largest non-zero one of
	/// days, hours, minutes and seconds: 3725 gives "1h 02m 05s", with parts 2 "1h 02m". Negative
	/// times count as 0.
	/// </summary>
	public static string FormatTimerText(int seconds, int parts = 3)
	{
		seconds = Math.Max(0, seconds);
		int[] values = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
		string[] units = { "d", "h", "m", "s" };

		int first = 0;
		while (first < values.Length - 1 && values[first] == 0)
			first++;

		List<string> texts = new List<string>();
		for (int i = first; i < values.Length && texts.Count < Math.Max(parts, 1); i++)
		{
			texts.Add((i == first ? values[i].ToString() : values[i].ToString("00")) + units[i]);
		}
		return string.Join(" ", texts.ToArray());
	}

	/// <summary>
	/// Counts the number shown in text up (or down) to target over duration.
	/// </summary>
	public static void TweenText(Text text, int target, float duration)
	{
		Tweener running;
		if (textTweens.TryGetValue(text, out running))
		{
			running.Kill();
			textTweens.Remove(text);
		}

		int current;
		if (!int.TryParse(text.text, out current))
			current = 0;

		Tweener tween = null;
		tween = DOTween.To(() => current, x =>
		{
			current = x;
			if (text != null)
				text.text = x.ToString();
		}, target, duration).OnComplete(() =>
		{
			Tweener stored;
			if (textTweens.TryGetValue(text, out stored) && stored == tween)
				textTweens.Remove(text);
		});
		textTweens[text] = tween;
	}

	/// <summary>
	/// Activates the object; animated, it grows from nothing to its own scale.
	/// </summary>
	public static void Show(GameObject gameObject, bool animate)
	{
		// Completing a running Hide first restores the object's own scale.
		gameObject.transform.DOKill(true);
		gameObject.SetActive(true);
		if (animate)
		{
			Vector3 scale = gameObject.transform.localScale;
			gameObject.transform.localScale = Vector3.zero;
			gameObject.transform.DOScale(scale, 0.3f).SetEase(Ease.OutBack);
		}
	}

	/// <summary>
	/// Deactivates the object; animated, it shrinks away first and gets its scale back once hidden.
	/// </summary>
	public static void Hide(GameObject gameObject, bool animate)
	{
		gameObject.transform.DOKill(true);
		if (!animate || !gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			return;
		}
		Vector3 scale = gameObject.transform.localScale;
		gameObject.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
		{
			gameObject.SetActive(false);
			gameObject.transform.localScale = scale;
		});
	}
}
