using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh start of the game: a clean engine, the game's statics as at launch, an empty
/// data folder and the game's server stand-in in-process on a free port.
/// </summary>
public abstract class GameTest : IDisposable
{
	static readonly List<KeyValuePair<FieldInfo, object>> launchStatics = SnapshotStatics();

	protected readonly ServerHost Server;
	protected readonly string DataFolder;

	protected GameTest(string minClientVersion = null)
	{
		PlayerLoop.Reset();
		foreach (var field in launchStatics)
			field.Key.SetValue(null, field.Value);
		DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		PlayerPrefs.DataFolder = DataFolder;
		Server = ServerHost.Start(0, minClientVersion);
	}

	static List<KeyValuePair<FieldInfo, object>> SnapshotStatics()
	{
		var statics = new List<KeyValuePair<FieldInfo, object>>();
		foreach (var type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly)
					statics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
		}
		return statics;
	}

	/// <summary>Starts the player's boot scene against the in-process server.</summary>
	protected void StartGame(string version = ServerHost.CurrentClientVersion)
	{
		Player.Start(new PlayerOptions { server = ServerName.Custom, customServer = Server.Url, version = version, dataFolder = DataFolder });
	}

	/// <summary>Boots through to scene planet with the main screen up.</summary>
	protected void Boot()
	{
		StartGame();
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "planet" && GameManager.Instance != null, 60), "boot did not reach scene planet");
		Run(1);
	}

	/// <summary>A user made on the server beforehand: (id, token).</summary>
	protected (string, string) NewUser()
	{
		var data = JsonNode.Parse(Server.Answer("initialize", new Dictionary<string, string> { ["clientVersion"] = ServerHost.CurrentClientVersion }))["data"];
		return ((string)data["userState"]["id"], (string)data["userToken"]);
	}

	/// <summary>Boots as a user already on the server, as a device that saved its id and token.</summary>
	protected void BootAs(string id, string token)
	{
		PlayerPrefs.SetString("userID", id);
		PlayerPrefs.SetString("userToken", token);
		Boot();
	}

	/// <summary>Runs frames (1/30 s of game time each, with real time for the server's replies) until the condition holds.</summary>
	protected static bool RunUntil(Func<bool> condition, float maxSeconds = 20)
	{
		for (float t = 0; t < maxSeconds; t += 1f / 30)
		{
			if (condition())
				return true;
			PlayerLoop.Frame(1f / 30);
			Thread.Sleep(10);
		}
		return condition();
	}

	protected static void Run(float seconds)
	{
		RunUntil(() => false, seconds);
	}

	protected static GameObject Find(string path)
	{
		var found = GameObject.Find(path);
		Assert.True(found != null, "nothing active at " + path);
		return found;
	}

	/// <summary>Clicks the button at path the way the player's click command does.</summary>
	protected static void Click(string path)
	{
		var button = Find(path).GetComponent<Button>();
		Assert.True(button != null && button.interactable, "no interactable button at " + path);
		button.onClick.Invoke();
	}

	public virtual void Dispose()
	{
		Server.Stop();
		PlayerLoop.Reset();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
