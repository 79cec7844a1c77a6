/*
 * Tests of what comes up over the game after boot: the gift popups, the inbox, the name and coupon
 * dialogs, the move on from a complete island and the tutorial helpers. Count looks only at the
 * direct children of PopupsRoot, so it counts popups as they sit on screen. ServerState parses the
 * server's copy afresh on each call, so it shows every request answered so far. BootAndTakeGift
 * makes its edit on the server after the gift popup shows and before its button is clicked, so the
 * gift's reply carries the edit to the client. BootToInbox waits until the inbox shows three
 * active items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The popup queue, the name and coupon dialogs, moving on from a complete island and the tutorial.</summary>
public class PopupTests : GameTest
{
	static Transform Popups => GameObject.Find("UIRoot/PopupsRoot").transform;

	/// <summary>
	/// Names must match exactly, so "GetFreeSpins" and "Inbox(Clone)" are counted apart.
	/// </summary>
	static int Count(string name) => Popups.Cast<Transform>().Count(t => t.name == name);

	JsonObject ServerState() => JsonNode.Parse(Server.GetUserState(UserState.CurrentPlayer.userID)).AsObject();

	/// <summary>Boots a new player whose server state is then changed; the gift's reply brings the change to the client.</summary>
	void BootAndTakeGift(System.Action<JsonObject> edit)
	{
		Boot();
		Assert.True(RunUntil(() => Count("GetFreeSpins") == 1, 5), "no free spins gift");
		Server.EditUser(UserState.CurrentPlayer.userID, edit);
		Click("UIRoot/PopupsRoot/GetFreeSpins/Canvas/Frame/Button");
	}

	static void Type(string path, string text)
	{
		// Setting text raises the field's value-changed handlers, as typing would; the 0.1 s run
		// lets the dialog react.
		Find(path).GetComponent<InputField>().text = text;
		Run(0.1f);
	}

	[Fact]
	public void NewPlayerGetsTheWelcomeAndInstallGiftsThenTheInboxOnce()
	{
		// Set before boot so that an install gift follows the welcome gift.
		PlayerPrefsX.SetBool("ShouldReceiveInstallFromWebReward", true);
		Boot();
		Assert.True(RunUntil(() => Count("GetFreeSpins") == 1, 5), "no free spins gift");
		Click("UIRoot/PopupsRoot/GetFreeSpins/Canvas/Frame/Button");
		Assert.True(RunUntil(() => GameObject.Find("UIRoot/PopupsRoot/GetFreeSpins") != null && UserState.CurrentPlayer.gotFreeSpins, 5), "no install gift after the welcome gift");
		Click("UIRoot/PopupsRoot/GetFreeSpins/Canvas/Frame/Button");
		Assert.True(RunUntil(() => Count("Inbox(Clone)") == 1, 5), "no inbox after the gifts");
		Assert.Equal(0, Count("GetFreeSpins"));
		// Both gifts have reached the server by the time the inbox shows.
		Assert.Equal(3, (int)ServerState()["spinPacks"]);
		Assert.Equal(3, Find("UIRoot/PopupsRoot/Inbox(Clone)/Canvas/ScrollView/Content").transform.childCount);

		// Asking for the next popup while the inbox is up opens no second inbox and brings no gift
		// back.
		GameManager.Instance.ShowNextPopup();
		Run(1);
		Assert.Equal(1, Count("Inbox(Clone)"));
		Assert.Equal(0, Count("GetFreeSpins"));

		Click("UIRoot/PopupsRoot/Inbox(Clone)/Canvas/CloseButton");
		// Closing the inbox also marks its messages read, which empties inboxMessages on the
		// server.
		Assert.True(RunUntil(() => Count("Inbox(Clone)") == 0 && ServerState()["inboxMessages"].AsArray().Count == 0, 5), "inbox not closed and read");
		Assert.Equal(0, Count("GetFreeSpins"));
	}

	[Fact]
	public void NameDialogRefusesThreeLettersAndSendsAValidName()
	{
		Boot();
		UIManager.Instance.PushPopupUI(AssetUtils.GetGameObject("UI/Popups/EnterName"));
		string frame = "UIRoot/PopupsRoot/EnterName(Clone)/Canvas/Frame/";
		// Padded with spaces, this name holds only three letters: the button stays disabled and
		// the warning shows.
		Type(frame + "InputField", " Bo b ");
		Assert.False(Find(frame + "Button").GetComponent<Button>().interactable);
		Assert.NotNull(GameObject.Find(frame + "Warning"));

		Type(frame + "InputField", "Hera");
		Assert.Null(GameObject.Find(frame + "Warning"));
		Click(frame + "Button");
		Assert.True(RunUntil(() => GameObject.Find("UIRoot/PopupsRoot/EnterName(Clone)") == null, 5), "name dialog stays");
		Assert.Equal("Hera", (string)ServerState()["userName"]);
		// Sending the name also records loginDialogShown on the server.
		Assert.True((bool)ServerState()["loginDialogShown"]);
	}

	[Fact]
	public void CouponIsAcceptedOnceAndRefusedTheSecondTime()
	{
		Boot();
		string frame = "UIRoot/PopupsRoot/ConsumeCoupon/Canvas/Frame/";
		UIManager.Instance.ShowConsumeCouponDialog();
		Run(0.1f);
		// With the field empty the button does not take input.
		Assert.False(Find(frame + "Button").GetComponent<Button>().interactable);
		Type(frame + "InputField", "welcome10");
		// Spins are read before the coupon is used; the coupon adds 10.
		int spins = (int)ServerState()["spinsBalance"];
		Click(frame + "Button");
		Assert.True(RunUntil(() => GameObject.Find("UIRoot/PopupsRoot/ConsumeCoupon") == null, 5), "coupon dialog stays");
		Assert.Equal(spins + 10, (int)ServerState()["spinsBalance"]);

		UIManager.Instance.ShowConsumeCouponDialog();
		Run(0.1f);
		// The same code in capitals is refused as already used, with an error shown and the button
		// disabled.
		Type(frame + "InputField", "WELCOME10");
		Click(frame + "Button");
		Assert.True(RunUntil(() => GameObject.Find(frame + "ErrorText") != null, 5), "no error for a used coupon");
		Assert.False(Find(frame + "Button").GetComponent<Button>().interactable);
		// Editing the text again clears the error.
		Type(frame + "InputField", "WELCOME1");
		Assert.Null(GameObject.Find(frame + "ErrorText"));
		Assert.Equal(spins + 10, (int)ServerState()["spinsBalance"]);
	}

	[Fact]
	public void CompleteIslandMovesThePlayerToTheNextIslandThenShowsTheMapTutorial()
	{
		// The inbox is emptied and the name dialog marked as shown so nothing queues ahead of the
		// move; all four zones at 3 complete Greek.
		BootAndTakeGift(s => {
			s["inboxMessages"] = new JsonArray();
			s["loginDialogShown"] = true;
			foreach (var zone in new[] { "Temple", "Houses", "Farm", "Statue" })
				s["islands"][0]["upgradeLevels"][zone] = 3;
		});
		// islandHistory grows to two once the server has moved the player on.
		Assert.True(RunUntil(() => UserState.CurrentPlayer.islandHistory.Count == 2, 10), "not moved on the server");
		// UI interactions come back on only when the island change ends.
		Assert.True(RunUntil(() => UIManager.Instance.IsUIInteractionsEnabled, 30), "island change never finished");
		Assert.Equal("Egypt", UserState.CurrentPlayer.currIsland.islandName);
		Assert.Equal(2, ServerState()["islands"].AsArray().Count);
		Assert.Equal("Egypt", MapManager.Instance.HomeIsland.name);
		Assert.False(MapManager.Instance.HomeIsland.GetComponent<IslandManager>().isLocked);

		// The bars follow the server again, and the map tutorial that the move asked for starts.
		Server.EditUser(UserState.CurrentPlayer.userID, s => s["goldBalance"] = 5400);
		// The ping's reply carries the gold edit; the bar reaching 5400 shows the bars follow the
		// server after the move.
		NetworkManager.Instance.PingServer(r => { });
		Assert.True(RunUntil(() => UIManager.Instance.goldBar.AnimatedValue == 5400, 5), "gold bar frozen after the move");
		Assert.True(RunUntil(() => Object.FindObjectOfType<OnboardingHelper>() != null, 5), "no map tutorial");
		// The flag is cleared once the map tutorial has started.
		Assert.False(MapManager.Instance.shouldDisplayMapTutorial);
	}

	[Fact]
	public void WelcomeStepIsRecordedOnceThenTheTutorialGoesOn()
	{
		BootAndTakeGift(s => {
			s["inboxMessages"] = new JsonArray();
			s["loginDialogShown"] = true;
		});
		Assert.True(RunUntil(() => Object.FindObjectOfType<OnboardingHelper>() != null, 10), "no welcome helper");
		Run(1.5f);
		Click("UIRoot/OnboardingHelper(Clone)/Canvas/Button");
		// The welcome step is recorded once the key appears in the server's tutorialState.
		Assert.True(RunUntil(() => ServerState()["tutorialState"]["firstIslandPopupShown"] != null, 5), "welcome not recorded");
		Assert.True(RunUntil(() => GameManager.Instance.islandView.IslandShop.IsOpen, 5), "build step did not open the shop");

		// Asking for the next popup during the build step leaves no helper on screen.
		GameManager.Instance.ShowNextPopup();
		Run(2);
		Assert.Null(Object.FindObjectOfType<OnboardingHelper>());

		// Closing the shop brings up the next helper, which points to the wheel.
		GameManager.Instance.islandView.IslandShop.Close(0.3f);
		Assert.True(RunUntil(() => Object.FindObjectOfType<OnboardingHelper>() != null, 6), "no go-to-wheel helper");
		Run(1.5f);
		Click("UIRoot/OnboardingHelper(Clone)/Canvas/Button");
		Assert.True(RunUntil(() => Find("UIRoot/NavigationSideBar(Clone)/Canvas/NavButton_Wheel").GetComponent<Button>().interactable, 3), "wheel button not revealed");
		// The go-to-wheel step is stored on the server as shopHighlighted.
		Assert.True((bool)ServerState()["tutorialState"]["shopHighlighted"]);
	}

	const string InboxContent = "UIRoot/PopupsRoot/Inbox(Clone)/Canvas/ScrollView/Content";

	/// <summary>
	/// Counts only active children of the inbox's content.
	/// </summary>
	static int ShownInboxItems() => Find(InboxContent).transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);

	/// <summary>Boots a new player and takes the welcome gift, after which the inbox comes with its three notices.</summary>
	void BootToInbox()
	{
		Boot();
		Assert.True(RunUntil(() => Count("GetFreeSpins") == 1, 5), "no free spins gift");
		Click("UIRoot/PopupsRoot/GetFreeSpins/Canvas/Frame/Button");
		Assert.True(RunUntil(() => GameObject.Find(InboxContent) != null && ShownInboxItems() == 3, 5), "no inbox after the gift");
	}

	[Fact]
	public void InboxBuiltAgainWhileAPictureLoadsShowsItsNewItems()
	{
		BootToInbox();
		var inbox = Find("UIRoot/PopupsRoot/Inbox(Clone)").GetComponent<Inbox>();
		List<JSONObject> messages = UserState.CurrentPlayer.inboxMessages;
		Texture2DLoadSave.Save(new Texture2D(150, 120), "fb-zeus");

		// Thor's picture is still on its way when a second notice arrives; Zeus's is on the device.
		inbox.Init(new List<JSONObject> { messages[1] });
		inbox.Init(new List<JSONObject> { messages[0], messages[1] });
		Assert.True(RunUntil(() => ShownInboxItems() == 2, 2), "items never shown");
	}

	[Fact]
	public void InboxClosedWithTwoQuickTapsIsDismissedOnce()
	{
		BootToInbox();
		int markReadSent = 0;
		// Counts mark_inbox_messages_read sends by their log line.
		Application.LogCallback countMarkRead = (message, stackTrace, type) => { if (message.EndsWith("Sending request: mark_inbox_messages_read")) markReadSent++; };
		Application.logMessageReceived += countMarkRead;

		var close = Find("UIRoot/PopupsRoot/Inbox(Clone)/Canvas/CloseButton").GetComponent<Button>();
		Click("UIRoot/PopupsRoot/Inbox(Clone)/Canvas/CloseButton");
		Run(0.1f);
		// Second tap, made only if the button still takes input; either way one request must go
		// out.
		if (close.interactable)
			close.onClick.Invoke();
		Assert.True(RunUntil(() => Count("Inbox(Clone)") == 0, 5), "inbox not closed");
		// Extra second for a late second request to show up in the log.
		Run(1);
		Application.logMessageReceived -= countMarkRead;
		Assert.Equal(1, markReadSent);
	}
}
