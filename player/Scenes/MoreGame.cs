public static partial class SceneTable
{
	static partial void MoreGame()
	{
		Scene("MoreGame", true, typeof(MoreGameController))
			.Then(root => Hidden(root, "tapBlocker"));
	}
}
