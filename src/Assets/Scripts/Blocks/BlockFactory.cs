/*
 * Builds blocks from prefabs listed in master data, parents them under the object tagged World and
 * scales them to blockSize. MergeBlockColorsList must run first to fill the color pool that
 * RandomColor draws from, with ingredient colors placed ahead of basic ones. A spawned prefab that
 * has a Block component is set up here and announced through onSpawn. A prefab without one is
 * handed to its BlockGenerator.
 */
using SpriteStudioUtility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlockFactory : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check.
    /// </summary>
    public event Action<Block> onSpawn = _ => { };
    public const string BasicBlock = "BasicBlock";
    public const string IngredientBlock = "IngredientBlock";

    public float blockSize = 96;
    private GameObject world;

    /// <summary>
    /// 基本ブロックの色リスト
    /// </summary>
    public List<BlockColor> basicBlockColors = new List<BlockColor>();
    /// <summary>
    /// 最終ブロック用の色リスト
    /// </summary>
    private List<BlockColor> blockColorsList = new List<BlockColor>();

    public void Awake()
    {
        world = GameObject.FindGameObjectWithTag("World");
        blockColorsList.Clear();
    }

    /// <summary>
    /// 基本ブロックと最終ブロック順を保持する色リストを作成しつつ、被ってる色を排除
    /// </summary>
    /// <param name="ingredientBlockColors"></param>
    public void MergeBlockColorsList(List<BlockColor> ingredientBlockColors)
    {
        //絶対ルールとして最終ブロックは存在する前提

        if (ingredientBlockColors != null && ingredientBlockColors.Count > 0)
        {
            // Each call appends to the pool without clearing it, since only Awake empties it.
            // Colors found in both lists are also removed from the public basicBlockColors:
            // ingredients [Red] and basic [Red, Blue] give the pool [Red, Blue] and leave basic as
            // [Blue].
            blockColorsList.AddRange(ingredientBlockColors);
            if (basicBlockColors.Count > 0)
            {
                foreach (var color in ingredientBlockColors)
                {
                    if (basicBlockColors.Contains(color))
                    {
                        basicBlockColors.Remove(color);
                    }
                }
            }
        }
        blockColorsList.AddRange(basicBlockColors);

        if (blockColorsList.Count == 0)
        {
            //マスターデータなどに問題がなければ通らない想定の通常ブロック用のデフォルト値
            blockColorsList.Add(BlockColor.Red);
            blockColorsList.Add(BlockColor.Blue);
            blockColorsList.Add(BlockColor.Yellow);
        }
    }

    /// <summary>
    /// 対象の色リスト内からランダムな色を取得する
    /// </summary>
    /// <returns></returns>
    public BlockColor RandomColor()
    {
        // The integer Range excludes its upper bound, so each pool entry is equally likely and a
        // repeated color weighs more.
        var idx = UnityEngine.Random.Range(0, blockColorsList.Count);
        return blockColorsList[idx];
    }

    /// <summary>
    /// 通常ブロックを生成する
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public Block BasicSpawn(BlockColor color)
    {
        // The as cast yields null when the spawned object is not a BasicBlock.
        var block = SpecialBlockSpawnWithIndex(BasicBlock, color,ingredientIndex: 1) as BasicBlock;
        return block;
    }

    /// <summary>
    /// 指定ブロックを生成する
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    public Block SpecialBlockSpawnWithIndex(string idx, BlockColor color, int ingredientIndex = 1)
    {
        // First throws InvalidOperationException when no block info has the identifier idx.
        var instance = GameObject.Instantiate(MasterDataManager.Instance.GetBlockInfos().infos.First(o => { return string.Equals(o.BlockIdentifier, idx); }).prefab, Vector2.zero, Quaternion.identity, world.transform);

        var block = instance.GetComponent<Block>();
        if (block != null)
        {
            SpriteStudioUtil.Init(block.gameObject);
            block.BlockIdentifier = idx;
            // For example, blockSize 96 and Size 192 give a rate of 0.5, so Size reads 96
            // afterwards.
            float rate = this.blockSize / block.Size;
            instance.transform.localScale *= rate;

            if (typeof(ColorBlock).IsInstanceOfType(block))
            {
                var colorBlock = block as ColorBlock;
                colorBlock.SetBlockColor(color);
                // The color is set after instantiation, so Refresh runs again to show the matching
                // sprite.
                colorBlock.Refresh();
            }

            // An IngredientBlock is also a ColorBlock, so it passes through both branches.
            if (typeof(IngredientBlock).IsInstanceOfType(block))
            {
                var ingredientBlock = block as IngredientBlock;

                var ingredientInfo = MasterDataManager.Instance.GetIngredientInfos().infos.First(o => o.ingredientId == ingredientIndex);
                if (ingredientInfo != null)
                {
                    ingredientBlock.IconSprite = MasterDataManager.Instance.GetIngredientIcon(ingredientInfo.iconIndex);
                    ingredientBlock.ingredientId = ingredientInfo.ingredientId;
                }
            }

            this.onSpawn(block);

            return block;
        }

        {
            // Without a Block component the generator builds the result, and this method does not
            // raise onSpawn itself.
            var generator = instance.GetComponent<BlockGenerator>();
            return generator.Generate(this, color);
        }
    }
}
