/*
 * Starts the AppsFlyer SDK once per app run and handles its conversion data. The first instance
 * survives scene loads. SetReferrer receives the data once, parses it, and passes its string
 * fields to the server through SendConversionDataToServer. That method does nothing until boot has
 * reached AssetBundleManagerInitializing. The link builders put the current user ID and token into
 * af_sub4 and af_sub5. When conversion data carries those two keys and no restore has happened
 * yet, RestoreUserFromAppsflyer checks them with the server, saves them as the local account in
 * PlayerPrefs and reboots.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

public class AppsFlyerTracker : MonoBehaviour
{
	public static string GetAppsflyerLinkToAndroid()
	{
		// af_sub4 carries the user ID and af_sub5 the token; RestoreUserFromAppsflyer reads them
		// back under the same keys.
		return string.Format("https://app.appsflyer.com/YOUR_ANDROID_APP_ID?pid=greedy_gods_webgl&c=greedy_gods_webgl_campaign&af_sub4={0}&af_sub5={1}", UserState.CurrentPlayer.userID, UserState.CurrentPlayer.userToken);
	}

	public static string GetAppsflyerLinkToIOS()
	{
		return string.Format("https://app.appsflyer.com/idYOUR_IOS_APP_ID?pid=greedy_gods_webgl&c=greedy_gods_webgl_campaign&af_sub4={0}&af_sub5={1}", UserState.CurrentPlayer.userID, UserState.CurrentPlayer.userToken);
	}

	public static void RestoreUserFromAppsflyer(string af_sub4, string af_sub5)
	{
		bool idsValid = true;
		foreach (string value in new string[]
		{
			af_sub4,
			af_sub5
		})
		{
			// Rejects null, empty, or the literal text "null" in any case with surrounding spaces
			// trimmed. For example, " NULL " fails.
			if (string.IsNullOrEmpty(value) || value.Trim().ToLower() == "null")
			{
				idsValid = false;
				break;
			}
		}
		if (idsValid)
		{
			string currentUserID = PlayerPrefs.GetString("userID");
			// Does nothing if the device already holds this user ID.
			if (currentUserID != af_sub4)
			{
				Singleton<NetworkManager>.Instance.VerifyUser(af_sub4, af_sub5, delegate(NetworkResponse response)
				{
					if (response.IsSuccessful)
					{
						// Drops requests still queued before the credentials in memory and in
						// PlayerPrefs are swapped.
						Singleton<NetworkManager>.Instance.AbortAllPendingRequests();
						if (UserState.CurrentPlayer != null)
						{
							UserState.CurrentPlayer.userID = af_sub4;
							UserState.CurrentPlayer.userToken = af_sub5;
						}
						PlayerPrefsX.SetBool("ShouldReceiveInstallFromWebReward", true);
						// Keeps the replaced ID under oldUserID.
						PlayerPrefs.SetString("oldUserID", currentUserID);
						PlayerPrefs.SetString("userID", af_sub4);
						PlayerPrefs.SetString("userToken", af_sub5);
						// Stops SetReferrer from trying another restore on later launches.
						PlayerPrefsX.SetBool("UserRestoredFromAppsFlyer", true);
						PlayerPrefs.Save();
						// Reboots so the boot sequence starts again with the new credentials.
						Singleton<AppStateManager>.Instance.Reboot();
					}
				});
			}
		}
	}

	private void Awake()
	{
		// A duplicate created by a later scene is destroyed, so the static instance stays the
		// first one.
		if (AppsFlyerTracker.instance == null)
		{
			AppsFlyerTracker.instance = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}
		else if (AppsFlyerTracker.instance != this)
		{
			Utils.Destroy(base.gameObject, 0f);
		}
	}

	private void Start()
	{
		// Requires an AppsFlyerTrackerCallbacks component on the same GameObject.
		base.GetComponent<AppsFlyerTrackerCallbacks>().OnConversionDataReceived += this.SetReferrer;
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_ANDROID_APP_ID");
		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
	}

	private void SetReferrer(string conversionData)
	{
		AppsFlyerTracker.m_conversionData = conversionData;
		// Unsubscribes at once, so conversion data is handled only once per instance.
		base.GetComponent<AppsFlyerTrackerCallbacks>().OnConversionDataReceived -= this.SetReferrer;
		try
		{
			// If parsing throws, m_conversionDataJO keeps its earlier value (null on first run)
			// and the steps below skip their work.
			AppsFlyerTracker.m_conversionDataJO = JSONObject.Parse(AppsFlyerTracker.m_conversionData);
		}
		catch
		{
			Debug.LogError("cant read conversion data");
		}
		this.SendConversionDataToServer();
		if (AppsFlyerTracker.m_conversionDataJO != null && !PlayerPrefsX.GetBool("UserRestoredFromAppsFlyer") && AppsFlyerTracker.m_conversionDataJO.ContainsKey("af_sub4") && AppsFlyerTracker.m_conversionDataJO.ContainsKey("af_sub5"))
		{
			AppsFlyerTracker.RestoreUserFromAppsflyer(AppsFlyerTracker.m_conversionDataJO.GetString("af_sub4"), AppsFlyerTracker.m_conversionDataJO.GetString("af_sub5"));
		}
	}

	public void SendConversionDataToServer()
	{
		if (AppsFlyerTracker.m_conversionDataJO == null || BootManager.Instance == null || BootManager.Instance.bootState < BootManager.BootState.AssetBundleManagerInitializing)
		{
			return;
		}
		Dictionary<string, string> referrerData = new Dictionary<string, string>();
		foreach (KeyValuePair<string, JSONValue> entry in AppsFlyerTracker.m_conversionDataJO)
		{
			// Only entries with a string value are sent; numbers, booleans and nested values are
			// dropped.
			if (entry.Value.Str != null)
			{
				referrerData.Add(entry.Key, entry.Value.Str);
			}
		}
		Singleton<NetworkManager>.Instance.SetReferrer(referrerData);
	}

	public const string ShouldReceiveInstallFromWebRewardKey = "ShouldReceiveInstallFromWebReward";

	public const string UserRestoredFromAppsFlyerKey = "UserRestoredFromAppsFlyer";

	public static AppsFlyerTracker instance = null;

	private static string m_conversionData = null;

	private static JSONObject m_conversionDataJO = null;
}
