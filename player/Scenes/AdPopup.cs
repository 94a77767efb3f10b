public static partial class SceneTable
{
	static partial void AdPopup()
	{
		Scene("AdPopup", false, typeof(AdPopupController))
			.Then(root =>
			{
				NestUnder(root.transform, "watchButton", "watchButtonText");
				Labels(root);
				Hidden(root, "loading");
			});
	}
}
