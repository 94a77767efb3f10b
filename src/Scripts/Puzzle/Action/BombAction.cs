/*
 * Spawns an optional explosion effect at the target cell, gathers the neighbouring blocks by one
 * of two patterns, pops them, scores them and plays the bomb sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UniFramework.Generic;

public class BombAction : IntervalAction {
    public bool isTemporary;
    public bool isShopItem;
    public GameObject explosionPrefab;

    public override void OnEnter(PuzzleContainer container,int col,int row) {
		Vector3 pos = container.board.CalcPosition(col,row);
        if(explosionPrefab) {
            GameObject.Instantiate(explosionPrefab,pos,Quaternion.identity);
        }

		List<Block> destroyBlocks = new List<Block>();
        // isTemporary is checked before isShopItem, so it wins when both are set; the temporary
        // and default cases both use the eight-direction neighbourhood, and only shop items use
        // Near4Column3Row.
        if(isTemporary){
            foreach(var block in container.board.Near8Dir(col,row)){
                destroyBlocks.Add(block);
            }
        }else if(isShopItem){
            foreach(var block in container.board.Near4Column3Row(col,row)){
                destroyBlocks.Add(block);
            }
        }else{
            foreach(var block in container.board.Near8Dir(col,row)){
                destroyBlocks.Add(block);
            }
        }
		container.board.PopBlock(destroyBlocks, true);

		container.board.CalculatePlayerActionScore(destroyBlocks, true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.Bomb, false, false, false);
    }

    public override void OnExit() {
    }
}
