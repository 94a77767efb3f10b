using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	static partial void GamePlay()
	{
		Scene("GamePlay", false, typeof(PuzzleController), typeof(AssignSpecialBlockOnTimeFeature), typeof(GurumeHunterFeature),
				typeof(AssignSpecialBlockOnMatchFeature))
			.Add("board", typeof(PuzzleBoard))
			.Add("board/background", typeof(BackgroundAnimation))
			.Add("board/seesaw", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Seesaw))
			.Add("world")
			.Add("view", typeof(Script_SpriteStudio_ManagerDraw))
			.Add("characterRoot/character", typeof(Animator), typeof(GameCharaAnimation))
			.Add("panelGameReady", typeof(Image))
			.Add("panelGameOver", typeof(Image))
			.Add("panelGameOver/message", typeof(Text))
			.Add("panelGameMissonClear", typeof(Image))
			.Add("panelGameMissonClear/message", typeof(Text))
			.Add("panelConditionList", typeof(GridLayoutGroup))
			.Add("miniMap", typeof(ScrollRect), typeof(MiniMap))
			.Add("lockAnimationController", typeof(Animator), typeof(LockAnimationController))
			.Add("stopWatchAnimationController", typeof(Animator), typeof(StopWatchAnimationController))
			.Prefab("PuzzleResource.buttonItemPrefab", "prefabs/puzzle/ButtonItem")
			.Prefab("PuzzleResource.gameClearBlockPrefab", "prefabs/effect/GameClearBlock")
			.Prefab("PuzzleBoard.destroyPrefab", "prefabs/effect/BlockDestroy")
			.Prefab("PuzzleBoard.blockDropPrefab", "prefabs/effect/BlockDrop")
			.Prefab("MiniMap.iconPrefab", "prefabs/puzzle/MiniMapIcon")
			.Prefab("GurumeHunterFeature.gurumePrefab", "prefabs/puzzle/GurumeHunter")
			.Then(root =>
			{
				root.transform.Find("world").gameObject.tag = "World";
				root.transform.Find("view").gameObject.tag = "View";
				Labels(root);
				Hidden(root, "moveCountObject", "iPhoneXBar", "lockAnimationController", "stopWatchAnimationController");
			});
	}
}
