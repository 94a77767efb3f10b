/*
 * Version check text table; every member comes from TextInfos.
 */
using UnityEngine;

public class VersionCheckTextInfos : TextInfos
{
}
