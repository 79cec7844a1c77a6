using UnityEngine;
using DG.Tweening;

/// <summary>
/// Root of scene planet: finds the cameras, creates every part of the main screen and moves
/// between the wheel, the island and the map. Expects the scene's root objects "UIRoot",
/// "UICamera", "Main Camera" and "PerspectiveUICamera" (each camera object with a Camera).
/// </summary>
public class GameManager : MonoBehaviour {
	public static GameManager Instance { get; private set; }

	public Camera uiCamera;
	public Camera worldCamera;
	public Camera perspectiveUICamera;

	public ScreenType startScreen;
	public ScreenType currentScreen;

	public IslandViewManager islandView;
	public Roulette roulette;
	public StealController steal;

	public bool isInboxShown;

	void Awake() {
		Instance = this;
		uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
		worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		perspectiveUICamera = GameObject.Find("PerspectiveUICamera").GetComponent<Camera>();

		CommonAnimations.Init();
		new GameObject("UIManager").AddComponent<UIManager>();
		// The island view comes before the map, whose Awake initialises it with the home island.
		islandView = AssetUtils.GetGameObject("Island/IslandView").GetComponent<IslandViewManager>();
		AssetUtils.GetGameObject("Island/Map/Map");
		roulette = AssetUtils.GetGameObject("Wheel/Roulette").GetComponent<Roulette>();
		roulette.spinPack = SpinPackIcon.Create();
		steal = new StealController();
		AssetUtils.GetGameObject("UI/Shop/Shop").GetComponent<Shop>().Hide(false);
		AssetUtils.GetGameObject("UI/Shop/ShopButton");
		Leaderboard.Create();

		UIManager.Instance.navigationBar.ButtonPressed += NavigationButtonPressed;

		// The wheel's button stays hidden until the go-to-wheel tutorial step, so until then the
		// game starts on the island.
		startScreen = TutorialManager.Instance.IsTutorialStepCompleted(TutorialStep.GoToWheel) ? ScreenType.Wheel : ScreenType.Island;
	}

	void Start() {
		currentScreen = startScreen;
		if (startScreen == ScreenType.Wheel) {
			roulette.Show(true, true);
		} else {
			roulette.Dismiss();
			MapManager.Instance.gameObject.SetActive(true);
			MapManager.Instance.StartAtIsland();
			islandView.Show(0.5f);
		}
		roulette.InitSpecialOffer();
		// The pending popups start once the screen has come in.
		DOVirtual.DelayedCall(1f, ShowNextPopup);
	}

	/// <summary>
	/// The map tutorial that a move to a new island asks for starts once the island screen is free.
	/// </summary>
	void Update() {
		if (MapManager.Instance.shouldDisplayMapTutorial && currentScreen == ScreenType.Island && UIManager.Instance.IsUIInteractionsEnabled) {
			MapManager.Instance.StartTutorial();
		}
	}

	/// <summary>
	/// Pixels of the UI camera per world unit: its pixel height over its orthographic height.
	/// </summary>
	public float UIPixelsPerUnit() {
		return uiCamera.pixelRect.height / (2f * uiCamera.orthographicSize);
	}

	/// <summary>
	/// The side bar slides out during a move and comes back with the new screen's button tucked
	/// away. Friends opens the leaderboard over the current screen, which stays current.
	/// </summary>
	public void NavigationButtonPressed(SideNavigationButton button) {
		switch (button) {
		case SideNavigationButton.Wheel:
			if (currentScreen == ScreenType.Island || currentScreen == ScreenType.Map) {
				UIManager.Instance.navigationBar.Hide(true);
				GoToRoulette(0.3f);
			}
			break;
		case SideNavigationButton.Island:
			if (currentScreen == ScreenType.Wheel) {
				UIManager.Instance.navigationBar.Hide(true);
				roulette.Dismiss();
				MapManager.Instance.gameObject.SetActive(true);
				// The island view's Z, which a trip through the map may have left at the map's.
				Vector3 cameraPosition = worldCamera.transform.position;
				worldCamera.transform.position = new Vector3(cameraPosition.x, cameraPosition.y, MapManager.Instance.IslandViewCameraZ);
				// Shows the island view, and with it the bars, after the cloud has passed.
				MapManager.Instance.GoFromWheelToIsland();
				currentScreen = ScreenType.Island;
			} else if (currentScreen == ScreenType.Map) {
				UIManager.Instance.navigationBar.Hide(true);
				MapManager.Instance.GoFromMapToIsland();
				currentScreen = ScreenType.Island;
				ShowBars(0.7f);
			}
			break;
		case SideNavigationButton.Map:
			if (currentScreen == ScreenType.Wheel) {
				UIManager.Instance.navigationBar.Hide(true);
				roulette.Dismiss();
				MapManager.Instance.gameObject.SetActive(true);
				MapManager.Instance.GoFromWheelToMap();
				currentScreen = ScreenType.Map;
				ShowBars(1.5f);
			} else if (currentScreen == ScreenType.Island) {
				UIManager.Instance.navigationBar.Hide(true);
				islandView.Dismiss();
				MapManager.Instance.GoFromIslandToMap();
				currentScreen = ScreenType.Map;
				ShowBars(0.7f);
			}
			break;
		case SideNavigationButton.Friends:
			Leaderboard.Instance.Show();
			break;
		}
	}

	/// <summary>
	/// Leaves the island or the map and shows the wheel after delay seconds.
	/// </summary>
	public void GoToRoulette(float delay) {
		if (currentScreen == ScreenType.Island || currentScreen == ScreenType.Map) {
			MapManager.Instance.Dismiss();
		}
		currentScreen = ScreenType.Wheel;
		DOVirtual.DelayedCall(delay, () => roulette.Show(true, true));
	}

	void ShowBars(float delay) {
		DOVirtual.DelayedCall(delay, () => {
			UIManager.Instance.navigationBar.Show();
			UIManager.Instance.resourceBar.Show();
		});
	}

	/// <summary>
	/// Shows the first pending popup that nothing else opens; each of them calls this again when
	/// it closes. The queue moves on a frame later, once the popup that calls this has closed.
	/// </summary>
	public void ShowNextPopup() {
		DOVirtual.DelayedCall(0f, ShowPendingPopup);
	}

	void ShowPendingPopup() {
		UserState player = UserState.CurrentPlayer;
		if (IAPStoreItemBehaviour.ShouldDisplayRestoredAnimation()) {
			IAPStoreItemBehaviour.DisplayRestoredAnimation();
		} else if (!player.gotFreeSpins) {
			UIManager.Instance.ShowGetFreeSpinPackPopup(false);
		} else if (PlayerPrefsX.GetBool("ShouldReceiveInstallFromWebReward")) {
			UIManager.Instance.ShowGetFreeSpinPackPopup(true);
		} else if (!isInboxShown && player.inboxMessages.Count > 0) {
			isInboxShown = true;
			UIManager.Instance.ShowInbox();
		} else if (UIManager.Instance.CheckShowLoginDialog()) {
			return;
		} else if (player.newFbFriends.Length > 0) {
			UIManager.Instance.InitNewFriendsPopup();
			UIManager.Instance.ShowNewFriendsPopup();
		} else if (IsIslandCompletePending()) {
			// The celebration plays over the island, so the wheel or the map gives way to it first.
			float delay = 0f;
			if (currentScreen != ScreenType.Island) {
				NavigationButtonPressed(SideNavigationButton.Island);
				delay = 2f;
			}
			DOVirtual.DelayedCall(delay, () => AssetUtils.GetGameObject("Island/IslandCompletePopup").GetComponent<IslandCompletePopup>().Init());
		} else if (IsPromptDue(player.RatePopupState, GameConfig.Instance.rateUsPopupBuildingsPurchased) && !player.neverShowRatePopup) {
			AssetUtils.GetGameObject("UI/Popups/RateUs");
		} else if (IsPromptDue(player.LikePopupState, GameConfig.Instance.likeUsPopupBuildingsPurchased)) {
			AssetUtils.GetGameObject("UI/Popups/LikeUs");
		} else {
			StartTutorial();
		}
	}

	/// <summary>
	/// A complete island moves the player on; the last one plays its all-done celebration once.
	/// </summary>
	bool IsIslandCompletePending() {
		IslandState island = UserState.CurrentPlayer.currIsland;
		bool isLastIsland = GameConfig.Instance.islandOrder[GameConfig.Instance.islandOrder.Count - 1] == island.islandName;
		return island.IslandComplete && (!isLastIsland || PlayerPrefs.GetInt("AllDoneMessageShown") == 0);
	}

	/// <summary>
	/// A prompt's state is the index of the next buildings-purchased threshold it waits for: each
	/// showing moves it on, -1 (done) and past the last threshold end it.
	/// </summary>
	static bool IsPromptDue(int state, System.Collections.Generic.List<int> thresholds) {
		return state >= 0 && state < thresholds.Count && UserState.CurrentPlayer.buildingsPurchased >= thresholds[state];
	}

	/// <summary>
	/// The island tutorial, one step after another: welcome, the first building, the way to the
	/// wheel; the map once a second island is reached.
	/// </summary>
	void StartTutorial() {
		TutorialManager tutorial = TutorialManager.Instance;
		if (currentScreen != ScreenType.Island) {
			return;
		}
		// Each step's callback runs before the manager lets go of that step, so the next one
		// starts a moment later.
		System.Action next = () => DOVirtual.DelayedCall(0.5f, StartTutorial);
		if (!tutorial.IsTutorialStepCompleted(TutorialStep.Welcome)) {
			tutorial.StartTutorialStep(TutorialStep.Welcome, next);
		} else if (!tutorial.IsTutorialStepCompleted(TutorialStep.Build)) {
			tutorial.StartTutorialStep(TutorialStep.Build, next);
		} else if (!tutorial.IsTutorialStepCompleted(TutorialStep.GoToWheel)) {
			tutorial.StartTutorialStep(TutorialStep.GoToWheel);
		} else if (ShouldShowMapTutorial()) {
			tutorial.StartTutorialStep(TutorialStep.NavigateToMap);
		}
	}

	/// <summary>
	/// Asks for a name (or a Facebook login) once, unless the player is already on Facebook or the
	/// name dialog is open.
	/// </summary>
	public bool ShouldShowLoginDialog() {
		return !UserState.CurrentPlayer.isLoginDialogShown && UserState.CurrentPlayer.fbUserID == null && !UIManager.Instance.isLoginDialogShowing;
	}

	/// <summary>
	/// The map is worth a tutorial once there is a second island to scroll to.
	/// </summary>
	public bool ShouldShowMapTutorial() {
		return UserState.CurrentPlayer.islandHistory.Count > 1 && !TutorialManager.Instance.IsTutorialStepCompleted(TutorialStep.NavigateToMap);
	}
}
