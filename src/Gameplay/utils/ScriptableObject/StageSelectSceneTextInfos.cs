/// <summary>
/// StageSelectSceneのテキスト情報クラス。
/// </summary>
public class StageSelectSceneTextInfos : TextInfos
{

}
