using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static partial void Shop()
	{
		Scene("Shop", true, typeof(ShopController))
			.Add("shopContents", typeof(ShopContentsController), typeof(ToggleGroup))
			.Add("shopContents/itemToggle", typeof(Toggle))
			.Add("shopContents/packageToggle", typeof(Toggle))
			.Prefab("ShopContentsController.itemPrefab", "prefabs/shop/ShopItemCell")
			.Then(root =>
			{
				Transform contents = root.transform.Find("shopContents");
				// The tabs are one toggle group; each label, list and button sits under its tab or button
				foreach (Toggle toggle in contents.GetComponentsInChildren<Toggle>(true))
				{
					toggle.group = contents.GetComponent<ToggleGroup>();
				}
				NestUnder(contents, "itemToggle", "itemToggleText");
				NestUnder(contents, "packageToggle", "packageToggleText");
				NestUnder(contents, "item", "scrollRect", "scrollBarObject", "itemParent");
				NestUnder(contents, "buyButton", "buyButtonText");
				NestUnder(contents, "restoreButton", "restoreButtonText");
				NestUnder(contents, "package", "titleTopText", "titleBottomText", "priceText", "packageContentText",
					"itemNameText1", "itemNameText2", "itemNameText3", "itemNameText4", "buyButton", "restoreButton");
				Hidden(root, "loading", "shopContents", "shopContents/item", "shopContents/package", "shopContents/package/buyButton", "shopContents/package/restoreButton");
			});
	}

	/// <summary>Moves the named children of parent under its child named holder, as the scene nests them.</summary>
	static void NestUnder(Transform parent, string holder, params string[] names)
	{
		Transform to = parent.Find(holder);
		foreach (string name in names)
		{
			parent.Find(name).SetParent(to, false);
		}
	}
}
