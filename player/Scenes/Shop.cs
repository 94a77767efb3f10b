using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static partial void Shop()
	{
		Scene("Shop", true, typeof(ShopController))
			.Add("loading", Loading)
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
				Move(contents.gameObject, "itemToggle", "itemToggleText");
				Move(contents.gameObject, "packageToggle", "packageToggleText");
				Move(contents.gameObject, "item", "scrollRect", "scrollBarObject", "itemParent");
				Move(contents.gameObject, "buyButton", "buyButtonText");
				Move(contents.gameObject, "restoreButton", "restoreButtonText");
				Move(contents.gameObject, "package", "titleTopText", "titleBottomText", "priceText", "packageContentText",
					"itemNameText1", "itemNameText2", "itemNameText3", "itemNameText4", "buyButton", "restoreButton");
				Hidden(root, "loading", "shopContents", "shopContents/item", "shopContents/package", "shopContents/package/buyButton", "shopContents/package/restoreButton");
			});
	}
}
