/// <summary>
/// CollectionExchangeSceneのテキスト情報クラス。
/// </summary>
public class CollectionExchangeSceneTextInfos : TextInfos
{
}
