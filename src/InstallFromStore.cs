/*
 * Offers a spin reward for installing the app from a mobile store. Show loads the prefab and
 * pushes it onto the popup stack, and Awake fills the localized texts and wires one button per
 * store.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InstallFromStore : Popup {

    private Text m_contentText;
    private Text m_prizeText;
    private Button m_appstoreBtn;
    private Button m_googlePlayBtn;

    public static void Show() {
        GameObject popup = AssetUtils.GetGameObject("UI/Popups/InstallFromStore");
        UIManager.Instance.PushPopupUI(popup);
    }

    protected override void Awake() {
        base.Awake();

        m_contentText = m_canvas.transform.Find("Frame/ContentText").GetComponent<Text>();
        m_prizeText = m_canvas.transform.Find("Frame/PrizeText").GetComponent<Text>();
        m_appstoreBtn = m_canvas.transform.Find("Frame/AppstoreButton").GetComponent<Button>();
        m_googlePlayBtn = m_canvas.transform.Find("Frame/GooglePlayButton").GetComponent<Button>();

        m_contentText.text = Localize.Get("install_from_store_content", m_contentText);
        // The reward shown is the configured amount times the player's maximum spins, for example
        // 2 × 50 gives 100.
        m_prizeText.text = string.Format(Localize.Get("x_free_spins"), GameConfig.Instance.installFromWebReward.amount * UserState.CurrentPlayer.SpinsMax);
        m_appstoreBtn.onClick.AddListener(() => {
            // Opens the tracking link in a new browser tab through page JavaScript, with the link
            // placed inside double quotes.
            Application.ExternalEval(string.Format("window.open(\"{0}\", \"_blank\")", AppsFlyerTracker.GetAppsflyerLinkToIOS()));
        });
        m_googlePlayBtn.onClick.AddListener(() => {
            Application.ExternalEval(string.Format("window.open(\"{0}\", \"_blank\")", AppsFlyerTracker.GetAppsflyerLinkToAndroid()));
        });
    }
}
