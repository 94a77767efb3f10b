using UnityEngine;

/// <summary>
/// HowToPlayのテキスト情報クラス。
/// </summary>
public class HowToPlayTextInfos : TextInfos
{
	
}
