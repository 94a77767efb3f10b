using UnityEngine;

public class ScorePointInfo : ScriptableObject
{
    /// <summary>
    /// 通常ブロック１つあたりのポイント
    /// </summary>
    public int baseBlockPoint = 10;
    
    /// <summary>
    /// マッチポイント補正値 - 1個消し
    /// </summary>
    public int matchPoint_1 = 10;
    
    /// <summary>
    /// マッチポイント補正値 - 3個消し
    /// </summary>
    public int matchPoint_3 = 50;
    
    /// <summary>
    /// マッチポイント補正値 - 4個消し
    /// </summary>
    public int matchPoint_4 = 100;
    
    /// <summary>
    /// マッチポイント補正値 - 5個消し
    /// </summary>
    public int matchPoint_5 = 200;
    
    /// <summary>
    /// マッチポイント補正値 - 6個消し
    /// </summary>
    public int matchPoint_6 = 500;
    
    /// <summary>
    /// マッチポイント補正値 - 7個消し
    /// </summary>
    public int matchPoint_7 = 1000;
    
    /// <summary>
    /// ウイルスブロック１つあたりのポイント
    /// </summary>
    public int virusBlockPoint = 100;
    
    /// <summary>
    /// ゴミブロック１つあたりのポイント
    /// </summary>
    public int trashBlockPoint = 10;
    
    /// <summary>
    /// 連鎖ボーナスブロック１つあたりのポイント
    /// </summary>
    public int chainBlockPoint = 10;
    
    /// <summary>
    /// クリア時に残っているブロック1個あたりのポイント
    /// </summary>
    public int leftBlockPoint = 20;
}
