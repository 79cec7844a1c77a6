/*
 * Boots the game client against the in-process server and checks the result: a normal boot loads
 * the player's stored state, and a server started with a minimum client version of 2.0.0 keeps the
 * client on the boot scene with the update message.
 */
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void BootReachesPlanetWithThePlayersStateLoaded()
	{
		string bundlesSource = null;
		// Records the log line naming the asset-bundle source; the handler is removed right after
		// boot so later logs cannot replace it.
		Application.LogCallback onLog = (condition, stackTrace, type) => { if (condition.StartsWith("[AssetBundles] source ")) bundlesSource = condition; };
		Application.logMessageReceived += onLog;
		Boot();
		Application.logMessageReceived -= onLog;
		Assert.StartsWith("[AssetBundles] source https://", bundlesSource);

		string id = PlayerPrefs.GetString("userID");
		Assert.False(string.IsNullOrEmpty(id));
		Assert.Contains(id, Server.UserIds);
		Assert.Equal(2000, UserState.CurrentPlayer.goldBalance);
		Assert.Equal("Greek", UserState.CurrentPlayer.currIsland.islandName);
		Assert.Equal(1, PlayerPrefs.GetInt("SessionCount"));
	}
}

public class ObsoleteClientBootTests : GameTest
{
	/// <summary>
	/// The booting client is expected to fall short of this minimum, so its requests are refused.
	/// </summary>
	public ObsoleteClientBootTests() : base(minClientVersion: "2.0.0") { }

	[Fact]
	public void RefusedVersionShowsTheUpdateMessage()
	{
		StartGame();

		Assert.True(RunUntil(() => GameObject.Find("BootContainer/UpdateMessage") != null));
		Assert.Equal("boot", SceneManager.GetActiveScene().name);
		Assert.Equal(Localize.Get("update_required_content"), Find("BootContainer/UpdateMessage/Canvas/Frame/Content").GetComponent<Text>().text);
	}
}
