/*
 * Turns puzzle actions and stage clears into points, using the ScorePointInfo values loaded from
 * Resources when the manager is constructed. CalculatePlayerActionScore adds up per-block points
 * and a match-size bonus that grows with the number of ingredients. For non-bomb actions it then
 * applies a combo multiplier. The combo counter persists across calls until Init, which first
 * saves it as the user's maximum if it is larger and then resets it. Clear scores come from the
 * remaining blocks for normal stages, or from recipe data, remaining time and stars for time
 * attack.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniFramework.Generic;

/// <summary>
/// スコアマネージャー
/// </summary>
public class ScoreManager
{
    private enum BlockPointType
    {
        BaseBlock,
        VirusBlock,
        TrashBlock,
        ChainBlock,
    }
    
    private ScorePointInfo scorePointInfo;
    /// <summary>
    /// Counts consecutive non-bomb actions from CalculatePlayerActionScore; only Init sets it back
    /// to 0, and a bomb action leaves it unchanged.
    /// </summary>
    private int comboCount;
    private readonly string infoPath = "data/score/ScorePointInfo";
    private readonly float comboAddValue = 0.2f;
    private readonly int ingredientBonusRate = 3;
    
    public ScoreManager()
    {
        scorePointInfo = Resources.Load<ScorePointInfo>(infoPath);
    }
    
    public void Init()
    {
        // The comparison runs before the reset, so the combo reached so far is stored and saved
        // only when it is larger than the user's recorded maximum.
        if (SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().maxComboCount < comboCount)
        {
            SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().maxComboCount = comboCount;
            SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();
        }
        
        comboCount = 0;
    }
    
    /// <summary>
    /// プレイヤーアクションスコアの算出
    /// </summary>
    /// <param name="blocks">ブロックリスト</param>
    /// <param name="bomb">ボムを使用したか</param>
    public int CalculatePlayerActionScore(List<Block> blocks, bool bomb)
    {
        var score = 0;
        var ingredientCount = 0;
        CalculateBlockPoint(blocks, ref score, ref ingredientCount);
        
        // A bomb action neither advances nor receives the combo, and it always takes the
        // single-match bonus whatever the block count: a bomb clearing 5 blocks adds matchPoint_1,
        // not matchPoint_5.
        if (!bomb)
        {
            comboCount++;
            CalculateScoreByMatchCount(blocks.Count, ref score, ingredientCount);
            CalculateComboBonus(ref score);
        }
        else
        {
            CalculateScoreByMatchCount(1, ref score, ingredientCount);
        }
        
        return score;
    }
    
    /// <summary>
    /// ブロックポイントの算出
    /// </summary>
    /// <param name="blocks">ブロックリスト</param>
    private void CalculateBlockPoint(List<Block> blocks, ref int score, ref int ingredientCount)
    {
        foreach (var b in blocks)
        {
            if (b.BlockIdentifier != "IngredientBlock")
            {
                var type = BlockPointType.BaseBlock;
                switch (b.BlockIdentifier)
                {
                    case "VirusBlock":
                        type = BlockPointType.VirusBlock;
                        break;
                    case "TrashBlock":
                        type = BlockPointType.TrashBlock;
                        break;
                }
                // A connected ordinary block scores chainBlockPoint only if it is the owner, so
                // the rest of its group add nothing; unconnected ordinary blocks and every virus
                // or trash block score their own type's points.
                if (type == BlockPointType.BaseBlock && b.Connections.Length > 0)
                {
                    if (b.OwnerBlock)
                    {
                        score += GetBlockPointByBlockPointType(BlockPointType.ChainBlock);
                    }
                }
                else
                {
                    score += GetBlockPointByBlockPointType(type);
                }
            }
            else
            {
                ingredientCount++;
            }
        }
    }
    
    /// <summary>
    /// 所得スコアの算出
    /// </summary>
    /// <param name="count">一度に消した個数</param>
    /// <param name="score">スコア</param>
    /// <param name="ingredientCount">獲得できた素材個数</param>
    private void CalculateScoreByMatchCount(int count, ref int score, int ingredientCount)
    {
        var countScore = 0;
        switch (count)
        {
            case 1:
                countScore = scorePointInfo.matchPoint_1;
                break;
            case 3:
                countScore = scorePointInfo.matchPoint_3;
                break;
            case 4:
                countScore = scorePointInfo.matchPoint_4;
                break;
            case 5:
                countScore = scorePointInfo.matchPoint_5;
                break;
            case 6:
                countScore = scorePointInfo.matchPoint_6;
                break;
            case 7:
                countScore = scorePointInfo.matchPoint_7;
                break;
        }
        // Counts other than 1 and 3 to 7, such as 2 or 8, leave the bonus at 0. With ingredients,
        // the bonus is multiplied by 3 and by their count: a 4-block match holding 2 ingredients
        // adds matchPoint_4 × 3 × 2, or 600 with matchPoint_4 = 100.
        score += ingredientCount < 1 ? countScore : countScore * ingredientBonusRate * ingredientCount;
    }
    
    /// <summary>
    /// コンボボーナスの算出
    /// </summary>
    private void CalculateComboBonus(ref int score)
    {
        if (comboCount < 1) return;
        
        // The multiplier is 1 + 0.2 × (comboCount − 1). The first action keeps its score, and the
        // third gets ×1.4, so 80 becomes 112.
        score = Mathf.RoundToInt(score * (1f + (comboAddValue * (comboCount - 1))));
    }
    
    /// <summary>
    /// ノーマルステージクリア時のスコア算出
    /// </summary>
    /// <param name="leftBlocks">残ったブロックリスト</param>
    public int CalculateNormalStageClearScore(List<Block> leftBlocks)
    {
        return scorePointInfo.leftBlockPoint * CountValidBlockCount(leftBlocks);        
    }
    
    /// <summary>
    /// タイムアタックステージクリア時のスコア算出
    /// </summary>
    /// <param name="leftTimePercentage">残り時間の割合</param>
    public int CalculateTimeattackStageClearScore(float leftTimePercentage, int recipeId, int rowCount, int starCount)
    {
        // First throws if no recipe has this id. The base is rowCount × 20 × (3 − timeDifficulty),
        // then it is scaled by the remaining-time fraction and a star rate: 8 rows at difficulty 1
        // give 320, and half the time left gives 160.
        var info = SingletonMonoBehaviour<MasterDataManager>.Instance.GetRecipeInfos().recipeInfos.First(o => o.recipeIndex == recipeId);
        var score = 0;
        score += Mathf.RoundToInt(rowCount * 10 * 2 * (1f + (2f - info.timeDifficulty)));
        score = Mathf.RoundToInt(score * leftTimePercentage);
        // Any star count other than 2 or 3, including 0, uses starBonusRate1.
        var rate = info.starBonusRate1;
        switch (starCount)
        {
            case 2:
                rate = info.starBonusRate2;
                break;
            case 3:
                rate = info.starBonusRate3;
                break;
        }
        score = Mathf.RoundToInt(score * rate);
        return score;
    }
    
    /// <summary>
    /// ブロックポイントの算出
    /// </summary>
    /// <param name="scoreType">ブロックポイントタイプ</param>
    /// <returns>ブロックポイント</returns>
    private int GetBlockPointByBlockPointType(BlockPointType scoreType)
    {
        var point = 0;
        switch (scoreType)
        {
            case BlockPointType.VirusBlock:
                point = scorePointInfo.virusBlockPoint;
                break;
            case BlockPointType.TrashBlock:
                point = scorePointInfo.trashBlockPoint;
                break;
            case BlockPointType.ChainBlock:
                point = scorePointInfo.chainBlockPoint;
                break;
            default:
                point = scorePointInfo.baseBlockPoint;
                break;
        }
        return point;
    }
    
    /// <summary>
    /// 有効ブロックの数を計算
    /// </summary>
    /// <param name="leftBlocks">残ったブロックのリスト</param>
    /// <returns>有効ブロックの数</returns>
    private int CountValidBlockCount(List<Block> leftBlocks)
    {
        var count = 0;
        foreach(var b in leftBlocks)
        {
            // Connected blocks with the identifier BasicBlock count once per group, through the
            // owner block; every other block, connected or not, counts as one.
            if (b.BlockIdentifier == "BasicBlock" && b.Connections.Length > 0)
            {
                if (b.OwnerBlock) ++count;
            }
            else
            {
                ++count;
            }
        }
        return count;
    }
}
