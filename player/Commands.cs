using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start's typed commands: wait, tap, press, touch, back, show and # comments.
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
				Tap(words.Length > 1 ? words[1] : "", (int)Number(words, 2, 0));
				break;
			case "press":
				Press(words.Length > 1 ? words[1] : "", Number(words, 2, 1f));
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

	/// <summary>The active objects named name that show lists, the topmost (last loaded) scene first; only the n-th when n > 0.</summary>
	static IEnumerable<GameObject> Named(string name, int n)
	{
		IEnumerable<GameObject> named = Player.LoadedScenes.Reverse().SelectMany(scene => Player.Objects(scene))
			.Where(o => o.name == name && o.activeInHierarchy && State(o) != null);
		return n > 0 ? named.Skip(n - 1).Take(1) : named;
	}

	/// <summary>Clicks the active, interactable button or toggle on the n-th object named name (n = 0: the first that has one),
	/// with the touch a finger gives there.</summary>
	public static bool Tap(string name, int n = 0)
	{
		foreach (GameObject o in Named(name, n))
		{
			Button button = o.GetComponent<Button>();
			Toggle toggle = o.GetComponent<Toggle>();
			Action click = null;
			if (button != null && button.enabled && button.interactable)
			{
				click = button.onClick.Invoke;
			}
			else if (toggle != null && toggle.enabled && toggle.interactable)
			{
				click = () => toggle.OnPointerClick(null);
			}
			if (click != null)
			{
				Player.Log("tap " + name + (n > 0 ? " " + n : ""));
				// The finger is on the UI object until the frame after it lets go
				EventSystem.PlayerPointer = o;
				try
				{
					Touch(o.transform.position, o.transform.position, click);
				}
				finally
				{
					EventSystem.PlayerPointer = null;
				}
				return true;
			}
		}
		Player.Log("tap: nothing to tap named " + name);
		return false;
	}

	/// <summary>A long press: pointer down on the object named name, seconds of frames, what show prints while it is held, pointer up,
	/// and the click that a finger lifted over a button gives.</summary>
	public static bool Press(string name, float seconds)
	{
		GameObject o = Named(name, 0).FirstOrDefault(x => x.GetComponent<IPointerDownHandler>() != null);
		if (o == null)
		{
			Player.Log("press: nothing to press named " + name);
			return false;
		}
		Player.Log("press " + name);
		PointerEventData data = new PointerEventData(EventSystem.current) { position = o.transform.position };
		Array.ForEach(o.GetComponents<IPointerDownHandler>(), handler => handler.OnPointerDown(data));
		Player.Tick(seconds);
		Player.Log(Show());
		Array.ForEach(o.GetComponents<IPointerUpHandler>(), handler => handler.OnPointerUp(data));
		Button button = o.GetComponent<Button>();
		if (button != null && button.enabled && button.interactable)
		{
			button.onClick.Invoke();
		}
		Player.Frame();
		return true;
	}

	/// <summary>A touch that begins at begin and ends at end (world units); a tap's click comes as the finger lets go.</summary>
	public static void Touch(Vector2 begin, Vector2 end, Action release = null)
	{
		Vector3 camera = Camera.main.transform.position;
		Vector2 from = begin - new Vector2(camera.x, camera.y);
		Vector2 to = end - new Vector2(camera.x, camera.y);
		Input.PlayerMouse(from, true);
		TouchScript.TouchManager.PlayerTouch(from, to);
		if (release != null)
		{
			release();
		}
		Input.PlayerMouse(to, false);
		Player.Frame();
	}

	/// <summary>The loaded scenes, then each visible object with a text, image, slider, button or toggle, and each block.</summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		foreach (string scene in Player.LoadedScenes)
		{
			text.Append("scene: ").Append(scene).Append('\n');
		}
		foreach (string scene in Player.LoadedScenes)
		{
			foreach (GameObject o in Player.Objects(scene).Where(o => o.activeInHierarchy && Visible(o.transform)))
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

	/// <summary>False when the object or a parent is scaled to nothing.</summary>
	static bool Visible(Transform t)
	{
		return t == null || (t.localScale.x != 0 && t.localScale.y != 0 && Visible(t.parent));
	}

	static string State(GameObject o)
	{
		List<string> parts = new List<string>();
		Text label = o.GetComponent<Text>();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
		{
			parts.Add("text \"" + label.text.Replace("\n", "\\n") + "\"");
		}
		Image image = o.GetComponent<Image>();
		if (image != null && image.enabled && image.sprite != null)
		{
			parts.Add("image " + image.sprite.name);
		}
		Slider slider = o.GetComponent<Slider>();
		if (slider != null && slider.enabled)
		{
			parts.Add("slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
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
		string block = BlockShow.Describe(o);
		if (block != null)
		{
			parts.Add(block);
		}
		return parts.Count == 0 ? null : string.Join(", ", parts);
	}
}
