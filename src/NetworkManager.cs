/*
 * Sends game actions to the server as form-encoded HTTP POST requests and routes each reply back
 * to the caller's callback. Each public action method builds a NetworkRequestInfo through
 * CreateRequest, which stamps the shared session fields. It then passes through SendRequest, which
 * may first run an idle check, and Send, which posts it and records it in two parallel pending
 * lists. Update polls those lists every frame to resend stalled requests under the same requestID,
 * show a spinner, or abort everything and force a reboot on timeout. OnRequestFinished parses the
 * JSON reply, drops every pending entry with its requestID, updates game and user state, handles
 * session-level failures itself and otherwise invokes the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System;
using System.Text;
using UnityEngine.Purchasing;
using BestHTTP;

public class NetworkManager : Singleton<NetworkManager>
{
	/// <summary>
	/// Real time of the latest send, or of the Initialize and timeout resets. Update measures quiet
	/// time from here, so any new send postpones retries of all pending requests.
	/// </summary>
	private float lastRequestTimestamp;

	/// <summary>
	/// Parallel to pendingRequests and filled together in Send. INITIALIZE requests are never
	/// added, so they are never retried or timed out.
	/// </summary>
	private List<NetworkRequestInfo> pendingRequestsInfo = new List<NetworkRequestInfo> ();
	/// <summary>
	/// Besides tracking work, membership here decides whether OnRequestFinished processes a reply
	/// at all; entries are removed by requestID, or cleared on timeout and abort.
	/// </summary>
	private List<HTTPRequest> pendingRequests = new List<HTTPRequest> ();

	void Awake()
	{
		// Baseline for the retry check, so Update doesn't see an enormous quiet period before the
		// first send.
		lastRequestTimestamp = Time.realtimeSinceStartup;
	}

	void Update()
	{
		// Disable any connection error handling and request retry sending before boot finishes
		if (!AppStateManager.Instance.IsInBootScreen && !AppStateManager.Instance.waitingForReboot) 
		{
			// Find the oldest element
			float oldestRequestAge = 0;
			// Counts pings seen so far, so only the first ping in list order is left out of the
			// age check below.
			int pingCount = 0;
			List<NetworkRequestInfo> stalledRequestsToRetry = new List<NetworkRequestInfo> ();

			foreach (var requestInfo in pendingRequestsInfo) 
			{
				// Allow to send 2 pings at the same time in order not to interupt long cheats
				if (requestInfo.endPoint == NetworkAPIEndpoints.PING) 
				{
					pingCount++;
				}

				// For example, with two pings aged 10 s and 2 s listed in that order, the first is
				// skipped and the oldest age becomes 2 s.
				if ((requestInfo.endPoint != NetworkAPIEndpoints.PING || pingCount > 1)) 
				{
					oldestRequestAge = Mathf.Max (oldestRequestAge, Time.realtimeSinceStartup - requestInfo.timestamp);
				}
				

				// The test uses time since the last send, not this request's age. With
				// serverRetryInterval 2 the floor makes it 3 s: after 3.5 s without a send, every
				// pending request not yet retried is queued.
				if ((Time.realtimeSinceStartup - lastRequestTimestamp) > Mathf.Max(GameConfig.Instance.serverRetryInterval, 3) && !requestInfo.isRetryInitiated)
				{
					stalledRequestsToRetry.Add (requestInfo);
				}
			}
	
			// Floor of 8 s: with serverConnectionTimout 5, a request pending longer than 8 s
			// triggers the full abort and reboot path.
			if (oldestRequestAge > Mathf.Max(GameConfig.Instance.serverConnectionTimout, 8)) 
			{
				// Endpoint names are concatenated with no separator for the report.
				string requestList = string.Empty;
				foreach (var requestInfo in pendingRequestsInfo) 
				{
					requestList += requestInfo.endPoint;
				}

				GameOpsUtils.ReportEvent ("connection_timeout", "pending_requests", requestList);

				// Once the lists are emptied, later callbacks for these requests find nothing
				// pending and return early in OnRequestFinished.
				pendingRequestsInfo.Clear ();

				foreach (var pendingRequest in pendingRequests) 
				{
					// Relies on the enum order of HTTPRequestStates, so only requests that have
					// not reached Finished or a later state are aborted.
					if (pendingRequest.State < HTTPRequestStates.Finished)
					{
						pendingRequest.Abort (); // abort requests
					}
				}

				pendingRequests.Clear ();

				// Clear the most recent time stamp
				lastRequestTimestamp = Time.realtimeSinceStartup;

				// The guard at the top of Update checks waitingForReboot, which is why the reset
				// timestamp and empty lists are left as the clean state here.
				AppStateManager.Instance.WaitForReboot ();
				if (UIManager.Instance != null) 
				{
					UIManager.Instance.HideModalSpinner ();
				}

				Message.Display ("connection_error", "connection_error_content", "ok")
					.AddOnMainBtnClick (AppStateManager.Instance.Reboot);
			} 
			else if (oldestRequestAge > Mathf.Max(GameConfig.Instance.serverConnectionSpinnerThreshold, 4)) 
			{
				// Shown from a 4 s floor; any non-null reply hides it again in OnRequestFinished.
				UIManager.Instance.ShowModalSpinner ();
			}

			// Resent after the loop because Send appends to pendingRequestsInfo, and changing a
			// List while enumerating it with foreach throws.
			foreach (var requestInfo in stalledRequestsToRetry) 
			{
				ResendRequest (requestInfo);
			}
		}
		
	}

	/// <summary>
	/// Resets the quiet-time baseline. INITIALIZE skips the idle check and pending tracking, so a
	/// lost reply is reported only through the connection_failure response built in
	/// OnRequestFinished.
	/// </summary>
	public void Initialize (string userName, string pushNotificationsToken, string deviceID, string advertisingID, 
		string lostVideoRewardID, string lostVideoRewardTime, bool isStealInProgress, bool isAttackInProgress, 
		Action<NetworkResponse> callback)
	{
		lastRequestTimestamp = Time.realtimeSinceStartup;

		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.INITIALIZE, callback);
		requestInfo.AddField ("userName", userName);
		// Null or empty values are omitted here, while the lost-video fields below are only
		// null-checked, so empty strings for them are still sent.
		if (pushNotificationsToken != null && pushNotificationsToken != string.Empty)
			requestInfo.AddField ("pushNotificationsToken", pushNotificationsToken);
		if (deviceID != null && deviceID != string.Empty)
			requestInfo.AddField ("deviceID", deviceID);
		if (advertisingID != null && advertisingID != string.Empty)
			requestInfo.AddField ("advertisingID", advertisingID);
		
		// Any platform other than iOS, Android and WebGL is reported as desktop.
		string platformString = "desktop";
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			platformString = "ios";
		} 
		else if (Application.platform == RuntimePlatform.Android) 
		{
			platformString = "android";
		}
		else if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			platformString = "webgl";
		}

		requestInfo.AddField ("platform", platformString);

		if (lostVideoRewardID != null)
			requestInfo.AddField ("lostVideoRewardID", lostVideoRewardID);
		if (lostVideoRewardTime != null)
			requestInfo.AddField ("lostVideoRewardTime", lostVideoRewardTime);
		// Flags go out as the literal "true" and only when set; the server sees no field when they
		// are false.
		if (isStealInProgress)
			requestInfo.AddField ("isStealInProgress", "true");
		if (isAttackInProgress)
			requestInfo.AddField ("isAttackInProgress", "true");

		// When the BootManager flag is set, three extra session values from BootManager are sent
		// with it.
		if (BootManager.IsPlinga) 
		{
			requestInfo.AddField ("isPlinga", "true");
			requestInfo.AddField ("plingaUserID", BootManager.PlingaUserID);
			requestInfo.AddField ("plingaSessionKey", BootManager.PlingaSessionKey);
			requestInfo.AddField ("plingaSessionID", BootManager.PlingaSessionID);
		}

		SendRequest (requestInfo);
	}

	public void InitiateZoneUpgrade (ZoneType zoneToUpgrade, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.UPGRADE_ZONE, callback);
		requestInfo.AddField ("zone", zoneToUpgrade.ToString ());
		SendRequest(requestInfo);
	}

	public void AcceptAndSendGift (string friendID, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.ACCEPT_AND_SEND_GIFT, callback);
		requestInfo.AddField ("friendID", friendID);
		SendRequest(requestInfo);
	}

	public void AcceptAllGifts (Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.ACCEPT_ALL_GIFTS, callback);
		SendRequest (requestInfo);
	}

	public void AcceptNewFBFriendsGifts (Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.ACCEPT_NEW_FB_FRIENDS_GIFTS, callback);
		SendRequest (requestInfo);
	}

	public void GetFriendsLeaderboard (Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.GET_FRIENDS_LEADERBOARD, callback);
		SendRequest (requestInfo);
	}

	public void CompleteSteal(int attackResult, bool isResume, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.COMPLETE_STEAL, callback);
		requestInfo.AddField ("attackResult", attackResult.ToString());
		if (isResume) 
		{
			requestInfo.AddField ("isResume", "true");
		}
		SendRequest(requestInfo);
	}

	public void CompleteAttack(string zoneName, bool isResume, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.COMPLETE_ATTACK, callback);
		requestInfo.AddField ("zoneName", zoneName);
		if (isResume) 
		{
			requestInfo.AddField ("isResume", "true");
		}
		SendRequest(requestInfo);
	}

	public void SetWrathStealNotificationState(bool state, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.SET_WRATH_STEAL_NOTIFICATION_STATE, callback);
		// bool.ToString produces "True" or "False", unlike the lowercase literal used by
		// Initialize and the resume flags.
		requestInfo.AddField ("state", state.ToString());
		SendRequest(requestInfo);
	}

	public void SetGeneralNotificationState(bool state, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.SET_GENERAL_NOTIFICATION_STATE, callback);
		requestInfo.AddField ("state", state.ToString());
		SendRequest(requestInfo);
	}

	public void SetRatePopupState(int state)
	{
		// A null callback still lets the reply update game and user state, but nothing else runs.
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.SET_RATE_POPUP_STATE, null);
		requestInfo.AddField ("state", state.ToString());
		SendRequest(requestInfo);
	}

	public void SetLikePopupState(int state, Action<NetworkResponse> callback = null)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.SET_LIKE_POPUP_STATE, callback);
		requestInfo.AddField ("state", state.ToString());
		SendRequest(requestInfo);
	}

	public void GetVideoReward(string productID, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.GET_VIDEO_REWARD, callback);
		requestInfo.AddField ("productID", productID);
		SendRequest (requestInfo);
	}

	public void PingServer(Action<NetworkResponse> callback = null)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.PING, callback);
		SendRequest(requestInfo);
	}

	public void SpinRoulette(Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.SPIN_ROULETTE, callback);
		SendRequest(requestInfo);
	}

	public void BuySpins(string spinsPackID, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.BUY_SPINS, callback);
		requestInfo.AddField ("spinsPackID", spinsPackID);
		SendRequest (requestInfo);
	}

	public void Purchased(Product product, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.PURCHASED, callback);
		// Identifier, currency code, localized price and receipt are all read from the Unity IAP
		// product.
		requestInfo.AddField ("productID", product.definition.id);
		requestInfo.AddField ("currencyType", product.metadata.isoCurrencyCode);
		requestInfo.AddField ("currencyAmount", product.metadata.localizedPrice.ToString());
		requestInfo.AddField("receipt", product.receipt);
		SendRequest(requestInfo);
	}

	public void SetSpecialOfferShown()
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.SET_SPECIAL_OFFER_SHOWN, null);
		SendRequest (requestInfo);
	}

	public void UseSpinPack(Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.USE_SPIN_PACK, callback);
		SendRequest (requestInfo);
	}

	public void MoveToNextWorld(Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.MOVE_TO_NEXT_ISLAND, callback);
		SendRequest (requestInfo);
	}

    public void FBConnect( string userAccessToken, Action<NetworkResponse> callback )
    {
        NetworkRequestInfo requestInfo = CreateRequest( NetworkAPIEndpoints.FB_CONNECT, callback );
        requestInfo.AddField( "fbAccessToken", userAccessToken );
        SendRequest( requestInfo );
    }

	public void SetFBConnected( bool state)
	{
		NetworkRequestInfo requestInfo = CreateRequest(NetworkAPIEndpoints.FB_SET_CONNECTED, null);
		requestInfo.AddField ("state", state.ToString());
		SendRequest(requestInfo);
	}

	public void FBUpdateFriendIds( string userAccessToken )
	{
        NetworkRequestInfo requestInfo = CreateRequest( NetworkAPIEndpoints.FB_UPDATE_FRIEND_IDS, null );
        requestInfo.AddField( "fbAccessToken", userAccessToken );
		SendRequest( requestInfo );
	}

	public void SetReferrer(Dictionary<string, string> data)
	{
        NetworkRequestInfo requestInfo = CreateRequest( NetworkAPIEndpoints.SET_REFERRER, null );
		foreach(var row in data)
		{
			// Each entry becomes a form key of the shape referrer[name], one per dictionary row.
			requestInfo.AddField("referrer["+row.Key+"]", row.Value);
		}
        SendRequest( requestInfo );
	}

	public void SetUserName(string userName, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.SET_USER_NAME, callback);
		requestInfo.AddField ("userName", userName);
		SendRequest (requestInfo);
	}

	public void MarkInboxMessagesRead()
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.MARK_INBOX_READ, null);
		SendRequest (requestInfo);
	}

	public void ClaimSpinsForGems(Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.CLAIM_SPINS_FOR_GEMS, callback);
		SendRequest (requestInfo);
	}

	public void UpdateTutorialState<T> (string stateName, T value, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.UPDATE_TUTORIAL_STATE, callback);
		requestInfo.AddField ("stateName", stateName);
		// The value is sent through ToString, so a bool arrives as "True"/"False" and a number in
		// its default string form.
		requestInfo.AddField ("value", value.ToString());
		SendRequest (requestInfo);
	}

	public void GetFreeSpins(bool IsInstallFromWebReward, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo;
		// The flag only chooses between two endpoints; no extra fields are added.
		if (!IsInstallFromWebReward)
		{
			 requestInfo = CreateRequest (NetworkAPIEndpoints.GET_FREE_SPINS, callback);
		}
		else
		{
			requestInfo = CreateRequest (NetworkAPIEndpoints.GET_INSTALL_FROM_WEB_REWARD, callback);
		}
		SendRequest (requestInfo);
	}

	public void ConsumeCoupon(string code, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.CONSUME_COUPON, callback);
		requestInfo.AddField ("code", code);
		SendRequest (requestInfo);
	}

	public void VerifyUser(string userID, string userToken, Action<NetworkResponse> callback)
	{
		// Uses the PING endpoint; assigning through the indexer replaces the userID and userToken
		// that CreateRequest already added, where AddField would throw on the duplicate key. PING
		// skips the idle check, so this is sent at once.
		NetworkRequestInfo requestInfo = CreateRequest (NetworkAPIEndpoints.PING, callback);
		requestInfo.fields["userID"] = userID;
		requestInfo.fields["userToken"] = userToken;
		SendRequest (requestInfo);
	}

	/// <summary>
	/// The constructor already adds requestID and retryNumber; the session fields follow only when
	/// non-null, and clientVersion always. Callers must not AddField any of these names again,
	/// since the dictionary rejects duplicate keys.
	/// </summary>
	private NetworkRequestInfo CreateRequest (string endPoint, Action<NetworkResponse> callback)
	{
		NetworkRequestInfo requestInfo = new NetworkRequestInfo (endPoint, Time.realtimeSinceStartup, callback);

		if (UserState.CurrentPlayer.userID != null) 
		{
			requestInfo.AddField ("userID", UserState.CurrentPlayer.userID);
		}

		if (UserState.CurrentPlayer.stateHash != null) 
		{
			requestInfo.AddField ("stateHash", UserState.CurrentPlayer.stateHash);
		}

		if (GameConfig.Instance.configHash != null) 
		{
			requestInfo.AddField ("configHash", GameConfig.Instance.configHash);
		}

		if (UserState.CurrentPlayer.userToken != null) 
		{
			requestInfo.AddField ("userToken", UserState.CurrentPlayer.userToken);
		}

		requestInfo.AddField ("clientVersion", BootManager.ClientVersion);

		return requestInfo;
	}

	private void ResendRequest(NetworkRequestInfo requestInfo)
	{
		// The copy keeps the requestID and callback, bumps retryNumber and marks the original as
		// retried, so Update never queues the same original twice.
		NetworkRequestInfo newRequestInfo = new NetworkRequestInfo (requestInfo, Time.realtimeSinceStartup);
		SendRequest (newRequestInfo);
	}

	public void CheckIdleAndDo (Action action) 
	{
		// Runs the check only when rebootOnResume is set and the player's lastActiveTime trails
		// the estimated server time by at least 300; otherwise the action runs immediately.
		if (AppStateManager.Instance.rebootOnResume && UserState.CurrentPlayer != null && GameState.Instance.EstimatedServerTime - UserState.CurrentPlayer.lastActiveTime >= 300)
		{
			// PING is exempt from the idle check, so this call cannot recurse into CheckIdleAndDo.
			PingServer (delegate(NetworkResponse response) 
			{
				// On a successful ping, OnRequestFinished has already reloaded CurrentPlayer from
				// the reply, so the inbox count reflects the server's state.
				if (UserState.CurrentPlayer.inboxMessages.Count > 0)
				{
					AppStateManager.Instance.WaitForReboot ();
					Message.Display ("restart_requierd", "game_has_been_idle_content", "ok")
						.AddOnMainBtnClick (AppStateManager.Instance.Reboot);
				}
				else
				{
					action ();
				}
			});
		} 
		else
		{
			action ();
		}
	}

	/// <summary>
	/// Requests to these endpoints bypass CheckIdleAndDo; PING must stay listed because
	/// CheckIdleAndDo itself sends a ping.
	/// </summary>
	private static string[] ALLOW_IDLE_TIME_ENDPOINTS = 
	{
		NetworkAPIEndpoints.INITIALIZE,
		NetworkAPIEndpoints.PING,
		NetworkAPIEndpoints.PURCHASED,
	};

	private void SendRequest (NetworkRequestInfo requestInfo)
	{
		// check if to check for idle
		bool needToCheck = true;
		foreach (var item in ALLOW_IDLE_TIME_ENDPOINTS) 
		{
			if (requestInfo.endPoint == item) 
			{
				needToCheck = false;
				break;
			}
		}
		if (needToCheck)
		{
			// The send is deferred into the callback, so during an idle check the request is
			// posted only after the ping reply, or not at all if a reboot is prompted.
			CheckIdleAndDo (() => 
			{
				Send (requestInfo);
			});
		}
		else
		{
			Send (requestInfo);
		}
	}

	private void Send (NetworkRequestInfo requestInfo)
	{
		// The URL is ServerPath with the endpoint appended; the fields go out as form data in a
		// POST.
		HTTPRequest httpRequest = new HTTPRequest(new Uri(BootManager.ServerPath + requestInfo.endPoint),HTTPMethods.Post, OnRequestFinished);

		foreach (var fieldEntry in requestInfo.fields)
		{
			httpRequest.AddField(fieldEntry.Key, fieldEntry.Value);
		}

		// The tag lets OnRequestFinished and the RemoveAll by requestID recover the request's info
		// from the HTTP object.
		httpRequest.Tag = requestInfo;

		if (requestInfo.endPoint != NetworkAPIEndpoints.INITIALIZE) 
		{
			pendingRequestsInfo.Add (requestInfo);
			pendingRequests.Add (httpRequest);
		}

		Debug.Log (string.Format("{0} Sending request: {1}", Time.time, requestInfo.endPoint));
		lastRequestTimestamp = Time.realtimeSinceStartup;
		httpRequest.Send ();
	}

	/// <summary>
	/// Unlike the timeout path in Update, this resets no timestamp and starts no reboot.
	/// </summary>
	public void AbortAllPendingRequests()
	{
		pendingRequestsInfo.Clear ();

		foreach (var pendingRequest in pendingRequests) 
		{
			if (pendingRequest.State < HTTPRequestStates.Finished)
			{
				pendingRequest.Abort (); // abort requests
			}
		}

		pendingRequests.Clear ();
	}

	public void OnRequestFinished(HTTPRequest request, HTTPResponse response)
	{
		NetworkRequestInfo info = (NetworkRequestInfo)request.Tag;

		// Replies to requests no longer pending (cleared on timeout or abort, or already settled
		// under the same requestID) are dropped. INITIALIZE is exempt because it is never tracked.
		if (info.endPoint != NetworkAPIEndpoints.INITIALIZE && !pendingRequests.Contains(request))
		{
			return;
		}

		if (response != null)
		{
			Debug.Log(Time.time.ToString() + " NetworkManager::OnRequestFinished");

			if (UIManager.Instance != null) 
			{
				UIManager.Instance.HideModalSpinner ();
			}

			// A body that does not parse as JSON yields null and takes the branch below.
			JSONObject jsonResult = JSONObject.Parse(response.DataAsText);

			if (jsonResult == null)
			{
				string responseAsText = response.DataAsText;

				if (!string.IsNullOrEmpty (responseAsText))
				{
					// At most 300 characters are kept and double quotes are stripped before
					// logging.
					responseAsText = responseAsText.Substring (0, Math.Min (responseAsText.Length, 300));
					responseAsText = responseAsText.Replace ("\"", null);
				}

				// The debug info is filled only around the LogError call and cleared again right
				// after.
				ErrorHandler.Instance.errorDebugInfo.Clear ();
				ErrorHandler.Instance.errorDebugInfo ["request"] = info.ToString ();
				ErrorHandler.Instance.errorDebugInfo ["requestState"] = request.State.ToString ();
				ErrorHandler.Instance.errorDebugInfo ["requestException"] = request.Exception != null ? request.Exception.ToString () : string.Empty;
				ErrorHandler.Instance.errorDebugInfo ["response"] = responseAsText;
				Debug.LogError ("Invalid response from server");
				ErrorHandler.Instance.errorDebugInfo.Clear ();

				// The failure built here has reason invalid_json_response, not REQUEST_IN_PROCESS,
				// so the request is removed and the callback receives an ordinary failure.
				jsonResult = new JSONObject ();
				jsonResult.Add ("serverTime", 0);
				jsonResult.Add ("success", false);
				jsonResult.Add ("reason", "invalid_json_response");
			}

			NetworkResponse networkResponse = new NetworkResponse(jsonResult);

			// if we didn't get the 'request in process' response we remove the request
			if (networkResponse.IsSuccessful || networkResponse.FailureReason != NetworkRequestFailureReason.REQUEST_IN_PROCESS)
			{
				pendingRequestsInfo.Remove(info);
				pendingRequests.Remove(request);

				// removing all requests that have the same id
				pendingRequestsInfo.RemoveAll(delegate(NetworkRequestInfo requestInfo) 
				{
					return requestInfo.requestID == info.requestID;
				});

				pendingRequests.RemoveAll(delegate(HTTPRequest pendingRequest) 
				{	
					NetworkRequestInfo pendingRequestInfo = (NetworkRequestInfo)pendingRequest.Tag;
					return pendingRequestInfo.requestID == info.requestID;
				});
			}

			bool requestHandled = false;

			// Runs for both success and failure, before the user state is reloaded and before any
			// callback.
			GameState.Instance.UpdateWithNetworkResponse(networkResponse);

			if (networkResponse.IsSuccessful)
			{
				Debug.Log("Request completed successfully\n" + jsonResult);
				UserState.CurrentPlayer.InitFromJson (networkResponse.ResponseData.GetObject ("userState"), true);

				// The userID is saved on every success; the token is replaced only when the reply
				// includes one.
				PlayerPrefs.SetString("userID", UserState.CurrentPlayer.userID);
				if (networkResponse.ResponseData.ContainsKey("userToken"))
				{
					string userToken = networkResponse.ResponseData.GetString("userToken");
					Debug.Log ("settings user token");

					PlayerPrefs.SetString("userToken", userToken);
					UserState.CurrentPlayer.userToken = userToken;
				}
			}
			else
			{
				Debug.Log("Request failed " + networkResponse.FailureReason + "\n" + jsonResult);
				// While booting or waiting for a reboot, the session-level cases are skipped and
				// every failure goes straight to the callback.
				if (!AppStateManager.Instance.IsInBootScreen && !AppStateManager.Instance.waitingForReboot)
				{
					switch (networkResponse.FailureReason)
					{
					case NetworkRequestFailureReason.USER_NOT_FOUND:
						requestHandled = true;
						AppStateManager.Instance.WaitForReboot();

						Message.Display ("user_not_found", "user_not_found_content", "ok")
							.AddOnMainBtnClick (AppStateManager.Instance.Reboot);
						break;
					case NetworkRequestFailureReason.GAME_CONFIG_CHANGED:
						requestHandled = true;
						// Clearing the hash makes CreateRequest omit configHash from later
						// requests.
						GameConfig.Instance.configHash = null;

						AppStateManager.Instance.WaitForReboot();

						Message.Display ("restart_requierd", "config_changed_content", "ok")
							.AddOnMainBtnClick (AppStateManager.Instance.Reboot);
						
						break;
					case NetworkRequestFailureReason.CLIENT_OBSOLETE:
						requestHandled = true;
						AppStateManager.Instance.WaitForReboot ();

						Message.Display ("update_required", "client_obsolete_content", "ok")
							.AddOnMainBtnClick (AppStateManager.Instance.Reboot);
						
						break;
					case NetworkRequestFailureReason.SESSION_INVALID:
						requestHandled = true;
						AppStateManager.Instance.WaitForReboot ();

						Message.Display ("connection_error", "connection_error_content", "ok")
							.AddOnMainBtnClick (AppStateManager.Instance.Reboot);
						break;
					case NetworkRequestFailureReason.REQUEST_IN_PROCESS:
						// Swallowed without calling the callback, since the entry stays pending
						// and a retry's reply will settle it.
						requestHandled = true;
						break;
					default:
						break;
					}
				}
			}

			// Exceptions from game code are logged and swallowed so they don't escape the HTTP
			// completion callback.
			if (!requestHandled && info.gameCallback != null)
			{
				try {
					info.gameCallback(networkResponse);
				} catch (System.Exception e) {
					Debug.LogException(e);
				}
			}
		}
		else
		{
			// No reply at all; non-INITIALIZE requests stay pending, so Update's retry and timeout
			// logic handles them.
			ErrorHandler.Instance.errorDebugInfo.Clear ();
			ErrorHandler.Instance.errorDebugInfo ["request"] = info.ToString ();
			ErrorHandler.Instance.errorDebugInfo ["requestState"] = request.State.ToString ();
			ErrorHandler.Instance.errorDebugInfo ["requestException"] = request.Exception != null ? request.Exception.ToString () : string.Empty;
			Debug.LogError ("Null response from server");
			ErrorHandler.Instance.errorDebugInfo.Clear ();

			if (info.endPoint == NetworkAPIEndpoints.INITIALIZE) 
			{
				// INITIALIZE is not tracked by Update, so its failure is reported here as
				// connection_failure.
				JSONObject errorObject = new JSONObject ();
				errorObject.Add ("serverTime", 0);
				errorObject.Add ("success", false);
				errorObject.Add ("reason", "connection_failure");

				info.gameCallback (new NetworkResponse (errorObject));
			}
		}
	}
}

/// <summary>
/// Holds one request's endpoint, form fields, callback and retry bookkeeping; retries are separate
/// instances that share a requestID.
/// </summary>
public class NetworkRequestInfo
{
	public Action<NetworkResponse> gameCallback;
	public string endPoint;
	public float timestamp;
	public int retryNumber;
	public string requestID;
	/// <summary>
	/// Set on the original when a retry copy is made; the copy starts false and can be retried
	/// again later.
	/// </summary>
	public bool isRetryInitiated;
	public Dictionary<string, string> fields = new Dictionary<string, string>();

	public NetworkRequestInfo (
		string endPoint, 
		float timestamp, 
		Action<NetworkResponse> gameCallback)
	{
		this.endPoint = endPoint;
		this.timestamp = timestamp;
		this.gameCallback = gameCallback;
		
		retryNumber = 0;
		// Random 8-character id that links a request to its retries, both on the server and in the
		// pending lists.
		requestID = GameOps.GenerateRandomString (8);
		isRetryInitiated = false;

		AddField ("requestID", requestID);
		AddField ("retryNumber", retryNumber.ToString ());
	}

	/// <summary>
	/// Retry copy: with info.retryNumber 0 the copy gets 1, keeps requestID, endPoint and callback,
	/// and takes the new timestamp.
	/// </summary>
	public NetworkRequestInfo (NetworkRequestInfo info, float timestamp)
	{
		info.isRetryInitiated = true;
		endPoint = info.endPoint;
		this.timestamp = timestamp;
		gameCallback = info.gameCallback;
		retryNumber = info.retryNumber + 1; // assign new retry number
		requestID = info.requestID;
		// Written into the original's dictionary before copying, so both the copy and the original
		// now carry the new retry number.
		info.fields ["retryNumber"] = retryNumber.ToString ();

		foreach (var fieldEntry in info.fields)
		{
			AddField(fieldEntry.Key, fieldEntry.Value);
		}
	}

	public void AddField(string fieldName, string value)
	{
		// Dictionary.Add throws on a duplicate key, so each field name can be added once per
		// instance.
		fields.Add (fieldName, value);
	}

	public override string ToString()
	{
		// Produces the endpoint followed by every field as key=value pairs separated by spaces; it
		// is used for error debug info.
		StringBuilder builder = new StringBuilder (string.Format("{0} ", endPoint));

		foreach(var entry in fields)
		{
			builder.AppendFormat ("{0}={1} ", entry.Key, entry.Value);
		}

		return builder.ToString ();
	}

}

/// <summary>
/// Reason strings compared against the reply's reason field; connection_failure and
/// invalid_json_response are also built locally by OnRequestFinished.
/// </summary>
public class NetworkRequestFailureReason
{
    // General
    public const string ZONE_MAXED_OUT = "zone_maxed_out";
    public const string NOT_ENOUGH_GOLD = "not_enough_gold";
    public const string USER_NOT_FOUND = "user_not_found";
	public const string NOT_ENOUGH_ENERGY = "not_enough_energy";
    public const string USER_CURRENTLY_ACTIVE = "user_currently_active";
    public const string USER_BEING_ATTACKED = "user_being_attacked";
    public const string NOT_ENOUGH_SPINS = "not_enough_spins";
    public const string NOT_ENOUGH_REVENGE = "not_enough_revenge";

    public const string CONNECTION_TIMEOUT = "connection_timeout";
    public const string CONNECTION_FAILURE = "connection_failure";
    public const string CLIENT_OBSOLETE = "client_obsolete";
    public const string GAME_CONFIG_CHANGED = "game_config_changed";
    public const string SESSION_INVALID = "session_invalid";
    public const string INVALID_JSON_RESPONSE = "invalid_json_response";

	public const string ISLAND_INCOMPLETE = "island_incomplete";
	public const string LAST_ISLAND_COMPLETED = "last_island_completed";

	public const string SPECIAL_ABILITY_LOCKED = "special_ability_locked";
	public const string SPECIAL_ABILITY_ON_COOLDOWN = "special_ability_on_cooldown";
	
	public const string INVALID_TARGET = "invalid_target";
	
	public const string REQUEST_IN_PROCESS = "request_in_process";

	public const string SERVER_SHUTDOWN = "server_shutdown";

	public const string MORE_ISLANDS_THEN_MAX_ON_WEB = "more_islands_then_max_on_web";
}

/// <summary>
/// Read-only view over a reply with success, reason, serverTime and data keys; each property reads
/// the JSON on every access.
/// </summary>
public class NetworkResponse
{
	private JSONObject responseJson;

	public NetworkResponse(JSONObject _responseJson)
	{
		responseJson = _responseJson;
	}

	public virtual int ServerTime { get { return responseJson.GetInt ("serverTime"); } }
	public virtual bool IsSuccessful { get { return responseJson.GetBoolean ("success"); } }
	public virtual string FailureReason { get { return responseJson.GetString ("reason"); } }
	public virtual JSONObject ResponseData { get { return responseJson.GetObject ("data"); } }
}

public class TestNetworkResponse : NetworkResponse
{
	/// <summary>
	/// Every property is overridden with a constant, so the null JSON passed to the base is never
	/// read.
	/// </summary>
	public TestNetworkResponse()
		: base(null)
	{
	}

	public override int ServerTime { get { return 0; } }
	public override bool IsSuccessful { get { return true; } }
	public override string FailureReason { get { return "This is a test response"; } }
	public override JSONObject ResponseData { get { return null; } }
}

public static class PlayerPrefTools
{
    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so an absent key reads as false and any
    /// nonzero value as true.
    /// </summary>
    public static bool GetBool(string key)
    {
        int value = PlayerPrefs.GetInt(key);
        return !(value == 0);
    }
}
