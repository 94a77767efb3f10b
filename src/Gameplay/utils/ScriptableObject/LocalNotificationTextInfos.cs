/// <summary>
/// LocalNotificationのテキスト情報クラス。
/// </summary>
public class LocalNotificationTextInfos : TextInfos
{
}
