/// <summary>
/// ShopSceneのテキスト情報クラス。
/// </summary>
public class ShopSceneTextInfos : TextInfos
{
}
