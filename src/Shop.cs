/*
 * Builds and drives a scrolling shop screen that slides in and out over the wheel, island or map
 * screens. Awake sizes the scroll view to the UI camera, wires the scroll and close listeners, and
 * calls Init. Init orders, shows or hides the title and content pair of each section from a
 * configured list, places free-offer items and colors the backgrounds. Store-backed sections are
 * filled lazily: initIAPSections runs from Update and from a one-second delayed call, retrying at
 * most once per server-time unit until items report ready. Show and Hide share the Visible flag
 * and take the Transition interaction lock while they animate.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Shop : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Active sections take these colors in turn by index modulo the length, so the array needs at
    /// least one entry or the modulo throws.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.Color[] m_backgroundColors;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_background;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_backgroundTitle;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_topTitleLeft;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_topTitleRight;
    public UnityEngine.GameObject specialOfferTitle;
    public UnityEngine.GameObject specialOfferSection;
    public UnityEngine.GameObject freeOffersSection;
    public UnityEngine.GameObject spinsSection;
    /// <summary>
    /// Callers set this before Show, which scrolls to it once (only when scrolling is enabled) and
    /// then clears it.
    /// </summary>
    public UnityEngine.GameObject onShowScrollTo;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.ScrollRect m_scrollView;
    [UnityEngine.SerializeField]
    private UnityEngine.RectTransform m_scrollContent;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image[] m_ImagesToScreenWidth;
    /// <summary>
    /// Its world y is compared with 6.3 on every scroll change, and Show and Hide tween its local y
    /// between -0.4 and -2.4.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.RectTransform m_helper;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_inFact;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_gradient;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Button m_closeButton;
    /// <summary>
    /// Local y of the whole shop when shown and when hidden; a non-animated Hide jumps straight to
    /// HidePositionY.
    /// </summary>
    private const float ShowPositionY = -0.9f;
    private const float HidePositionY = -20f;
    public bool isAnimationOn;
    /// <summary>
    /// Once a flag is set, that section is never built again; the two times are server-time stamps
    /// that keep retries at least one unit apart.
    /// </summary>
    private bool m_isSpecialOfferSectionInitiated;
    private bool m_isSpinsSectionInitiated;
    private int m_lastInitSpecialOfferTime;
    private int m_lastInitSpinsTime;

    public bool Visible {
        get;
        private set;
    }

    public static Shop Instance {
        get;
        private set;
    }

    private void Awake() {
        Instance = this;
        Visible = true;
        // The scroll view and full-width images take the camera's pixel size, so they span the
        // whole screen.
        Rect screenRect = GameManager.Instance.uiCamera.pixelRect;
        m_scrollView.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, screenRect.width);
        m_scrollView.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, screenRect.height);
        foreach (Image image in m_ImagesToScreenWidth) {
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, screenRect.width);
        }
        // Once the helper's world y reaches 6.3 the resource bar hides; below that it is shown
        // again.
        m_scrollView.onValueChanged.AddListener(scrollPosition => {
            if (m_helper.position.y >= 6.3f) {
                UIManager.Instance.resourceBar.Hide(true);
            } else {
                UIManager.Instance.resourceBar.Show();
            }
        });
        // Stays hidden until the special offer is built and is the last configured section.
        m_backgroundTitle.gameObject.SetActive(false);
        m_closeButton.onClick.AddListener(() => Hide(true));
        Init();
    }

    private void Start() {
        // Passing false keeps the shop's local position, scale and rotation under UIRoot rather
        // than its world ones.
        transform.SetParent(GameObject.Find("UIRoot").transform, false);
        GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
    }

    private void Init() {
        int activeSectionCount = 0;
        for (int i = 0; i < GameConfig.Instance.shopSectionsOrder.Count; i++) {
            ShopSection section = GameConfig.Instance.shopSectionsOrder[i];
            // Children must be named after the section value plus "Title" and "Section"; Find
            // returns null otherwise.
            Transform title = m_scrollContent.Find(section + "Title");
            Transform content = m_scrollContent.Find(section + "Section");
            // Each configured section takes a pair of siblings: i = 0 lands at indexes 1 and 2, i
            // = 1 at 3 and 4, leaving index 0 to the content's first child.
            title.SetSiblingIndex(i * 2 + 1);
            content.SetSiblingIndex(i * 2 + 2);
            // The special offer stays hidden while the player's offer data has no "id" key.
            if (section == ShopSection.SpecialOffer && !UserState.CurrentPlayer.specialOffer.ContainsKey("id")) {
                title.gameObject.SetActive(false);
                content.gameObject.SetActive(false);
            } else {
                title.gameObject.SetActive(true);
                content.gameObject.SetActive(true);
                // Only the first active section gets the two top title pieces, set half a screen
                // width to either side. For example, 1080 pixels at 100 pixels per unit gives
                // 10.8, so x is -5.4 and 5.4.
                if (activeSectionCount == 0) {
                    float screenWidth = GameManager.Instance.uiCamera.pixelWidth / GameManager.Instance.UIPixelsPerUnit();
                    Vector3 leftPosition = m_topTitleLeft.transform.localPosition;
                    Vector3 rightPosition = m_topTitleRight.transform.localPosition;
                    m_topTitleLeft.transform.SetParent(title);
                    m_topTitleLeft.transform.localPosition = new Vector3(-screenWidth * 0.5f, leftPosition.y, leftPosition.z);
                    m_topTitleRight.transform.SetParent(title);
                    m_topTitleRight.transform.localPosition = new Vector3(screenWidth * 0.5f, rightPosition.y, rightPosition.z);
                }
                activeSectionCount++;
            }
        }
        // Sections in the enum but not in the configured list are hidden.
        foreach (ShopSection section in (ShopSection[])System.Enum.GetValues(typeof(ShopSection))) {
            if (GameConfig.Instance.shopSectionsOrder.IndexOf(section) == -1) {
                m_scrollContent.Find(section + "Title").gameObject.SetActive(false);
                m_scrollContent.Find(section + "Section").gameObject.SetActive(false);
            }
        }
        int offerIndex = 0;
        foreach (KeyValuePair<string, VideoRewardConfig> entry in GameConfig.Instance.videoRewardItemConfigs) {
            FreeOfferItem item = AssetUtils.GetGameObject("UI/Shop/FreeOfferItem").GetComponent<FreeOfferItem>();
            item.name = entry.Value.productID;
            Vector3 position = item.transform.localPosition;
            item.transform.SetParent(freeOffersSection.transform);
            // Items sit 3.5 units apart: indexes 0, 1 and 2 go to x -3.5, 0 and 3.5.
            item.transform.localPosition = new Vector3(-3.5f + 3.5f * offerIndex, position.y, 0f);
            item.Init(entry.Value);
            offerIndex++;
        }
        SetBackgroundColors();
        // Counts configured sections, not active ones, so a hidden special offer still counts
        // toward the limit of two.
        m_scrollView.enabled = GameConfig.Instance.shopSectionsOrder.Count > 2;
        // First store attempt after one second; Update keeps retrying after that.
        DOVirtual.DelayedCall(1f, initIAPSections, false);
    }

    private void SetBackgroundColors() {
        int colorIndex = 0;
        for (int i = 0; i < GameConfig.Instance.shopSectionsOrder.Count; i++) {
            ShopSection section = GameConfig.Instance.shopSectionsOrder[i];
            Transform content = m_scrollContent.Find(section + "Section");
            if (content.gameObject.activeSelf) {
                // With three colors and four active sections, they get colors 0, 1, 2, 0. The main
                // background ends up with the color of the last active section.
                Color color = m_backgroundColors[colorIndex % m_backgroundColors.Length];
                content.Find("Background").GetComponent<Image>().color = color;
                m_background.color = color;
                colorIndex++;
            }
        }
    }

    /// <summary>
    /// Polls every frame; the checks in initIAPSections limit real work to once per server-time
    /// unit per section.
    /// </summary>
    private void Update() {
        initIAPSections();
    }

    private void initIAPSections() {
        // The special offer waits for the purchaser, for the section to be configured, for the
        // player's offer id, and for a unit to pass since the last try.
        if (Singleton<Purchaser>.Instance.IsInitialized
            && GameConfig.Instance.shopSectionsOrder.IndexOf(ShopSection.SpecialOffer) != -1
            && UserState.CurrentPlayer.specialOffer.ContainsKey("id")
            && !m_isSpecialOfferSectionInitiated
            && GameState.Instance.EstimatedServerTime - m_lastInitSpecialOfferTime >= 1) {
            InitSpecialOfferSection();
        }
        // The spins section does not wait for the purchaser flag; it relies on each item's
        // IsInitiatedFromStore.
        if (!m_isSpinsSectionInitiated && GameState.Instance.EstimatedServerTime - m_lastInitSpinsTime >= 1) {
            InitSpinsSection(0);
        }
    }

    private void InitSpecialOfferSection() {
        // The stamp is taken before the readiness check, so a failed attempt also waits a unit
        // before the next one.
        m_lastInitSpecialOfferTime = GameState.Instance.EstimatedServerTime;
        IAPStoreItem storeItem = new IAPStoreItem(GameConfig.Instance.storeItems[UserState.CurrentPlayer.specialOffer.GetString("id")]);
        if (storeItem.IsInitiatedFromStore) {
            m_isSpecialOfferSectionInitiated = true;
            SpecialOfferItem item = AssetUtils.GetGameObject("UI/Shop/SpecialOfferItem").GetComponent<SpecialOfferItem>();
            Vector3 position = item.transform.localPosition;
            item.transform.SetParent(specialOfferSection.transform);
            // Index 1 keeps the item after the section's first child, which SetBackgroundColors looks up
            // by the name "Background".
            item.transform.SetSiblingIndex(1);
            item.transform.localPosition = position;
            item.Init(storeItem);
            item.name = storeItem.ProductID;
            specialOfferTitle.gameObject.SetActive(true);
            specialOfferSection.gameObject.SetActive(true);
            // The background title shows only when the special offer is the last configured
            // section.
            if (GameConfig.Instance.shopSectionsOrder[GameConfig.Instance.shopSectionsOrder.Count - 1] == ShopSection.SpecialOffer) {
                m_backgroundTitle.gameObject.SetActive(true);
            }
        }
    }

    private void InitSpinsSection(int currentTry = 0) {
        m_lastInitSpinsTime = GameState.Instance.EstimatedServerTime;
        int itemIndex = 0;
        foreach (StoreItemConfig config in GameConfig.Instance.storeItems.Values) {
            // Only spin-pack products are shown here; every ready one sets the flag, so
            // a later retry never adds duplicates.
            if (config.productType == ProductType.SpinsPack) {
                IAPStoreItem storeItem = new IAPStoreItem(config);
                if (storeItem.IsInitiatedFromStore) {
                    m_isSpinsSectionInitiated = true;
                    IAPStoreItemBehaviour item = AssetUtils.GetGameObject("UI/Shop/SpinsItemSmall").GetComponent<IAPStoreItemBehaviour>();
                    item.name = storeItem.ProductID;
                    item.transform.SetParent(spinsSection.transform);
                    item.transform.localScale = new Vector3(0.008f, 0.008f, 0.008f);
                    // Three per row by itemIndex % 3, at a fixed y of -3: index 4 gives 4 % 3 = 1,
                    // so x is 0.
                    item.transform.localPosition = new Vector3(-3.45f + 3.45f * (itemIndex % 3), -3f, 0f);
                    // OnIAPDone is passed for both later callbacks, so either outcome releases
                    // what OnIAPClick took.
                    item.Init(storeItem, itemIndex, OnIAPClick, OnIAPDone, OnIAPDone);
                    itemIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Takes the Shop interaction lock and the overlay; OnIAPDone releases the same key.
    /// </summary>
    private void OnIAPClick() {
        UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.Shop);
        UIManager.Instance.ShowOverlayUI(false);
    }

    private void OnIAPDone() {
        UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Shop);
        UIManager.Instance.HideOverlayUI();
    }

    /// <summary>
    /// Returns zero when the free-offers section is inactive or no incentivized ad is available;
    /// otherwise counts each child item that reports itself available.
    /// </summary>
    public int CalcBadgeNumber() {
        int count = 0;
        if (freeOffersSection.activeSelf && HZIncentivizedAdWrapper.IsAvailable()) {
            foreach (FreeOfferItem item in freeOffersSection.GetComponentsInChildren<FreeOfferItem>()) {
                if (item.IsAvailable()) {
                    count++;
                }
            }
        }
        return count;
    }

    public void Hide(bool animate) {
        // Repeated calls do nothing until Show sets Visible again.
        if (!Visible) {
            return;
        }
        Visible = false;
        if (animate) {
            UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.Transition);
            // The content scrolls back to the top while the shop starts to leave, 0.2 seconds
            // before the slide-out.
            m_scrollContent.DOLocalMoveY(0f, 0.6f, false).SetEase(Ease.InCubic);
            DOVirtual.DelayedCall(0.2f, () => {
                SetGradientAlpha(0f, true);
                transform.DOLocalMoveY(HidePositionY, 0.7f, false).SetEase(Ease.InCubic);
                // The shop is deactivated only when the helper's tween completes, after the slide
                // has played.
                m_helper.DOLocalMoveY(-2.4f, 0.7f, false).SetEase(Ease.InBack).OnComplete(() => gameObject.SetActive(false));
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ui_close", 1f, null, 0f, null);
            }, false);
            // The screen under the shop is brought back, and the Transition lock is released when
            // that move ends.
            if (GameManager.Instance.currentScreen == ScreenType.Wheel) {
                GameManager.Instance.roulette.GoFromShopToWheel(false);
                GameManager.Instance.roulette.Show(true, true);
                DOVirtual.DelayedCall(0.8f, () => UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Transition), true);
            } else if (GameManager.Instance.currentScreen == ScreenType.Island || GameManager.Instance.currentScreen == ScreenType.Map) {
                GameManager.Instance.islandView.Show(0.9f);
                MapManager.Instance.transform.DOLocalMoveY(0f, 0.7f, false)
                    .SetEase(Ease.OutSine)
                    .SetDelay(0.4f)
                    .OnComplete(() => UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Transition));
            }
        } else {
            // The non-animated path only repositions; it leaves the GameObject active and does not
            // touch other screens or the interaction lock.
            SetGradientAlpha(0f, false);
            transform.localPosition = HidePositionY * Vector3.up;
            m_helper.localPosition = new Vector3(m_helper.localPosition.x, -2.4f, m_helper.localPosition.z);
        }
    }

    public void Show() {
        if (Visible) {
            return;
        }
        Visible = true;
        UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.Transition);
        // Reactivated before any tween, since an animated Hide deactivates it.
        gameObject.SetActive(true);
        if (GameManager.Instance.currentScreen == ScreenType.Wheel) {
            GameManager.Instance.roulette.GoFromWheelToShop(false);
            GameManager.Instance.roulette.Disable();
        } else if (GameManager.Instance.currentScreen == ScreenType.Island || GameManager.Instance.currentScreen == ScreenType.Map) {
            // The map moves up 15.5 units, out of the shop's way.
            MapManager.Instance.transform.DOLocalMoveY(15.5f, 1.2f, false).SetEase(Ease.OutSine);
            GameManager.Instance.islandView.HideIslandShop();
        }
        ShopButton.Instance.HideSpecialOfferBubble();
        UIManager.Instance.navigationBar.Hide(true);
        // The slide-in starts after 0.3 seconds; the Transition lock is released when it
        // completes.
        DOVirtual.DelayedCall(0.3f, () => {
            transform.DOLocalMoveY(ShowPositionY, 0.7f, false)
                .SetEase(Ease.OutCubic)
                .OnComplete(() => UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Transition));
            m_helper.DOLocalMoveY(-0.4f, 0.7f, false).SetEase(Ease.OutBack, 0.7f).SetDelay(0.1f);
            SetGradientAlpha(0.6f, true);
            if (onShowScrollTo != null) {
                // The target is cleared even when scrolling is disabled, so it never carries over
                // to a later Show.
                if (m_scrollView.enabled) {
                    ScrollToSection(onShowScrollTo).SetDelay(0.2f);
                }
                onShowScrollTo = null;
            }
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("ui_open", 1f, null, 0f, null);
        }, false);
    }

    public DG.Tweening.Tweener ScrollToSection(UnityEngine.GameObject section) {
        // The target is the section's negated y minus 400, capped at the maximum scroll (content
        // height minus viewport height). A section at y -1200 with 3000 content and a 1920
        // viewport gives min(800, 1080) = 800.
        float targetY = Mathf.Min(-section.transform.localPosition.y - 400f, m_scrollContent.rect.height - m_scrollView.GetComponent<RectTransform>().rect.height);
        // If the content is already there, a 20-unit bounce plays forward and back so the call
        // still gives feedback; the tween is returned so callers can add a delay.
        if (targetY == m_scrollContent.localPosition.y) {
            return m_scrollContent.DOLocalMoveY(targetY + 20f, 0.2f, false).SetEase(Ease.OutSine, 0.7f).SetLoops(2, LoopType.Yoyo);
        }
        return m_scrollContent.DOLocalMoveY(targetY, 0.7f, false).SetEase(Ease.OutBack, 0.7f);
    }

    public void SetInFactActive(bool isActive) {
        m_inFact.gameObject.SetActive(isActive);
    }

    private void SetGradientAlpha(float alpha, bool animate) {
        if (animate) {
            // Activated first so the fade is visible; earlier fades are killed so they don't
            // fight, and a fade to zero deactivates it when it finishes.
            m_gradient.gameObject.SetActive(true);
            m_gradient.DOKill(false);
            m_gradient.DOFade(alpha, 0.7f).OnComplete(() => {
                if (alpha == 0f) {
                    m_gradient.gameObject.SetActive(false);
                }
            });
        } else {
            // Without animation, alpha and active state are set at once.
            m_gradient.gameObject.SetActive(alpha > 0f);
            m_gradient.color = new Color(m_gradient.color.r, m_gradient.color.g, m_gradient.color.b, alpha);
        }
    }
}
