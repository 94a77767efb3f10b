using UnityEngine;

/// <summary>
/// AdSceneのテキスト情報クラス。
/// </summary>
public class AdSceneTextInfos : TextInfos
{
	
}
