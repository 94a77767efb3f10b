using UnityEngine;

/// <summary>
/// Buttonのテキスト情報クラス。
/// </summary>
public class ButtonTextInfos : TextInfos
{
}
