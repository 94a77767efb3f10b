using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	const int ChefCount = 6;

	static partial void Collection()
	{
		SceneSpec spec = Scene("Collection", true, typeof(CollectionController))
			.Add("scrollSnapRect", typeof(ScrollSnapRect))
			.Add("detailController", typeof(ChefDetailController))
			.Length("CollectionController.chefs", ChefCount)
			.Length("ChefController.chefBaseArray", 3)
			.Length("ChefDetailController.plateArray", 3);
		for (int i = 0; i < 3; i++)
		{
			// A page of the scroll view for each rarity; a name plate for each rarity with its name text
			spec.Add("scrollSnapRect/content/page" + i).Add("detailController/plateArray" + i + "/nameText", typeof(Text));
		}
		for (int i = 0; i < ChefCount; i++)
		{
			spec.Add("chefs" + i, typeof(RectTransform), typeof(Button));
		}
		spec.Then(root =>
		{
			for (int i = 0; i < ChefCount; i++)
			{
				// A chef is a button (its detail button), two on each page, its rarity frames hidden
				ChefController chef = root.transform.Find("chefs" + i).GetComponent<ChefController>();
				Object.DestroyImmediate(chef.detailButton.gameObject);
				chef.detailButton = chef.GetComponent<Button>();
				Hidden(chef.gameObject, "chefBaseArray0", "chefBaseArray1", "chefBaseArray2");
				chef.transform.SetParent(root.transform.Find("scrollSnapRect/content/page" + i / 2), false);
			}
			Hidden(root, "detailController", "detailController/plateArray0", "detailController/plateArray1", "detailController/plateArray2",
				"shieldForExplain", "chefGetEffect");
		});
	}

	static partial void CollectionExchangePopup()
	{
		Scene("CollectionExchangePopup", false, typeof(CollectionExchangePopup));
	}
}
