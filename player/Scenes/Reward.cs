using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static partial void Reward()
	{
		Scene("Reward", true, typeof(RewardController))
			.Add("listViewController", typeof(RewardListViewController), typeof(ScrollRect))
			.Add("listViewController/loading", Loading)
			.Prefab("RewardListViewController.cellPrefab", "prefabs/reward/RewardListCell")
			.Prefab("RewardListViewController.adCellPrefab", "prefabs/reward/RewardListAdCell")
			.Then(root => Hidden(root, "listViewController/loading"));
	}
}
