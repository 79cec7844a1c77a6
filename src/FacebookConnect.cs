/*
 * Wraps the Facebook SDK for login, logout, friend listing and invitations, and passes login
 * results on to the game server through NetworkManager. Init starts the SDK and, depending on
 * whether a session already exists, either refreshes friend ids on the server or marks the user as
 * not connected. Connect and ConnectWithCallback both start the same read-permission login, and
 * its result goes to HandleFb. On a good server response, HandleFb may reboot the app or play a
 * reward, and then signals success. GetInviteableFriends keeps a paging cursor in NextUrl, which
 * HasNext and later calls read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Boomlagoon.JSON;

public static class FacebookConnect {
	/// <summary>
	/// Read permissions requested by both login entry points.
	/// </summary>
	private static readonly List<string> Permissions = new List<string>() { "public_profile", "email", "user_friends" };
	public delegate void ConnectAction();
	public delegate void DisconnectAction();
	/// <summary>
	/// Raised only after the game server accepts the Facebook token, not when the SDK login alone
	/// succeeds.
	/// </summary>
	public static event ConnectAction OnConnected;
	public static event DisconnectAction OnDisconnected;
	/// <summary>
	/// Next-page URL from the latest invitable-friends response, or null when that response had no
	/// next link or failed.
	/// </summary>
	private static string NextUrl;

	public static bool IsSupported {
		get {
			return true;
		}
	}

	public static void Init() {
		Debug.Log("Initializing Facebook Connect...");
		// The lambda runs once the SDK has finished initializing; FB calls made before then are
		// not ready to use.
		FB.Init( delegate() { 
			// We are successful.
			Debug.Log("Succesfully initialized facebook!");
			FB.ActivateApp();
			
			// With a stored session, its token is sent so the server can refresh friend ids;
			// otherwise the server is told the user is not connected.
			if ( FB.IsLoggedIn ) {
                Singleton<NetworkManager>.Instance.FBUpdateFriendIds(AccessToken.CurrentAccessToken.TokenString);
			}
			else {
				Singleton<NetworkManager>.Instance.SetFBConnected(false);
			}
		});
	}
	
	public static void Connect() {
		Debug.Log("[FacebookConnect]: Logging in to Facebook...");
		// No custom callback, so only OnConnected reports success from this path.
		FB.LogInWithReadPermissions(Permissions, HandleFacebookConnectResult);
	}

	public static void ConnectWithCallback(Action<bool> fbResultCallbackAction)
	{
		Debug.Log("[FacebookConnect]: Logging in to Facebook...");
		// The lambda carries the caller's callback into HandleFb, which calls it with true or
		// false.
		FB.LogInWithReadPermissions(Permissions, (ILoginResult result) => HandleFb(result, fbResultCallbackAction));
	}
	
	public static void Disconnect() {
		Debug.Log ("[FacebookConnect]: Disconnecting from Facebook");
		FB.LogOut();
		// The server is marked disconnected right after the local logout and before listeners are
		// notified.
		Singleton<NetworkManager>.Instance.SetFBConnected(false);
		if (OnDisconnected != null) {   //check if there are any listeners before invoking callback 
			OnDisconnected();
		}
	}
	
	public static void HandleFacebookConnectResult(ILoginResult result) {
        HandleFb(result);
	}

    /// <summary>
    /// Checks run in order: null result, error, cancellation, empty RawResult. Each of those
    /// failure cases calls the optional callback with false. Only a non-empty, error-free,
    /// uncancelled result reaches the server, and success is reported later from the server's
    /// response.
    /// </summary>
    private static void HandleFb(ILoginResult result, Action<bool> fbCustomAction = null)
    {
        if (result == null)
        {
            Debug.LogError("[FacebookConnect]: result is null!");
            if (fbCustomAction != null)
            {
                fbCustomAction(false);
            }
            return;
        }
        if (!String.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("[FacebookConnect]: error: " + result.Error);
            if (fbCustomAction != null)
            {
                fbCustomAction(false);
            }
        }
        else if (result.Cancelled)
        {
            Debug.LogError("[FacebookConnect]: Login cancelled!");
            if (fbCustomAction != null)
            {
                fbCustomAction(false);
            }
        }
        else if (!String.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log(String.Format("[FacebookConnect]: Succesfully connected to Facebook, User ID: {0}",
                                        result.AccessToken.UserId));

            // Authenticate the user to the Gready Gods server with the FB result.
            //access_token is available on result.AccessToken.TokenString

            string playerPseudoUserID = UserState.CurrentPlayer.userID;
            int playerSpinPacks = UserState.CurrentPlayer.spinPacks;

            // The token is sent to the server, and everything after this point runs in the
            // response lambda.
            Singleton<NetworkManager>.Instance.FBConnect(result.AccessToken.TokenString, (response) =>
            {
                if (response.IsSuccessful)
                {
                    Debug.Log("[FacebookConnect]: Succesfully authenticated with Facebook to the Greedy Gods server");
                    // The server has moved this login onto an existing user. configHash is
                    // cleared, the app waits for a reboot, and a message's OK button triggers
                    // Reboot. Returning here skips the reward, the callback and OnConnected.
                    if (response.ResponseData.ContainsKey("fbConnectAction") &&
                        response.ResponseData.GetString("fbConnectAction") == "reassigned_to_existing_user")
                    {
                        GameConfig.Instance.configHash = null;
                        Singleton<AppStateManager>.Instance.WaitForReboot();
                        Message.Display("game_restored", "game_restored_content", "ok").AddOnMainBtnClick(
                            Singleton<AppStateManager>.Instance.Reboot);
                        return;
                    }

                    // A reward plays only when isRewardGiven is present and true. productType must
                    // match a PrizeType name exactly, because Enum.Parse throws on an unknown
                    // name.
                    if (response.IsSuccessful && response.ResponseData.ContainsKey("isRewardGiven") &&
                        response.ResponseData.GetBoolean("isRewardGiven"))
                    {
                        int rewardAmount = response.ResponseData.GetInt("productAmount");
                        PrizeType prizeType =
                            (PrizeType)
                                Enum.Parse(typeof (PrizeType), response.ResponseData.GetString("productType"));
                        CommonAnimations.PlayAnimationByPrize(rewardAmount, prizeType);
                    }
                    UIManager.Instance.navigationBar.CheckHiddenButtons();
                    // The custom callback fires before OnConnected listeners.
                    if (fbCustomAction != null)
                    {
                        fbCustomAction(true);
                    }
                    if (OnConnected != null)
                    {   //check if there are any listeners before invoking callback 
                        OnConnected();
                    }
                }
                else
                {
                    Debug.LogError("[FacebookConnect]: Failed to FB Connect: " + response.FailureReason);

                    if (fbCustomAction != null)
                    {
                        fbCustomAction(false);
                    }
                }
            });
        }
        else
        {
            Debug.LogError("[FacebookConnect]: Empty response!");
            if (fbCustomAction != null)
            {
                fbCustomAction(false);
            }
        }
    }

	/// <summary>
	/// True only if the latest page response had a next link.
	/// </summary>
	public static bool HasNext() {
		return NextUrl != null;
	}
	
	public static void GetInviteableFriends(System.Action<JSONArray> callback = null, bool isNext = false) {
		// With isNext and a stored cursor, the next page is fetched. Otherwise the first page is
		// fetched: up to 20 friends with 150x150 pictures.
		string url = isNext && NextUrl != null ? NextUrl : "/me/invitable_friends?fields=id,name,picture.width(150).height(150)&limit=20";
		FB.API(url, Facebook.Unity.HttpMethod.GET, delegate (IGraphResult results) {
			// Cleared before parsing, so an error or the last page ends paging.
			NextUrl = null;
			if (results.Error != null) {
				//error handling
				if (callback != null) callback(new JSONArray());
			} else {
				JSONObject resultData = JSONObject.Parse(results.RawResult);
				JSONArray friends = resultData.GetArray("data");
				if (resultData.ContainsKey("paging")) {
					JSONObject paging = resultData.GetObject("paging");
					// Unescapes "\/" to "/" so the stored URL can be requested as is.
					if (paging.ContainsKey("next")) NextUrl = paging.GetString("next").Replace("\\/", "/");
				}
				if (callback != null) callback(friends);	
			}
		});
	}
	
	/// <summary>
	/// Logs an invite event, then sends an app request to the one given recipient with a fixed
	/// message, title and campaign data. The optional callback receives the raw result.
	/// </summary>
	public static void SendInvitation(string to, Action<IAppRequestResult> callback) {
		GameOpsUtils.ReportEvent("fb_invite");
		FB.AppRequest(
			"I'm having a great time playing Gready Gods. You have to check it out!",
			new string[] { to }, 
			null, 
			null, 
			int.MaxValue, 
			"{\"campaign_name\": \"fb_invite\"}", 
			"Greedy Gods", 
			delegate (IAppRequestResult result) {
				if (callback != null) callback(result);
			}
		);
	}
	
	public static void Invite() {
		// Mobile app invite with a link and a preview image, and no result callback.
		FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID?campaign_name=fb_invite"), new Uri("https://cdn.example/gg2.png"), null);
	}
}
