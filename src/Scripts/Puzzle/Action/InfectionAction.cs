/*
 * Turns the target cell into a red trash block and, if one of its four neighbours is a basic
 * block, turns the first such neighbour into a special block of that neighbour's colour.
 */
using UnityEngine;
using UniFramework;

public class InfectionAction : IntervalAction {
    [PopupDerivedClass(typeof(Block))]
    public string trashBlockAction = "TrashBlock";

    [PopupDerivedClass(typeof(Block))]
    public string specialBlockAction = "VirusBlock";

    public override void OnEnter(PuzzleContainer container,int col,int row) {
        Block block = container.board.GetBlock(col,row);
        BasicBlock target = null;
		foreach (var neighbor in container.board.Near4Dir(col, row)){
            // Skips the target block itself if the neighbour enumeration yields it.
            if(neighbor != block){
			    if(typeof(BasicBlock).IsInstanceOfType(neighbor)) {
				    target = neighbor as BasicBlock;
				    break;
			    }
            }
		}
        
        container.board.SwitchBlock(trashBlockAction, BlockColor.Red, block);
		if(target != null) {
			container.board.SwitchBlock(specialBlockAction, target.Color, target);
		}
    }

    public override void OnExit() {
    }
}
