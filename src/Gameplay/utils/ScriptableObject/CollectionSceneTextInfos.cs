/// <summary>
/// CollectionSceneのテキスト情報クラス。
/// </summary>
public class CollectionSceneTextInfos : TextInfos
{
}
