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
				Move(root, "starsParent", "stars0", "stars1", "stars2");
				Move(root, "bonusCoinObject", "bonusCoinAmount");
				Move(root, "getImage", "getAmountText");
				Labels(root);
				Hidden(root, "starsParent/stars0", "starsParent/stars1", "starsParent/stars2", "bonusCoinObject", "getImage", "nextButton");
			});
	}
}
