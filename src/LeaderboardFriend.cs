/*
 * One leaderboard row showing rank, name, picture, island character and a gift button. Leaderboard
 * calls Init with the row's data and the shared sprite atlas; Init fills the view, starts the
 * picture fetch and calls SetButtonState. The button runs AcceptAndSendGift, which disables it,
 * updates the pending flags, calls the network and refreshes the button from the response.
 * SetButtonState picks one of four looks from the self check, the cooldown and the pending flags.
 * It adds a GrayScale component for the disabled look and removes it for the others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardFriend : MonoBehaviour
{
    public Image Background;
    public GameObject SelfBG;
    [SerializeField] private RawImage m_playerIcon;
    [SerializeField] private Button m_button;
    [SerializeField] private Text m_playerName;
    [SerializeField] private Text m_numberText;
    private Image m_buttonImg;
    private Text m_buttonActiveText;
    private Text m_buttonUnactiveText;
    /// <summary>
    /// Raised after every picture response, even when no texture came back.
    /// </summary>
    public Action OnPlayerImageReceived;
    /// <summary>
    /// Set only when the picture fetch returns a texture.
    /// </summary>
    [HideInInspector] public Texture2D UserImage;

    private UserState m_userState;
    private int m_giftSentTime;
    private bool m_isGiftSentPending;
    private bool m_isGiftReceivePending;
    private bool m_showGiftButton;
    private int m_rankingPosition;

    private Dictionary<string, Sprite> m_spriteAtlas = new Dictionary<string, Sprite>();

    private void Awake()
    {
        Rect pixelRect = GameManager.Instance.uiCamera.pixelRect;
        // Unlike the Leaderboard panel, widths here use the raw camera pixel width.
        Background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pixelRect.width);

        foreach (Image image in SelfBG.GetComponentsInChildren<Image>())
        {
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pixelRect.width);
        }

        m_buttonImg = m_button.GetComponent<Image>();
        m_buttonActiveText = m_button.transform.Find("ActiveText").GetComponent<Text>();
        m_buttonUnactiveText = m_button.transform.Find("UnactiveText").GetComponent<Text>();

        // Registered once in Awake, so repeated Init or SetButtonState calls do not stack
        // listeners.
        m_button.onClick.AddListener(AcceptAndSendGift);
    }

    private void OnDestroy()
    {
        // The disabled state's material goes with the row.
        var grayScale = m_buttonImg.GetComponent<GrayScale>();
        if (grayScale != null)
        {
            Destroy(grayScale.ForceMaterial);
        }
    }

    public void Init(UserState userState, int giftSentTime, bool isGiftSentPending, bool isGiftReceivePending, bool showGiftButton, Color bgColor, int rankingPosition, Dictionary<string, Sprite> spriteAtlas)
    {
        m_spriteAtlas = spriteAtlas;
        m_userState = userState;
        m_giftSentTime = giftSentTime;
        m_isGiftSentPending = isGiftSentPending;
        m_isGiftReceivePending = isGiftReceivePending;
        m_showGiftButton = showGiftButton;
        m_rankingPosition = rankingPosition;

        // Ranks under 100 show as plain numbers, so 7 shows "7". Larger ranks such as 250 go
        // through the "your_rank" format with a shortened number.
        m_numberText.text = m_rankingPosition < 100 ? m_rankingPosition.ToString() : string.Format(Localize.Get("your_rank"), Utils.NumberToShortString(m_rankingPosition));

        Singleton<FacebookTextureCache>.Instance.GetPicture(true, userState.fbUserID, (Texture2D texture) =>
        {
            if (texture != null)
            {
                UserImage = texture;                
                m_playerIcon.texture = UserImage;
            }

            if (OnPlayerImageReceived != null)
            {
                OnPlayerImageReceived();
            }
        });

        // The character comes from the player's current island and is placed at a fixed local
        // offset in the row.
        GameObject characterFrame = AssetUtils.GetGameObject("islands/" + m_userState.currIsland.islandName, "LeaderboardWorshipper");
        characterFrame.transform.parent = this.transform;
        characterFrame.transform.localPosition = new Vector3(352f, 224f, 0f);

        // The current player's row uses SelfBG, and bgColor is ignored.
        if (UserState.CurrentPlayer.userID.Equals(m_userState.userID))
        {
            Background.gameObject.SetActive(false);
            SelfBG.SetActive(true);
        }
        else
        {
            Background.color = bgColor;
            Background.gameObject.SetActive(true);
            SelfBG.SetActive(false);
        }

        string playerName = m_userState.userName;
        // Longer names are cut to 20 characters plus "...", so a 25-character name shows as 23
        // characters.
        if (playerName.Length > 20)
        {
            playerName = playerName.Substring(0, 20) + "...";
        }

        m_playerName.text = playerName;

        SetButtonState();
    }

    public void SetButtonState()
    {
        if (!m_showGiftButton)
        {
            m_button.gameObject.SetActive(false);
            return;
        }

        // Sending is allowed once the estimated server time is strictly past the last send plus
        // the cooldown, with no send pending. For example, a send at 1000 with a 500 cooldown
        // unlocks after 1500.
        bool showSendButton = (GameState.Instance.EstimatedServerTime > m_giftSentTime + GameConfig.Instance.friendSpinsGiftCooldown) && !m_isGiftSentPending;
        var grayScale = m_buttonImg.GetComponent<GrayScale>();

        // The button is hidden on the player's own row. The cases after it are checked in order,
        // with accept-and-send taking priority over send or accept alone.
        if (UserState.CurrentPlayer.userID.Equals(m_userState.userID))
        {
            m_button.gameObject.SetActive(false);
        }
        else if (showSendButton && m_isGiftReceivePending)
        {
            m_buttonActiveText.text = Localize.Get("accept_and_send");
            m_buttonImg.sprite = m_spriteAtlas["pinkple btn"];
            if (grayScale != null)
            {
                Destroy(grayScale.ForceMaterial);
                Destroy(grayScale);
                grayScale = null;
            }
            m_button.interactable = true;
        }
        else if (showSendButton)
        {
            m_buttonActiveText.text = Localize.Get("send_gift");
            m_buttonImg.sprite = m_spriteAtlas["blue btn"];
            if (grayScale != null)
            {
                Destroy(grayScale.ForceMaterial);
                Destroy(grayScale);
                grayScale = null;
            }
            m_button.interactable = true;
        }
        else if (m_isGiftReceivePending)
        {
            m_buttonActiveText.text = Localize.Get("accept_gift");
            m_buttonImg.sprite = m_spriteAtlas["pinkple btn"];
            if (grayScale != null)
            {
                Destroy(grayScale.ForceMaterial);
                Destroy(grayScale);
                grayScale = null;
            }
            m_button.interactable = true;
        }
        else
        {
            // The disabled look adds GrayScale only once, with a new material that is destroyed
            // when the component is removed or the row is destroyed.
            m_buttonUnactiveText.text = m_buttonActiveText.text = Localize.Get("send_gift");
            m_buttonImg.sprite = m_spriteAtlas["blue btn"];
            if (grayScale == null)
            {
                grayScale = m_buttonImg.gameObject.AddComponent<GrayScale>();
                grayScale.ForceMaterial = new Material(Shader.Find("Sprites/Default"));
            }
            m_button.interactable = false;
        }

        // The active text shows when not grayed, and the inactive text when grayed.
        m_buttonActiveText.gameObject.SetActive(grayScale == null);
        m_buttonUnactiveText.gameObject.SetActive(grayScale != null);

    }

    private void AcceptAndSendGift()
    {
        // Stays disabled until the response reaches SetButtonState.
        m_button.interactable = false;
        // Saved so a failed request can restore the pending receive.
        bool isGiftReceivePending = m_isGiftReceivePending;

        if (m_isGiftReceivePending)
        {
            m_isGiftReceivePending = false;

            // The button's position, placed 26 units in front of the UI camera, is projected to
            // the screen and back into the perspective UI camera's world to start the burst.
            Vector3 particleStartingPos = GameManager.Instance.uiCamera.WorldToScreenPoint(new Vector3(m_button.transform.position.x, m_button.transform.position.y, GameManager.Instance.uiCamera.transform.position.z + 26f));
            particleStartingPos = GameManager.Instance.perspectiveUICamera.ScreenToWorldPoint(particleStartingPos);

            var spinParticle = AssetUtils.GetGameObject("Common/Particles/SpinsBurstPSAcceptOne").GetComponent<SpinsBurstPS>();
            spinParticle.SetStartPosition(particleStartingPos).SetRotation(Quaternion.LookRotation((GameManager.Instance.perspectiveUICamera.transform.position + new Vector3(0f, 1f, 0f) - spinParticle.transform.position))).SetSpinsAmount(1, 0.2f).SetSparklesAmount(6, 0.2f).SetDestroy(3f);
        }

        Singleton<NetworkManager>.Instance.AcceptAndSendGift(m_userState.userID, (NetworkResponse response) =>
        {
            // On success the local server-time estimate becomes the send time, which starts the
            // cooldown; on failure a gift still to accept is pending again.
            if (response.IsSuccessful)
            {
                m_giftSentTime = GameState.Instance.EstimatedServerTime;
            }
            else
            {
                m_isGiftReceivePending = isGiftReceivePending;
            }
            SetButtonState();
        });
    }
}
