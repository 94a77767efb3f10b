public static partial class SceneTable
{
	static partial void AdPopup()
	{
		Scene("AdPopup", false, typeof(AdPopupController))
			.Add("loading", Loading)
			.Then(root =>
			{
				Move(root, "watchButton", "watchButtonText");
				Labels(root);
				Hidden(root, "loading");
			});
	}
}
