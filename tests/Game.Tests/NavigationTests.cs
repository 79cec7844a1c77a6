/*
 * Tests of moving between the wheel, island and map screens, checking the current screen, whether
 * the map and the island shop are active, and the world camera's Z. BootPlayerOnSecondIsland edits
 * a new server user before boot so that every listed tutorial step is done, Greek has all four
 * zones at level 3 and Egypt is the second island. The tests then drive the game through the side
 * bar's buttons, the map's scroll items and the Escape key.
 */
using System.Text.Json.Nodes;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class NavigationTests : GameTest
{
	const string NavBar = "UIRoot/NavigationSideBar(Clone)/Canvas/NavButton_";
	/// <summary>
	/// An island's name is appended to this, as in ScrollItems + "Egypt/Button".
	/// </summary>
	const string ScrollItems = "Map(Clone)/ScrollUI/ScrollView/Content/IslandScrollItem_";

	/// <summary>A player past the tutorial and the first popups, on Egypt after completing Greek.</summary>
	void BootPlayerOnSecondIsland()
	{
		var (id, token) = NewUser();
		Server.EditUser(id, user =>
		{
			var tutorial = new JsonObject();
			// Every step is marked done so that no tutorial helper sits over the buttons that the
			// tests click.
			foreach (var step in new[] { "firstIslandPopupShown", "shopHighlighted", "wheelButtonHighlighted", "stealPopupShown", "shopButton", "navigateToMapPopupShown" })
				tutorial[step] = true;
			user["tutorialState"] = tutorial;
			user["gotFreeSpins"] = true;
			user["loginDialogShown"] = true;
			user["inboxMessages"] = new JsonArray();
			// A JsonNode can have only one parent, so Greek's node is cloned before it goes into
			// the new array.
			var greek = user["islands"][0].DeepClone();
			foreach (var zone in new[] { "Temple", "Houses", "Farm", "Statue" })
				greek["upgradeLevels"][zone] = 3;
			// Egypt starts with every zone at 0 and a lastResourceCollectionTime of -1.
			user["islands"] = new JsonArray(greek, JsonNode.Parse("{\"islandName\":\"Egypt\",\"upgradeLevels\":{\"Temple\":0,\"Houses\":0,\"Farm\":0,\"Statue\":0},\"lastResourceCollectionTime\":-1}"));
		});
		BootAs(id, token);
		Run(2);
	}

	static float CameraZ => GameManager.Instance.worldCamera.transform.position.z;

	[Fact]
	public void NavigationMovesBetweenWheelIslandAndMapAndTheMapsItemsShakeOrOpen()
	{
		BootPlayerOnSecondIsland();
		var game = GameManager.Instance;
		Assert.Equal(ScreenType.Wheel, game.currentScreen);
		Assert.False(MapManager.Instance.gameObject.activeSelf);

		Click(NavBar + "Island");
		Run(3);
		Assert.Equal(ScreenType.Island, game.currentScreen);
		Assert.True(MapManager.Instance.gameObject.activeSelf);
		Assert.True(game.islandView.IslandShop.gameObject.activeSelf);
		// The island view's Z, used later to prove that the camera returns exactly to it.
		float islandZ = CameraZ;

		// On the island screen, tapping the current island's item moves to the map; tapped again
		// on the map, it goes back to the island.
		Click(ScrollItems + "Egypt/Button");
		Run(2);
		Assert.Equal(ScreenType.Map, game.currentScreen);
		Assert.False(game.islandView.IslandShop.gameObject.activeSelf);
		Assert.NotEqual(islandZ, CameraZ);

		var norseLock = Find("Map(Clone)/World/Islands/Norse/Lock").transform;
		// Norse is locked: its item shakes the lock with a tween and the screen stays on the map.
		Click(ScrollItems + "Norse/Button");
		Assert.True(DOTween.IsTweening(norseLock));
		Run(1);
		Assert.Equal(ScreenType.Map, game.currentScreen);

		Click(ScrollItems + "Egypt/Button");
		Run(2);
		Assert.Equal(ScreenType.Island, game.currentScreen);
		Assert.Equal(islandZ, CameraZ);
		Assert.True(game.islandView.IslandShop.gameObject.activeSelf);

		Click(NavBar + "Wheel");
		Run(2);
		Assert.Equal(ScreenType.Wheel, game.currentScreen);
		Assert.False(MapManager.Instance.gameObject.activeSelf);

		// Hidden again while still sliding in, the bar ends off screen.
		var bar = UIManager.Instance.navigationBar;
		// hiddenX is the bar's X after this first Hide(false); the bar is then shown, hidden again
		// 0.1 s into its slide, and must end at that same X.
		bar.Hide(false);
		float hiddenX = bar.transform.position.x;
		bar.Show();
		Run(0.1f);
		bar.Hide(true);
		Run(1.5f);
		Assert.Equal(hiddenX, bar.transform.position.x, 3);
	}

	[Fact]
	public void BackKeyFromTheMapReturnsToTheWheelAndTheIslandComesBackAtItsZ()
	{
		BootPlayerOnSecondIsland();
		Click(NavBar + "Island");
		Run(3);
		Click(ScrollItems + "Egypt/Button");
		Run(2);
		Assert.Equal(ScreenType.Map, GameManager.Instance.currentScreen);

		// Escape acts as the back key.
		Input.PressKey(KeyCode.Escape);
		Run(2);

		Assert.Equal(ScreenType.Wheel, GameManager.Instance.currentScreen);
		Assert.False(MapManager.Instance.gameObject.activeSelf);

		// The island comes back at the island view's Z, not the map's.
		Click(NavBar + "Island");
		Run(3);
		// Returning to the island after a back from the map uses IslandViewCameraZ.
		Assert.Equal(MapManager.Instance.IslandViewCameraZ, CameraZ);
	}
}
