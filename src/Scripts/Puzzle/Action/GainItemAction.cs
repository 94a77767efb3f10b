/*
 * Adds no behaviour of its own: entry defers to the interval base, and exit does nothing.
 */
using UnityEngine;
using UniFramework.Generic;

public class GainItemAction : IntervalAction {

    public override void OnEnter(PuzzleContainer container,int col,int row) {
        base.OnEnter(container,col,row);
    }

    public override void OnExit() {
    }
}
