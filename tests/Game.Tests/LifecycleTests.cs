/*
 * Tests of how the running game handles stalled and refused requests, long absences, logged
 * errors, conversion data that points at another user, and the wheel's settings panel. The
 * constructor hooks a listener that copies every log message into log, and Sent counts the lines
 * ending in "Sending request: " plus an end point, so a resend counts as a second send. Dispose
 * unhooks that listener and clears Server.Hold before the base class stops the server.
 * AssertRebootsBackIn is the shared check for a reboot: the game passes through scene boot at
 * normal speed and comes back to planet with a new GameManager and a session count of two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LifecycleTests : GameTest
{
	/// <summary>
	/// The message popup's Title, Content and Button sit under this frame.
	/// </summary>
	const string MessagePath = "UIRoot/PopupsRoot/Message(Clone)/Canvas/Frame";
	const string Panel = "Roulette(Clone)/Settings/Panel";

	/// <summary>
	/// Holds every log message received since this instance was built, in order.
	/// </summary>
	readonly List<string> log = new List<string>();

	public LifecycleTests()
	{
		// Application.logMessageReceived is a static event, so the handler must be removed in
		// Dispose or it keeps filling this instance's list during later tests.
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string condition, string stackTrace, LogType type) => log.Add(condition);

	public override void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		// An assertion that fails while replies are held would leave Hold set; it is cleared
		// before the base class stops the server.
		Server.Hold = false;
		base.Dispose();
	}

	/// <summary>
	/// Returns null while no message popup is up, which the tests use to assert that no error was
	/// shown.
	/// </summary>
	static string MessageTitle() => GameObject.Find(MessagePath + "/Title")?.GetComponent<Text>().text;

	int Sent(string endPoint) => log.Count(l => l.EndsWith("Sending request: " + endPoint));

	/// <summary>The game comes back in after a reboot: scene boot, then planet with a new main screen.</summary>
	void AssertRebootsBackIn()
	{
		// Kept so the check can prove that the manager after the reboot is a new instance.
		var oldManager = GameManager.Instance;
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "boot", 5), "no reboot");
		// The connection-error and whoops paths pause the game at timeScale 0; reaching boot must
		// undo that.
		Assert.Equal(1f, Time.timeScale);
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "planet" && GameManager.Instance != null && GameManager.Instance != oldManager, 30), "boot did not come back in");
		// The first boot and the reboot make two sessions.
		Assert.Equal(2, PlayerPrefs.GetInt("SessionCount"));
	}

	[Fact]
	public void StalledRequestIsResentOnceWithTheSameIdAndItsLateAnswerIsHandledOnce()
	{
		Boot();
		string id = UserState.CurrentPlayer.userID;
		int answers = 0;
		// With Hold set the server keeps its reply, so the request stalls and the client's resend
		// logic runs.
		Server.Hold = true;
		Singleton<NetworkManager>.Instance.UseSpinPack(r => answers++);

		// Within 7 s of game time the request must have gone out a second time.
		Assert.True(RunUntil(() => Sent("use_spin_pack") == 2, 7), "not resent");
		Server.Hold = false;
		Assert.True(RunUntil(() => answers > 0));
		// Extra time in which a second handled answer would have raised answers to 2.
		Run(2);

		// Both sends carried one requestID: the server applied the pack once, and the client took one answer.
		Assert.Equal(1, answers);
		Assert.Equal(2, Sent("use_spin_pack"));
		// A new user starts with one spin pack, so a server count of 0 means the pack was used
		// exactly once.
		Assert.Equal(0, (int)JsonNode.Parse(Server.GetUserState(id))["spinPacks"]);
		Assert.Equal(0, UserState.CurrentPlayer.spinPacks);
		Assert.Null(MessageTitle());
	}

	[Fact]
	public void PastTheTimeoutTheConnectionErrorButtonRebootsBackIn()
	{
		Boot();
		Server.Hold = true;
		Singleton<NetworkManager>.Instance.PingServer();
		Singleton<NetworkManager>.Instance.SetGeneralNotificationState(false, null);

		// While the ping waits, a spinner appears first and no message is shown yet.
		Assert.True(RunUntil(() => GameObject.Find("UIRoot/PopupsRoot/Spinner") != null, 8), "no spinner");
		Assert.Null(MessageTitle());
		// After the timeout the spinner gives way to the connection error, the game stops at
		// timeScale 0 and a connection_timeout event is reported.
		Assert.True(RunUntil(() => MessageTitle() != null, 16), "no connection error");
		Assert.Equal(Localize.Get("connection_error"), MessageTitle());
		Assert.Null(GameObject.Find("UIRoot/PopupsRoot/Spinner"));
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains(GameOps.ReportedEvents, e => e.Key == "connection_timeout");

		// Released before the click so the rebooted game can get its replies.
		Server.Hold = false;
		Click(MessagePath + "/Button");
		AssertRebootsBackIn();
	}

	[Fact]
	public void FatalReplyAfterBootShowsItsMessageAndHoldsTheGame()
	{
		Boot();
		// The server does not know this token, so its reply is fatal: the callback never runs and
		// the app waits for a reboot.
		UserState.CurrentPlayer.userToken = "stolen";
		int answers = 0;
		Singleton<NetworkManager>.Instance.PingServer(r => answers++);

		Assert.True(RunUntil(() => MessageTitle() != null));
		Assert.Equal(Localize.Get("connection_error"), MessageTitle());
		Assert.Equal(0, answers);
		Assert.True(AppStateManager.Instance.waitingForReboot);
	}

	[Fact]
	public void ResumePingsAfterAShortAbsenceAndRebootsAfterFiveMinutesAway()
	{
		Boot();
		var manager = GameManager.Instance;

		// 100 s away: a ping, and the game goes on; the come-back reminder is set for a day later.
		PlayerLoop.ApplicationPause(true);
		PlayerLoop.PassTime(100);
		Server.TimeOffset = 100;
		PlayerLoop.ApplicationPause(false);
		// Resuming sends exactly one ping at once.
		Assert.Equal(1, Sent("ping"));
		Run(3);
		Assert.Equal("planet", SceneManager.GetActiveScene().name);
		Assert.Same(manager, GameManager.Instance);
		var comeBack = Singleton<PushNotifications>.Instance.Scheduled.Single(n => n.id == PushNotifications.COME_BACK_24H_ID);
		// The come-back reminder is due 24 h from now; the range allows for the seconds that the
		// test itself takes.
		Assert.InRange((comeBack.fireTime - DateTime.UtcNow).TotalHours, 23.9, 24);

		// 301 s away: straight back to boot, and in again (the new session starts active, no idle check at boot).
		PlayerLoop.ApplicationPause(true);
		PlayerLoop.PassTime(301);
		// The server offset adds up: 100 s from before plus 301 s now gives 401.
		Server.TimeOffset = 401;
		PlayerLoop.ApplicationPause(false);
		AssertRebootsBackIn();
	}

	[Fact]
	public void ResumeRebootsWhenTheServerHasSeenNoActivityForFiveMinutes()
	{
		Boot();
		// Only 10 s pass on the client but the server's clock is 400 s ahead, so this reboot comes
		// from the server's last-activity time and not from the client's pause length.
		Server.TimeOffset = 400;
		PlayerLoop.ApplicationPause(true);
		PlayerLoop.PassTime(10);
		PlayerLoop.ApplicationPause(false);
		AssertRebootsBackIn();
	}

	[Fact]
	public void ExceptionOnTheMainScreenShowsTheWhoopsMessageWhichReboots()
	{
		Boot();
		Run(5);
		// Drops the events reported during boot so that only the errors below are counted.
		GameOps.ReportedEvents.Clear();
		// Three logs give just two reported events: the first LogError and the exception; the
		// second LogError adds none.
		Debug.LogError("first");
		Debug.LogError("second");
		Debug.LogException(new InvalidOperationException("broken"));
		Run(0.5f);

		Assert.Equal(Localize.Get("whoops_restart_requierd"), GameObject.Find(MessagePath + "/Content").GetComponent<Text>().text);
		Assert.Equal(0f, Time.timeScale);
		var errors = GameOps.ReportedEvents.Where(e => e.Key == "error").Select(e => JsonNode.Parse(e.Value)).ToList();
		Assert.Equal(new[] { "error", "exception" }, errors.Select(e => (string)e["error_type"]));
		// The exception's report carries the current screen and a shop offer count, which is 0 at
		// this point.
		Assert.Equal(GameManager.Instance.currentScreen.ToString(), (string)errors[1]["debug_current_screen"]);
		Assert.Equal("0", (string)errors[1]["debug_shop_offers_count"]);
		Assert.Contains("broken", (string)errors[1]["error_message"]);

		Click(MessagePath + "/Button");
		AssertRebootsBackIn();
	}

	[Fact]
	public void ConversionDataWithAnotherUsersLinkSwitchesToThatUser()
	{
		var (webId, webToken) = NewUser();
		// Conversion data whose af_sub4 and af_sub5 hold the other user's id and token.
		Environment.SetEnvironmentVariable("APPSFLYER_CONVERSION_DATA", "{\"af_status\":\"Non-organic\",\"media_source\":\"web\",\"af_sub4\":\"" + webId + "\",\"af_sub5\":\"" + webToken + "\"}");
		try
		{
			// The SDK's data arrive after the first initialize reply made this device a new user; sent then and by the next boot.
			StartGame();
			// The first initialize reply stores a fresh id for this device, which must differ from
			// the other user's.
			Assert.True(RunUntil(() => PlayerPrefs.HasKey("userID")), "no initialize reply");
			string ownId = PlayerPrefs.GetString("userID");
			Assert.NotEqual(webId, ownId);
			// A second initialize sent and planet reached again means the game rebooted as the
			// other user.
			Assert.True(RunUntil(() => Sent("initialize") == 2 && SceneManager.GetActiveScene().name == "planet" && GameManager.Instance != null, 30), "no reboot into planet");
			Assert.Equal(2, Sent("set_referrer"));

			Assert.Equal(webId, PlayerPrefs.GetString("userID"));
			Assert.Equal(webToken, PlayerPrefs.GetString("userToken"));
			Assert.Equal(webId, UserState.CurrentPlayer.userID);
			// The device's own id is kept under oldUserID once it is replaced.
			Assert.Equal(ownId, PlayerPrefs.GetString("oldUserID"));
			Assert.True(PlayerPrefsX.GetBool("ShouldReceiveInstallFromWebReward"));
		}
		finally
		{
			// Cleared in finally because tests share one process and run one at a time, so the
			// variable would otherwise reach later tests.
			Environment.SetEnvironmentVariable("APPSFLYER_CONVERSION_DATA", null);
		}
	}

	[Fact]
	public void SettingsPanelOnTheWheelSendsItsSwitchesAndConnectsFacebook()
	{
		var (id, token) = NewUser();
		// Marks the wheel-button step done on the server before boot, so the settings button can
		// be reached on the wheel screen.
		Server.EditUser(id, s => s["tutorialState"]["wheelButtonHighlighted"] = true);
		BootAs(id, token);
		// Reads a label under the panel; Find fails the test if the object is not active.
		Func<string, string> state = name => Find(Panel + "/" + name).GetComponent<Text>().text;

		Click("UIRoot/RouletteUI/Canvas/SettingsButton");
		Assert.True(GameManager.Instance.roulette.settings.IsOpen);
		// A new user starts with both notification switches on and no connected account.
		Assert.Equal(new[] { "On", "On", "Connect" }, new[] { state("WrathStealNotifications/State"), state("GeneralNotifications/State"), state("Facebook/Text") });

		Click(Panel + "/GeneralNotifications");
		Assert.True(RunUntil(() => state("GeneralNotifications/State") == "Off"));
		Click(Panel + "/WrathStealNotifications");
		Assert.True(RunUntil(() => state("WrathStealNotifications/State") == "Off"));
		// Read after both labels have turned, the server's copy has both switches off.
		var server = JsonNode.Parse(Server.GetUserState(id));
		Assert.False((bool)server["isGeneralNotificationsEnabled"]);
		Assert.False((bool)server["isWrathStealNotificationsEnabled"]);

		Click(Panel + "/Facebook");
		Assert.True(RunUntil(() => state("Facebook/Text") == "Disconnect"));
		// Disconnecting changes the label at once, without waiting for any frame.
		Click(Panel + "/Facebook");
		Assert.Equal("Connect", state("Facebook/Text"));

		Click(Panel + "/CloseButton");
		// Closing animates; half a second lets it finish before IsOpen is checked.
		Run(0.5f);
		Assert.False(GameManager.Instance.roulette.settings.IsOpen);
	}
}
