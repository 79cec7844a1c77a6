/*
 * Drives the client's leaderboard and Facebook features through its UI against the in-process
 * server and reads the results back from the scene hierarchy. The helpers turn the active children
 * of the board's content into "rank name" strings, podium names or a single row, so assertions
 * compare visible text. Server.TimeOffset moves server time past the gift cooldown, and
 * Server.EditUser rewrites a user's stored state before the client asks for it.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FriendsTests : GameTest
{
	const string Board = "UIRoot/Leaderboard(Clone)";
	const string Content = Board + "/Canvas/ScrollView/Content";

	/// <summary>
	/// Returns an empty array while the path is not in the scene, so predicates polled by RunUntil
	/// give false instead of throwing before the board exists.
	/// </summary>
	static Transform[] Active(string path) => GameObject.Find(path) == null ? new Transform[0] :
		GameObject.Find(path).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();

	/// <summary>The shown rows as "rank name".</summary>
	static string[] Rows() => Active(Content).Where(t => t.GetComponent<LeaderboardFriend>() != null)
		.Select(t => t.Find("Number").GetComponent<Text>().text + " " + t.Find("PlayerName").GetComponent<Text>().text).ToArray();

	/// <summary>
	/// The podium holds a shortened name: "Zeus Thunder" shows as "Zeus T".
	/// </summary>
	static string[] Podium() => Active(Content + "/Top").Select(t => t.Find("PlayerName").GetComponent<Text>().text).ToArray();

	/// <summary>
	/// First throws when no active row shows the name, so a missing player fails at the lookup.
	/// </summary>
	static Transform Row(string name) => Active(Content).First(t => t.GetComponent<LeaderboardFriend>() != null && t.Find("PlayerName").GetComponent<Text>().text == name);

	/// <summary>
	/// Checks the full path, so only an item placed directly under Content counts.
	/// </summary>
	static bool Shown(string item) => GameObject.Find(Content + "/" + item) != null;

	void OpenLeaderboard()
	{
		GameManager.Instance.NavigationButtonPressed(SideNavigationButton.Friends);
		// Runs frames until rows appear, so the board is filled before any assertion reads it.
		Assert.True(RunUntil(() => Rows().Length > 0));
	}

	void ConnectFacebook()
	{
		// Stays null until the callback fires, which lets the wait tell "no answer yet" from a
		// failed connect.
		bool? connected = null;
		FacebookConnect.ConnectWithCallback(r => connected = r);
		Assert.True(RunUntil(() => connected != null));
		Assert.True(connected);
	}

	[Fact]
	public void LeaderboardListsPlayersByRankWithPodiumAndTheItemForTheLoginState()
	{
		Boot();
		string me = UserState.CurrentPlayer.userName;
		OpenLeaderboard();

		// Not on Facebook: the global tab opens; the friends tab only offers to connect.
		// (the guest players that other boots made rank after the seeded ones, with the player among them)
		string[] rows = Rows();
		Assert.Equal(new[] { "1 Zeus Thunder", "2 Anubis Sands", "3 Thor Hammer", "4 Athena Owl" }, rows.Take(4));
		// Each row's rank must equal its position: the fifth row must start with "5 ", whatever
		// the number of extra guest rows.
		Assert.Equal(rows.Length, rows.Where((r, i) => r.StartsWith(i + 1 + " ")).Count());
		Assert.Contains(rows, r => r.EndsWith(" " + me));
		Assert.Equal(new[] { "Zeus T", "Anubis S", "Thor H" }, Podium());
		Assert.False(Shown("FBConnectItem(Clone)"));
		Click(Board + "/Canvas/FriendsTab");
		// Before connecting, the friends tab shows no player rows.
		Assert.Empty(Rows());
		Assert.True(Shown("FBConnectItem(Clone)"));

		// Connecting from the item rebuilds the board with the Facebook friends and the invite item.
		Click(Content + "/FBConnectItem(Clone)/Button");
		Assert.True(RunUntil(() => Shown("FBInviteItem(Clone)")));
		// Thor Hammer is not a friend, so Athena Owl moves up to third and the player to fourth.
		Assert.Equal(new[] { "1 Zeus Thunder", "2 Anubis Sands", "3 Athena Owl", "4 " + me }, Rows());
		Assert.Equal(new[] { "Zeus T", "Anubis S", "Athena O" }, Podium());
		Assert.False(Shown("FBConnectItem(Clone)"));
		Click(Board + "/Canvas/GlobalTab");
		// Back on the global tab the rows match those read before connecting.
		Assert.Equal(rows, Rows());
		Assert.False(Shown("FBInviteItem(Clone)"));
	}

	[Fact]
	public void SendingAGiftDisablesTheButtonUntilTheCooldown()
	{
		Boot();
		ConnectFacebook();
		OpenLeaderboard();

		// Zeus sent a gift on connect: accepting it credits the spins and sends one back.
		Button zeus = Row("Zeus Thunder").Find("Button").GetComponent<Button>();
		Assert.Equal(Localize.Get("accept_and_send"), zeus.transform.Find("ActiveText").GetComponent<Text>().text);
		// Read before accepting; the accepted gift should add 5 spins.
		int spins = UserState.CurrentPlayer.spinsBalance;
		zeus.onClick.Invoke();
		Assert.True(GameObject.Find("SpinsBurstPSAcceptOne(Clone)") != null);
		Assert.True(RunUntil(() => UserState.CurrentPlayer.spinsBalance == spins + 5));

		Button athena = Row("Athena Owl").Find("Button").GetComponent<Button>();
		Assert.Equal(Localize.Get("send_gift"), athena.transform.Find("ActiveText").GetComponent<Text>().text);
		Assert.True(athena.interactable);
		athena.onClick.Invoke();
		// UnactiveText showing means the send has been answered; Zeus's button is then off too,
		// because accepting sent a gift back.
		Assert.True(RunUntil(() => athena.transform.Find("UnactiveText").gameObject.activeSelf));
		Assert.False(athena.interactable);
		Assert.False(zeus.interactable);

		// Reopened within the cooldown the buttons stay off; after it they are on again.
		Leaderboard.Instance.Init();
		// "!athena" is Unity's destroyed-object check: it waits until the rebuild destroys the old
		// row, so the next Row call finds the new one.
		Assert.True(RunUntil(() => !athena && Rows().Length > 0));
		Assert.False(Row("Athena Owl").Find("Button").GetComponent<Button>().interactable);
		// Sixty seconds past the cooldown, so the rebuilt board turns both buttons back on.
		Server.TimeOffset = GameConfig.Instance.friendSpinsGiftCooldown + 60;
		Leaderboard.Instance.Init();
		Assert.True(RunUntil(() => Rows().Length > 0 && Row("Athena Owl").Find("Button").GetComponent<Button>().interactable));
		Assert.True(Row("Zeus Thunder").Find("Button").GetComponent<Button>().interactable);
	}

	[Fact]
	public void ConnectingFacebookGrantsTheRewardOnceAndAClaimedAccountRestoresIt()
	{
		Boot();
		int packs = UserState.CurrentPlayer.spinPacks;
		ConnectFacebook();
		Assert.Equal(packs + GameConfig.Instance.fbConnectReward.amount, UserState.CurrentPlayer.spinPacks);
		Assert.Equal("fb-player", UserState.CurrentPlayer.fbUserID);

		FacebookConnect.Disconnect();
		ConnectFacebook();
		// Reconnecting after a disconnect grants no second reward: the count stays at the first
		// total.
		Assert.Equal(packs + GameConfig.Instance.fbConnectReward.amount, UserState.CurrentPlayer.spinPacks);

		// An account that another game already holds: the restored message, then a reboot as that player.
		Environment.SetEnvironmentVariable("FB_USER", "zeus");
		try
		{
			// The callback fails the test, since the restore path must never report back to the
			// caller.
			FacebookConnect.ConnectWithCallback(r => Assert.Fail("no callback on a restored account"));
			Assert.True(RunUntil(() => GameObject.Find("UIRoot/PopupsRoot/Message(Clone)/Canvas/Frame/Button") != null));
			Assert.Equal(Localize.Get("game_restored"), Find("UIRoot/PopupsRoot/Message(Clone)/Canvas/Frame/Title").GetComponent<Text>().text);
			Click("UIRoot/PopupsRoot/Message(Clone)/Canvas/Frame/Button");
			// A longer limit is passed because the whole game reboots as player-zeus.
			Assert.True(RunUntil(() => UserState.CurrentPlayer != null && UserState.CurrentPlayer.userID == "player-zeus", 30));
		}
		finally
		{
			// Cleared in finally so a failure here does not change the account later tests connect
			// with.
			Environment.SetEnvironmentVariable("FB_USER", null);
		}
	}

	[Fact]
	public void RowsShowASavedPictureAndRefetchOneOlderThanAWeek()
	{
		Boot();
		Texture2DLoadSave.Save(new Texture2D(150, 120), "fb-zeus");
		Texture2DLoadSave.Save(new Texture2D(150, 120), "fb-athena");
		// Athena's "_t" time is set eight days back, past the one-week limit, while Zeus keeps a
		// fresh picture.
		PlayerPrefsX.SetLong("fb-athena_t", DateTime.Now.AddDays(-8).ToBinary());
		OpenLeaderboard();

		Texture zeus = Row("Zeus Thunder").Find("PlayerIcon").GetComponent<RawImage>().texture;
		Assert.Equal(150, zeus.width);
		Assert.Equal(120, zeus.height);
		// The row and the first active podium slot hold the same texture object.
		Assert.Same(zeus, Find(Content + "/Top").transform.Cast<Transform>().First(t => t.gameObject.activeSelf)
			.Find("PlayerImage/IconMask/Icon").GetComponent<RawImage>().texture);
		// The week-old one was asked for again, and the sign-in stand-in has no picture to give.
		Run(0.5f);
		Assert.Null(Row("Athena Owl").Find("PlayerIcon").GetComponent<RawImage>().texture);
	}

	[Fact]
	public void RowButtonOnAgainAfterTheCooldownShowsItsActiveText()
	{
		Boot();
		ConnectFacebook();
		OpenLeaderboard();
		Transform athena = Row("Athena Owl");
		Button button = athena.Find("Button").GetComponent<Button>();
		button.onClick.Invoke();
		Assert.True(RunUntil(() => button.transform.Find("UnactiveText").gameObject.activeSelf));

		// The row is refreshed after the cooldown: its button is on, with the send text.
		Server.TimeOffset = GameConfig.Instance.friendSpinsGiftCooldown + 60;
		bool answered = false;
		// Waiting for a reply gives the client a serverTime that includes the offset before the
		// row's button state is recomputed.
		NetworkManager.Instance.PingServer(r => answered = true);
		Assert.True(RunUntil(() => answered));
		athena.GetComponent<LeaderboardFriend>().SetButtonState();
		Assert.True(button.interactable);
		Assert.True(button.transform.Find("ActiveText").gameObject.activeSelf);
		Assert.False(button.transform.Find("UnactiveText").gameObject.activeSelf);
	}

	[Fact]
	public void PodiumShowsATopPlayerWhoseNameEndsInASpace()
	{
		Boot();
		// A trailing space in the name and 1000 glory points put the player first; the podium must
		// still show "Hera H".
		Server.EditUser(UserState.CurrentPlayer.userID, s => { s["userName"] = "Hera "; s["gloryPoints"] = 1000; });
		OpenLeaderboard();
		Assert.True(RunUntil(() => Podium().Length == 3, 2));
		Assert.Equal(new[] { "Hera H", "Zeus T", "Anubis S" }, Podium());
	}

	/// <summary>Boots a player with no popups waiting and connects Facebook, which brings three new friends.</summary>
	void BootWithNewFriends()
	{
		var (id, token) = NewUser();
		// Marks free spins as given, empties the inbox and flags the login dialog as shown, so no
		// popup blocks the steps below.
		Server.EditUser(id, s => { s["gotFreeSpins"] = true; s["inboxMessages"] = new System.Text.Json.Nodes.JsonArray(); s["loginDialogShown"] = true; });
		BootAs(id, token);
		Run(1);
		ConnectFacebook();
		Assert.Equal(3, UserState.CurrentPlayer.newFbFriends.Length);
	}

	[Fact]
	public void NewFriendsPopupClosedBeforeThePicturesArriveLeavesNoOverlay()
	{
		BootWithNewFriends();
		Assert.Null(GameObject.Find("UIRoot/OverlayUI(Clone)"));

		// Opened and closed within one frame; the pictures answer on the next.
		DOVirtual.DelayedCall(0f, () => {
			UIManager.Instance.InitNewFriendsPopup();
			UIManager.Instance.ShowNewFriendsPopup();
			UnityEngine.Object.FindObjectOfType<NewFriends>().Close();
		});
		// Leaves time for the picture replies to arrive after the popup is gone.
		Run(4);
		Assert.Null(UnityEngine.Object.FindObjectOfType<NewFriends>());
		Assert.Null(GameObject.Find("UIRoot/OverlayUI(Clone)"));
	}

	[Fact]
	public void NewFriendsRefusedByTheServerCloseWithoutAnError()
	{
		BootWithNewFriends();
		// Taken meanwhile on another device.
		Server.EditUser(UserState.CurrentPlayer.userID, s => s["newFbFriends"] = new System.Text.Json.Nodes.JsonArray());
		UIManager.Instance.InitNewFriendsPopup();
		UIManager.Instance.ShowNewFriendsPopup();
		Run(3.5f);
		Click("UIRoot/PopupsRoot/NewFriends/Canvas/Frame/Button");
		Run(2);
		// No Message popup means the refusal closed the popup without showing an error.
		Assert.Null(GameObject.Find("UIRoot/PopupsRoot/Message(Clone)"));
	}
}
