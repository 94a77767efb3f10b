/*
 * Country table of ids and positions, plus a flag icon path prefix.
 */
using UnityEngine;

public class CountryInfos : ScriptableObject
{
    /// <summary>
    /// Unity does not serialize readonly fields, so this prefix always comes from the initializer
    /// and cannot be overridden in the asset.
    /// </summary>
    public readonly string countryFlagIconPath = "icon/countryFlag/flag_icon_";
    public CountryInfo[] countryInfos;
}

[System.Serializable]
public class CountryInfo
{
    public int countryId;
    public Vector2 countryPosition = Vector2.zero;
}
