public static partial class SceneTable
{
	static partial void PurchasePopup()
	{
		Scene("PurchasePopup", false, typeof(PurchasePopupController))
			.Then(root =>
			{
				Labels(root);
				Hidden(root, "itemImages", "priceIconObject");
			});
	}
}
