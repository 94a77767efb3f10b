/// <summary>
/// OptionSceneのテキスト情報クラス。
/// </summary>
public class OptionSceneTextInfos : TextInfos
{

}
