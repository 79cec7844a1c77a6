/*
 * Asks the player to like the game's Facebook page. Start raises the stored like-popup state by
 * one and pushes itself as a popup. Like closes it, opens the page, and a second later reports
 * state -1, playing a prize animation only when the server says a reward was granted.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LikeUs : Popup {
    void Awake () {
        base.Awake();
        AddOnMainBtnClick(Like);
        m_canvas.transform.Find("Frame/Text").GetComponent<Text>().text = string.Format(Localize.Get("like_us_content"), GameConfig.Instance.likeUsReward.amount * UserState.CurrentPlayer.SpinsMax);
    }

    private void Start() {
        base.Start();
        Singleton<NetworkManager>.Instance.SetLikePopupState(UserState.CurrentPlayer.LikePopupState + 1);
        UIManager.Instance.PushPopupUI(gameObject);
    }

    private void Like() {
        Close();
        UIManager.Instance.OpenFacebookPage();
        // The final true makes the one-second delay ignore time scale.
        DOVirtual.DelayedCall(1f, () => {
            Singleton<NetworkManager>.Instance.SetLikePopupState(-1, delegate(NetworkResponse r) {
                if (r.IsSuccessful && r.ResponseData.GetBoolean("gotReward")) {
                    int amount = r.ResponseData.GetInt("productAmount");
                    PrizeType type = (PrizeType)System.Enum.Parse(typeof(PrizeType), r.ResponseData.GetString("productType"));
                    CommonAnimations.PlayAnimationByPrize(amount, type);
                }
            });
        }, true);
    }
}
