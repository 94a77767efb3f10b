/*
 * Keeps the list of running puzzle actions. RunAction either enters a new action and stores it, or
 * hands it to a running action of a matching type. Update ticks every action and then exits and
 * drops the completed ones. ForceExit ends all of them at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionManager : IBlockActionListener {
    PuzzleContainer container;
    List<BaseAction> actionList;
    /// <summary>
    /// Passed to OnEnter only when RunAction gets isDir true, so set it before that call.
    /// </summary>
    public Vector3 dir;

    public ActionManager(PuzzleContainer container) {
        this.container = container;
        this.actionList = new List<BaseAction>();
    }

    public void RunAction(BaseAction action,int column,int row,bool isDir = false) {
        if(action.IsAllowSameAction() == false) {
            // Matches a running action whose type is the new action's type or a base of it, so a
            // derived new action counts as the same but not the reverse.
            BaseAction sameAction = actionList.Find(o => o.GetType().IsInstanceOfType(action));
            if(sameAction != null) {
                // The new action is neither entered nor stored; the running one decides what to do
                // with it.
                sameAction.OnAddedSameAction(action);
                return;
            }
        }
        
        if(isDir) {
            action.OnEnter(container,column,row,dir);
        }else {
            action.OnEnter(container,column,row);
        }
        actionList.Add(action);
    }

    public void RunAction(BaseAction action, Block block) {
        this.RunAction(action, block.Column, container.board.GetRow(block),false);
    }

    public void RunAction(BaseAction action, Block block,bool isDir) {
        this.RunAction(action, block.Column, container.board.GetRow(block),isDir);
    }

    /// <summary>
    /// True as soon as any running action asks to block input; an empty list allows input.
    /// </summary>
    public bool IsIgnoreUserInput() {
        for(int i = 0;i < actionList.Count; i++) {
            if(actionList[i].IsIgnoreUserInput()) {
                return true;
            }
        }
        return false;
    }

    public void Update() {
        for(int i = 0;i < actionList.Count; i++) {
            actionList[i].Update();
        }
        // Walks backwards so RemoveAt never shifts an unvisited entry past the index; every action
        // is updated once before any completed one exits.
        for(int i = actionList.Count - 1;i >= 0;i--) {
            if(actionList[i].IsComplete()) {
                actionList[i].OnExit();
                actionList.RemoveAt(i);
            }
        }
    }

    public void ForceExit() {
        // Exits every action whether or not IsComplete returns true.
        foreach(var item in actionList) {
            item.OnExit();
        }
        actionList.Clear();
    }
}
