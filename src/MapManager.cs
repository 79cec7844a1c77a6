/*
 * Drives the world map of islands. Awake builds one island for each entry in the player's history,
 * then adds not-yet-visited islands from the configured order, lays them out in a row, and wires
 * up the island view, the player UI and the home indicator. The Go* methods switch between the
 * wheel, map and island views by moving the camera, fog and scroll position with DOTween and
 * Utils.DelayedCall timers, and by spreading the islands apart around the focused one. Update
 * makes the islands container and environment follow the UI scroll content at 1/100 of its x
 * position, which is why every scroll target is an island's local x times -100. MoveToNextIsland
 * runs a timed sequence that upgrades the current island, pans one island spacing and unlocks the
 * new island. islandToView and islandsOffset are state shared across all these transitions.
 */
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using DG.Tweening;
using System.Collections.Generic;

public class MapManager : MonoBehaviour {

	private static MapManager instance;

	// the uniform island spacing during a collapsed state
	public static readonly float IslandSpacingX = 13;

	// the same world Y pos for all islands (while in world mode)
	public static readonly float IslandPosY = -3.6f;

	/// <summary>
	/// Sideways push applied in island view: islands before the focused one move by -20 and islands
	/// after it by +20.
	/// </summary>
	private readonly int IslandsOffsetX = 20;

	public readonly float IslandViewCameraZ = 77.5f;
	private readonly float MapViewCameraZ = 60;
	private readonly float MapViewCameraY = 0.0f;
	private readonly float FogIslandY = -45;
	private readonly float FogMapY = -36;
	private Vector3 MapViewPosition = new Vector3(0.0f, 0.0f, 60);
	
	[SerializeField]
	private Canvas canvas;
	public ScrollRect scrollRect;
	private GameObject islandsContainer;
	
	private GameObject environment;
	private GameObject environmentFog;
	public HomeIslandIndicator HomeIslandIndicator;

	public MapTouchHandling MapTouchHandle;

	public SpriteRenderer TransitionCloud;
	public PlayerUI playerUI;
	/// <summary>
	/// Index i holds the island placed at local x = i * IslandSpacingX. History islands are added
	/// first, so the last history entry is the home island.
	/// </summary>
	private List<GameObject> islands;

	private IslandViewManager islandViewManager;

	private Vector3 originalIndicatorPos;
	/// <summary>
	/// True while the islands are spread for island view. It makes the two SetIslandsOffset methods
	/// toggles that do nothing when the same one is called twice in a row.
	/// </summary>
	private bool islandsOffset = false;
	/// <summary>
	/// Set after the first map visit; only the first GoFromWheelToMap pans the scroll in from zero.
	/// </summary>
	private bool isMapShown = false;

	public bool shouldDisplayMapTutorial = false;

	// island to view when we go back to map from island view
	private GameObject islandToView;

	// info for moving to next level
	private GameObject currIsland;
	private IslandManager currIslandManager;
	private GameObject newIsland;

	public static MapManager Instance 
	{ 
		get
		{
			return instance;
		} 
	}

	public GameObject HomeIsland
	{
		get
		{
			// This is the last island built from history; an empty history makes the index -1 and
			// throws.
			return islands[UserState.CurrentPlayer.islandHistory.Count-1];
		}
	}

	public GameObject LastIsland
	{
		get
		{
			return islands[islands.Count-1];
		}
	}

	public void Awake() 
	{
		instance = this;
		// Starts the map hidden; the rest of Awake still runs.
		gameObject.SetActive(false);

		originalIndicatorPos = HomeIslandIndicator.transform.localPosition;

		islands = new List<GameObject>();
		int islandOrderCount = GameConfig.Instance.islandOrder.Count;

		List<string> islandsInHistory = new List<string>();
		foreach (IslandState islandState in UserState.CurrentPlayer.islandHistory)
		{
			islandsInHistory.Add(islandState.islandName);

			GameObject newIsland = IslandManager.CreateIsland(islandState, true, false, UserState.CurrentPlayer, null, false, false, false);
			islands.Add(newIsland);
		}

		// Only islands after the current one in the configured order are added, skipping any
		// already in history, and the list never grows past the configured count. Example: order
		// A,B,C,D with history A,B and current island B adds C and D as locked. If the current
		// island is not found, FindIndex returns -1 and the loop starts at 0.
		int currentIslandOrderIndex = GameConfig.Instance.islandOrder.FindIndex( (string islandName) => { return islandName == UserState.CurrentPlayer.currIsland.islandName;     } );
		for (int i = currentIslandOrderIndex + 1; i < GameConfig.Instance.islandOrder.Count; i++)
		{
			if (islands.Count >= islandOrderCount)
			{
				break;
			}
			string islandName = GameConfig.Instance.islandOrder[i];
			if (!islandsInHistory.Contains(islandName))
			{
				GameObject newIsland = IslandManager.CreateIsland(new IslandState(islandName), false, true, UserState.CurrentPlayer, null, false, false, false);
				islands.Add(newIsland);
			}
		}

		islandsContainer = transform.Find("Islands").gameObject;
		for (int i = 0; i < islands.Count; i++)
		{
			GameObject island = islands[i];
			island.transform.parent = islandsContainer.transform;
			// Example: the third island (i = 2) sits at local x 26, y -3.6.
			island.transform.localPosition = new Vector3(i * IslandSpacingX, IslandPosY, 0);
		}

		islandViewManager = GameManager.Instance.islandView;
		islandViewManager.Init(UserState.CurrentPlayer, true, HomeIsland);

		playerUI = AssetUtils.GetGameObject("UI/PlayerUI").GetComponent<PlayerUI>();
		playerUI.Init(UserState.CurrentPlayer, false);
		playerUI.transform.parent = islandViewManager.IslandManager.transform;
		playerUI.transform.localPosition = new Vector3(0.25f, 9.8f, 0);

		HomeIslandIndicator.transform.SetParent(HomeIsland.transform);
		// Keeps only the indicator's height so it sits horizontally centred on the home island.
		HomeIslandIndicator.transform.localPosition = Vector3.up * HomeIslandIndicator.transform.localPosition.y;

		environment = transform.Find("Environment").gameObject;
		environmentFog = environment.transform.Find("Fog").gameObject;
	}

	public void StartAtIsland()
	{
		transform.position = MapViewPosition;
		// Scroll content uses 100 UI units per world unit, since Update multiplies by 0.01.
		// Example: a home island at x 26 gives content x -2600, the container moves to -26, and
		// the island lands at the container's origin.
		scrollRect.content.transform.localPosition = new Vector3(-HomeIsland.transform.localPosition.x * 100,
																 scrollRect.content.transform.localPosition.y,
																 scrollRect.content.transform.localPosition.z);

		SetIslandsOffsetToIslandView(false, HomeIsland);
		playerUI.Show(false);
		SetScroll(false);
	}

	public void GoFromWheelToMap()
	{
		transform.position = MapViewPosition;
		environmentFog.transform.localPosition = new Vector3(environmentFog.transform.localPosition.x, FogMapY, environmentFog.transform.localPosition.z);

		SetIslandsOffsetToMapView(true, HomeIsland);
		playerUI.Hide(false);
		TransitionCloud.transform.parent = GameManager.Instance.worldCamera.transform;
		TransitionCloud.gameObject.SetActive(true);

		// The cloud is parented to the camera for 1.5 s so it stays in view during the switch,
		// then it returns under the map.
		Utils.DelayedCall(transform, 1.5f, delegate ()
		                  {
		    TransitionCloud.gameObject.SetActive(false);
		    TransitionCloud.transform.parent = gameObject.transform;
		});

		float scrollDelay = 2.6f;
		if (isMapShown)
		{
			scrollRect.content.transform.localPosition = new Vector3(-HomeIsland.transform.localPosition.x * 100,
																	 scrollRect.content.transform.localPosition.y,
																	 scrollRect.content.transform.localPosition.z);
		}
		else
		{
			// First visit: the content starts at the first island and pans to home over 2 s after
			// a 1.6 s delay, finishing at 3.6 s. That end time is why scrollDelay is raised to
			// 3.6.
			scrollRect.content.transform.localPosition = new Vector3(0, scrollRect.content.transform.localPosition.y, scrollRect.content.transform.localPosition.z);
			scrollRect.content.DOLocalMoveX(-HomeIsland.transform.localPosition.x * 100, 2, false).SetDelay(1.6f).SetEase(Ease.InOutQuint);
			scrollDelay = 3.6f;

			isMapShown = true;
		}

		Utils.DelayedCall(transform, 2, delegate () {
			HomeIslandIndicator.DoFadeIn(0.7f);
		});

		// Scrolling stays off until the intro timing has passed, and on the first visit until the
		// pan has ended, so a drag cannot fight it.
		Utils.DelayedCall(transform, scrollDelay, delegate()
		{
			SetScroll(true);
		});
	}

	public void GoFromWheelToIsland()
	{
		transform.position = MapViewPosition;
		environmentFog.transform.localPosition = new Vector3(environmentFog.transform.localPosition.x, FogIslandY, environmentFog.transform.localPosition.z);
		scrollRect.content.transform.localPosition = new Vector3(-HomeIsland.transform.localPosition.x * 100,
																 scrollRect.content.transform.localPosition.y,
																 scrollRect.content.transform.localPosition.z);

		SetIslandsOffsetToIslandView(true, HomeIsland);
		islandViewManager.Show(2f);
		playerUI.Show(false);
		SetScroll(false);

		TransitionCloud.transform.parent = GameManager.Instance.worldCamera.transform;
		TransitionCloud.gameObject.SetActive(true);

		Utils.DelayedCall(transform, 1.5f, delegate ()
		                  {
		    TransitionCloud.gameObject.SetActive(false);
		    TransitionCloud.transform.parent = gameObject.transform;
		});
	}

	public void GoFromMapToIsland()
	{
		SetScroll(false);

		if (islandToView == null)
		{
			islandToView = HomeIsland;
		}

		GameObject nextIslandView = islandToView;
		// All three tweens last 0.7 s so the scroll, the camera zoom and the fog move together.
		scrollRect.content.DOLocalMoveX(-islandToView.transform.localPosition.x * 100, 0.7f, false);
		GameManager.Instance.worldCamera.transform.DOMoveZ(IslandViewCameraZ, 0.7f, false);
		environmentFog.transform.DOLocalMoveY(FogIslandY, 0.7f, false);
		SetIslandsOffsetToIslandView(true, nextIslandView);

		// Only the home island brings up the player UI and the island view; other islands are just
		// zoomed in.
		if (nextIslandView == HomeIsland)
		{
			HomeIslandIndicator.DoFadeOut(0.7f);

			Utils.DelayedCall(transform, 0.5f, delegate ()
			                  {
			    playerUI.Show(true);
			  	islandViewManager.Show(0.5f);
			});
		}
	}

	public void GoFromIslandToMap()
	{
		if (islandToView == null)
		{
			islandToView = HomeIsland;
		}

		// Centres the camera on the island's world x at map height and depth.
		Vector3 mapViewCameraPos = new Vector3(islandToView.transform.position.x, MapViewCameraY, MapViewCameraZ);
		GameManager.Instance.worldCamera.transform.DOMove(mapViewCameraPos, 0.7f, false);
		environmentFog.transform.DOLocalMoveY(FogMapY, 0.7f, false);
		SetIslandsOffsetToMapView(true, islandToView);
		// Cleared so the next map-to-island trip goes home unless a scroll item sets it again.
		islandToView = null;
		playerUI.Hide(true);

		Utils.DelayedCall(transform, 0.5f, delegate ()
		                  {
		    SetScroll(true);
		    HomeIslandIndicator.DoFadeIn(0.7f);
		});

		isMapShown = true;
	}

	public void GoFromPreviousIslandToHomeIsland()
	{
		GoFromIslandToMap();

		// Waits for the 0.7 s zoom-out to finish; clearing islandToView makes GoFromMapToIsland
		// target the home island.
		Utils.DelayedCall(transform, 0.7f, delegate ()
		                  {
		    islandToView = null;
		    GoFromMapToIsland();
		});
	}

	public void Dismiss()
	{
		TransitionCloud.transform.parent = GameManager.Instance.worldCamera.transform;
		TransitionCloud.gameObject.SetActive(true);
		TransitionCloud.transform.localPosition = new Vector3(-4.43f, -0.09f, 2.39f);
		TransitionCloud.transform.DOMoveX(6.64f, 0.5f);

		// Runs while the cloud covers the screen: the islands snap back without animation, then
		// the whole map deactivates. A null islandToView resolves to home inside
		// SetIslandsOffsetToMapView.
		Utils.DelayedCall(transform, 0.3f, delegate ()
		                  {
		    SetIslandsOffsetToMapView(false, islandToView);
		    islandToView = null;
		    TransitionCloud.transform.parent = transform;
		    TransitionCloud.gameObject.SetActive(false);
		    gameObject.SetActive(false);
		});
		islandViewManager.Dismiss();
		HomeIslandIndicator.DoFadeOut(0.1f);
		playerUI.Hide(false);
		SetScroll(false);
	}

	/// <summary>
	/// Walks the islands in order: those before currIsland move by -20, those after it by +20, and
	/// currIsland stays put. Example: islands at 0, 13, 26, 39 focused on the second end up at -20,
	/// 13, 46, 59. If currIsland is not in the list, every island moves left.
	/// </summary>
	private void SetIslandsOffsetToIslandView(bool animate, GameObject currIsland)
	{
		if (islandsOffset == false)
		{
			islandsOffset = true;
			float xOffset = -IslandsOffsetX;
			foreach (GameObject island in islands) {
				if (island == currIsland) {
					xOffset = IslandsOffsetX;
					continue;
				}
				if (animate)
				{
					island.transform.DOLocalMoveX(xOffset, 0.7f, false).SetRelative(true).SetEase(Ease.InSine);
				}
				else
				{
					island.transform.localPosition = new Vector3(island.transform.localPosition.x + xOffset, island.transform.localPosition.y, island.transform.localPosition.z);
				}
			}
		}
	}

	/// <summary>
	/// Reverses the spread; a null currIsland means home. It must receive the same island used when
	/// spreading, or the islands between the two would be shifted the wrong way.
	/// </summary>
	private void SetIslandsOffsetToMapView(bool animate, GameObject currIsland)
	{
		if (islandsOffset)
		{
			islandsOffset = false;
			float xOffset = IslandsOffsetX;
			if (currIsland == null)
			{
				currIsland = HomeIsland;
			}
			foreach (GameObject island in islands) {
				if (island == currIsland) {
					xOffset = -IslandsOffsetX;
					continue;
				}
				if (animate)
				{
					island.transform.DOLocalMoveX(xOffset, 0.7f, false).SetRelative(true).SetEase(Ease.OutSine);
				}
				else
				{
					island.transform.localPosition = new Vector3(island.transform.localPosition.x + xOffset, island.transform.localPosition.y, island.transform.localPosition.z);
				}
			}
		}
	}

    public void StartTutorial() {
		shouldDisplayMapTutorial = false;
		TutorialManager.Instance.StartTutorialStep(TutorialStep.NavigateToMap);
	}

	void Update()
	{
		
		// Converts scroll content x into world x at 1/100 scale; the environment copies it so the
		// background moves with the islands.
		islandsContainer.transform.localPosition = new Vector3(scrollRect.content.localPosition.x * 0.01f, islandsContainer.transform.localPosition.y, islandsContainer.transform.localPosition.z);
		environment.transform.localPosition = new Vector3(islandsContainer.transform.localPosition.x, environment.transform.localPosition.y, environment.transform.localPosition.z);
	}

	public void SetScroll(bool state)
	{
		scrollRect.enabled = state;
	}

	public void MoveToNextIsland(JSONObject rewardData)
	{
		// Expects history to already contain the new island: the second-to-last entry is the
		// island being left and the last is the new one.
		this.currIsland = this.islands[UserState.CurrentPlayer.islandHistory.Count - 2];
		this.currIslandManager = this.currIsland.GetComponent<IslandManager>();
		this.newIsland = this.islands[UserState.CurrentPlayer.islandHistory.Count - 1];
		this.currIslandManager.PrepareWorshipperUpgrade();
		this.HomeIslandIndicator.gameObject.SetActive(false);
		this.playerUI.Hide(true);

		// Both reward branches end in MoveToNextIslandRewardCallback.
		if (rewardData.ContainsKey("spinPacks"))
		{
			CommonAnimations.ReceiveSpinPacks(rewardData.GetInt("spinPacks"), true, true, new System.Action(this.MoveToNextIslandRewardCallback));
		}
		else
		{
			ComboReward comboReward
				= AssetUtils.GetGameObject("UI/ComboUpgrade/ComboReward").GetComponent<ComboReward>();
			comboReward.Init(rewardData, "1");
			comboReward.Show();
			comboReward.Finished += new System.Action(this.MoveToNextIslandRewardCallback);
		}
	}

	private void MoveToNextIslandRewardCallback()
	{
		// Each DelayedCall is timed from now with a growing delay: upgrade at 0 s, zoom out at 3
		// s, pan one spacing (-1300 UI units) at 3.5 s, unlock at 4.5 s, zoom in at 5.5 s, unlock
		// worshipper at 6.5 s, and final setup at 7.5 s.
		float delay = 0f;
		this.currIslandManager.UpgradeWorshipper();
		delay += 3f;

		Utils.DelayedCall(transform, delay, delegate ()
		                  {
			GameManager.Instance.worldCamera.transform.DOMoveZ(MapViewCameraZ, 0.7f, false);
			SetIslandsOffsetToMapView(true, this.currIsland);
		});

		delay += 0.5f;
		Utils.DelayedCall(transform, delay, delegate ()
		                  {
		    scrollRect.content.DOLocalMoveX(-IslandSpacingX * 100, 1f, false).SetRelative(true).SetEase(Ease.InOutSine);
		});

		delay++;
		Utils.DelayedCall(transform, delay, delegate ()
		                  {
		    newIsland.GetComponent<IslandManager>().UnlockIsland();
		});

		delay++;
		Utils.DelayedCall(transform, delay, delegate ()
		                  {
		    GameManager.Instance.worldCamera.transform.DOMoveZ(IslandViewCameraZ, 0.7f, false);
			SetIslandsOffsetToIslandView(true, newIsland);
		});

		delay++;
		Utils.DelayedCall(transform, delay, delegate ()
		                  {
		    newIsland.GetComponent<IslandManager>().UnlockWorshipper();
		});

		delay++;
		Utils.DelayedCall(transform, delay, delegate ()
		                  {
		    this.shouldDisplayMapTutorial = GameManager.Instance.ShouldShowMapTutorial();
		    this.HomeIslandIndicator.gameObject.SetActive(true);
		    this.playerUI.Show(true);
		    this.playerUI.transform.SetParent(this.newIsland.transform, false);
		    this.HomeIslandIndicator.transform.SetParent(HomeIsland.transform);
		    this.HomeIslandIndicator.transform.localPosition = Vector3.up * HomeIslandIndicator.transform.localPosition.y;

			islandViewManager.Init(UserState.CurrentPlayer, false, newIsland);
			islandViewManager.Show(0);

			// A 0.1 s later step re-enables the UI and recomputes shouldDisplayMapTutorial from
			// tutorial progress, replacing the value set above.
			DOVirtual.DelayedCall(0.1f, delegate()
			{
				UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.IslandComplete);
				UIManager.Instance.EnableAutomaticUIUpdates();

				this.shouldDisplayMapTutorial = !TutorialManager.Instance.IsTutorialStepCompleted(TutorialStep.NavigateToMap);

				UIManager.Instance.navigationBar.CheckHiddenButtons();
				UIManager.Instance.navigationBar.Show();

				SocialManager.Instance.ReportIslandComplete();
			});
		});
	}

	public void AddIslandScrollItem(IslandManager islandManager)
	{
		Transform scrollItem = AssetUtils.GetGameObject("Island/Map/IslandScrollItem").transform;
		// Local position and scale are captured before SetParent and restored after, because
		// SetParent keeps the world transform by default.
		Vector3 localPos = scrollItem.localPosition;
		Vector3 localScale = scrollItem.localScale;
		scrollItem.SetParent(scrollRect.content);
		// Inserts the item just before the last existing child.
		scrollItem.SetSiblingIndex(scrollRect.content.childCount-2);
		scrollItem.localPosition = localPos;
		scrollItem.localScale = localScale;

		// On the Map screen, a locked island shakes, while an unlocked one is stored and opens
		// island view. On the Island screen, with the shop closed and more than one island in
		// history, a click returns to the map focused on that island.
		scrollItem.GetComponentInChildren<Button>().onClick.AddListener( delegate () {
			if (GameManager.Instance.currentScreen == ScreenType.Map)
			{
				if (islandManager.isLocked)
				{
					islandManager.ShakeLock();
				}
				else
				{
					islandToView = islandManager.gameObject;
					GameManager.Instance.NavigationButtonPressed(SideNavigationButton.Island);
				}
			}
			else if (GameManager.Instance.currentScreen == ScreenType.Island 
					 && !GameManager.Instance.islandView.IslandShop.IsOpen
					 && UserState.CurrentPlayer.islandHistory.Count > 1) {
				islandToView = islandManager.gameObject;
				GameManager.Instance.NavigationButtonPressed(SideNavigationButton.Map);
			}
		});

		// Example: 5 children give a right padding of -27.
		scrollRect.content.GetComponent<HorizontalLayoutGroup>().padding.right = -9 * (scrollRect.content.childCount - 2);
	}
}
