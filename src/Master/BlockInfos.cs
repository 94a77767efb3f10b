/*
 * Table of all BlockInfo identifier-and-prefab pairs.
 */
using UnityEngine;
using UniFramework;

public class BlockInfos : ScriptableObject
{
    public BlockInfo[] infos;
}
