/*
 * While the feature is active, every interval seconds picks a random basic block with no
 * connections. The board then switches it to the block type named by specialBlockIndex, keeping
 * its colour.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniFramework;

public class AssignSpecialBlockOnTimeFeature : Feature {
    [SerializeField]
    private PuzzleBoard board;

    public float interval = 60;
    private float currentTime;

    [PopupDerivedClass(typeof(Block))]
	public string specialBlockIndex = "VirusBlock";

    public void Update() {
        if(!ActiveFeature) return;

        currentTime += Time.deltaTime;
        // Strict greater-than, and the reset to 0 discards any time beyond interval.
        if(currentTime > interval){
            SwitchBlock();
            currentTime = 0;
        }
    }

    protected void SwitchBlock() {
        // Up to ten random picks; if all miss, nothing is switched and the timer still resets.
        int tryCount = 10;
        BasicBlock block = null;
        do{
            int column = Random.Range(0,board.lines.Count);
            // The row range is capped by the column's block count and ValidGridRow, e.g. 12 blocks
            // with ValidGridRow 8 gives rows 0 to 7.
            int row = Random.Range(0,board.lines[column].GetBlockCount() < board.ValidGridRow ? board.lines[column].GetBlockCount() : board.ValidGridRow);

            block = board.GetBlock(column,row) as BasicBlock;
            
            tryCount--;
        }while(tryCount > 0 && (block == null || block.Connections.Length != 0));

        // Rechecked because the loop can end on the try count with a failed pick.
        if(block != null && block.Connections.Length == 0){
            board.SwitchBlock(specialBlockIndex,block.Color,block);
        }
    }

}
