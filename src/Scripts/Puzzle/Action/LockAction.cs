/*
 * Timed item effect that locks the seesaw with a lock animation, reports that user input is not
 * ignored, and restarts its timer rather than stacking when repeated.
 */
using UnityEngine;
using UniFramework.Generic;
using UniRx;

public class LockAction : IntervalAction {
	private PuzzleContainer container;

    public LockAction() {
    }

    public override bool IsIgnoreUserInput() {
        return false;
    }

    public override void OnEnter(PuzzleContainer container,int col,int row) {
        base.OnEnter(container,col,row);
        this.currentTime = 0;
		this.container = container;
		container.board.LockSeesaw ();
		container.board.StartLockAnimation ();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.LockStart, false, false, false);
    }

    public override void Update() {
		base.Update ();
		// Runs every frame: with 5 seconds or less left, the lock flashes fast, and at 0.2 or less
		// the end animation starts; duration 10 with currentTime 6 leaves 4, so it flashes.
		if (duration - currentTime <= 5) {
			if (duration - currentTime <= 0.2f) {
				container.board.StartEndLockAnimation ();
			} else {
				container.board.StartFastFlashLockAnimation ();
			}
		}
    }

    public override void OnExit() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.LockEnd, false, false, false);
		container.board.UnLockSeesaw ();
		container.board.StopLockAnimation();
		container.board.StopSelectedButtonItemEffectByAction (this);
    }

	public override bool IsAllowSameAction() {
		return false;
	}

	public override void OnAddedSameAction(BaseAction action) {
		this.currentTime = 0;
	}
}
