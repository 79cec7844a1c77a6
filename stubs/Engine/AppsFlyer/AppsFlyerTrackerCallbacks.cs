// Stand-in for the AppsFlyer Unity SDK (global AppsFlyerTrackerCallbacks): receives conversion data
using System;
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	public event Action<string> OnConversionDataReceived;

	internal void ConversionDataReceived(string conversionData)
	{
		if (OnConversionDataReceived != null) {
			OnConversionDataReceived(conversionData);
		}
	}
}
