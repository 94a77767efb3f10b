/*
 * Runs a stage that is won by popping a target number of each listed block. Install reads the
 * ingredient list for the stage number from the daily mission or recipe master data. It turns each
 * entry into a board entry and a clear target, and builds one UI label per target bound to a
 * reactive counter. OnPopBlock raises the matching counter, the labels update through their
 * subscriptions, and IsClear succeeds once every counter reaches its target. The clear bonus
 * scores whatever leftBlocks holds.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniFramework.Generic;

/// <summary>
/// クリア条件
/// </summary>
[System.Serializable]
public class BlockClearInfo
{
    /// <summary>
    /// ブロックの識別子
    /// </summary>
    [UniFramework.PopupDerivedClass(typeof(Block))]
    public string blockIdentifier;
    /// <summary>
    /// 指定インデックス
    /// </summary>
    public int index;
    /// <summary>
    /// アイコンのインデックス
    /// </summary>
    public int iconIdex;
    /// <summary>
    /// 目標個数
    /// </summary>
    public int condition;
    /// <summary>
    /// ブロックの色
    /// </summary>
    [HideInInspector]
    public BlockColor blockColor;
}

[System.Serializable]
public class DestroyBlockStage : StageHandle
{
    /// <summary>
    /// 条件のプレハブ
    /// </summary>
    [SerializeField]
    private GameObject labelClearConditionPrefab;
    /// <summary>
    /// クリア条件
    /// </summary>
    [SerializeField]
    private List<BlockClearInfo> clearInfos;
    
    /// <summary>
    /// Holds one counter per clear target, keyed by the BlockClearInfo instance itself; OnPopBlock
    /// finds keys by identifier, index or color rather than by the key object.
    /// </summary>
    private Dictionary<BlockClearInfo, IReactiveProperty<int>> conditions;
    
    /// <summary>
    /// 置く材料ブロックの情報の表示用（設計のリストとは別物）
    /// </summary>
    [SerializeField]
    private List<InitialBlockInfo> unitedBlockList;
    
    public override bool GameOverOnNoMove { get { return true; } }
    
    public override void Install(PuzzleContainer container)
    {
        base.Install(container);
        conditions = new Dictionary<BlockClearInfo, IReactiveProperty<int>>();
        // Both serialized lists are emptied so that a repeated Install rebuilds them from master
        // data instead of appending.
        unitedBlockList.Clear();
        clearInfos.Clear();
        var blockColors = new List<BlockColor>();
        Ingredient[] dataIngredients = null;
        // First throws if no entry matches stageNumber; daily mission stages look up by stageId,
        // others by recipeIndex.
        if (isDailyMissionStage)
        {
            dataIngredients = 
                SingletonMonoBehaviour<MasterDataManager>.Instance.GetDailyMissionInfos()
                .dailyMissionInfos.First(o => o.stageId == stageNumber).ingredients;            
        }
        else
        {
            dataIngredients = 
                SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeInfos()
                .recipeInfos.First(o => o.recipeIndex == stageNumber).ingredients;
        }

        foreach (var ing in dataIngredients)
        {
            // Each ingredient yields two linked records: a board entry with randomColor off, and a
            // target. Both carry the same identifier, index and count taken from clearCount. The
            // ingredient's color goes into blockColors in the same order.
            var i = new InitialBlockInfo();
            var cInfo = new BlockClearInfo();
            i.randomColor = false;
            i.BlockIdentifier = cInfo.blockIdentifier = ing.blockIdentifier;
            i.index = cInfo.index = ing.ingredientIndex;
            cInfo.iconIdex = SingletonMonoBehaviour<MasterDataManager>.Instance.GetIngredientInfos()
                .infos.First(o => o.ingredientId == ing.ingredientIndex).iconIndex;
            i.count = cInfo.condition = ing.clearCount;
            unitedBlockList.Add(i);
            clearInfos.Add(cInfo);
            var info = 
                SingletonMonoBehaviour<MasterDataManager>.Instance.GetIngredientInfos().infos
                .First(o => o.ingredientId == ing.ingredientIndex);
            blockColors.Add(info.blockColor);
        }
        // Stage-defined blocks are appended after the ingredient entries, so the ingredient
        // entries lead the list handed to InitBoard.
        unitedBlockList.AddRange(initialBlockInfos);
        container.board.InitBoard(
            container.manager.blockFactory, blockRowCount, unitedBlockList, blockColors, isDailyMissionStage
        );
        foreach (var info in clearInfos)
        {
            conditions.Add(info, new ReactiveProperty<int>(0));
        }
        foreach (var condition in conditions)
        {
            var obj = Object.Instantiate(labelClearConditionPrefab, container.ui.panelConditionList.transform);
            var labelCondition = obj.GetComponent<LabelClearCondition>();
            labelCondition.icon.sprite =
                SingletonMonoBehaviour<MasterDataManager>.Instance.GetIngredientIcon(condition.Key.iconIdex);
            clearIcons.Add(labelCondition.icon.sprite);
            // The target's color is filled in here, before any pop can happen, because OnPopBlock
            // relies on it to match color blocks.
            condition.Key.blockColor =
                SingletonMonoBehaviour<MasterDataManager>.Instance.GetIngredientInfos()
                    .infos.First(o => o.ingredientId == condition.Key.index).blockColor;

            labelCondition.background.sprite =
                labelCondition.info.Find(o => o.color == condition.Key.blockColor).sprite;
            // A UniRx ReactiveProperty pushes its current value on subscription, so the label
            // shows 0/N at once. While the target is unmet it shows x/N. Once x reaches N, the
            // count hides, the clear mark shows and the label punches, again on every further
            // increment.
            condition.Value.Subscribe(
                x =>
                {
                    if (condition.Key.condition - x > 0)
                    {
                        labelCondition.count.enabled = true;
                        labelCondition.count.text = x + "/" + condition.Key.condition;
                        labelCondition.clear.enabled = false;
                    }
                    else
                    {
                        var t = labelCondition.GetComponent<RectTransform>();
                        t.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 1f, 3, 1f);
                        labelCondition.count.enabled = false;
                        labelCondition.clear.enabled = true;
                    }
                }
            );
        }
        leftBlocks = new List<Block>();
        gameStartMessageKey = isDailyMissionStage ? "Start_DailyMission" : "Start_Normal";
    }

    /// <summary>
    /// Matching is tried in order: ingredient, then color, then identifier. At most one counter
    /// rises per popped block.
    /// </summary>
    public override void OnPopBlock(Block block)
    {
        var ingredient = block as IngredientBlock;
        if (ingredient != null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.PuzzleIngredientBlockDestroy);
            // An ingredient must match both its ingredient id and its identifier; an unmatched
            // ingredient still plays the sound but shows no effect and raises nothing.
            var info = conditions.Keys.FirstOrDefault(
                o => o.index == ingredient.ingredientId && o.blockIdentifier == block.BlockIdentifier
            );
            if (info != null)
            {
                container.board.PlayPopIngredientEffect(block.transform.localPosition);
                conditions[info].Value += 1;
            }
            return;
        }

        var colorBlock = block as ColorBlock;
        if (colorBlock != null)
        {
            var info = conditions.Keys.FirstOrDefault(
                o => o.blockIdentifier == block.BlockIdentifier && colorBlock.Color == o.blockColor
            );
            if (info != null)
            {
                conditions[info].Value += 1;
                return;
            }
        }

        // This is the fallback for color blocks with no same-color target and for any other block:
        // the first target with the same identifier, whatever its color or index.
        var c = conditions.Keys.FirstOrDefault(o => o.blockIdentifier == block.BlockIdentifier);
        if (c != null)
        {
            conditions[c].Value += 1;
        }
    }

    public override void Update() { }

    public override bool IsClear()
    {
        // Every counter must have reached its target; with no targets this is true at once.
        return conditions.All(c => c.Value.Value >= c.Key.condition);
    }
    
    public override bool IsOver() { return false; }

    public override IEnumerator ClearAnimation()
    {
        yield return null;
    }
    
    public override int CalculateClearScore()
    {
        return scoreManager.CalculateNormalStageClearScore(leftBlocks);
    }
    
    public override int CalculateStarCount()
    {
        return GetStarCount(container.playerData.score.Value);
    }
}
