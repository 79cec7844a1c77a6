// Stand-in for the Facebook SDK for Unity (Facebook.Unity), sign-in service: FB
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// Init succeeds on a later frame; login succeeds with the user named by the FB_USER
	/// environment variable (default "player"): token "FBTOKEN-&lt;user&gt;", user id "fb-&lt;user&gt;".
	/// As the SDK, it keeps the login on the device (PlayerPrefs) until LogOut; Init restores it.
	/// Graph calls answer with no picture and no invitable friends.
	/// </summary>
	public static class FB
	{
		const string LoginKey = "FB.loggedInUser";

		static FB()
		{
			PlayerLoop.Resetting += () => {
				IsInitialized = false;
				AccessToken.CurrentAccessToken = null;
			};
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn {
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>
		/// Unlike the SDK, onHideUnity is never called and authResponse is ignored, and completion
		/// comes on a later frame without any platform setup.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Debug.Log("[FB] Init");
			PlayerLoop.RunOnMainThread(() => {
				IsInitialized = true;
				if (PlayerPrefs.HasKey(LoginKey)) {
					string user = PlayerPrefs.GetString(LoginKey);
					AccessToken.CurrentAccessToken = new AccessToken("FBTOKEN-" + user, "fb-" + user);
				}
				if (onInitComplete != null) {
					onInitComplete();
				}
			});
		}

		/// <summary>
		/// This only logs; the SDK reports an app activation event to Facebook.
		/// </summary>
		public static void ActivateApp()
		{
			Debug.Log("[FB] ActivateApp");
		}

		/// <summary>
		/// No login dialog opens as it does in the SDK: the requested permissions are echoed back
		/// as granted, and Cancelled is never set.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string user = Environment.GetEnvironmentVariable("FB_USER");
			if (string.IsNullOrEmpty(user)) {
				user = "player";
			}
			List<string> granted = permissions != null ? new List<string>(permissions) : new List<string>();
			PlayerLoop.RunOnMainThread(() => {
				Result result = new Result();
				if (!IsInitialized) {
					result.Error = "FB.Init() has not completed";
				}
				else {
					AccessToken token = new AccessToken("FBTOKEN-" + user, "fb-" + user);
					AccessToken.CurrentAccessToken = token;
					PlayerPrefs.SetString(LoginKey, user);
					result.AccessToken = token;
					result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> {
						{ "access_token", token.TokenString },
						{ "user_id", token.UserId },
						{ "granted_permissions", granted }
					});
					Debug.Log("[FB] logged in as " + token.UserId);
				}
				if (callback != null) {
					callback(result);
				}
			});
		}

		public static void LogOut()
		{
			Debug.Log("[FB] LogOut");
			AccessToken.CurrentAccessToken = null;
			PlayerPrefs.DeleteKey(LoginKey);
		}

		/// <summary>
		/// No HTTP request is sent, and method and formData are ignored.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Debug.Log("[FB] API " + method + " " + query);
			PlayerLoop.RunOnMainThread(() => {
				Result result = new Result();
				if (query.Contains("invitable_friends")) {
					result.RawResult = "{\"data\":[]}";
				}
				else {
					result.Error = "no data for " + query;
				}
				if (callback != null) {
					callback(result);
				}
			});
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			List<string> recipients = to != null ? new List<string>(to) : new List<string>();
			Debug.Log("[FB] AppRequest to " + string.Join(",", recipients) + ": " + message);
			PlayerLoop.RunOnMainThread(() => {
				Result result = new Result();
				result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> {
					{ "request", Guid.NewGuid().ToString("N") },
					{ "to", recipients }
				});
				if (callback != null) {
					callback(result);
				}
			});
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Debug.Log("[FB] AppInvite " + appLinkUrl);
				PlayerLoop.RunOnMainThread(() => {
					Result result = new Result();
					result.RawResult = "{\"didComplete\":true}";
					if (callback != null) {
						callback(result);
					}
				});
			}
		}
	}
}
