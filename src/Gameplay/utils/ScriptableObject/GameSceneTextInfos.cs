using UnityEngine;

/// <summary>
/// GameSceneのテキスト情報クラス。
/// </summary>
public class GameSceneTextInfos : TextInfos
{
	
}
