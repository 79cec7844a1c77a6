/*
 * Rate-us prompt. Opening moves the server-side prompt state up by one and pushes the popup onto
 * the stack. The close button reads "never" on the last configured state and "later" otherwise.
 * Rating closes the popup, opens the rating flow and sets the state to -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUs : Popup
{
    void Awake()
    {
        base.Awake();

        AddOnMainBtnClick(Rate);

        if (UserState.CurrentPlayer.RatePopupState == GameConfig.Instance.rateUsPopupBuildingsPurchased.Count - 1)
            m_closeButton.GetComponentInChildren<Text>().text = Localize.Get("never");
        else
            m_closeButton.GetComponentInChildren<Text>().text = Localize.Get("later");
    }

    void Start()
    {
        base.Start();

        Singleton<NetworkManager>.Instance.SetRatePopupState(UserState.CurrentPlayer.RatePopupState + 1);

        UIManager.Instance.PushPopupUI(gameObject);
    }

    void Rate()
    {
        Close();

        UIManager.Instance.RateGame();

        Singleton<NetworkManager>.Instance.SetRatePopupState(-1);
    }
}
