/*
 * While enabled, listens to the board's match event. For a match of at least condition blocks, it
 * plays an item-get effect at the middle matched block when the identifier is TreasureBlock, or
 * otherwise adds that special block at the match position.
 */
using UnityEngine;
using UnityEngine.UI;
using UniFramework;

[System.Serializable]
public class AssignSpecialBlockOnMatchFeature : Feature {
    [SerializeField]
    private PuzzleBoard board;

    [HideInInspector]
    public Block centerBlock;

    public int condition = 5;

    [PopupDerivedClass(typeof(Block))]
	public string specialBlockIndex = "TreasureBlock";

    protected void OnEnable() {
        board.OnMatchedBlock += OnMatchedBlock;
    }
    protected void OnDisable() {
        board.OnMatchedBlock -= OnMatchedBlock;
    }

    protected void OnMatchedBlock(MatchedBlock matchedBlock) {
        if(!ActiveFeature) return;

        if(matchedBlock.blocks.Count >= condition){
            if(specialBlockIndex == "TreasureBlock"){
                var count = matchedBlock.blocks.Count;
                // Middle index: 5 blocks give floor(2.5) = 2, and 6 give 3.
                centerBlock = matchedBlock.blocks[Mathf.FloorToInt(count/2f)];
                board.PlayGetItemEffect(centerBlock.transform.localPosition);
            }else{
                board.AddBlock(specialBlockIndex,BlockColor.Red,matchedBlock.col,matchedBlock.row);
            }
		}
    }
}
