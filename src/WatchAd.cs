/*
 * Offers a free spin for watching a rewarded ad. Init wires the main button to play the ad when
 * one is available and then close. After that, Update refreshes the title, button text and
 * greyscale at most once per second of estimated server time. The popup shows one of three states:
 * ad loading, ad ready, or a countdown to the next ad.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class WatchAd : Popup
{
	FreeOffer m_freeOffer;
    Text m_titleText;
    Text m_mainBtnText;
    Image m_image;
    /// <summary>
    /// -1 makes the first Update after Init refresh the state.
    /// </summary>
    int m_lastSetStateTime = -1;

    protected override void Awake()
    {
        base.Awake();

        m_titleText = m_canvas.transform.Find("Frame/Text").GetComponent<Text>();
        m_mainBtnText = m_mainButton.transform.Find("Text").GetComponent<Text>();
        m_image = m_canvas.transform.Find("Frame/Image").GetComponent<Image>();
        // Added at runtime; SetState enables it whenever the offer is unavailable.
        m_image.gameObject.AddComponent<GrayScale>();
    }

    public void Init(FreeOffer freeOffer)
    {
        m_freeOffer = freeOffer;

        AddOnMainBtnClick(() =>
        {
            if (m_freeOffer.IsAvailable())
                m_freeOffer.PlayAd();
            
            ClickCloseBtn();
        });
        SetState();
    }

    void Update()
    {
		// Update does nothing before Init has supplied an offer.
		if (m_freeOffer == null)
			return;

        if (GameState.Instance.EstimatedServerTime - m_lastSetStateTime >= 1)
            SetState();
    }

    void SetState()
    {
        m_lastSetStateTime = GameState.Instance.EstimatedServerTime;
        m_image.GetComponent<GrayScale>().enabled = !m_freeOffer.IsAvailable();

        // Checked first, so an offer that is available but still waiting shows the loading text
        // rather than the watch prompt.
        if (m_freeOffer.IsAvailableButWaitingForHeyzap())
        {
            m_titleText.text = Localize.Get("loading_ad");
            m_mainBtnText.text = Localize.Get("close");
            m_titleText.transform.localScale = new Vector3(110, 110, 1);
        }
        else if (m_freeOffer.IsAvailable())
        {
            m_titleText.text = Localize.Get("get_a_free_spin");
            m_mainBtnText.text = Localize.Get("watch");
            m_titleText.transform.localScale = new Vector3(110, 110, 1);
        }
        else
        {
            m_mainBtnText.text = Localize.Get("close");
			// The countdown is the stored next-watch time for this offer's product minus the
			// estimated server time.
			m_titleText.text = string.Format(Localize.Get("new_ad_in_x"), Utils.FormatTimerText(UserState.CurrentPlayer.canWatchRewardedVideoTimes[m_freeOffer.ProductID()] - GameState.Instance.EstimatedServerTime));
            m_titleText.transform.localScale = new Vector3(100, 100, 1);
        }
    }
}
