/*
 * A singleton panel that shows leaderboard rows under two tabs, friends and global. Create makes
 * the panel and hides it at once. Show blocks UI input, moves the current screen aside, calls Init
 * and slides the panel up. Hide reverses that. Init destroys the previous rows, requests the data
 * and builds one LeaderboardFriend row per entry, plus a podium entry for the top three of each
 * tab. It then ends the friends list with an invite or connect item and picks a tab. The two item
 * lists are the state that SetTab reads to show one tab and hide the other.
 */
using DG.Tweening;
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Leaderboard : MonoBehaviour
{
    public enum Tab
    {
        Friends,
        Global
    }

    public static Leaderboard Instance { get; private set; }
    /// <summary>
    /// Maps sprite name to sprite and is filled once in Awake. SetTab looks up "top_tab" and
    /// "top_tab_pressed", and the same dictionary is passed to every row for its button sprites. A
    /// duplicate sprite name would make Add throw.
    /// </summary>
    private Dictionary<string, Sprite> m_spriteAtlas = new Dictionary<string, Sprite>();
    [SerializeField] private Image m_topGoldLine;
    [SerializeField] private Image m_background;
    [SerializeField] private ScrollRect m_scrollView;
    [SerializeField] private RectTransform m_scrollContent;
    /// <summary>
    /// Indexed by rowIndex 0 to 2, so it needs at least three entries.
    /// </summary>
    [SerializeField] private Vector3[] m_podiumFriendPositions;
    /// <summary>
    /// Row colours cycle by (rowIndex + 1) % Length, so with two colours rank 1 takes index 1 and
    /// rank 2 takes index 0. The connect item reads index 1 directly, so at least two entries are
    /// needed.
    /// </summary>
    [SerializeField] private Color[] m_backgroundColors;
    [SerializeField] private Image m_gradient;
    [SerializeField] private Button m_closeButton;
    [SerializeField] private Button m_friendsTabButton;
    [SerializeField] private Button m_globalTabButton;
    [SerializeField] private OverlayUI m_overlayUI;
    /// <summary>
    /// These lists own every object Init builds for each tab. SetTab toggles them by list, and Init
    /// destroys them before rebuilding.
    /// </summary>
    private List<GameObject> m_friendsItems = new List<GameObject>();
    private List<GameObject> m_globalItems = new List<GameObject>();
    /// <summary>
    /// Set true in Awake so that the Hide(false) call in Create passes its Visible check and runs
    /// the immediate hide.
    /// </summary>
    public bool Visible { get; private set; }
    private const float ShowPositionY = 0;
    private const float HidePositionY = -20;
    /// <summary>
    /// Starts as Friends, the enum's first value. This is why Init calls SetTab with force rather
    /// than relying on a change of tab.
    /// </summary>
    private Tab m_currentTab;

    /// <summary>
    /// The loaded object's Awake has already set Visible, so Hide(false) snaps it to the hidden
    /// position and deactivates it before it is returned.
    /// </summary>
    public static Leaderboard Create()
    {
        Leaderboard leaderboard = AssetUtils.GetGameObject("UI/Leaderboard/Leaderboard").GetComponent<Leaderboard>();
        leaderboard.Hide(false);
        return leaderboard;
    }

    private void Awake()
    {
        Instance = this;
        Visible = true;
        m_overlayUI.GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;

        Rect pixelRect = GameManager.Instance.uiCamera.pixelRect;

        // Converts the camera's pixel width to world units, then to local units through the lossy
        // scale. For example, 1080 px at 100 px per unit with scale 0.01 gives 10.8 / 0.01 = 1080,
        // so the view spans the screen width.
        m_scrollView.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pixelRect.width / GameManager.Instance.UIPixelsPerUnit() / m_scrollView.GetComponent<RectTransform>().lossyScale.x);
        // The height is derived from the orthographic size, which is half the view height in world
        // units, times 1.8, then divided by the lossy Y scale.
        m_scrollView.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ((GameManager.Instance.uiCamera.orthographicSize / m_scrollView.GetComponent<RectTransform>().lossyScale.y) * 1.8f));

        m_topGoldLine.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pixelRect.width / GameManager.Instance.UIPixelsPerUnit() / m_topGoldLine.rectTransform.lossyScale.x);
        m_background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pixelRect.width / GameManager.Instance.UIPixelsPerUnit() / m_background.rectTransform.lossyScale.x);

        m_spriteAtlas.Clear();
        foreach (Sprite sprite in AssetUtils.GetSpritesFromAtlas("UI/Leaderboard/LeaderboardAtlas"))
        {
            m_spriteAtlas.Add(sprite.name, sprite);
        }

        // Runs on every scroll change. Once the gold line's world Y reaches 4.2 the resource bar
        // hides, and below that it shows again.
        m_scrollView.onValueChanged.AddListener((Vector2 scrollPosition) =>
        {
            if (m_topGoldLine.transform.position.y >= 4.2f)
            {
                UIManager.Instance.resourceBar.Hide(true);
            }
            else
            {
                UIManager.Instance.resourceBar.Show();
            }
        });

        m_closeButton.onClick.AddListener(() =>
        {
            Hide(true);
        });

        m_friendsTabButton.onClick.AddListener(() =>
        {
            SetTab(Tab.Friends);
        });

        m_globalTabButton.onClick.AddListener(() =>
        {
            SetTab(Tab.Global);
        });
    }

    private void Start()
    {
        // Passing false keeps the prefab's local transform under UIRoot. The root canvas and the
        // separate "Bottom" canvas both need the UI camera.
        transform.SetParent(GameObject.Find("UIRoot").transform, false);
        GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
        transform.Find("Bottom").GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
    }

    /// <summary>
    /// Rebuilds the whole board asynchronously. The overlay stays up until the response has been
    /// turned into rows. Show calls this on every open, and the connect button calls it again after
    /// a login attempt.
    /// </summary>
    public void Init()
    {
        foreach (var go in m_friendsItems)
        {
            Utils.Destroy(go);
        }

        foreach (var go in m_globalItems)
        {
            Utils.Destroy(go);
        }

        m_friendsItems.Clear();
        m_globalItems.Clear();
        m_overlayUI.Show(true);

        Singleton<NetworkManager>.Instance.GetFriendsLeaderboard((NetworkResponse response) =>
        {

            // Send times are keyed by user ID, sent-pending is an array of IDs, and
            // receive-pending is an object keyed by ID.
            var friendGiftsSentTimes = response.ResponseData.GetObject("friendGiftsSentTimes");
            var friendGiftsSentPending = response.ResponseData.GetArray("friendGiftsSentPending");
            var friendGiftsReceivePending = response.ResponseData.GetObject("friendGiftsReceivePending");
            // Friends are ignored when not logged in to Facebook, and a missing "global" key
            // yields an empty list.
            var friends = FB.IsLoggedIn ? response.ResponseData.GetArray("friends") : new Boomlagoon.JSON.JSONArray();
            var globals = response.ResponseData.ContainsKey("global") ? response.ResponseData.GetArray("global") : new Boomlagoon.JSON.JSONArray();
            int selfRankingPosition = response.ResponseData.GetInt("selfRankingPosition");

            // The same loop builds both tabs. rowIndex restarts at 0 per tab, so both rank numbers and
            // podium slots count from the top of each list.
            foreach (Tab tab in System.Enum.GetValues(typeof(Tab)))
            {
                int rowIndex = 0;
                Boomlagoon.JSON.JSONArray collection = tab == Tab.Friends ? friends : globals;
                foreach (var userJson in collection)
                {
                    UserState userState = new UserState();
                    userState.InitFromJson(userJson.Obj, false);

                    LeaderboardFriend friend;
                    // The current player, when ranked past 99 in the global tab, gets the "High"
                    // prefab and the server rank. Every other row is ranked by its position in the
                    // list.
                    if (UserState.CurrentPlayer.userID.Equals(userState.userID) && selfRankingPosition > 99 && tab == Tab.Global)
                    {
                        friend = AssetUtils.GetGameObject("UI/Leaderboard/LeaderboardFriendHigh").GetComponent<LeaderboardFriend>();
                    }
                    else
                    {
                        friend = AssetUtils.GetGameObject("UI/Leaderboard/LeaderboardFriend").GetComponent<LeaderboardFriend>();
                    }

                    // SetParent without the second argument keeps world position, so the prefab's
                    // local scale and position are saved and restored.
                    var scale = friend.transform.localScale;
                    var pos = friend.transform.localPosition;
                    friend.transform.SetParent(m_scrollContent);
                    friend.transform.localScale = scale;
                    friend.transform.localPosition = pos;


                    if (tab == Tab.Friends)
                    {
                        m_friendsItems.Add(friend.gameObject);
                    }
                    else
                    {
                        m_globalItems.Add(friend.gameObject);
                    }

                    // With no recorded send, 0 is used, so the row's cooldown check compares
                    // against the cooldown alone.
                    var giftSentTime = friendGiftsSentTimes.ContainsKey(userState.userID) ? friendGiftsSentTimes.GetInt(userState.userID) : 0;

                    bool isGiftSentPending = false;
                    // Scans the whole pending array; any match sets the flag.
                    foreach (var pendingUser in friendGiftsSentPending)
                    {
                        string userId = pendingUser.Str;
                        if (userId == userState.userID)
                        { 
                            isGiftSentPending = true;
                        }
                    }

                    // Each tab's first three rows also get a podium entry under the "Top" child,
                    // placed at m_podiumFriendPositions[rowIndex].
                    if (rowIndex < 3)
                    {
                        var podiumFriend = AssetUtils.GetGameObject("UI/Leaderboard/PodiumFriend");

                        scale = podiumFriend.transform.localScale;
                        podiumFriend.transform.SetParent(m_scrollContent.Find("Top"));
                        podiumFriend.transform.localScale = scale;
                        podiumFriend.transform.localPosition = m_podiumFriendPositions[rowIndex];


                        if (tab == Tab.Friends)
                        {
                            m_friendsItems.Add(podiumFriend.gameObject);
                        }
                        else
                        {
                            m_globalItems.Add(podiumFriend.gameObject);
                        }

                        var userNameArray = userState.userName.Trim().Split(' ');
                        var lastName = userNameArray[userNameArray.Length - 1];

                        // Shows the first name plus the initial of the last word, e.g. "Ana Maria
                        // Cruz" becomes "Ana C". Spaces around the name are dropped, and an empty
                        // name shows no initial.
                        podiumFriend.transform.Find("PlayerName").GetComponent<Text>().text = string.Format("{0} {1}", userNameArray[0], lastName.Length > 0 ? lastName.Substring(0, 1) : "");
                        // The handler has to be attached before friend.Init below, which starts
                        // the picture request. If the fetch returns no texture, the podium
                        // receives the row's unchanged UserImage.
                        friend.OnPlayerImageReceived += () =>
                        {
                            podiumFriend.transform.Find("PlayerImage/IconMask/Icon").GetComponent<RawImage>().texture = friend.UserImage;
                        };
                    }

                    // The receive-pending flag comes from the ID key. Gift buttons appear only on
                    // the friends tab. The rank is selfRankingPosition for the special self row
                    // and rowIndex + 1 otherwise.
                    friend.Init(userState, giftSentTime, isGiftSentPending, friendGiftsReceivePending.ContainsKey(userState.userID), tab == Tab.Friends, m_backgroundColors[(rowIndex + 1) % m_backgroundColors.Length], UserState.CurrentPlayer.userID.Equals(userState.userID) && selfRankingPosition > 99 && tab == Tab.Global ? selfRankingPosition : rowIndex + 1, m_spriteAtlas);
                    rowIndex++;
                }
            }

            // The invite or connect item goes only into m_friendsItems, so the global tab never
            // shows it.
            if (FB.IsLoggedIn)
            {
                var fbInvite = AssetUtils.GetGameObject("UI/Leaderboard/FBInviteItem");

                var scale = fbInvite.transform.localScale;
                var pos = fbInvite.transform.localPosition;
                fbInvite.transform.SetParent(m_scrollContent);
                fbInvite.transform.localScale = scale;
                fbInvite.transform.localPosition = pos;

                m_friendsItems.Add(fbInvite);

                // The count already includes podium entries and this item. For example, two
                // friends give 2 rows + 2 podium + 1 invite = 5, so the index is 6 % Length. The
                // panel background takes the same colour so the area below the list matches.
                Color bgColor = m_backgroundColors[(m_friendsItems.Count + 1) % m_backgroundColors.Length];

                fbInvite.transform.Find("Background").GetComponent<Image>().color = bgColor;
                m_background.color = bgColor;

                Button fbInviteButton = fbInvite.transform.Find("Button").GetComponent<Button>();
                fbInviteButton.onClick.AddListener(FacebookConnect.Invite);

                Text title = fbInvite.transform.Find("Title").GetComponent<Text>();
                title.text = Localize.Get("get_free_spins");

                Text contentText = fbInvite.transform.Find("Text").GetComponent<Text>();
                // The reward shown is the configured amount multiplied by the player's maximum
                // spins.
                contentText.text = string.Format(Localize.Get("fb_invite_content_spins"), GameConfig.Instance.newFBFriendReward.amount * UserState.CurrentPlayer.SpinsMax);
            }
            else
            {
                var fbConnect = AssetUtils.GetGameObject("UI/Leaderboard/FBConnectItem");

                var scale = fbConnect.transform.localScale;
                var pos = fbConnect.transform.localPosition;
                fbConnect.transform.SetParent(m_scrollContent);
                fbConnect.transform.localScale = scale;
                fbConnect.transform.localPosition = pos;

                m_friendsItems.Add(fbConnect);

                Color bgColor = m_backgroundColors[1];

                fbConnect.transform.Find("Background").GetComponent<Image>().color = bgColor;
                m_background.color = bgColor;

                // Activates the child named after the reward type followed by "Icon".
                GameObject icon = fbConnect.transform.Find(GameConfig.Instance.fbConnectReward.type.ToString() + "Icon").gameObject;
                icon.SetActive(true);

                Text contentText = fbConnect.transform.Find("Text").GetComponent<Text>();
                contentText.text = string.Format(Localize.Get("leaderboard_fb_connect_content_spins"), GameConfig.Instance.fbConnectReward.amount * UserState.CurrentPlayer.SpinsMax);

                Button fbConnectButton = fbConnect.transform.Find("Button").GetComponent<Button>();
                // Whatever the connect result, Init rebuilds the board, which destroys this item
                // together with its listener.
                fbConnectButton.onClick.AddListener(() =>
                {
                    FacebookConnect.ConnectWithCallback((bool connectResult) =>
                    {
                        Init();
                    });
                });
            }

            m_overlayUI.Hide(true);

            // The invite item alone makes the count 1, so the friends tab opens only when at least
            // one friend row or podium entry exists.
            if (FB.IsLoggedIn && m_friendsItems.Count > 1)
            {
                SetTab(Tab.Friends, true);
            }
            else
            {
                SetTab(Tab.Global, true);
            }

        });
    }

    /// <summary>
    /// Shows only the active tab's items and swaps both tab buttons' sprite and on/off text. Force
    /// makes Init's call reapply visibility to freshly built items even when the tab is unchanged.
    /// </summary>
    private void SetTab(Tab tab, bool force = false)
    {
        if (m_currentTab == tab && !force)
        {
            return;
        }

        m_currentTab = tab;

        foreach (var go in m_friendsItems)
        {
            go.SetActive(m_currentTab == Tab.Friends);
        }

        foreach (var go in m_globalItems)
        {
            go.SetActive(m_currentTab == Tab.Global);
        }

        // Both sprite names must exist in the atlas, or the indexer throws KeyNotFoundException.
        m_friendsTabButton.GetComponent<Image>().sprite = m_spriteAtlas[m_currentTab == Tab.Friends ? "top_tab_pressed" : "top_tab"];
        m_friendsTabButton.transform.Find("OffText").gameObject.SetActive(m_currentTab != Tab.Friends);
        m_friendsTabButton.transform.Find("OnText").gameObject.SetActive(m_currentTab == Tab.Friends);

        m_globalTabButton.GetComponent<Image>().sprite = m_spriteAtlas[m_currentTab == Tab.Global ? "top_tab_pressed" : "top_tab"];
        m_globalTabButton.transform.Find("OffText").gameObject.SetActive(m_currentTab != Tab.Global);
        m_globalTabButton.transform.Find("OnText").gameObject.SetActive(m_currentTab == Tab.Global);
    }

    /// <summary>
    /// The animated path blocks UI input for the transition. The block is lifted after the wheel
    /// or the map has come back, and at once on any other screen.
    /// </summary>
    public void Hide(bool animate)
    {
        // Guarded by Visible, so repeated calls do nothing until Show runs.
        if (Visible)
        {
            Visible = false;

            if (animate)
            {
                UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.Transition);
                // Scrolls the content back to the top over 0.6 s. After 0.2 s the gradient fades,
                // the panel slides down over 0.7 s and is deactivated when the slide completes.
                m_scrollContent.transform.DOLocalMoveY(0, 0.6f).SetEase(Ease.InCubic);
                DOVirtual.DelayedCall(0.2f, () =>
                {
                    SetGradientAlpha(0, true);
                    transform.DOLocalMoveY(HidePositionY, 0.7f).SetEase(Ease.InCubic).OnComplete(() =>
                    {
                        gameObject.SetActive(false);
                    });
                    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ui_close");
                });

                if (GameManager.Instance.currentScreen == ScreenType.Wheel)
                {
                    GameManager.Instance.roulette.GoFromShopToWheel(false);
                    GameManager.Instance.roulette.Show(true, true);
                    // The true argument makes the 0.8 s delay run on unscaled time.
                    DOVirtual.DelayedCall(0.8f, () =>
                    {
                        UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Transition);
                    }, true);
                }
                else if (GameManager.Instance.currentScreen == ScreenType.Island || GameManager.Instance.currentScreen == ScreenType.Map)
                {
                    GameManager.Instance.islandView.Show(0.9f);
                    // The map slides back to local Y 0 after a 0.4 s delay over 0.7 s, so input
                    // returns about 1.1 s after Hide.
                    MapManager.Instance.transform.DOLocalMoveY(0f, 0.7f).SetEase(Ease.OutSine).SetDelay(0.4f).OnComplete(() =>
                    {
                        UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Transition);
                    });
                }
                else
                {
                    UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Transition);
                }
            }
            else
            {
                // The immediate path sets the hidden state directly, with no tweens, sound or
                // input blocking.
                SetGradientAlpha(0, false);
                transform.localPosition = HidePositionY * Vector3.up;
                gameObject.SetActive(false);
            }
        }
    }

    public void Show()
    {
        // Guarded by Visible, so calling Show on an open panel neither rebuilds it nor replays the
        // tweens.
        if (!Visible)
        {
            Visible = true;
            UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.Transition);
            gameObject.SetActive(true);
            if (GameManager.Instance.currentScreen == ScreenType.Wheel)
            {
                GameManager.Instance.roulette.GoFromWheelToShop(false);
                GameManager.Instance.roulette.Disable();
            }
            else if (GameManager.Instance.currentScreen == ScreenType.Island || GameManager.Instance.currentScreen == ScreenType.Map)
            {
                // Slides the map out while the panel comes up; Hide moves it back to 0.
                MapManager.Instance.transform.DOLocalMoveY(15.5f, 1.2f).SetEase(Ease.OutSine);
                GameManager.Instance.islandView.HideIslandShop();
            }

            UIManager.Instance.navigationBar.Hide(true);
            SetGradientAlpha(0.6f, true);
            // The data is refreshed on each open, while the slide-in starts 0.3 s later. Input is
            // re-enabled when the slide ends, about 1.0 s after Show.
            Init();
            DOVirtual.DelayedCall(0.3f, () =>
            {
                transform.DOLocalMoveY(ShowPositionY, 0.7f).SetEase(Ease.OutCubic).OnComplete(() =>
                {
                    UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Transition);
                });
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ui_open");
            });
        }
    }

    /// <summary>
    /// The animated path kills any running fade first so a show and a hide don't overlap, and
    /// deactivates the gradient only after fading to zero. The immediate path sets the alpha and
    /// active state together.
    /// </summary>
    private void SetGradientAlpha(float alpha, bool animate)
    {
        if (animate)
        {
            m_gradient.gameObject.SetActive(true);
            m_gradient.DOKill();
            m_gradient.DOFade(alpha, 0.7f).OnComplete(() =>
            {
                if (alpha == 0)
                {
                    m_gradient.gameObject.SetActive(false);
                }
            });
        }
        else
        {
            m_gradient.gameObject.SetActive(alpha > 0);
            m_gradient.color = new Color(m_gradient.color.r, m_gradient.color.g, m_gradient.color.b, alpha);
        }
    }
}
