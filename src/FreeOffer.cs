using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The wheel's rewarded video offer: its button opens the WatchAd popup for it. The offer is open
/// when the product's cooldown (UserState.canWatchRewardedVideoTimes) has passed; it can be played
/// once Heyzap has an ad loaded. A reward that the server granted for an ad watched before the app
/// closed comes back at initialize and is played when the wheel starts.
/// </summary>
public class FreeOffer : MonoBehaviour
{
	/// <summary>
	/// Video reward product, a key of GameConfig.videoRewardItemConfigs.
	/// </summary>
	public string productID = "free_spins_video";

	private static int initializedRewardAmount;
	private static PrizeType? initializedRewardType;

	public static void SetAnimationFromInitialized(int productAmount, PrizeType productType)
	{
		initializedRewardAmount = productAmount;
		initializedRewardType = productType;
	}

	void Awake()
	{
		GetComponent<Button>().onClick.AddListener(ShowWatchAdPopup);
	}

	void ShowWatchAdPopup()
	{
		GameObject popup = AssetUtils.GetGameObject("UI/Popups/WatchAd");
		popup.name = "WatchAd";
		popup.GetComponent<WatchAd>().Init(this);
		UIManager.Instance.PushPopupUI(popup);
	}

	void Start()
	{
		if (initializedRewardType != null)
		{
			int amount = initializedRewardAmount;
			PrizeType type = initializedRewardType.Value;
			initializedRewardType = null;
			DOVirtual.DelayedCall(1f, () => CommonAnimations.PlayAnimationByPrize(amount, type), false);
		}
	}

	public string ProductID()
	{
		return productID;
	}

	/// <summary>
	/// True when the cooldown is over and an ad is ready.
	/// </summary>
	public bool IsAvailable()
	{
		return IsCooldownOver() && HZIncentivizedAdWrapper.IsAvailable();
	}

	/// <summary>
	/// True when the cooldown is over but no ad has loaded yet.
	/// </summary>
	public bool IsAvailableButWaitingForHeyzap()
	{
		return IsCooldownOver() && !HZIncentivizedAdWrapper.IsAvailable();
	}

	private bool IsCooldownOver()
	{
		var times = UserState.CurrentPlayer.canWatchRewardedVideoTimes;
		return times == null || !times.ContainsKey(productID) || times[productID] < GameState.Instance.EstimatedServerTime;
	}

	/// <summary>
	/// Shows the ad; a completed ad is rewarded by the server and the prize animation played. The
	/// pending reward is kept in PlayerPrefs until the server answers, so a reward earned just
	/// before the app is killed is claimed at the next initialize.
	/// </summary>
	public void PlayAd()
	{
		if (!IsAvailable())
			return;

		UIManager.Instance.ShowOverlayUI(false);
		// The ad takes the focus; coming back from it must not reboot the game.
		AppStateManager.Instance.rebootOnResume = false;

		HZIncentivizedAdWrapper.SetDisplayListener((string adState, string adTag) =>
		{
			if (adState.Equals("incentivized_result_complete"))
			{
				PlayerPrefsX.SetBool("haveAdReward", true);
				PlayerPrefs.SetString("haveAdRewardID", productID);
				PlayerPrefs.SetInt("haveAdRewardTime", GameState.Instance.EstimatedServerTime);

				UIManager.Instance.DisableAutomaticUIUpdates();
				NetworkManager.Instance.GetVideoReward(productID, (NetworkResponse r) =>
				{
					UIManager.Instance.HideModalSpinner();
					PlayerPrefsX.SetBool("haveAdReward", false);
					PlayerPrefs.DeleteKey("haveAdRewardID");
					PlayerPrefs.DeleteKey("haveAdRewardTime");

					if (r.IsSuccessful)
					{
						PrizeType prizeType = (PrizeType)Enum.Parse(typeof(PrizeType), r.ResponseData.GetString("productType"));
						CommonAnimations.PlayAnimationByPrize(r.ResponseData.GetInt("productAmount"), prizeType, OnAdFinished);
					}
					else
					{
						OnAdFinished();
					}
				});

				HZIncentivizedAdWrapper.Fetch();
				AppStateManager.Instance.rebootOnResume = true;
			}
			else if (adState.Equals("incentivized_result_incomplete") || adState.Equals("failed"))
			{
				AppStateManager.Instance.rebootOnResume = true;
				OnAdFinished();
			}
		});

		// The listener is set first; the short delay lets the overlay appear.
		DOVirtual.DelayedCall(0.5f, HZIncentivizedAdWrapper.Show);
	}

	private void OnAdFinished()
	{
		UIManager.Instance.HideOverlayUI();
		UIManager.Instance.EnableAutomaticUIUpdates();
	}
}
