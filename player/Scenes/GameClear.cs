using UnityEngine;

public static partial class SceneTable
{
	static partial void GameClear()
	{
		Scene("GameClear", false, typeof(GameClearController))
			.Length("GameClearController.stars", 3)
			.Then(root =>
			{
				// The stars sit under their parent, the coin amount and the egg amount under their images
				Nest(root, "starsParent", "stars0", "stars1", "stars2");
				Nest(root, "bonusCoinObject", "bonusCoinAmount");
				Nest(root, "getImage", "getAmountText");
				Labels(root);
				Hidden(root, "starsParent/stars0", "starsParent/stars1", "starsParent/stars2", "bonusCoinObject", "getImage", "nextButton");
			});
	}

	/// <summary>Moves root's children of these names under root's child parent, as the scene nests them.</summary>
	static void Nest(GameObject root, string parent, params string[] children)
	{
		Transform to = root.transform.Find(parent);
		foreach (string child in children)
		{
			root.transform.Find(child).SetParent(to, false);
		}
	}
}
