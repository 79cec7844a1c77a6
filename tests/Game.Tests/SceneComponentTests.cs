/*
 * Tests of single components that run where they sit, on a clean engine with no server. Each
 * builds game objects directly or instantiates the Greek island prefab from its JSON file in the
 * bundle under the test output folder. PlayerLoop.Reset runs in both the constructor and Dispose,
 * so each test's times count from a fresh engine. RunUntil here steps frames of 1/30 s until
 * Time.time reaches a given time, with no condition and no sleeping, unlike the helper in
 * GameTest.
 */
using System;
using System.IO;
using System.Reflection;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>
/// Components the engine runs where they sit (no server needed): built directly or from the
/// island bundle's prefab, on a clean engine.
/// </summary>
public class SceneComponentTests : IDisposable
{
	public SceneComponentTests()
	{
		PlayerLoop.Reset();
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
	}

	static void RunUntil(float time)
	{
		// A target time that has already passed runs no frame.
		while (Time.time < time)
			PlayerLoop.Frame(1f / 30);
	}

	static GameObject GreekIsland()
	{
		string file = Path.Combine(AppContext.BaseDirectory, "Bundles/islands/greek/Assets/Islands/Greek/Island.prefab.json");
		// Loads the prefab from its file and instantiates a copy, so the island's own components
		// start running with the next frame.
		return (GameObject)UnityEngine.Object.Instantiate(Resources.LoadPrefabFile(file));
	}

	[Fact]
	public void CloudTurnsTheShortWayTowardThePlanet()
	{
		var planet = new GameObject("Planet");
		// The planet stands at 350° and the cloud at 10°.
		planet.transform.rotation = Quaternion.AngleAxis(350f, Vector3.forward);
		var cloud = new GameObject("Cloud");
		cloud.transform.rotation = Quaternion.AngleAxis(10f, Vector3.forward);
		cloud.AddComponent<CloudRotation>().Planet = planet;

		// 340 degrees ahead is 20 behind: a tenth of -20 in the first frame.
		PlayerLoop.Frame(1f / 30);
		// After the first frame: 10° less a tenth of 20° gives 8°.
		Assert.Equal(8f, cloud.transform.rotation.eulerAngles.z, 2);

		RunUntil(3f);
		// By 3 s the cloud has closed in on the planet's 350° to within 0.1°.
		Assert.Equal(350f, cloud.transform.rotation.eulerAngles.z, 1);
	}

	[Fact]
	public void ParticleObjectIsDestroyedOnceTheSystemIsNoLongerAlive()
	{
		var stopped = new GameObject("Stopped");
		var stoppedSystem = stopped.AddComponent<ParticleSystem>();
		stopped.AddComponent<AutoDestroyPS>();

		RunUntil(0.5f);
		// Until it is stopped the system counts as alive and its object stays.
		Assert.True(stopped != null);

		stoppedSystem.Stop();
		PlayerLoop.Frame(1f / 30);
		// A destroyed object compares equal to null through the engine's == operator; one frame
		// after Stop is enough.
		Assert.True(stopped == null);
	}

	[Fact]
	public void BuildingLightsBlinkBrieflyAndGlowFadesInAndOutAfterTwoSeconds()
	{
		var island = GreekIsland();
		var lights = island.transform.Find("Zones/Houses/Building/Lights").GetComponent<SpriteRenderer>();
		var glow = island.transform.Find("Zones/Temple/Building/Glow").GetComponent<SpriteRenderer>();

		// Just before 2 s the lights are off and the glow is fully transparent.
		RunUntil(1.95f);
		Assert.False(lights.enabled);
		Assert.Equal(0f, glow.color.a);

		RunUntil(2.01f);
		Assert.True(lights.enabled);
		// The lights go off again within 0.15 s of turning on.
		RunUntil(Time.time + 0.15f);
		Assert.False(lights.enabled);

		// One 1.2 s fade in, then back out (a yoyo of two loops).
		RunUntil(3.2f);
		Assert.True(glow.color.a > 0.9f);
		RunUntil(4.5f);
		Assert.True(glow.color.a < 0.1f);
	}

	[Fact]
	public void BackgroundSwitchedBackMidFadeStaysShown()
	{
		var root = new GameObject("Backgrounds");
		foreach (var name in new[] { "Default", "Night" })
		{
			var child = new GameObject(name);
			child.AddComponent<SpriteRenderer>();
			child.transform.SetParent(root.transform);
		}
		root.AddComponent<Background>();
		var shown = root.transform.Find("Default").GetComponent<SpriteRenderer>();

		// Switches to Night and back to Default halfway through the one-second fade.
		Background.Switch("Night", 1f);
		RunUntil(0.5f);
		Background.Switch("Default", 1f);
		// Default must end active and fully white, and Night inactive.
		RunUntil(2f);

		Assert.True(shown.gameObject.activeSelf);
		Assert.Equal(Color.white, shown.color);
		Assert.False(root.transform.Find("Night").gameObject.activeSelf);
	}

	[Fact]
	public void ProgressBarSetMidAnimationJumpsToTheSetValue()
	{
		var bar = new GameObject("Bar").AddComponent<ProgressBar>();
		bar.MaxValue = 100;
		bar.animationDuration = 1f;
		bar.pendingAnimationDuration = 1f;
		// Bar with a maximum of 100 and one-second animations, animating toward 80.
		bar.AnimatedValue = 80;
		RunUntil(0.3f);

		// Set 0.3 s into the animation; both value and animatedValue must end at 10 instead of
		// finishing the move toward 80.
		bar.Value = 10;
		RunUntil(3f);

		Assert.Equal(10, bar.value);
		Assert.Equal(10f, bar.animatedValue);
	}

	[Fact]
	public void MapCameraSpringsBackToTheSoftLimitPastIt()
	{
		var camera = new GameObject("Main Camera").AddComponent<Camera>();
		var map = new GameObject("Map").AddComponent<MapTouchHandling>();
		// Soft limits at 0 and 26, with hard limits 4 units past each of them.
		map.LeftHardLimit = new Vector3(-4f, 0f, 0f);
		map.LeftLimit = Vector3.zero;
		map.RightLimit = new Vector3(26f, 0f, 0f);
		map.RightHardLimit = new Vector3(30f, 0f, 0f);

		camera.transform.position = new Vector3(10f, 0f, 0f);
		RunUntil(1f);
		// Inside the soft limits the camera is left where it is.
		Assert.Equal(10f, camera.transform.position.x, 3);

		camera.transform.position = new Vector3(-2f, 0f, 0f);
		RunUntil(2f);
		// From -2, between the hard and soft left limits, it springs back to 0 within a second;
		// from 28 it comes back to 26 the same way.
		Assert.Equal(0f, camera.transform.position.x, 3);

		camera.transform.position = new Vector3(28f, 0f, 0f);
		RunUntil(3f);
		Assert.Equal(26f, camera.transform.position.x, 3);
	}

	[Fact]
	public void UpgradedWorshipperCheersThenIdlesAndSoonWaves()
	{
		var island = GreekIsland();
		var worshipper = island.transform.Find("Worshipper").GetComponent<Worshipper>();
		var skeleton = worshipper.GetComponent<SkeletonAnimation>();
		// IslandManager.CreateIsland sets the worshipper it finds there.
		var manager = island.AddComponent<IslandManager>();
		// The private field is set through reflection, as CreateIsland would set it.
		typeof(IslandManager).GetField("worshipper", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, worshipper);
		PlayerLoop.Frame(1f / 30);
		Assert.Equal("idle", skeleton.AnimationName);

		// The upgrade plays the cheer sound and then goes through happy, blink and idle, checked
		// one second apart.
		manager.UpgradeWorshipper();
		Assert.Contains("island_follower_cheer", MasterAudio.PlayedSounds);
		float start = Time.time;

		RunUntil(start + 1.5f);
		Assert.Equal("happy", skeleton.AnimationName);
		RunUntil(start + 2.5f);
		Assert.Equal("blink", skeleton.AnimationName);
		RunUntil(start + 3.5f);
		Assert.Equal("idle", skeleton.AnimationName);
		// Upgraded, the next wave is due within a second of going idle.
		RunUntil(start + 4.5f);
		Assert.Equal("wave", skeleton.AnimationName);
		Assert.Contains("island_follower_wave", MasterAudio.PlayedSounds);
	}
}
