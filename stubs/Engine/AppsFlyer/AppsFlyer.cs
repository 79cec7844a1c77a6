// Stand-in for the AppsFlyer Unity SDK (global AppsFlyer): attribution / conversion data
using System;
using UnityEngine;

/// <summary>
/// Conversion data come from the APPSFLYER_CONVERSION_DATA environment variable (JSON), else
/// {"af_status":"Organic"}; they are delivered on a later frame to the AppsFlyerTrackerCallbacks
/// component of the GameObject named in loadConversionData.
/// </summary>
public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("[AppsFlyer] key " + key);
	}

	public static void setAppID(string appId)
	{
		Debug.Log("[AppsFlyer] app id " + appId);
	}

	public static void loadConversionData(string callbackObject)
	{
		string data = Environment.GetEnvironmentVariable("APPSFLYER_CONVERSION_DATA");
		if (string.IsNullOrEmpty(data)) {
			data = "{\"af_status\":\"Organic\"}";
		}
		PlayerLoop.RunOnMainThread(() => {
			GameObject target = GameObject.Find(callbackObject);
			AppsFlyerTrackerCallbacks callbacks = target != null ? target.GetComponent<AppsFlyerTrackerCallbacks>() : null;
			if (callbacks == null) {
				Debug.LogWarning("[AppsFlyer] no AppsFlyerTrackerCallbacks on " + callbackObject);
				return;
			}
			Debug.Log("[AppsFlyer] conversion data " + data);
			callbacks.ConversionDataReceived(data);
		});
	}
}
