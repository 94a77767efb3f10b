using UnityEngine;

public static partial class SceneTable
{
	static partial void ItemGetPopup()
	{
		Scene("ItemGetPopup", false, typeof(ItemGetPopupController))
			.Then(root =>
			{
				Labels(root);
				Hidden(root, "message", "image");
			});
	}
}
