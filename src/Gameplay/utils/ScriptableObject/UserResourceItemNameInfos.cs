/*
 * Table of user resource item names, looked up by id through GetName.
 */
using UnityEngine;

public class UserResourceItemNameInfos : ScriptableObject
{
    public LocalizedNameInfo[] userResourceItemNameInfos;
}
