using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start program does and drives it with the start's commands.</summary>
public static class Game
{
	public static readonly List<string> Log = new List<string>();
	static string dataDir;

	/// <summary>Starts a fresh game: new save folder unless keepSave, settings from the arguments.</summary>
	public static void Start(string lang = "en_US.UTF-8", bool offline = false, bool keepSave = false, string serverUrl = null)
	{
		if (!keepSave || dataDir == null)
		{
			dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		}
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Environment.SetEnvironmentVariable("LANG", lang);
		Environment.SetEnvironmentVariable("GAME_OFFLINE", offline ? "1" : null);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		Player.Reset(keepSave);
		Log.Clear();
		Player.Log = line => { lock (Log) { Log.Add(line); } };
		Program.Boot();
	}

	/// <summary>Runs start commands, one a line.</summary>
	public static void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			Commands.Run(line);
		}
	}

	/// <summary>Starts the game and waits on the title until tap-to-start can be tapped.</summary>
	public static void ToTitle(string lang = "en_US.UTF-8", bool offline = false, bool keepSave = false, string serverUrl = null)
	{
		Start(lang, offline, keepSave, serverUrl);
		WaitFor(() => Interactable("tapToStart"), 15);
	}

	/// <summary>Runs frames until the condition holds, at most the given seconds of game time.</summary>
	public static void WaitFor(Func<bool> condition, float seconds)
	{
		for (int frame = 0; frame < seconds * 60 && !condition(); frame++)
		{
			Player.Frame();
			if (frame % 30 == 29)
			{
				System.Threading.Thread.Sleep(1);
			}
		}
		Assert.True(condition(), "timed out; log:\n" + string.Join("\n", Log.TakeLast(30)));
	}

	public static bool Logged(string part)
	{
		lock (Log) { return Log.Any(line => line.Contains(part)); }
	}

	public static GameObject Find(string name)
	{
		return Player.LoadedScenes.Reverse().SelectMany(Player.Objects).FirstOrDefault(o => o.name == name && o.activeInHierarchy);
	}

	public static bool Interactable(string name)
	{
		GameObject o = Find(name);
		return o != null && o.GetComponent<UnityEngine.UI.Button>().interactable;
	}

	public static string Text(string name)
	{
		return Find(name).GetComponent<UnityEngine.UI.Text>().text;
	}

	public static bool Loaded(string scene)
	{
		return Player.LoadedScenes.Contains(scene);
	}

	public static T Component<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>The puzzle's game state, by class name (null outside GamePlay).</summary>
	public static string State()
	{
		PuzzleController puzzle = Component<PuzzleController>();
		UniFramework.Fsm.FSMSystem fsm = puzzle == null ? null : (UniFramework.Fsm.FSMSystem)typeof(PuzzleController).GetField("fsm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(puzzle);
		return fsm == null || fsm.CurrentState == null ? null : fsm.CurrentState.GetType().Name;
	}

	/// <summary>The puzzle's container: its board, stage, UI and items.</summary>
	public static PuzzleContainer Container()
	{
		return (PuzzleContainer)typeof(PuzzleController).GetField("container", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Component<PuzzleController>());
	}
}
