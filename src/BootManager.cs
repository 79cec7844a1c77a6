/*
 * Runs the boot sequence as a per-frame state machine. Update reads bootState and calls one
 * handler, and each handler or network callback moves bootState on: GameOps config load, then
 * server login, then asset bundle download, then the planet scene. Awake first builds the
 * persistent loading UI, resolves the server address and prepares stored ids, before any state
 * runs. The connection steps share retryTimestamp and failureReason with HandleTimeout and the
 * error handlers, which retry by moving back to a ready state. The loading bar, the status text
 * and static results such as ServerPath and the restored steal and attack data are shared with the
 * UI and with later scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using DG.Tweening;
using UnityEngine.UI;
using Fabric;
using Options;
using Boomlagoon.JSON;
using AssetBundles;
using Soomla.Store;
using PurchaseTypes;
using Fabric.Internal;
using Fabric.Internal.Crashlytics;
using MiniJSON;

public class BootManager : MonoBehaviour {

	public static BootManager Instance { get; private set; }

	Text status;
	Text tips;

	public bool resetUser;
	public string loadUserId;
  public ServerName server;

	/// <summary>
	/// Maps each ServerName to a base URL. Awake writes the ServerName.Custom entry from
	/// customServer before it looks up the chosen server.
	/// </summary>
	Dictionary<ServerName, string> serverPaths = new Dictionary<ServerName, string>()
	{
		{ServerName.Local, "http://localhost:9292/"},
		{ServerName.Dev, "http://greedygodsdev.telnotix.com/" },
		{ServerName.Prod, "http://greedygodsprod.telnotix.com/"}
	}; 
	/// <summary>
	/// Returns the redirect address set by a server response if one exists, otherwise the address
	/// chosen in Awake.
	/// </summary>
	public static string ServerPath {
		get { return string.IsNullOrEmpty(redirectServerPath) ? serverPath : redirectServerPath; }
	}

	public string customServer;
	static string serverPath;
	/// <summary>
	/// Set only in OnNetworkInitialized. Null or empty means no redirect is active.
	/// </summary>
	static string redirectServerPath = null;

	int tipsAmount = 3;

	public string version;
	static string clientVersion;
	public static string ClientVersion {get {return clientVersion;}}

	/// <summary>
	/// Filled from the login response when it carries restore data. It is static so later scenes
	/// can read it after the boot scene is gone.
	/// </summary>
	static Boomlagoon.JSON.JSONObject restoredStealData = null;
	public static Boomlagoon.JSON.JSONObject RestoredStealData { get { return restoredStealData; } }

	static Boomlagoon.JSON.JSONObject restoredAttackData = null;
	public static Boomlagoon.JSON.JSONObject RestoredAttackData { get { return restoredAttackData; } }

	/// <summary>
	/// Current count of trailing dots, from 0 to 3, kept up to date by UpdateStatusText.
	/// </summary>
	int currStatusTextDots = 0;
	string statusText;

	string StatusText {
		get { return statusText; }
		// A new value redraws the label with the current dot count, so the dot animation doesn't
		// restart. Setting the same value does nothing.
		set {
			if (statusText != value) {
				statusText = value;
				StringBuilder statusBuilder = new StringBuilder(statusText);
				for (int i = 0; i < currStatusTextDots; ++i) {
					statusBuilder.Append(".");
				}
				status.text = statusBuilder.ToString();
				
				// resize status text because sometimes after setting its size, unity hasn't yet updated custom AA effect in its shader yet
				float newWidth = LayoutUtility.GetPreferredWidth(status.rectTransform);
				status.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth + 1f);
			}
		}
	}
	
	GameObject updateButton;
	string failureReason;
	string serverMessage;
	/// <summary>
	/// Realtime deadline, used both as the ten-second connection timeout and as the wait before a
	/// retry after a server error.
	/// </summary>
	float retryTimestamp;
	bool loadPlanetSceneStarted;
	/// <summary>
	/// firstTimeout is true only for the first timeout of this boot. timeoutOccured stays true
	/// after that, so later timeouts show error text that the first one hides.
	/// </summary>
	bool firstTimeout;
	bool timeoutOccured;

	float awakeTime;
	float lastDownloadedBundleTime;
	int totalBundlesCount;
	int downloadedBundlesCount;
	/// <summary>
	/// Bar value when the bundle download began. It is the start point for interpolating bundle
	/// progress up to MaxValue.
	/// </summary>
	int loadingBarValueOnBundleDownloadStart;
	ProgressBar loadingBar;

	/// <summary>
	/// States roughly in the order boot passes through them. Each ReadyToConnect state makes Update
	/// start a connection, and each error state loops back to its matching ready state.
	/// </summary>
	public enum BootState {
		GameOpsReadyToConnect,
		GameOpsConnecting,
		GameOpsErrorOccured,
		ServerReadyToConnect,
		ServerConnecting,
		ServerErrorOccured,
		AssetBundleManagerInitializing,
		DownloadingBundles,
		Done
	}

	[System.NonSerialized]
	public BootState bootState;

	public static bool IsPlinga { get; private set; }
	public static string PlingaUserID { get; private set; }
	public static string PlingaSessionKey { get; private set; }
	public static string PlingaSessionID { get; private set; }

	public void PlingaInitDone(string plingaDataString) {
		// Element 0 is the flag. When it is "true", elements 1 to 3 are the user id, session key
		// and session id, so "true!@!u!@!k!@!s" gives u, k and s.
		string[] plingaDataArray = plingaDataString.Split(new [] { "!@!" }, System.StringSplitOptions.None);
		IsPlinga = plingaDataArray[0] == "true";
		Debug.Log("PlingaInitDone. IsPlinga = " + IsPlinga);
		if (IsPlinga) {
			PlingaUserID = plingaDataArray[1];
			PlingaSessionKey = plingaDataArray[2];
			PlingaSessionID = plingaDataArray[3];
		}
		// Resets the state machine so the GameOps connection starts again on the next Update.
		bootState = BootState.GameOpsReadyToConnect;
    }

    [DllImport("__Internal", EntryPoint="_EnableLocalNotificationIOS8")]
    private static extern void _EnableLocalNotificationIOS8();

	void Awake () {
		IsPlinga = false;
		bootState = BootState.GameOpsReadyToConnect;
		Instance = this;
		clientVersion = version;
        // The custom entry must be set before the lookup so that ServerName.Custom resolves to the
        // inspector value.
        serverPaths[ServerName.Custom] = customServer;
        serverPath = serverPaths[server];
		new GameObject("FabricInit").AddComponent<Fabric.Internal.FabricInit>();
		new GameObject("CrashlyticsInit").AddComponent<Fabric.Internal.Crashlytics.CrashlyticsInit>();
		GameObject appsFlyerTracker = new GameObject("AppsFlyerTrackerCallbacks");
		appsFlyerTracker.AddComponent<AppsFlyerTrackerCallbacks>();
		appsFlyerTracker.AddComponent<AppsFlyerTracker>();
		
		// Unity cache expiry in seconds, which is seven days.
		Caching.expirationDelay = 604800;


		// The container survives scene loads, so an earlier boot leaves one behind. It is removed
		// before a fresh one is made.
		var oldBootContainer = GameObject.Find("BootContainer");
		if (oldBootContainer != null) {
			Utils.Destroy(oldBootContainer, 0f);
		}

		GameObject bootContainer = GameObject.Instantiate(Resources.Load("Boot/BootContainer")) as GameObject;
		bootContainer.name = "BootContainer";
		DontDestroyOnLoad(bootContainer);

		GameObject loadUserIdWarning = bootContainer.transform.Find("Canvas/LoadUserIdWarning").gameObject;
		loadUserIdWarning.SetActive(false);

		updateButton = bootContainer.transform.Find("UpdateMessage").gameObject;
		updateButton.SetActive(false);
		updateButton.GetComponent<Message>().AddOnMainBtnClick(OnUpdateClicked);

		loadingBar = bootContainer.GetComponentInChildren<ProgressBar>();
		loadingBar.MaxValue = 100;
		loadingBar.Value = 0;

		tips = bootContainer.transform.Find("Canvas/TipsMessage").gameObject.GetComponent<Text>();
		status = bootContainer.transform.Find("Canvas/StatusMessage").gameObject.GetComponent<Text>();

		if (resetUser) {
			PlayerPrefs.DeleteAll();
		}

		// userIdLoaded marks that prefs hold a forced user id. When no id is forced any more, all
		// prefs are wiped so the device stops using the forced account.
		bool wasIdChange = PlayerPrefsX.GetBool("userIdLoaded");
		if (string.IsNullOrEmpty(loadUserId) && wasIdChange) {
			PlayerPrefsX.SetBool("userIdLoaded", false);
			PlayerPrefs.DeleteAll();
		}

		// Forcing an id writes it and a fixed token into prefs and shows the warning label.
		if (!string.IsNullOrEmpty(loadUserId)) {
			PlayerPrefsX.SetBool("userIdLoaded", true);
			PlayerPrefs.SetString("userID", loadUserId);
			PlayerPrefs.SetString("userToken", "DEBUG_USER_TOKEN_PLACEHOLDER");
			loadUserIdWarning.SetActive(true);
		}
		
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Screen.orientation = ScreenOrientation.Portrait;

		// Start time for HandleDone's minimum three-second boot screen.
		awakeTime = Time.time;

		// Reset fills every error counter, so it must run before anything calls IncrementCounter.
		Singleton<ErrorHandler>.Instance.Init();
		Singleton<ErrorHandler>.Instance.Reset();

		// With integer bounds Random.Range excludes the upper bound, so with tipsAmount 3 the key
		// is boot_tip_0, boot_tip_1 or boot_tip_2.
		tips.text = Localize.Get("boot_tip_" + Mathf.RoundToInt(Random.Range(0, tipsAmount)));

		// The device id is fetched once and kept in prefs. If any Java call fails, "-1" is stored
		// and because the key now exists no later attempt is made.
		if (!PlayerPrefs.HasKey("deviceID")) {
			try {
				//get device id, and store it to player prefs as a backup method
				AndroidJavaClass androidClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activityObject = androidClass.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject contentResolver = activityObject.Call<AndroidJavaObject>("getContentResolver");
				AndroidJavaClass secureClass = new AndroidJavaClass("android.provider.Settings$Secure");
				string deviceId = secureClass.CallStatic<string>("getString", contentResolver, "android_id");
				PlayerPrefs.SetString("deviceID", deviceId);
			} catch {
				Debug.LogError("Can't get device id");
				PlayerPrefs.SetString("deviceID", "-1");
			}
		}
		
		// The manager survives scene loads, so it is created and initialised only when none exists
		// yet.
		if (GameObject.Find("PushNotificationsManager") == null) {
			GameObject pnManager = new GameObject("PushNotificationsManager");
			DontDestroyOnLoad(pnManager);
			CrossPlatformPushNotificationController pnController = pnManager.AddComponent<CrossPlatformPushNotificationController>();
			pnController.Init();
			PushNotifications pnNotifications = pnManager.AddComponent<PushNotifications>();
			pnNotifications.Init();
		}

		AppStateManager.Instance.Init();
		
		GameObject soundManager = GameObject.Instantiate(Resources.Load("Boot/MasterAudio")) as GameObject;
		DontDestroyOnLoad(soundManager);

		StatusText = Localize.Get("loading");
		loadPlanetSceneStarted = false;
	}
	
	void Start () {
		SoundManager.Instance.Init();
	}

	/// <summary>
	/// Reports the click only once GameOps is initialised, then opens the game's store page.
	/// </summary>
	void OnUpdateClicked() {
		if (GameOps.Status == GameOps.GameOpsStatus.INITIALIZED) {
			GameOps.ReportEvent("update_client_clicked");
		}
		
		Application.OpenURL("market://details?id=com.telnotix.greedygods");
	}

	void InitGameOps() {
		Debug.Log(Time.time + " BootManager::InitGameOps");

		bootState = BootState.GameOpsConnecting;
		// HandleTimeout checks this ten-second real-time deadline while the state is
		// GameOpsConnecting.
		retryTimestamp = Time.realtimeSinceStartup + 10;
		
		if (GameOps.Status == GameOps.GameOpsStatus.INITIALIZED) {
			// GameOps was already initialised by an earlier boot, so the callback runs at once
			// with no config.
			OnGameConfigLoaded(null);
		}
		else {
            GameOps.Init("tiny_islands", ClientVersion, "{}", "{}");
			// Removing the handler before adding it keeps a single subscription across retries.
			GameOps.onConfigLoad -= OnGameConfigLoaded;
			GameOps.onConfigLoad += OnGameConfigLoaded;
		}
	}

	void OnGameConfigLoaded(Boomlagoon.JSON.JSONObject config)	{
		Debug.Log(Time.time + " BootManager::OnGameConfigLoaded");
		// Unsubscribes so that repeated config loads don't advance the boot twice.
		GameOps.onConfigLoad -= OnGameConfigLoaded;

		// A callback that arrives after a timeout has already moved the state on is ignored.
		if (bootState == BootState.GameOpsConnecting) {
			if (GameOps.Status == GameOps.GameOpsStatus.INITIALIZED){
				loadingBar.Value += 5;
				bootState = BootState.ServerReadyToConnect;
			}
			else {
				// Not initialised. The state switches to the error state only if the deadline has
				// passed; otherwise it stays GameOpsConnecting and Update keeps checking.
				HandleTimeout(BootState.GameOpsErrorOccured);
			}
		}
	}
	
	void InitializeNetwork() {
		Debug.Log(Time.time + " BootManager::InitializeNetwork");

		bootState = BootState.ServerConnecting;
		retryTimestamp = Time.realtimeSinceStartup + 10;

		Debug.Log(string.Format("user id: {0}\npush token {1}\ndevice id {2}", UserState.CurrentPlayer.userID, Singleton<PushNotifications>.Instance.GetPushToken(), PlayerPrefs.GetString("deviceID")));

		// The id arrives asynchronously and only non-empty values are stored. This login may
		// therefore send a value stored by an earlier run, or an empty string.
		Application.RequestAdvertisingIdentifierAsync((string advertisingID, bool trackingEnabled, string errorMsg) =>
		{
		    if (advertisingID != null && advertisingID != "") PlayerPrefs.SetString("advertisingID", advertisingID);
		});

		// The ad reward id and time are sent only while a pending reward is flagged. They are
		// cleared after a successful login.
		string rewardId = null;
		string rewardTime = null;
		if (PlayerPrefsX.GetBool("haveAdReward")) {
			rewardId = PlayerPrefs.GetString("haveAdRewardID");
			rewardTime = PlayerPrefs.GetInt("haveAdRewardTime").ToString();
		}

		Singleton<NetworkManager>.Instance.Initialize(
			"0",
			Singleton<PushNotifications>.Instance.GetPushToken(), 
			PlayerPrefs.GetString("deviceID"),
			PlayerPrefs.GetString("advertisingID"),
			rewardId,
			rewardTime,
			PlayerPrefsX.GetBool("StealInProgress"),
			PlayerPrefsX.GetBool("AttackInProgress"),
			OnNetworkInitialized);
	}
	
	void OnNetworkInitialized(NetworkResponse response) {
		Debug.Log (Time.time + " BootManager::OnNetworkInitialized");

		if (response.IsSuccessful) {
            // A server may name another address. For example, base A with a response of B sets the
            // redirect to B and reconnects; if B later answers A, A equals serverPath, so the
            // redirect is cleared.
            if (response.ResponseData.ContainsKey("serverPath"))
            {
                var redirectPath = response.ResponseData.GetString("serverPath");

                if (!string.IsNullOrEmpty(redirectPath) && redirectPath != ServerPath)
                {
                    redirectServerPath = redirectPath == serverPath ? null : redirectPath;
                    // Returning here skips all success work and the boot event. Update reconnects
                    // to the new address on the next frame.
                    bootState = BootState.ServerReadyToConnect;
                    return;
                }
            }

            // Second 5-point step. Together with the GameOps step, the bar normally stands at 10
            // when bundles start.
            loadingBar.Value += 5;

			Debug.Log("User successfully loaded, ID: " + UserState.CurrentPlayer.userID);
			PlayerPrefsX.SetBool("haveAdReward", false);
			PlayerPrefs.DeleteKey("haveAdRewardID");
			PlayerPrefs.DeleteKey("haveAdRewardTime");

			if (response.ResponseData.ContainsKey("rewarded_extra_data")) {
				var rewardedExtraData = response.ResponseData.GetObject("rewarded_extra_data");
				int productAmount = rewardedExtraData.GetInt("productAmount");
				// productType must be the name of a PrizeType member, otherwise Enum.Parse throws.
				PrizeType productType = (PrizeType) System.Enum.Parse(typeof(PrizeType), rewardedExtraData.GetString("productType"));
				FreeOffer.SetAnimationFromInitialized(productAmount, productType);
			}

			// GameConfig must be initialised here because the code below reads storeItems,
			// islandOrder and assetBundlesVersionName.
			GameConfig.Instance.Init(response.ResponseData.GetObject("gameConfig"));
	        FacebookConnect.Init();

	        bootState = BootState.AssetBundleManagerInitializing;
			StatusText = Localize.Get("loading");

			AppsFlyerTracker.instance.SendConversionDataToServer();

			if (Purchaser.IsSupported) {
					// The store item keys are passed as the product ids to initialise purchasing.
					string[] jsonNames = new string[GameConfig.Instance.storeItems.Keys.Count];
					GameConfig.Instance.storeItems.Keys.CopyTo(jsonNames, 0);
					Singleton<Purchaser>.Instance.InitializePurchasing(jsonNames);
		    }

			HeyzapAdsWrapper.Start("YOUR_HEYZAP_PUBLISHER_ID");
			HZIncentivizedAdWrapper.Fetch();

			if (response.ResponseData.ContainsKey("restoreStealData")) {
				restoredStealData = response.ResponseData.GetObject("restoreStealData");
			}

			if (response.ResponseData.ContainsKey("restoreAttackData")) {
				restoredAttackData = response.ResponseData.GetObject("restoreAttackData");
			}

			SocialManager.Create();

			// The bundle URL contains the config's bundle version name, so a new version name
			// points at a new folder.
			var path = string.Format("games.telnotix.com/greedygods/bundles/{0}/", GameConfig.Instance.assetBundlesVersionName);
			
			path = "https://" + path;

	        AssetBundleManager.SetSourceAssetBundleURL(path);
	        // HandleAssetBundleManagerInitializing polls each frame until this initialisation
	        // finishes.
	        AssetBundleManager.Initialize();

		} else {
			bootState = BootState.ServerErrorOccured;
			failureReason = response.FailureReason;
			// The retry comes after about nine seconds, because HandleErrorOccurred retries once
			// the countdown drops to one second.
			retryTimestamp = Time.realtimeSinceStartup + 10;
			if (response.ResponseData != null && response.ResponseData.ContainsKey("message"))
			{
				serverMessage = response.ResponseData.GetString("message");
			}
		}
        // The boot event is reported for both outcomes, with an empty reason on success.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["success"] = response.IsSuccessful;
        dict["reason"] = response.IsSuccessful ? string.Empty : response.FailureReason;
        GameOpsUtils.ReportEvent("boot", dict);
    }

	/// <summary>
	/// One handler runs per frame, chosen by bootState. The ready states call methods that switch
	/// straight to a connecting state, so each attempt starts only once.
	/// </summary>
	void Update () {
		if (bootState == BootState.GameOpsReadyToConnect) {
			InitGameOps();
		}
		else if(bootState == BootState.GameOpsConnecting) {
			HandleTimeout(BootState.GameOpsErrorOccured);
		}
		else if (bootState == BootState.GameOpsErrorOccured) {
			HandleGameOpsErrorOccured();
		}
		else if (bootState == BootState.ServerReadyToConnect) {
			InitializeNetwork();
		}
		else if (bootState == BootState.ServerConnecting) {
			HandleTimeout(BootState.ServerErrorOccured);
		}
		else if (bootState == BootState.ServerErrorOccured) {
			HandleErrorOccurred();		
		}
		else if (bootState == BootState.AssetBundleManagerInitializing) {
			HandleAssetBundleManagerInitializing();	
		}
		else if (bootState == BootState.DownloadingBundles) {
			HandleDownloadingBundles();
		}
		else if (bootState == BootState.Done) {
			HandleDone();
		}

		// Runs every frame whatever the state, to animate the dots.
		UpdateStatusText();
	}

	void HandleTimeout(BootState errorBootState) {
		// retryTimestamp is not moved here, so after a timeout the error handlers see a countdown
		// of 0 and retry on their next frame.
		if (Time.realtimeSinceStartup > retryTimestamp) {
			bootState = errorBootState;
			failureReason = "connection_timeout";

			if (!timeoutOccured) {
				timeoutOccured = true;
				firstTimeout = true;
			} else {
				firstTimeout = false;
			}
		}
	}

	void HandleGameOpsErrorOccured() {
		float countdown = Mathf.Max(0, retryTimestamp - Time.realtimeSinceStartup);
		if (countdown <= 1) {
			bootState = BootState.GameOpsReadyToConnect;
		}
		// The cannot-connect text appears only from the second timeout on; the first one retries
		// silently.
		if (timeoutOccured && !firstTimeout) {
			StatusText = Localize.Get("cant_connect_to_server");
		}
	}

	void HandleErrorOccurred() {
		float countdown = Mathf.Max(0, retryTimestamp - Time.realtimeSinceStartup);
		// Picks the status text from failureReason. It retries by going back to
		// ServerReadyToConnect once the countdown is at most one second.
		if (failureReason == "session_invalid") {
			StatusText = Localize.Get("invalid_token_message");
		}
		else if (failureReason == "user_not_found") {
			StatusText = Localize.Get("error_user_not_found_message");
		}
		else if (failureReason == "client_obsolete") {
			// Forcing the countdown to 10 on every frame means this case never retries, and the
			// player is left with the update message.
			countdown = 10f;
			updateButton.transform.Find("Canvas/Frame/Content").GetComponent<Text>().text = Localize.Get("update_required_content");
			updateButton.transform.Find("Canvas/Frame/Button/Text").GetComponent<Text>().text = Localize.Get("update");
			updateButton.SetActive(true);
			StatusText = Localize.Get("update_required");
		}
		else if (failureReason == "more_islands_then_max_on_web") {
			// Also never retries. The message is shown with its button hidden and its text moved
			// down 20 units.
			countdown = 10f;

			Transform frame = updateButton.transform.Find("Canvas/Frame/Content");
			frame.localPosition = Vector3.down * 20f;
			frame.GetComponent<Text>().text = Localize.Get("more_islands_then_max_on_web_content");
			updateButton.transform.Find("Canvas/Frame/Button").gameObject.SetActive(false);
			StatusText = Localize.Get("update_required");
			updateButton.SetActive(true);
		}
		else if (failureReason == "game_config_changed") {
			// Clears the stored config hash before the next login attempt.
			GameConfig.Instance.configHash = null;
			StatusText = Localize.Get("applying_changes");
		}
		else if (failureReason == "connection_failure") {
			StatusText = Localize.Get("cant_connect_to_server");
		}
		else if (failureReason == "server_shutdown")
		{
			// Never retries. Shows the server's own message when one was sent.
			countdown = 10f;
			StatusText = string.IsNullOrEmpty(serverMessage) ? Localize.Get("server_down_message") : serverMessage;
		}
		else if ((failureReason != "connection_timeout" || (timeoutOccured && !firstTimeout))) {
			StatusText = Localize.Get("server_maintenance_message");
		}

		if (countdown <= 1) {
			bootState = BootState.ServerReadyToConnect;
		}
	}

	void HandleAssetBundleManagerInitializing() {
		if (AssetBundleManager.IsInitialized) {
			bootState = BootState.DownloadingBundles;

			// Each island in islandOrder is queued by its lowercased name and given an asset
			// prefix. For example, island Forest gives bundle islands/forest and prefix
			// Assets/Islands/Forest/.
			foreach(var islandName in GameConfig.Instance.islandOrder) {
				AssetBundleManager.LoadAssetBundle("islands/" + islandName.ToLower());
				AssetUtils.SetAssetPrefix("islands/" + islandName.ToLower(), string.Format("Assets/Islands/{0}/", islandName));
			}

			lastDownloadedBundleTime = Time.time;
			// Counted right after queueing, so this is the number of bundles still pending at this
			// moment.
			totalBundlesCount = AssetBundleManager.m_DownloadingBundles.Count;
			downloadedBundlesCount = 0;

			loadingBarValueOnBundleDownloadStart = loadingBar.Value;
		}
		else {
			if (AssetBundleManager.m_DownloadingErrors.Count > 0) {
				// Errors are cleared first so that only one delayed retry is scheduled, one second
				// later.
				AssetBundleManager.m_DownloadingErrors.Clear();
				Utils.DelayedCall(transform, 1f, ()=>{
					AssetBundleManager.Initialize();
				});
			}
		}
	}

	void HandleDownloadingBundles() {
		// Finished only when nothing is downloading and no error is pending.
		if (AssetBundleManager.m_DownloadingBundles.Count == 0 && AssetBundleManager.m_DownloadingErrors.Count == 0) {
			loadingBar.Value = loadingBar.MaxValue;
			bootState = BootState.Done;
		}
		else {
			// if there are errors, retry immediately.
			var downloadingErrorsEnumerator = AssetBundleManager.m_DownloadingErrors.Keys.GetEnumerator();
			// Failed bundles are logged and queued again at once, then the error list is cleared.
			while (downloadingErrorsEnumerator.MoveNext()) {
				Debug.LogError(string.Format("bundle {0} download failed with error {1}", downloadingErrorsEnumerator.Current, AssetBundleManager.m_DownloadingErrors[downloadingErrorsEnumerator.Current]));
				AssetBundleManager.LoadAssetBundle(downloadingErrorsEnumerator.Current.ToLower());
			}
			AssetBundleManager.m_DownloadingErrors.Clear();

			var currDownloadedBundlesCount = totalBundlesCount - AssetBundleManager.m_DownloadingBundles.Count;
			if (currDownloadedBundlesCount != downloadedBundlesCount) {
				downloadedBundlesCount = currDownloadedBundlesCount;
				lastDownloadedBundleTime = Time.time;

				// Maps progress from the start value up to MaxValue. With a start of 10, 4 bundles
				// and 1 done, InverseLerp gives 0.25 and Lerp gives 32.5, which is floored to 32.
				loadingBar.Value = Mathf.FloorToInt(Mathf.Lerp(
					loadingBarValueOnBundleDownloadStart,
					loadingBar.MaxValue,
					Mathf.InverseLerp(0, totalBundlesCount, downloadedBundlesCount)));
			}
		}
	}

	void HandleDone() {
		if (!loadPlanetSceneStarted) {
			// The flag keeps the delayed scene load from being scheduled again on later frames.
			loadPlanetSceneStarted = true;
			// Clears the all-done flag when the player's current island isn't the last entry in
			// islandOrder.
			if (PlayerPrefs.GetInt("AllDoneMessageShown") != 0 && GameConfig.Instance.islandOrder[GameConfig.Instance.islandOrder.Count-1] != UserState.CurrentPlayer.currIsland.islandName)
				PlayerPrefs.SetInt("AllDoneMessageShown", 0);

			// Keeps the boot screen up for at least three seconds from Awake. A boot done after
			// 1.2 seconds waits 1.8 more; one past 3 seconds waits 0.
			float timeout = Mathf.Max(0, 3f - Time.time + awakeTime);

			Utils.DelayedCall(transform, timeout, () => {
				GoToIslandScene();
			});
		}
	}
	
	void GoToIslandScene() {
		Debug.Log ("Loading to planet scene");
		// Counts sessions in prefs, starting from 0 when the key is unset.
		var sesssionCount = PlayerPrefs.GetInt("SessionCount", 0);
		PlayerPrefs.SetInt("SessionCount", sesssionCount+1);
		SceneManager.LoadScene("planet");
	}

	void UpdateStatusText() {
		// The dots step every half second through 0 to 3. At Time.time 1.7 this is 3, and at 2.0
		// it wraps to 0.
		int newDotsAmount = Mathf.FloorToInt(Time.time * 2) % 4;
		if (newDotsAmount != currStatusTextDots) {
			currStatusTextDots = newDotsAmount;
			// Rebuilds from the stored text, so dots never accumulate.
			StringBuilder statusBuilder = new StringBuilder(statusText);
			for (int i = 0; i < newDotsAmount; ++i) {
				statusBuilder.Append(".");
			}
			status.text = statusBuilder.ToString();
		}
	}
}
