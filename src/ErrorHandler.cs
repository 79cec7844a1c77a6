/*
 * Listens to every Unity log message and reports throttled errors and exceptions to GameOps with
 * debug context. The context combines free-form errorDebugInfo, enum counters, the current
 * screens, player and server time, and the last ten selected UI paths that Update records from the
 * EventSystem. Reset finds the EventSystem and zeroes all counters, so it must run before clicks
 * are tracked or counters incremented. An exception also puts the app into a wait-for-reboot state
 * and shows a restart message.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;
using UnityEngine.EventSystems;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class ErrorHandler : Singleton<ErrorHandler> {
    EventSystem eventSystem;
    GameObject currentSelectedGameObject;

    /// <summary>
    /// These start far in the past so that the first exception and the first error are always
    /// reported.
    /// </summary>
    float lastExceptionTime = -1000f;
    float lastErrorTime = -1000f;

    public Dictionary<string, object> errorDebugInfo = new Dictionary<string, object>();
    Dictionary<DebugInfoCounter, int> debugInfoCounters = new Dictionary<DebugInfoCounter, int>();

    List<string> lastButtonsClicked = new List<string>();
    /// <summary>
    /// Names of container objects that are left out of recorded click paths.
    /// </summary>
    List<string> transformPathBlacklist = new List<string>{
		"UICamera",
		"UIRoot",
		"Canvas",
		"Scroll View",
		"Viewport",
		"Content"
	};

	void Awake()
	{
		Application.logMessageReceived += HandleLog;
	}

	public void Init() {
	}

	public static void HandleLog(string logString, string stackTrace, LogType type) {
		Instance.HandleLogImpl(logString, stackTrace, type);
	}

	void HandleLogImpl(string logString, string stackTrace, LogType type)
	{
		// Exceptions are reported at most once per 5 seconds; errors have their own separate
		// 5-second window.
		if (type == LogType.Exception && (Time.time - lastExceptionTime) > 5f) {
			lastExceptionTime = Time.time;
			GameOpsUtils.ReportEvent("error", PrepareDict("exception", logString, stackTrace));
			AppStateManager.Instance.WaitForReboot();
			Message.Display("error", "whoops_restart_requierd", "ok").AddOnMainBtnClick(AppStateManager.Instance.Reboot);
        }

		if (type == LogType.Error && (Time.time - lastErrorTime) > 5f) {
			lastErrorTime = Time.time;
            GameOpsUtils.ReportEvent("error", PrepareDict("error", logString, stackTrace));
        }
    }

    Dictionary<string, object> PrepareDict(string errorType, string logString, string stackTrace) {
        Dictionary<string, object> dict = new Dictionary<string, object>(errorDebugInfo);
        foreach (var item in debugInfoCounters) {
            dict.Add("debug_" + item.Key.ToString(), item.Value.ToString());
        }

        dict["debug_current_screen"] = GameManager.Instance != null ? GameManager.Instance.currentScreen.ToString() : "null";
        dict["debug_start_screen"] = GameManager.Instance != null ? GameManager.Instance.startScreen.ToString() : "null";
        
        if (UserState.CurrentPlayer != null) {
            dict["debug_spins_refill_time"] = UserState.CurrentPlayer.spinsRefillTime;
        }
        if (GameState.Instance != null) {
            dict["debug_estimated_server_time"] = GameState.Instance.EstimatedServerTime;
        }

        StringBuilder lastButtonsClickedBuilder = new StringBuilder();
        foreach(var item in lastButtonsClicked) {
            lastButtonsClickedBuilder.AppendFormat("{0} ;; ", item);
        }
        dict["debug_last_buttons_clicked"] = lastButtonsClickedBuilder.ToString();

        dict["error_type"] = errorType;
        // Regex.Escape turns regex metacharacters and whitespace such as newlines into escape
        // sequences.
        dict["error_message"] = Regex.Escape(logString);
        dict["stack_trace"] = Regex.Escape(stackTrace);
        return dict;
    }

    public void IncrementCounter(DebugInfoCounter counter) {
        // Reset adds every key, so incrementing before Reset has run throws.
        debugInfoCounters[counter]++;
    }

    public string GetTransformPath(Transform t) {
        StringBuilder pathBuilder = new StringBuilder();
        while (t != null) {
			if (!transformPathBlacklist.Contains(t.name)) {
				// Each kept name is followed by a bar: Canvas, then Shop(Clone), then BuyButton
				// gives Shop|BuyButton|.
				pathBuilder.Insert(0, string.Format("{0}|", t.name.Replace("(Clone)", string.Empty))) ;
			}
            t = t.parent;
        }
        return pathBuilder.ToString();
    }

    public void LogClick(Transform item) {
        lastButtonsClicked.Insert(0, GetTransformPath(item));

        // Newest entries go first, and the list is trimmed to the last ten.
        if (lastButtonsClicked.Count > 10) {
            lastButtonsClicked.RemoveAt(lastButtonsClicked.Count -1);
        }
    }

    public void Reset() {
        eventSystem = FindObjectOfType<EventSystem>();
        currentSelectedGameObject = null;

        debugInfoCounters.Clear();
        errorDebugInfo.Clear();
        lastButtonsClicked.Clear();

        foreach (var value in (DebugInfoCounter[])Enum.GetValues(typeof(DebugInfoCounter))) {
            debugInfoCounters[value] = 0;
        }
    }

    void Update () {
        // Only changes of selection are logged, so selecting the same object again adds nothing.
        if (eventSystem != null && eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject != currentSelectedGameObject) {
            currentSelectedGameObject = eventSystem.currentSelectedGameObject;
            LogClick(currentSelectedGameObject.transform);
        }
    }

}
