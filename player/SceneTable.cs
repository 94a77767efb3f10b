using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene table: what Unity's scene files held for each scene name the code switches or pops to
/// (root components, prefabs for prefab fields, array lengths, buttons wired in the Inspector).
/// Each scene is registered by its own partial method in Scenes/.
/// </summary>
public static partial class SceneTable
{
	public static void Register()
	{
		Title();
		StageSelect();
		CommonPopup();
	}

	static partial void Title();
	static partial void StageSelect();
	static partial void CommonPopup();

	/// <summary>Gives every button under root a child Text, as the button prefabs have.</summary>
	internal static void Labels(GameObject root)
	{
		foreach (Button button in root.GetComponentsInChildren<Button>(true))
		{
			if (button.GetComponentInChildren<Text>(true) == null)
			{
				GameObject label = new GameObject("Text");
				label.transform.SetParent(button.transform, false);
				label.AddComponent<Text>();
			}
		}
	}

	/// <summary>Hides the objects at these paths under root, as they are saved inactive in the scene.</summary>
	internal static void Hidden(GameObject root, params string[] paths)
	{
		foreach (string path in paths)
		{
			Transform child = root.transform.Find(path);
			if (child != null)
			{
				child.gameObject.SetActive(false);
			}
		}
	}
}
