/*
 * Tests of the shop button, the shop's sections, purchases, the video offer, spin packs and the
 * out-of-spins popup, each booting a new player. EditPlayer changes the user on the server and
 * then waits for a ping's reply, so the client holds the change before the next step. GoToWheel
 * moves to the wheel and waits for its plus button. Tests that expect a completed purchase call
 * StandInStore.PayForTests(true) first, while the refused-purchase test does not call it. Log
 * listeners count outgoing requests or exceptions and are removed before their counts are checked.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Read from PlayerPrefs, where boot stores the user's id.
	/// </summary>
	string UserId => PlayerPrefs.GetString("userID");

	/// <summary>
	/// Parses the server's state anew on each call.
	/// </summary>
	int ServerInt(string key) => (int)JsonNode.Parse(Server.GetUserState(UserId))[key];

	/// <summary>Changes the player's state on the server and lets the client take it in with its next reply.</summary>
	void EditPlayer(System.Action<JsonObject> edit)
	{
		Server.EditUser(UserId, edit);
		bool answered = false;
		// Any reply brings the server's state to the client, so waiting for it means the edit has
		// arrived.
		NetworkManager.Instance.PingServer(r => answered = true);
		Assert.True(RunUntil(() => answered));
	}

	void GoToWheel()
	{
		GameManager.Instance.NavigationButtonPressed(SideNavigationButton.Wheel);
		// The plus button shows that the wheel UI is up; the extra second lets it settle.
		Assert.True(RunUntil(() => GameObject.Find("RouletteUI/Canvas/PlusButton") != null, 5));
		Run(1);
	}

	[Fact]
	public void ShopButtonAppearsAfterTheWaitSinceTheFirstIslandWithItsOfferBubbleOnceAndOpensTheShop()
	{
		Boot();
		Run(2);
		// A new player has not yet passed the wait since the first island, so the button is
		// hidden.
		Assert.False(ShopButton.Instance.Visible);
		int bubbleShownSent = 0;
		Application.LogCallback countBubbleShown = (message, stackTrace, type) => { if (message.EndsWith("Sending request: set_special_offer_shown")) bubbleShownSent++; };
		Application.logMessageReceived += countBubbleShown;

		EditPlayer(s => {
			// One second past the configured wait before the server's now makes the button due;
			// with a wait of 600 and a now of 10000 the time stored is 9399.
			s["firstIslandCompleteTime"] = Server.Now - GameConfig.Instance.timeBetweenFirstIslandCompleteAndShopButtonDisplay - 1;
			s["tutorialState"]["shopButton"] = true;
		});
		Assert.True(RunUntil(() => ShopButton.Instance.Visible, 2));
		// A reply during the button's pop-in leaves the waiting special-offer bubble to the pop-in.
		NetworkManager.Instance.PingServer(r => { });
		Run(1);
		Application.logMessageReceived -= countBubbleShown;
		// One set_special_offer_shown, despite the extra reply during the pop-in.
		Assert.Equal(1, bubbleShownSent);

		Click("ShopButton(Clone)/Canvas/Button");
		Assert.True(RunUntil(() => Shop.Instance.Visible, 2));
		Run(2);
		// Sections in the configured order, each with its items once the store knows them.
		var content = Find("Shop(Clone)/Canvas/ScrollView/Content").transform;
		// Children 1 to 6 are checked; child 0 is not.
		Assert.Equal(new[] { "SpecialOfferTitle", "SpecialOfferSection", "FreeOffersTitle", "FreeOffersSection", "SpinsTitle", "SpinsSection" },
			new[] { 1, 2, 3, 4, 5, 6 }.Select(i => content.GetChild(i).name));
		Assert.NotNull(GameObject.Find("SpecialOfferSection/special_offer_1"));
		Assert.NotNull(GameObject.Find("FreeOffersSection/free_shield_video"));
		// The medium pack shows its store price with its currency.
		Assert.Equal("4.99 USD", Find("SpinsSection/spins_pack_medium/Price").GetComponent<Text>().text);
		Assert.Equal("3", Find("ShopButton(Clone)/Canvas/Badge/Text").GetComponent<Text>().text);

		Click("Shop(Clone)/Canvas/CloseButton");
		Assert.True(RunUntil(() => GameObject.Find("Shop(Clone)") == null, 3));
		Assert.False(Shop.Instance.Visible);
	}

	[Fact]
	public void RefusedPurchaseRaisesPurchaseFailedAndUnlocksTheItem()
	{
		Boot();
		GoToWheel();
		Click("RouletteUI/Canvas/PlusButton");
		string failed = null;
		// Records the product id of the failed purchase.
		Purchaser.Instance.PurchaseFailed += id => failed = id;

		Click("SpinsPackPopupShop/Canvas/Frame/spins_pack_small");
		// The item is locked while its purchase is pending.
		Assert.False(Find("SpinsPackPopupShop/Canvas/Frame/spins_pack_small").GetComponent<Button>().interactable);
		Assert.True(RunUntil(() => failed != null, 5));

		Assert.Equal("spins_pack_small", failed);
		Assert.True(Find("SpinsPackPopupShop/Canvas/Frame/spins_pack_small").GetComponent<Button>().interactable);
		Assert.Null(GameObject.Find("PopupsRoot/FakeForOverlay"));
		// The server still has the new user's one pack.
		Assert.Equal(1, ServerInt("spinPacks"));
	}

	[Fact]
	public void PaidSpinsPackReachesTheServerAndRaisesTheSpinPacks()
	{
		Boot();
		GoToWheel();
		StandInStore.PayForTests(true);
		Click("RouletteUI/Canvas/PlusButton");
		string completed = null;
		Purchaser.Instance.PurchaseCompleteWithResponse += (id, r) => completed = id;

		Click("SpinsPackPopupShop/Canvas/Frame/spins_pack_medium");
		Assert.True(RunUntil(() => completed != null, 20));

		Assert.Equal("spins_pack_medium", completed);
		// The server goes from one pack to four.
		Assert.Equal(4, ServerInt("spinPacks"));
		// The client's count catches up with the server's.
		Assert.True(RunUntil(() => GameManager.Instance.roulette.spinPack.Amount == 4, 20));
		Assert.True(RunUntil(() => GameObject.Find("SpinsPackPopupShop") == null, 3));
	}

	[Fact]
	public void PaidSpecialOfferShowsItsComboRewardThenIsSoldOut()
	{
		Boot();
		StandInStore.PayForTests(true);
		Shop.Instance.Show();
		Run(2);

		Click("SpecialOfferSection/special_offer_1");
		Assert.True(RunUntil(() => GameObject.Find("ComboReward_2/Canvas/Frame/Button") != null, 20));
		Click("ComboReward_2/Canvas/Frame/Button");
		// The reward's two spin packs fly to the icon; then the card stays greyed out.
		Assert.True(RunUntil(() => GameObject.Find("ComboReward_2") == null, 12));
		// One pack from the start plus the reward's two makes three.
		Assert.Equal(3, GameManager.Instance.roulette.spinPack.Amount);
		Assert.True(RunUntil(() => GameObject.Find("special_offer_1/SoldOut") != null, 1));
		Assert.False(Find("SpecialOfferSection/special_offer_1").GetComponent<Button>().interactable);
	}

	[Fact]
	public void VideoOfferGrantsItsPrizeOnceThenCountsDown()
	{
		Boot();
		Shop.Instance.Show();
		Run(2);
		var price = Find("FreeOffersSection/free_spins_video/Price").GetComponent<Text>();
		// The label shows this text once the offer is ready to play.
		Assert.True(RunUntil(() => price.text == "WATCH\nAD NOW", 3));
		int spins = ServerInt("spinsBalance");

		var offer = Find("FreeOffersSection/free_spins_video").GetComponent<Button>();
		Click("FreeOffersSection/free_spins_video");
		// The offer's prize is 10 spins on the server.
		Assert.True(RunUntil(() => ServerInt("spinsBalance") == spins + 10, 20));
		Assert.True(RunUntil(() => GameObject.Find("free_spins_video/UnactivePrice") != null, 20));
		Assert.False(offer.enabled);
		// The countdown reads as minutes and seconds, such as "4m 59s".
		Assert.Matches(@"^\d+m \d+s$", Find("free_spins_video/UnactivePrice").GetComponent<Text>().text);

		// On cooldown a click asks nothing of the server.
		offer.onClick.Invoke();
		Run(3);
		Assert.Equal(spins + 10, ServerInt("spinsBalance"));
	}

	[Fact]
	public void UsingASpinPackRaisesTheSpinsAndLowersTheCountThenOffersTheShop()
	{
		Boot();
		GoToWheel();
		int spins = ServerInt("spinsBalance");

		Click("SpinPackIcon(Clone)/Canvas/Button");
		Click("SpinPackPopup/Canvas/Frame/Button");
		// Using the pack brings the count to 0 on the client and on the server and adds SpinsMax
		// to the server's spins.
		Assert.True(RunUntil(() => GameManager.Instance.roulette.spinPack.Amount == 0, 20));
		Assert.Equal(0, ServerInt("spinPacks"));
		Assert.Equal(spins + UserState.CurrentPlayer.SpinsMax, ServerInt("spinsBalance"));
		// Both the popup and its overlay must be gone before the next click.
		Assert.True(RunUntil(() => GameObject.Find("SpinPackPopup") == null && GameObject.Find("PopupsRoot/FakeForOverlay") == null, 5));

		// With no packs left the popup's button opens the spins shop.
		Click("SpinPackIcon(Clone)/Canvas/Button");
		Click("SpinPackPopup/Canvas/Frame/Button");
		Assert.True(RunUntil(() => GameObject.Find("SpinsPackPopupShop/Canvas/Frame/spins_pack_large") != null, 3));
	}

	[Fact]
	public void RunningOutOfSpinsOnTheWheelOffersTheSpinsShop()
	{
		Boot();
		GoToWheel();

		// A spins balance of 0 from the server brings up the out-of-spins popup on the wheel.
		EditPlayer(s => s["spinsBalance"] = 0);
		Assert.True(RunUntil(() => GameObject.Find("OutOfSpinsPopup") != null, 2));
		Click("OutOfSpinsPopup/Canvas/Frame/Button");
		Assert.True(RunUntil(() => GameObject.Find("SpinsPackPopupShop/Canvas/Frame/spins_pack_small") != null, 3));
	}

	[Fact]
	public void SkippedVideoAdLeavesTheRebootOnResumeOn()
	{
		Boot();
		Shop.Instance.Show();
		Run(2);
		var price = Find("FreeOffersSection/free_spins_video/Price").GetComponent<Text>();
		Assert.True(RunUntil(() => price.text == "WATCH\nAD NOW", 3));
		// The next ad is skipped instead of watched.
		Heyzap.HZIncentivizedAd.SkipForTests(true);
		Click("FreeOffersSection/free_spins_video");
		// Waits until the shop's animation has ended.
		Assert.True(RunUntil(() => !Shop.Instance.isAnimationOn, 3));

		// Five minutes away after the skipped ad: back to boot, as after any other absence.
		PlayerLoop.ApplicationPause(true);
		// 301 s is just past five minutes.
		PlayerLoop.PassTime(301);
		PlayerLoop.ApplicationPause(false);
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "boot", 2), "no reboot");
	}

	[Fact]
	public void SpecialOfferThatLosesItsIdShowsSoldOut()
	{
		Boot();
		Shop.Instance.Show();
		Run(2);
		Assert.NotNull(GameObject.Find("SpecialOfferSection/special_offer_1"));
		int exceptions = 0;
		Application.LogCallback countExceptions = (message, stackTrace, type) => { if (type == LogType.Exception) exceptions++; };
		Application.logMessageReceived += countExceptions;

		// An empty specialOffer leaves the card without an id; it must show sold out and log no
		// exception.
		EditPlayer(s => s["specialOffer"] = new JsonObject());
		Run(0.5f);
		Application.logMessageReceived -= countExceptions;
		Assert.Equal(0, exceptions);
		Assert.NotNull(GameObject.Find("special_offer_1/SoldOut"));
		Assert.False(Find("SpecialOfferSection/special_offer_1").GetComponent<Button>().interactable);
	}

	[Fact]
	public void ShopButtonShownWhileItsTutorialIsDueAppearsWhenTheStepEnds()
	{
		Boot();
		// With its tutorial due, the button's helper comes first; after the step ends the button
		// is visible at full scale.
		ShopButton.Instance.startTutorialOnShow = true;
		ShopButton.Instance.Show();
		Assert.True(RunUntil(() => Object.FindObjectOfType<OnboardingHelper>() != null, 5), "no shop tutorial");
		Run(1.5f);
		Click("UIRoot/OnboardingHelper(Clone)/Canvas/Button");
		Run(2.5f);
		Assert.True(ShopButton.Instance.Visible);
		Assert.Equal(Vector3.one, ShopButton.Instance.transform.localScale);
	}

	[Fact]
	public void ShopButtonShownAgainRightAfterHidingStaysUp()
	{
		Boot();
		ShopButton.Instance.Show();
		Run(1);
		ShopButton.Instance.Hide();
		Run(0.2f);
		// Shown again 0.2 s after hiding; the button must end present and at scale one.
		ShopButton.Instance.Show();
		Run(1);
		Assert.NotNull(GameObject.Find("ShopButton(Clone)/Canvas/Button"));
		Assert.Equal(Vector3.one, ShopButton.Instance.transform.localScale);
	}
}
