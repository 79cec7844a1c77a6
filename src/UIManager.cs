/*
 * Central singleton for the game's UI: it loads the resource bar, navigation side bar and overlays
 * at startup, keeps the gold, glory and badge displays in step with the current player, and runs a
 * popup stack under a created "PopupsRoot" transform. Popups are parented under that root in push
 * order, so the last child is the top one; each push and pop re-sorts the popup and the shared
 * dimming overlay so the overlay sits just beneath the top popup. The Show* methods load a popup
 * prefab, rename it and push it, and most return early when a popup of that name is already a
 * child. UI interaction is blocked by a popup being on the stack, by the flag, or by any
 * outstanding disable key, and Escape closes the topmost open panel or falls back to the Wheel
 * screen.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {
    /// <summary>
    /// Popup sorting orders start above this value; each stack level uses two slots, one for the
    /// overlay and one for the popup.
    /// </summary>
    private const int BASE_POPUP_SORTING_ORDER = 100;
    public bool isLoginDialogShowing = false;

    public ResourceBar resourceBar;
    public ProgressBar goldBar;
    public ProgressBar gloryBar;
    public NavigationSideBar navigationBar;
    private OverlayUI overlayUI;
    private GameObject UIInteractionOverlay;
    private List<UIInteractionDisableKey> UIInteractionDisabledBy;
    public bool IsUIInteractionsEnabled {
        get {
            // False while any popup is stacked under popupsRoot, while the flag is cleared, or
            // while any disable key is held; Escape handling uses this to decide between closing
            // panels and closing the top popup.
            return isUIInteractionsEnabled && popups.Count == 0 && popupsRoot.childCount == 0 && UIInteractionDisabledBy.Count == 0;
        }
    }

    private Transform popupsRoot;
    private List<GameObject> popups = new List<GameObject>();
    private List<GameObject> popupsWithOverlay = new List<GameObject>();
    private GameObject spinner;
    private static UIManager instance;
    private bool automaticUIUpdatesEnabled = false;
    private GameObject newFriendsPopup;
    private float lastSetBadgesTime = 0;
    private bool isUIInteractionsEnabled = true;
    int currGoldBalance = -1;
    private Inbox inbox;

    public static UIManager Instance {
        get {
            return instance;
        }
    }

    void Awake() {
        // Instance is set first so other components can reach the manager as soon as it wakes.
        instance = this;
        EnableAutomaticUIUpdates();
        resourceBar = AssetUtils.GetGameObject("UI/ResourceBar").GetComponent<ResourceBar>();
        resourceBar.Hide(false);
        goldBar = resourceBar.transform.Find("Canvas/Content/GoldBar").GetComponent<ProgressBar>();
        goldBar.maxDigits = 10;
        gloryBar = resourceBar.transform.Find("Canvas/Content/GloryBar").GetComponent<ProgressBar>();
        // Seeds the cached charged-tile count so UpdateGlory has a previous value to compare
        // against.
        UserState.CurrentPlayer.cachedValues["ChargedTileCount"] = UserState.CurrentPlayer.ChargedTileCount;

        overlayUI = AssetUtils.GetGameObject("UI/OverlayUI").GetComponent<OverlayUI>();
        // Clicking the dim overlay behind popups tries to close the top popup.
        overlayUI.AddOnClick(PopCurrentPopupUI);
        UIInteractionOverlay = AssetUtils.GetGameObject("UI/DisableUIOverlay");
        // Order 50 keeps this input blocker below the popup range that starts at 100.
        UIInteractionOverlay.GetComponentInChildren<Canvas>().sortingOrder = 50;
        UIInteractionOverlay.SetActive(false);
        UIInteractionDisabledBy = new List<UIInteractionDisableKey>();
        popupsRoot = new GameObject().transform;
        popupsRoot.name = "PopupsRoot";
        // Passing false keeps the new root's local transform values instead of preserving its
        // world position under UIRoot.
        popupsRoot.SetParent(GameObject.Find("UIRoot").transform, false);

        navigationBar = AssetUtils.GetGameObject("UI/NavigationSideBar/NavigationSideBar").GetComponent<NavigationSideBar>();
    }

    void Start() {
        navigationBar.Hide(false);
        goldBar.AnimatedValue = UserState.CurrentPlayer.goldBalance;
        navigationBar.SetBadge(SideNavigationButton.Wheel, UserState.CurrentPlayer.spinsBalance, false);
        UpdateGlory();
    }

    public void UpdateGlory() {
        // When the charged-tile count changed since the last call, the bar is filled to its
        // maximum and the cache is updated; otherwise it shows progress toward the next charge.
        // For example, with rouletteChargedTileGlory 100 and 250 glory points, the bar max is 100
        // and the value is 50.
        if ((int)UserState.CurrentPlayer.cachedValues["ChargedTileCount"] != UserState.CurrentPlayer.ChargedTileCount) {
            gloryBar.AnimatedValue = gloryBar.MaxValue;
            UserState.CurrentPlayer.cachedValues["ChargedTileCount"] = UserState.CurrentPlayer.ChargedTileCount;
        } else {
            gloryBar.animationDuration = 1;
            gloryBar.MaxValue = GameConfig.Instance.rouletteChargedTileGlory;
            gloryBar.AnimatedValue = UserState.CurrentPlayer.gloryPoints % GameConfig.Instance.rouletteChargedTileGlory;
        }
    }

    public Vector3 GetCurrGloryPosition() {
        // Fixed offset from the glory bar's position, returned as a world-space point near the
        // bar.
        return this.gloryBar.transform.position + new Vector3(-1.5f, -0.45f);
    }

    void Update() {
        if (automaticUIUpdatesEnabled) {
            // currGoldBalance starts at -1, so the first enabled frame always pushes the balance
            // to the gold bar; after that only changes animate it.
            if (UserState.CurrentPlayer.goldBalance != currGoldBalance) {
                currGoldBalance = UserState.CurrentPlayer.goldBalance;
                goldBar.AnimatedValue = UserState.CurrentPlayer.goldBalance;
            }

            // Optimization - re-calculate these only once per second.
            if (UnityEngine.Time.time - lastSetBadgesTime > 1) {
                lastSetBadgesTime = UnityEngine.Time.time;
                navigationBar.SetBadge(SideNavigationButton.Wheel, UserState.CurrentPlayer.spinsBalance, true);
                navigationBar.SetBadge(SideNavigationButton.Friends, UserState.CurrentPlayer.giftsPendingAmount, false);
                ShopButton.Instance.SetBadge();
                // The island badge shows 1 when the current island is complete and it is not the
                // last island in islandOrder, otherwise the number of island shop items available.
                if (UserState.CurrentPlayer.currIsland.IslandComplete && GameConfig.Instance.islandOrder[GameConfig.Instance.islandOrder.Count - 1] != UserState.CurrentPlayer.currIsland.islandName) {
                    navigationBar.SetBadge(SideNavigationButton.Island, 1, false);
                }
                else
                {
                    navigationBar.SetBadge(SideNavigationButton.Island, IslandShop.AvailableItemsAmount(), false);
                }
            }
        }

        if (UnityEngine.Input.GetKeyDown(KeyCode.Escape)) {
            if (IsUIInteractionsEnabled) {
                // Escape closes the first open panel in this order: island shop, wheel settings,
                // special offer, leaderboard; with none open on the island, map, shop or friends
                // screens it goes to the wheel.
                if (GameManager.Instance.currentScreen == ScreenType.Island && GameManager.Instance.islandView.IslandShop.IsOpen)
                    GameManager.Instance.islandView.IslandShop.Close(1.0f);
                else if (GameManager.Instance.currentScreen == ScreenType.Wheel && GameManager.Instance.roulette.settings.IsOpen)
                    GameManager.Instance.roulette.settings.Close(1.0f);
                else if (GameManager.Instance.roulette.specialOffer != null && GameManager.Instance.roulette.specialOffer.IsOpen)
                    GameManager.Instance.roulette.specialOffer.Close(1.0f);
                else if (Leaderboard.Instance != null && Leaderboard.Instance.Visible)
                    Leaderboard.Instance.Hide(true);
                else if (GameManager.Instance.currentScreen == ScreenType.Island ||
                        GameManager.Instance.currentScreen == ScreenType.Map ||
                        GameManager.Instance.currentScreen == ScreenType.Shop ||
                        GameManager.Instance.currentScreen == ScreenType.Friends)
                    navigationBar.GoTo(SideNavigationButton.Wheel);
            } else if (popupsRoot.childCount > 0) {
                // While interactions are blocked by a stacked popup, Escape behaves like clicking
                // the overlay behind it.
                PopCurrentPopupUI();
            }
        }
    }

    public void MoveToLayer(GameObject obj, string layerName, string sortingLayerName) {
        // Passing true includes inactive children, so disabled parts of the hierarchy are moved as
        // well.
        foreach (Transform tr in obj.GetComponentsInChildren<Transform>(true))
            tr.gameObject.layer = LayerMask.NameToLayer(layerName);
        
        foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
            renderer.sortingLayerName = sortingLayerName;
    }

    public void PushPopupUI(GameObject popupGO) {
        popupGO.transform.SetParent(popupsRoot);

        // count is read after parenting, so it includes the new popup. The first popup gets order
        // 102 with the overlay at 101; a second gets 104 with the overlay at 103.
        var count = popupsRoot.childCount;
        Popup popup = popupGO.GetComponent<Popup>();
        if (popup != null)
            popup.SetSortingOrder(BASE_POPUP_SORTING_ORDER + count * 2);

        overlayUI.SetSortingOrder(BASE_POPUP_SORTING_ORDER + count * 2 - 1);
        ShowOverlayUI(false);
    }

    public void PopPopupUI(GameObject popupGO) {
        // Only unparented when it is still under popupsRoot, so popping twice or popping an
        // unstacked object leaves its parent alone.
        if (popupGO.transform.parent == popupsRoot)
            popupGO.transform.SetParent(null);

        var count = popupsRoot.childCount;
        if (count == 0) {
            HideOverlayUI();
        } else {
            // The overlay drops under the new top popup; with one popup left it returns to 101,
            // just below that popup's 102.
            overlayUI.SetSortingOrder(BASE_POPUP_SORTING_ORDER + count * 2 - 1);
        }
    }

    public void PopCurrentPopupUI() {
        if (popupsRoot.childCount > 0) {
            var topPopupTransform = popupsRoot.GetChild(popupsRoot.childCount - 1);
            var go = topPopupTransform.gameObject;
            var popup = go.GetComponent<Popup>();
            // Only popups that have a close button and allow background-click closing are closed,
            // by simulating a click on that button.
            if (popup != null && popup.IsCloseBtnExists() && popup.closeOnBackgroundClick) {
                popup.ClickCloseBtn();
            }
        }
    }
    
    public void InitInbox() {
        var inboxGO = AssetUtils.GetGameObject("UI/Inbox/Inbox");
        inbox = inboxGO.GetComponent<Inbox>();
        inbox.Hide(false);
        // The player's inbox messages are copied into a new list before being handed to the inbox.
        var messages = new List<JSONObject>(UserState.CurrentPlayer.inboxMessages);
        inbox.Init(messages);
    }

    public void ShowInbox() {
        // The inbox is created on first use; after RemoveInboxReference clears it, the next
        // ShowInbox builds a new one.
        if (inbox == null)
            InitInbox();
        inbox.Show();
    }

    public void RemoveInboxReference() {
        inbox = null;
    }

    public void EnableAutomaticUIUpdates() {
        automaticUIUpdatesEnabled = true;
    }

    public void DisableAutomaticUIUpdates() {
        automaticUIUpdatesEnabled = false;
    }

    public void ShowModalSpinner() {
        if (!spinner) {
            // An empty GameObject stands in as a stack entry so the overlay is raised above any
            // existing popups while the spinner shows.
            spinner = new GameObject();
            spinner.name = "Spinner";
        }
        PushPopupUI(spinner);
        // PushPopupUI already shows the overlay without a spinner; this call then shows it with
        // the spinner.
        ShowOverlayUI(true);
    }

    public void HideModalSpinner() {
        if (spinner) {
            PopPopupUI(spinner);
            Utils.Destroy(spinner);
            spinner = null;
            // After the spinner is removed, any remaining popups keep the overlay, but without the
            // spinner.
            if (popupsRoot.childCount > 0)
                ShowOverlayUI(false);
        }
    }

    public void ShowOverlayUI(bool showSpinner) {
        overlayUI.Show(showSpinner);
    }

    public void HideOverlayUI() {
        overlayUI.Hide(true);
    }

    public void DisableUIInteractions(UIInteractionDisableKey? key = null) {
        Debug.Log("DisableUIInteractions");
        isUIInteractionsEnabled = false;
        // The flag is cleared on every call, but a key is recorded only once and only a new key
        // turns on the blocking overlay.
        if (key != null && !UIInteractionDisabledBy.Contains((UIInteractionDisableKey)key)) {
            UIInteractionDisabledBy.Add((UIInteractionDisableKey)key);
            UIInteractionOverlay.SetActive(true);
        }
    }

    public void EnableUIInteractions(UIInteractionDisableKey? key = null) {
        Debug.Log("EnableUIInteractions");
        // The flag is set even while other keys remain; IsUIInteractionsEnabled still reports
        // false until the key list is empty, and the overlay is hidden only when the last key is
        // removed.
        isUIInteractionsEnabled = true;
        if (key != null) {
            UIInteractionDisabledBy.Remove((UIInteractionDisableKey)key);
            if (UIInteractionDisabledBy.Count == 0) {
                UIInteractionOverlay.SetActive(false);
            }
        }
    }

    private bool IsDisplayingPopup(string popupName) {
        // Transform.Find with a plain name matches a child of popupsRoot, which is why popups are
        // renamed to a fixed name before being pushed.
        return popupsRoot.Find(popupName) != null;
    }

    public void ShowOutOfSpinsPopup() {
        string name = "OutOfSpinsPopup";
        if (IsDisplayingPopup(name)) {
            return;
        }
        GameObject outOfSpinsPopup = AssetUtils.GetGameObject("UI/Popups/OutOfSpinsPopup");
        outOfSpinsPopup.name = name;
        // The main button opens the spins shop and then closes this popup.
        outOfSpinsPopup.GetComponent<Popup>().AddOnMainBtnClick(() => {
            ShowSpinsShopPopup();
            outOfSpinsPopup.GetComponent<Popup>().Close();
        });
        PushPopupUI(outOfSpinsPopup);
    }

    public void ShowSpinsShopPopup() {
        GameObject IAPPopupShopGo = AssetUtils.GetGameObject("UI/Shop/IAPPopupShop");
        IAPPopupShopGo.name = "SpinsPackPopupShop";
        var IAPPopupShop = IAPPopupShopGo.GetComponent<IAPPopupShop>();
        // The shared IAP shop prefab is renamed and initialised to sell spins packs; it has no
        // duplicate check.
        IAPPopupShop.Init(ProductType.SpinsPack);
        UIManager.Instance.PushPopupUI(IAPPopupShopGo);

    }

    public void ShowGetFreeSpinPackPopup(bool IsInstallFromWebReward = false) {
        // The counter is incremented on every call, including when the popup is already showing.
        Singleton<ErrorHandler>.Instance.IncrementCounter(DebugInfoCounter.free_spins_popup);
        string name = "GetFreeSpins";
        if (IsDisplayingPopup(name)) {
            return;
        }
        GameObject getFreeSpinsPopup = AssetUtils.GetGameObject("UI/Popups/GetFreeSpins");
        getFreeSpinsPopup.name = name;
        Text headerText = getFreeSpinsPopup.transform.Find("Canvas/Frame/Text").GetComponent<Text>();
        if (IsInstallFromWebReward) {
            headerText.text = Localize.Get("install_gift");
        } else {
            headerText.text = Localize.Get("welcome_gift");
        }
            Text btnText = getFreeSpinsPopup.transform.Find("Canvas/Frame/Button/Text").GetComponent<Text>();
        // The button text is filled with the player's SpinsMax as the number of spins offered.
        btnText.text = string.Format(Localize.Get("get_x_spins"), UserState.CurrentPlayer.SpinsMax);
        getFreeSpinsPopup.GetComponent<Popup>().AddOnMainBtnClick(() => {
           
            Singleton<NetworkManager>.Instance.GetFreeSpins(IsInstallFromWebReward, (response) => {
               
                if (response.IsSuccessful && IsInstallFromWebReward) {
                    PlayerPrefs.DeleteKey("ShouldReceiveInstallFromWebReward");
                    int rateTypeFromConfig = 0;
                    // Counts how many building thresholds the player has reached, clamped to the
                    // last index. With thresholds 5, 10 and 20, 12 buildings gives 2 and 25
                    // buildings gives 3, clamped to 2.
                    foreach(int buildingsNeededToShowRatePopup in GameConfig.Instance.rateUsPopupBuildingsPurchased) {
                        if (UserState.CurrentPlayer.buildingsPurchased >= buildingsNeededToShowRatePopup) {
                            rateTypeFromConfig++;
                        }
                    }
                    rateTypeFromConfig = Mathf.Min(rateTypeFromConfig, GameConfig.Instance.rateUsPopupBuildingsPurchased.Count - 1);
                    Singleton<NetworkManager>.Instance.SetRatePopupState(rateTypeFromConfig);
                }
                // The next popup is shown and this one closed whether or not the request
                // succeeded; only the prize animation depends on success.
                GameManager.Instance.ShowNextPopup();
                getFreeSpinsPopup.GetComponent<Popup>().Close();
                if (response.IsSuccessful) {
                    CommonAnimations.PlayAnimationByPrize(1, PrizeType.SpinsPack, null);
                }
            });
        });
        PushPopupUI(getFreeSpinsPopup);
    }

    public void InitNewFriendsPopup() {
        newFriendsPopup = AssetUtils.GetGameObject("UI/Popups/NewFriends");
        NewFriends newFriends = newFriendsPopup.GetComponent<NewFriends>();
        newFriends.gameObject.name = "NewFriends";
        // Prepares the popup ahead of time; ShowNewFriendsPopup does nothing until this has run.
        newFriends.Init(UserState.CurrentPlayer.newFbFriends);
    }

    public void ShowNewFriendsPopup() {
        if (newFriendsPopup == null) {
            return;
        }
        newFriendsPopup.GetComponent<NewFriends>().Show();
        PushPopupUI(newFriendsPopup);
    }

    /// <summary>
    /// Returns false when the connect popup is already showing; otherwise returns GameManager's
    /// decision, which is true even when only the name dialog ends up shown.
    /// </summary>
    public bool CheckShowLoginDialog() {
        string name = "FBConnect";
        if (IsDisplayingPopup(name))
            return false;
        bool shouldShowLoginDialog = GameManager.Instance.ShouldShowLoginDialog();
        if (shouldShowLoginDialog) {
            if (FacebookConnect.IsSupported) {
                Singleton<ErrorHandler>.Instance.IncrementCounter(DebugInfoCounter.fb_connect_popup);

                Popup facebookConnectPopup = AssetUtils.GetGameObject("UI/Popups/FBConnect").GetComponent<Popup>();
                facebookConnectPopup.name = name;
                Text bodyText = facebookConnectPopup.transform.Find("Canvas/Frame/Text").GetComponent<Text>();
                // The child to reveal is found by appending "Image" to the configured reward type,
                // so the prefab needs a matching child for each type used.
                GameObject imagesContainer = facebookConnectPopup.transform.Find("Canvas/Frame/" + GameConfig.Instance.fbConnectReward.type+"Image").gameObject;

                imagesContainer.SetActive(true);
                // The shown reward is the configured amount times SpinsMax; for example, amount 2
                // and SpinsMax 50 show 100.
                bodyText.text = string.Format(Localize.Get("x_free_spins"), GameConfig.Instance.fbConnectReward.amount * UserState.CurrentPlayer.SpinsMax);
                
                facebookConnectPopup.AddOnMainBtnClick(() => {
                    FacebookConnect.ConnectWithCallback((connectResult) => {
                        if (connectResult) {		// logged-in
                                GameManager.Instance.ShowNextPopup();
                        } else {
                            // A failed or cancelled connect falls back to asking for a name.
                            ShowLoginNameDialog();
                        }
                        facebookConnectPopup.Close();
                    });
                });
                facebookConnectPopup.AddOnCloseBtnClick(() => {
                    // Closing without being logged in also falls back to the name dialog.
                    if (!Facebook.Unity.FB.IsLoggedIn) {
                        ShowLoginNameDialog();
                    }
                });
                PushPopupUI(facebookConnectPopup.gameObject);
                
                GameManager.Instance.isInboxShown = true;
            } else {    // FB isn't supported, show name dialog
                ShowLoginNameDialog();
            }
        }
        return shouldShowLoginDialog;
    }

    void ShowLoginNameDialog() {
        string name = "EnterName";
        if (IsDisplayingPopup(name))
            return;
        GameObject enterNamePopup = AssetUtils.GetGameObject("UI/Popups/EnterName");
        enterNamePopup.name = name;
        PushPopupUI(enterNamePopup);
        // isLoginDialogShowing is set here and is not cleared anywhere in this class.
        isLoginDialogShowing = true;
        
    }

    public void ShowConsumeCouponDialog() {
        string name = "ConsumeCoupon";
        if (IsDisplayingPopup(name))
            return;
        GameObject consumeCouponPopup = AssetUtils.GetGameObject("UI/Popups/ConsumeCoupon");
        consumeCouponPopup.name = name;
        PushPopupUI(consumeCouponPopup);

    }

    public void ShowSpinPacksPopup()
    {
        string name = "SpinPackPopup";
        if (IsDisplayingPopup(name))
            return;
        GameObject popup = AssetUtils.GetGameObject("UI/Popups/SpinPackPopup");
        popup.name = name;
        PushPopupUI(popup);
        // On the wheel screen the popup closes toward the spin pack icon, which is hidden while
        // the popup is open and shown again by the close button.
        if(GameManager.Instance.currentScreen == ScreenType.Wheel) {
            SpinPackPopup spinPackPopup = popup.GetComponent<SpinPackPopup>();
            SpinPackIcon spinPackButton = GameManager.Instance.roulette.spinPack;
            spinPackPopup.SetClosedPosition(spinPackButton.transform.position);
            spinPackButton.ToInvisible();
            spinPackPopup.AddOnCloseBtnClick(spinPackButton.ToVisible);
        }

    }

    public void RateGame() {
        Application.OpenURL("market://details?id=APP_PACKAGE_ID");
    }

    public void OpenFacebookPage() {
        float time = Time.realtimeSinceStartup;
        Application.OpenURL("fb://page/FACEBOOK_PAGE_ID");
        // The time since the first open call is compared with one second; within that window, the
        // web page is opened as well.
        if (Time.realtimeSinceStartup - time <= 1f) {     // if didn't work, open a browser
            Application.OpenURL("https://www.facebook.com/FACEBOOK_PAGE_NAME/");
        }
    }
}
