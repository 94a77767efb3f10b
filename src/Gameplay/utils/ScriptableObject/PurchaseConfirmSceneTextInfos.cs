/// <summary>
/// PurchaseConfirmSceneのテキスト情報クラス。
/// </summary>
public class PurchaseConfirmSceneTextInfos : TextInfos
{
}
