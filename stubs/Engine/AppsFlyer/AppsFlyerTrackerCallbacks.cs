// Stand-in for the AppsFlyer Unity SDK (global AppsFlyerTrackerCallbacks): receives conversion data
using System;
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	public event Action<string> OnConversionDataReceived;

	string pendingData;
	float dueTime;

	internal void DeliverLater(string conversionData, float realtime)
	{
		pendingData = conversionData;
		dueTime = realtime;
	}

	// Delivers the pending conversion data on the main thread once their time has come.
	private void Update()
	{
		if (pendingData == null || Time.realtimeSinceStartup < dueTime) {
			return;
		}
		string conversionData = pendingData;
		pendingData = null;
		Debug.Log("[AppsFlyer] conversion data " + conversionData);
		if (OnConversionDataReceived != null) {
			OnConversionDataReceived(conversionData);
		}
	}
}
