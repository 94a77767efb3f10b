/*
 * Settings asset for one stage. Its inspector fields hold block colors, layout, feature switches,
 * usable items and star thresholds. Install stores the puzzle container, which subclasses reach
 * through the protected field, and pushes these settings into the board, the block factory and the
 * feature objects. Subclasses supply the clear and failure checks, per-block pop handling, the
 * per-frame update, the clear animation and the scoring. They can use GetStarCount to turn a value
 * into one to three stars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class StageHandle : ScriptableObject
{
    /// <summary>
    /// ステージ番号
    /// </summary>
    public int stageNumber = 1;

    /// <summary>
    /// サブブロックの色配列
    /// </summary>
    public List<BlockColor> subBlockColors = new List<BlockColor>();

    /// <summary>
    /// ブロックの段数
    /// </summary>
    public int blockRowCount = 100;

    [HideInInspector]
    public bool isTimeAttackMode;

    /// <summary>
    /// 初期配置のブロック
    /// </summary>
    public List<InitialBlockInfo> initialBlockInfos;

    /// <summary>
    /// 何個置きにブロックが落ちてくるか
    /// </summary>
    public int balanceKeep = 12;

    /// <summary>
    /// ウイルス機能を使用するか
    /// </summary>
    public bool virusFeature = true;
    
    /// <summary>
    /// ウイルスブロックを出現させる間隔
    /// </summary>
    public float virusInterval = 60f;

    /// <summary>
    /// グルメ機能が有効か
    /// </summary>
    public bool gurumeFeature;
    
    /// <summary>
    /// グルメ機能を使用したときの玉子の追加数
    /// </summary>
    public int eggAmount;

    /// <summary>
    /// ステージ毎に使用できるサポート
    /// </summary>
    [SerializeField]
    public List<int> usableItemIds;
    
    /// <summary>
    /// ゲームスタート時のメッセージ
    /// </summary>
    [HideInInspector]
    public string gameStartMessageKey = "Start_Normal";
    
    /// <summary>
    /// リザルト画面のクリアアイコンのスプライト
    /// </summary>
    [HideInInspector]
    public List<Sprite> clearIcons = new List<Sprite>();
    
    /// <summary>
    /// Filled from the board by Install, so it is unset until Install runs.
    /// </summary>
    [HideInInspector]
    public ScoreManager scoreManager;
    /// <summary>
    /// 残ったブロック
    /// </summary>
    [HideInInspector]
    public List<Block> leftBlocks;
    
    /// <summary>
    /// これだけのスコアを出せば星1つ以上
    /// </summary>
    public int thresholdMiddle;

    /// <summary>
    /// これだけのスコアを出せば星2つ以上
    /// </summary>
    public int thresholdBest;
    
    public bool isDailyMissionStage;
    
    protected PuzzleContainer container;
    /// <summary>
    /// Only writable from outside, through StopTime; the base class itself never reads it.
    /// </summary>
    protected bool stopTime = false;
    
    public bool StopTime { set { stopTime = value; } }

    public abstract bool GameOverOnNoMove { get; }
    
    public virtual void Install(PuzzleContainer container)
    {
        // Must come first, because every following line reaches the board, manager and features
        // through this container.
        this.container = container;
        scoreManager = this.container.board.scoreManager;
        this.container.manager.blockFactory.basicBlockColors = subBlockColors;
        this.container.feature.virusFeatrue.enabled = virusFeature;
        this.container.feature.virusFeatrue.interval = virusInterval;
        this.container.feature.gurumeFeature.enabled = gurumeFeature;
        this.container.board.balanceKeep = balanceKeep;
        // Empties icons left in this asset from an earlier install, since the list lives on the
        // asset rather than on the scene.
        clearIcons.Clear();
    }
    
    public abstract void OnPopBlock(Block block);
    
    public abstract bool IsClear();

    public abstract bool IsOver();

    public abstract void Update();

    public virtual void FixClochePosition() {}
    
    public virtual void FixClocheRotation(Quaternion rotation) {}

    public abstract IEnumerator ClearAnimation();
    
    public abstract int CalculateClearScore();

    public abstract int CalculateStarCount();

    /// <summary>
    /// Checks thresholdBest first. With thresholdMiddle 1000 and thresholdBest 3000, a value of
    /// 3000 gives 3, 1500 gives 2 and 999 gives 1. Every value yields at least 1.
    /// </summary>
    protected int GetStarCount(int value)
    {
        if (value >= thresholdBest)
        {
            return 3;
        }
        if (value >= thresholdMiddle)
        {
            return 2;            
        }
        return 1;
    }
}
