using UnityEngine;
using UniFramework.Generic;

public class SwapAction : IntervalAction
{
	public bool isTemporary;
	public bool isShopItem;

	public SwapAction ()
	{

	}

	public override void OnEnter2(PuzzleContainer container, int col1, int row1, Vector3 dir)
	{
		Block block1 = container.board.GetBlock (col1, row1);

		if (dir.x > 0) {
			container.board.SwapBlock (block1, PuzzleDirection.LEFT);
		} else if (dir.x < 0) {
			container.board.SwapBlock (block1, PuzzleDirection.RIGHT);
		} else {
			return;
		}

		container.board.WaitForStable ();

		SoundManager.Instance.PlaySE(SEIndex.Bomb, false, false, false);
	}

	public override void OnExit()
	{

	}

}
