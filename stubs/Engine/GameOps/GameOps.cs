// Stand-in for the GameOps SDK (global GameOps): remote config and analytics events
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// Init reports ready on a later frame with an empty config; events are printed and recorded.
/// </summary>
public static class GameOps
{
	public enum GameOpsStatus { NOT_INITIALIZED, INITIALIZING, INITIALIZED }

	public static GameOpsStatus Status { get; private set; }

	public static Action<JSONObject> onConfigLoad;

	/// <summary>Stand-in only: every reported event as (name, data JSON or null), in order.</summary>
	public static readonly List<KeyValuePair<string, string>> ReportedEvents = new List<KeyValuePair<string, string>>();

	static readonly System.Random random = new System.Random();

	static GameOps()
	{
		PlayerLoop.Resetting += () => {
			Status = GameOpsStatus.NOT_INITIALIZED;
			onConfigLoad = null;
			ReportedEvents.Clear();
		};
	}

	public static void Init(string appId, string version, string a, string b)
	{
		Debug.Log("[GameOps] Init " + appId + " " + version);
		if (Status != GameOpsStatus.NOT_INITIALIZED) {
			return;
		}
		Status = GameOpsStatus.INITIALIZING;
		PlayerLoop.RunOnMainThread(() => {
			Status = GameOpsStatus.INITIALIZED;
			Debug.Log("[GameOps] initialized");
			if (onConfigLoad != null) {
				onConfigLoad(new JSONObject());
			}
		});
	}

	public static void ReportEvent(string eventName)
	{
		Record(eventName, null);
	}

	public static void ReportEvent(string eventName, Dictionary<string, object> data)
	{
		Record(eventName, data != null ? JsonSerializer.Serialize(data) : null);
	}

	static void Record(string eventName, string data)
	{
		ReportedEvents.Add(new KeyValuePair<string, string>(eventName, data));
		Debug.Log(data != null ? "[GameOps] event " + eventName + " " + data : "[GameOps] event " + eventName);
	}

	public static string GenerateRandomString(int length)
	{
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		StringBuilder sb = new StringBuilder(length);
		lock (random) {
			for (int i = 0; i < length; ++i) {
				sb.Append(chars[random.Next(chars.Length)]);
			}
		}
		return sb.ToString();
	}
}
