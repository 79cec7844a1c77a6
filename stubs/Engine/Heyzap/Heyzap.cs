// Stand-in for the Heyzap ads SDK (Heyzap): rewarded video ads
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static void Start(string publisherId, int options)
		{
			Debug.Log("[Heyzap] Start " + publisherId);
		}
	}

	/// <summary>
	/// An ad becomes available on the frame after a fetch; showing it reports
	/// "incentivized_result_complete" (or "incentivized_result_incomplete" while a test has the
	/// player skip ads) on a later frame and uses it up until the next fetch.
	/// </summary>
	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		const string DefaultTag = "default";

		static bool available;
		static bool skip;
		static AdDisplayListener displayListener;

		static HZIncentivizedAd()
		{
			PlayerLoop.Resetting += () => {
				available = false;
				skip = false;
				displayListener = null;
			};
		}

		public static void Fetch()
		{
			Debug.Log("[Heyzap] Fetch");
			PlayerLoop.RunOnMainThread(() => available = true);
		}

		public static bool IsAvailable()
		{
			return available;
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			displayListener = listener;
		}

		/// <summary>Stand-in only, for tests: true makes the player skip each ad shown.</summary>
		public static void SkipForTests(bool skip)
		{
			HZIncentivizedAd.skip = skip;
		}

		public static void Show()
		{
			string state = !available ? "failed" : skip ? "incentivized_result_incomplete" : "incentivized_result_complete";
			available = false;
			Debug.Log("[Heyzap] Show: " + state);
			PlayerLoop.RunOnMainThread(() => {
				if (displayListener != null) {
					displayListener(state, DefaultTag);
				}
			});
		}
	}
}
