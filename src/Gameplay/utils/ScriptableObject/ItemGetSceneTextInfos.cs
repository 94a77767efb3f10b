/// <summary>
/// ItemGetSceneのテキスト情報クラス。
/// </summary>
public class ItemGetSceneTextInfos : TextInfos 
{
}
