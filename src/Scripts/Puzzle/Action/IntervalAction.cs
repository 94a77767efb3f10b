/*
 * Times an action by adding frame time from zero at OnEnter, completing once that time reaches
 * duration.
 */
using UnityEngine;
using UniFramework.Generic;

public abstract class IntervalAction : BaseAction {

	protected float currentTime;
	public float duration = -1f;

    public override void OnEnter(PuzzleContainer container,int col,int row,Vector3 dir) {
        currentTime = 0;
    }

    public override void OnEnter(PuzzleContainer container,int col,int row) {
        currentTime = 0;
    }

	public override void Update() {
        currentTime += Time.deltaTime;
    }

    public override bool IsComplete() {
        // With the default -1 the action finishes on the first completion check after entering.
        if(duration == -1f) return true;

		if(currentTime >= duration) {
			return true;
		}
		return false;
    }

    public override void OnExit() {
    }
}
