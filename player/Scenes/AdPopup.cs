public static partial class SceneTable
{
	static partial void AdPopup()
	{
		Scene("AdPopup", false, typeof(AdPopupController))
			.Then(root =>
			{
				Move(root, "watchButton", "watchButtonText");
				Labels(root);
				Hidden(root, "loading");
			});
	}
}
