/*
 * Timed item effect that stops the board's clock with a stopwatch animation and sound, reports
 * that user input is not ignored, and restarts its timer rather than stacking when repeated.
 */
using UnityEngine;
using UniFramework.Generic;
using UniRx;

public class StopWatchAction : IntervalAction {
	private PuzzleContainer container;

    public StopWatchAction() {
    }

    public override void OnEnter(PuzzleContainer container,int col,int row) {
        base.OnEnter(container,col,row);
        this.currentTime = 0;
		this.container = container;
        this.container.board.StopTime ();
		container.board.StartStopWatchAnimation ();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.StopWatch, false, true, true);
    }

    public override void Update() {
        base.Update();

		// Runs every frame: with 5 seconds or less left, the stopwatch flashes fast, and at 0.6 or
		// less the end animation starts; 0.5 left, for example, plays the end animation.
		if (duration - currentTime <= 5) {
			if (duration - currentTime <= 0.6f) {
				container.board.StartEndStopWatchAnimation ();
			} else {
				container.board.StartFastFlashStopWatchAnimation ();
			}
		}
    }

    public override void OnExit() {
		SingletonMonoBehaviour<SoundManager>.Instance.StopLoopSE();
		container.board.RestartTime ();
		container.board.StopStopWatchAnimation();
		container.board.StopSelectedButtonItemEffectByAction (this);
    }

	public override bool IsIgnoreUserInput() {
		return false;
	}

	public override bool IsAllowSameAction() {
		return false;
	}

	public override void OnAddedSameAction(BaseAction action) {
		this.currentTime = 0;
	}
}
