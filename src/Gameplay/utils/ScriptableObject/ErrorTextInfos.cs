using UnityEngine;

/// <summary>
/// ErrorTextのTextInfo リスト
/// </summary>
public class ErrorTextInfos : TextInfos
{
}
