/*
 * Swaps the block at the given cell with a horizontal neighbour chosen by the sign of dir.x, and
 * does nothing when dir.x is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniFramework.Generic;

public class MittenAction : IntervalAction {
    public bool isTemporary;
    public bool isShopItem;

    /// <summary>
    /// Replaces the base OnEnter without calling it, so currentTime is not reset here.
    /// </summary>
    public override void OnEnter(PuzzleContainer container,int col,int row,Vector3 dir) {
        Block block = container.board.GetBlock (col, row);
        if (dir.x > 0) {
			container.board.SwapBlock (block, PuzzleDirection.LEFT);
		} else if (dir.x < 0) {
			container.board.SwapBlock (block, PuzzleDirection.RIGHT);
		} else {
            return;
        }
    }

    public override void OnExit() {
    }
}
