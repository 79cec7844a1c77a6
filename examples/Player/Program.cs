// Player example: does the engine's part of starting and driving the game (Unity cannot run here).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerOptions
{
	public ServerName server = ServerName.Local;
	public string customServer = "";
	public string version = "1.0.0";
	public bool resetUser;
	public string loadUserId = "";
	public string dataFolder = "./PlayerData";

	public static PlayerOptions Parse(string[] args)
	{
		var o = new PlayerOptions();
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--server": o.server = (ServerName)Enum.Parse(typeof(ServerName), args[++i], true); break;
				case "--custom-server": o.customServer = args[++i]; break;
				case "--version": o.version = args[++i]; break;
				case "--reset-user": o.resetUser = true; break;
				case "--load-user-id": o.loadUserId = args[++i]; break;
				case "--data": o.dataFolder = args[++i]; break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		return o;
	}
}

public static class Player
{
	static PlayerOptions options;
	static bool paused;

	/// <summary>Registers the scene builders and loads scene "boot" (it is built at the end of the next frame).</summary>
	public static void Start(PlayerOptions playerOptions)
	{
		options = playerOptions;
		PlayerPrefs.DataFolder = options.dataFolder;
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.LoadScene("boot");
	}

	static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "boot")
		{
			// The input's EventSystem is kept across scenes: ErrorHandler picks it up at boot.
			if (EventSystem.current == null)
				UnityEngine.Object.DontDestroyOnLoad(new GameObject("EventSystem").AddComponent<EventSystem>().gameObject);
			var boot = new GameObject("BootManager");
			// The object stays inactive while the options are copied in, because Unity defers
			// Awake on a component added to an inactive object until it is activated. BootManager
			// therefore sees the options from its first callback.
			boot.SetActive(false);
			var manager = boot.AddComponent<BootManager>();
			manager.server = options.server;
			manager.customServer = options.customServer;
			manager.version = options.version;
			manager.resetUser = options.resetUser;
			manager.loadUserId = options.loadUserId;
			boot.SetActive(true);
		}
		else if (scene.name == "planet")
		{
			// These root objects must exist before GameManager is added, since its Awake looks up
			// "UICamera", "Main Camera" and "PerspectiveUICamera" by name right away.
			new GameObject("UIRoot").AddComponent<Canvas>();
			new GameObject("UICamera").AddComponent<Camera>();
			// The world camera starts where MapManager zooms back to for the island view.
			new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, 77.5f);
			new GameObject("PerspectiveUICamera").AddComponent<Camera>();
			new GameObject("GameManager").AddComponent<GameManager>();
		}
		Console.WriteLine("[Player] scene " + scene.name + " loaded");
	}

	/// <summary>Runs one typed command between frames; false when the player should quit.</summary>
	public static bool Command(string line)
	{
		// The line splits into at most three parts (verb, target, rest), and runs of spaces
		// collapse. So "type Path hello world" keeps "hello world" whole in parts[2].
		string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return true;
		switch (parts[0])
		{
			case "click":
				// The target is rejoined from everything after the verb, so "click UIRoot/Shop
				// Button" looks up "UIRoot/Shop Button".
				var button = Find(parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : "")?.GetComponent<Button>();
				if (button == null)
					Console.WriteLine("[Player] no button there");
				else if (!button.interactable || !button.enabled)
					Console.WriteLine("[Player] button not interactable");
				else
				{
					// The button is selected before its onClick runs, as a click through the
					// EventSystem would do.
					EventSystem.current?.SetSelectedGameObject(button.gameObject);
					button.onClick.Invoke();
				}
				break;
			case "type":
				// The path is only parts[1], so it cannot hold a space. A missing text clears the
				// field to "".
				var input = parts.Length > 1 ? Find(parts[1])?.GetComponent<InputField>() : null;
				if (input == null)
					Console.WriteLine("[Player] no input field there");
				else
					input.text = parts.Length > 2 ? parts[2] : "";
				break;
			case "key":
				if (parts.Length > 1 && parts[1] == "escape")
					Input.PressKey(KeyCode.Escape);
				break;
			case "drag":
				// The argument is a pixel offset along x, parsed with the invariant culture: "drag
				// -120.5" moves by -120.5. The press, the move and the release are spread over two
				// extra 1/30 s frames inside this command. The camera's x before and after is
				// printed.
				var touch = UnityEngine.Object.FindObjectOfType<TouchController>();
				if (touch == null || parts.Length < 2)
					Console.WriteLine("[Player] nothing to drag");
				else
				{
					// A finger down, moved dx pixels along x a frame later, lifted the frame after.
					float from = Camera.main.transform.position.x;
					touch.StandInPress();
					PlayerLoop.Frame(1f / 30);
					touch.StandInDrag(new Vector2(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), 0f));
					PlayerLoop.Frame(1f / 30);
					touch.StandInRelease();
					Console.WriteLine("[Player] Main Camera x " + from + " -> " + Camera.main.transform.position.x);
				}
				break;
			case "pause":
				paused = true;
				// Both paused and the loop's pause state change together. While paused, Main only
				// passes time and runs no frames.
				PlayerLoop.ApplicationPause(true);
				break;
			case "resume":
				paused = false;
				PlayerLoop.ApplicationPause(false);
				break;
			case "tree":
				Console.Write(Tree(parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : null));
				break;
			case "add":
				// This scans every loaded assembly for the first Component type with this simple
				// name. The new object is named after that type.
				var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
					.FirstOrDefault(t => t.Name == parts[1] && typeof(Component).IsAssignableFrom(t));
				if (type == null)
					Console.WriteLine("[Player] no component " + parts[1]);
				else
					new GameObject(parts[1]).AddComponent(type);
				break;
			case "open":
				var prefab = Resources.Load(parts[1]);
				if (prefab == null)
					Console.WriteLine("[Player] no prefab " + parts[1]);
				else
					UnityEngine.Object.Instantiate(prefab);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("[Player] commands: click, type, key escape, drag, pause, resume, wait, tree, add, open, quit");
				break;
		}
		return true;
	}

	/// <summary>
	/// GameObject.Find only returns active objects, so an inactive target is reported the same way
	/// as a missing one.
	/// </summary>
	static GameObject Find(string path)
	{
		var found = GameObject.Find(path);
		if (found == null)
			Console.WriteLine("[Player] nothing active at " + path);
		return found;
	}

	/// <summary>The active objects (under path, or every root) with their texts and buttons.</summary>
	public static string Tree(string path = null)
	{
		var text = new StringBuilder();
		// A path that matches nothing yields an empty string, not every root.
		if (path != null)
		{
			var root = GameObject.Find(path);
			if (root != null)
				Tree(root.transform, 0, text);
		}
		else
		{
			foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
				Tree(root.transform, 0, text);
		}
		return text.ToString();
	}

	static void Tree(Transform t, int depth, StringBuilder text)
	{
		// An inactive object is skipped together with its whole subtree.
		if (!t.gameObject.activeInHierarchy)
			return;
		// Each level indents by two spaces, so depth 2 starts with four.
		text.Append(new string(' ', depth * 2)).Append(t.name);
		var label = t.GetComponent<Text>();
		if (label != null)
			text.Append(" \"").Append(label.text).Append('"');
		var tmp = t.GetComponent<TMPro.TMP_Text>();
		if (tmp != null)
			text.Append(" \"").Append(tmp.text).Append('"');
		var button = t.GetComponent<Button>();
		if (button != null)
			text.Append(button.interactable ? " [button]" : " [button, not interactable]");
		text.AppendLine();
		foreach (Transform child in t)
			Tree(child, depth + 1, text);
	}

	static void Main(string[] args)
	{
		Start(PlayerOptions.Parse(args));
		// Console lines are read on their own thread and handed to the loop through this
		// collection. The frame loop therefore never blocks on input.
		var commands = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				commands.Add(line);
			// CompleteAdding marks the end of input. Once the queue drains, IsCompleted lets the
			// loop stop.
			commands.CompleteAdding();
		}) { IsBackground = true }.Start();

		var clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (true)
		{
			// The frame delta is the real time since the previous pass. The first pass measures
			// from 0.
			double now = clock.Elapsed.TotalSeconds;
			if (paused)
				PlayerLoop.PassTime((float)(now - last));
			else
				PlayerLoop.Frame((float)(now - last));
			last = now;
			// At most one command is taken per pass. "wait N" is handled here, not in Command.
			// With now = 3.2, "wait 2" holds further commands until now reaches 5.2, while frames
			// keep running.
			if (now >= waitUntil && commands.TryTake(out string command))
			{
				if (command.StartsWith("wait "))
					waitUntil = now + double.Parse(command.Substring(5), System.Globalization.CultureInfo.InvariantCulture);
				else if (!Command(command))
					break;
			}
			else if (now >= waitUntil && commands.IsCompleted)
				break;
			Thread.Sleep(15);
		}
		// Saving happens once, after either "quit" or the end of input.
		PlayerPrefs.Save();
	}
}
