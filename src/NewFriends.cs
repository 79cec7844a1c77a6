/*
 * Announces friends who joined, with one avatar per friend and a spin prize that grows with the
 * friend count. Awake hides the popup at zero scale and leaves it inactive until Show. Init fills
 * the text and avatars, then starts two timers. Open, which scales the popup in, is called from
 * two places: by SetPlayerImage once the count of finished avatars reaches the friend total, and
 * by a three-second timer. Claim disables the button, asks the server for the gift, moves on to
 * the next popup, closes, and plays the prize animation on success.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using Boomlagoon.JSON;

public class NewFriends : Popup
{
    [SerializeField]
    Text m_contentText;
    [SerializeField]
    Text m_prizeText;
    [SerializeField]
    GameObject m_playerImage;
    int newFriendsAmount;
    /// <summary>
    /// Counts avatars whose picture request has finished or which had no Facebook id; Open runs
    /// when it equals newFriendsAmount.
    /// </summary>
    int readyImagesCount;
    int prizeAmount;

    protected override void Awake()
    {
        // Starting at zero scale lets Open's tween grow the popup from nothing.
        transform.localScale = Vector3.zero;
        base.Awake();

        // Claim is added after the base listener, so the close sound plays before the server
        // request starts.
        AddOnMainBtnClick(Claim);

        gameObject.SetActive(false);
    }

    public void Init(JSONArray friends)
    {
        newFriendsAmount = friends.Length;

        // With zero friends neither branch runs and no avatar ever reports, so only the
        // three-second timer opens the popup and the prize is zero.
        if (newFriendsAmount == 1)
        {
            JSONObject friend = friends[0].Obj;

            m_contentText.text = string.Format(Localize.Get("x_joined_greedy_gods", m_contentText), friend.GetString("userName").ToUpper());

            SetPlayerImage(m_playerImage.transform, friend.GetString("currIsland"), friend.GetString("fbUserID"));
        }
        else if (newFriendsAmount > 1)
        {
            m_contentText.text = string.Format(Localize.Get("x_friends_joined_greedy_gods", m_contentText), friends.Length);

            for (int i = 0; i < friends.Length; i++)
            {
                JSONObject friend = friends[i].Obj;

                Transform playerImage = Instantiate(m_playerImage).transform;
                playerImage.SetParent(m_playerImage.transform.parent);
                playerImage.localScale = m_playerImage.transform.localScale;
                // Spaces clones 110 units apart around their starting x: with 3 friends the offset
                // is -(3-1)*0.5*110 = -110, giving -110, 0 and +110.
                playerImage.localPosition = new Vector3(playerImage.localPosition.x-(newFriendsAmount - 1) * 0.5f * 110 + 110 * i, m_playerImage.transform.localPosition.y, m_playerImage.transform.localPosition.z);
                SetPlayerImage(playerImage, friend.GetString("currIsland"), friend.GetString("fbUserID"));
            }

            // The template stays hidden once clones exist, so only the clones show.
            m_playerImage.SetActive(false);
        }

        prizeAmount = newFriendsAmount * GameConfig.Instance.newFBFriendReward.amount;
        // The text multiplies again by SpinsMax: 2 friends with a reward amount of 1 and SpinsMax
        // 5 give prizeAmount 2 but show 10.
        m_prizeText.text = string.Format(Localize.Get("you_won_x_spins", null), prizeAmount * UserState.CurrentPlayer.SpinsMax);

        // The false argument makes the delay follow Time.timeScale; the overlay is skipped if the
        // popup was closed or is still inactive.
        DOVirtual.DelayedCall(1, () =>
        {
            if (IsDestroyed || !gameObject.activeSelf)
            {
                return;
            }

            UIManager.Instance.ShowOverlayUI(true);
        }, false);

        // Opens after three seconds even when some avatars have not finished loading.
        DOVirtual.DelayedCall(3, () =>
        {
            if (IsDestroyed)
            {
                return;
            }

            Open();
        }, false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    void SetPlayerImage(Transform playerImage, string currentIslandName, string fbUserID)
    {
        if (string.IsNullOrEmpty(currentIslandName))
            currentIslandName = "Greek";

        // Each avatar starts as a placeholder; the real picture and frame appear only once a
        // texture arrives.
        playerImage.Find("Placeholder").gameObject.SetActive(true);
        playerImage.Find("FBImageMask/FBImage").gameObject.SetActive(false);
        playerImage.Find("Frame").gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(fbUserID))
        {
            bool isFriend = UserState.CurrentPlayer.fbFriendIds.Contains(fbUserID);
            Singleton<FacebookTextureCache>.Instance.GetPicture(isFriend, fbUserID, texture =>
            {
                // A missing texture still counts as ready, so one failed picture cannot block
                // opening; a destroyed popup is not opened.
                if (texture != null && !IsDestroyed)
                {
                    // Uses the whole texture with a centred pivot.
                    Rect rect = new Rect(0, 0, texture.width, texture.height);
                    Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
                    if (sprite != null)
                    {
                        Image fbImage = playerImage.Find("FBImageMask/FBImage").GetComponent<Image>();
                        fbImage.sprite = sprite;
                        fbImage.gameObject.SetActive(true);

                        playerImage.Find("Frame").gameObject.SetActive(true);
                        playerImage.Find("Placeholder").gameObject.SetActive(false);
                    }
                }

                readyImagesCount++;

                if (readyImagesCount == newFriendsAmount && !IsDestroyed)
                    Open();
            });
        }
        else
        {
            // A friend without an id counts as ready at once, so when no friend has an id Open can
            // run inside Init itself.
            readyImagesCount++;

            if (readyImagesCount == newFriendsAmount)
                Open();
        }
    }

    void Claim()
    {
        // Keeps a second request from being sent while the first is pending.
        m_mainButton.interactable = false;

        Singleton<NetworkManager>.Instance.AcceptNewFBFriendsGifts(response => {
            GameManager.Instance.ShowNextPopup();

            Close();

            // A refused request has no prize to play.
            if (!response.IsSuccessful)
                return;

            int amount = response.ResponseData.GetInt("productAmount");
            // Enum.Parse throws if the server's product type names no PrizeType member.
            var productType = (PrizeType)Enum.Parse(typeof(PrizeType), response.ResponseData.GetString("productType"));
            CommonAnimations.PlayAnimationByPrize(amount, productType);
        });
    }

    void Open()
    {
        // Hides the overlay only for an active popup.
        if (gameObject.activeSelf) UIManager.Instance.ShowOverlayUI(false);

        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic, 0.5f, 0.5f);
    }
}
