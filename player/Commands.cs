using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start's typed commands: wait, tap, touch, back, show and # comments.
/// The tests drive the game through the same calls.
/// </summary>
public static class Commands
{
	public static void Run(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return;
		}
		switch (words[0])
		{
			case "wait":
				Player.Tick(Number(words, 1, 1f));
				break;
			case "tap":
				Tap(words.Length > 1 ? words[1] : "");
				break;
			case "touch":
				Touch(new Vector2(Number(words, 1, 0), Number(words, 2, 0)), new Vector2(Number(words, 3, 0), Number(words, 4, 0)));
				break;
			case "back":
				Player.Back();
				Player.Frame();
				break;
			case "show":
				Player.Log(Show());
				break;
			default:
				Player.Log("unknown command: " + words[0]);
				break;
		}
	}

	static float Number(string[] words, int index, float otherwise)
	{
		float value;
		return words.Length > index && float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : otherwise;
	}

	/// <summary>Active objects of the loaded scenes, the topmost (last loaded) scene first.</summary>
	static IEnumerable<GameObject> Topmost()
	{
		return Player.LoadedScenes.Reverse().SelectMany(scene => Player.Objects(scene)).Where(o => o.activeInHierarchy);
	}

	/// <summary>Clicks the active, interactable button or toggle on the object named name.</summary>
	public static bool Tap(string name)
	{
		foreach (GameObject o in Topmost().Where(o => o.name == name))
		{
			Button button = o.GetComponent<Button>();
			if (button != null && button.enabled && button.interactable)
			{
				Player.Log("tap " + name);
				button.onClick.Invoke();
				return true;
			}
			Toggle toggle = o.GetComponent<Toggle>();
			if (toggle != null && toggle.enabled && toggle.interactable)
			{
				Player.Log("tap " + name);
				toggle.OnPointerClick(null);
				return true;
			}
		}
		Player.Log("tap: nothing to tap named " + name);
		return false;
	}

	/// <summary>A touch that begins at begin and ends at end (world units), one frame apart.</summary>
	public static void Touch(Vector2 begin, Vector2 end)
	{
		Vector3 camera = Camera.main.transform.position;
		Vector2 from = begin - new Vector2(camera.x, camera.y);
		Vector2 to = end - new Vector2(camera.x, camera.y);
		Input.PlayerMouse(from, true);
		TouchScript.TouchManager.PlayerTouch(from, to);
		Input.PlayerMouse(to, false);
		Player.Frame();
	}

	/// <summary>The loaded scenes, then each active object with a text, button or toggle, and each block.</summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		foreach (string scene in Player.LoadedScenes)
		{
			text.Append("scene: ").Append(scene).Append('\n');
		}
		foreach (string scene in Player.LoadedScenes)
		{
			foreach (GameObject o in Player.Objects(scene).Where(o => o.activeInHierarchy))
			{
				string state = State(o);
				if (state != null)
				{
					text.Append("  ").Append(o.name).Append(": ").Append(state).Append('\n');
				}
			}
		}
		return text.ToString().TrimEnd('\n');
	}

	static string State(GameObject o)
	{
		List<string> parts = new List<string>();
		Text label = o.GetComponent<Text>();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
		{
			parts.Add("text \"" + label.text.Replace("\n", "\\n") + "\"");
		}
		Button button = o.GetComponent<Button>();
		if (button != null && button.enabled)
		{
			parts.Add(button.interactable ? "button" : "button (not interactable)");
		}
		Toggle toggle = o.GetComponent<Toggle>();
		if (toggle != null && toggle.enabled)
		{
			parts.Add(toggle.isOn ? "toggle on" : "toggle off");
		}
		string block = Block(o);
		if (block != null)
		{
			parts.Add(block);
		}
		return parts.Count == 0 ? null : string.Join(", ", parts);
	}

	/// <summary>Describes a puzzle block (kind, colour, column, row, position), found by its base type's name.</summary>
	static string Block(GameObject o)
	{
		return BlockShow.Describe(o);
	}
}
