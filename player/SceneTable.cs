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
		GamePlay();
		GameClear();
		GameFailed();
		Shop();
		Collection();
		Reward();
		MoreGame();
		CommonPopup();
		PurchasePopup();
		ItemGetPopup();
		CollectionExchangePopup();
		HunterAppearPopup();
		AdPopup();
		Option();
		Pause();
	}

	static partial void Title();
	static partial void StageSelect();
	static partial void GamePlay();
	static partial void GameClear();
	static partial void GameFailed();
	static partial void Shop();
	static partial void Collection();
	static partial void Reward();
	static partial void MoreGame();
	static partial void CommonPopup();
	static partial void PurchasePopup();
	static partial void ItemGetPopup();
	static partial void CollectionExchangePopup();
	static partial void HunterAppearPopup();
	static partial void AdPopup();
	static partial void Option();
	static partial void Pause();

	/// <summary>A scene's loading indicator: while it shows, it turns and the back key is off.</summary>
	internal static readonly Type[] Loading = { typeof(AutoRotate), typeof(LoadingIndicator) };

	/// <summary>
	/// Registers a scene. Every scene controller has a backButton field; only the scenes with a back
	/// button (back = true) show it, the others keep it hidden, as a scene without one would.
	/// </summary>
	internal static SceneSpec Scene(string name, bool back, params Type[] roots)
	{
		SceneSpec spec = Player.Scene(name, roots).Add("backButton", typeof(BackButtonController), typeof(Button));
		return back ? spec : spec.Then(root => Hidden(root, "backButton"));
	}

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

	/// <summary>Moves the objects at these paths under root to the object at parent, as the scene nests them.</summary>
	internal static void Move(GameObject root, string parent, params string[] paths)
	{
		Transform to = root.transform.Find(parent);
		foreach (string path in paths)
		{
			root.transform.Find(path).SetParent(to, false);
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
