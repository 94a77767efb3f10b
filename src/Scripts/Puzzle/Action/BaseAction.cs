/*
 * Abstract ScriptableObject base for puzzle actions with enter, update, completion and exit hooks;
 * by default an action ignores user input and allows duplicates.
 */
using UnityEngine;

public abstract class BaseAction : ScriptableObject {
    public abstract void OnEnter(PuzzleContainer container,int col,int row);
    public abstract void OnEnter(PuzzleContainer container,int col,int row,Vector3 dir);

    public virtual bool IsIgnoreUserInput() {
        return true;
    }

    public virtual bool IsAllowSameAction() {
        return true;
    }

    public virtual void OnAddedSameAction(BaseAction action) {

    }

    public abstract bool IsComplete();
    public abstract void Update();
    public abstract void OnExit();
}
