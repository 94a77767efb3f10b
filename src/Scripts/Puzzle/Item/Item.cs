/*
 * Item asset holding its type and the action it runs; Execute forwards the target cell to that
 * action's OnEnter.
 */
using UnityEngine;

public class Item : ScriptableObject {
    public enum ItemType {
        Bomb,
        Lock,
        StopWatch,
        Mitten,
    }

	public BaseAction action;

	public ItemType itemType;

    public int index {
        get;
        set;
    }

    public string itemName {
        get;
        set;
    }

    public string description {
        get;
        set;  
    }

    public void Execute(PuzzleContainer container,int col,int row) {
        this.action.OnEnter(container,col,row);
    }
}
