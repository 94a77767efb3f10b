using UnityEngine;

public static partial class SceneTable
{
	static partial void GameFailed()
	{
		Scene("GameFailed", false, typeof(GameFailedController))
			.Then(root =>
			{
				Move(root, "recipeBackgoundCircle", "recipeBackground1", "recipeBackground2");
				Labels(root);
			});
	}
}
