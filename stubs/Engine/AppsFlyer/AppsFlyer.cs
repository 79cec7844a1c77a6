// Stand-in for the AppsFlyer Unity SDK (global AppsFlyer): attribution / conversion data
using System;
using UnityEngine;

/// <summary>
/// Conversion data come from the APPSFLYER_CONVERSION_DATA environment variable (JSON), else
/// {"af_status":"Organic"}; they are delivered to the AppsFlyerTrackerCallbacks component of the
/// GameObject named in loadConversionData after the SDK's own round trip (DeliveryDelay seconds of
/// real time), as the real SDK answers after the game's first server reply.
/// </summary>
public static class AppsFlyer
{
	const float DeliveryDelay = 2f;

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
		GameObject target = GameObject.Find(callbackObject);
		AppsFlyerTrackerCallbacks callbacks = target != null ? target.GetComponent<AppsFlyerTrackerCallbacks>() : null;
		if (callbacks == null) {
			Debug.LogWarning("[AppsFlyer] no AppsFlyerTrackerCallbacks on " + callbackObject);
			return;
		}
		callbacks.DeliverLater(data, Time.realtimeSinceStartup + DeliveryDelay);
	}
}
