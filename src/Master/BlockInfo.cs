/*
 * Pairs a serialized block identifier with the prefab for that block.
 */
using UnityEngine;
using UniFramework;

[System.Serializable]
public class BlockInfo
{
    /// <summary>
    /// This private field is exposed only through a getter, so code outside the asset cannot change
    /// the identifier.
    /// </summary>
    [SerializeField]
    [PopupDerivedClass(typeof(Block))]
    string blockIdentifier;
    public string BlockIdentifier
    {
        get
        {
            return blockIdentifier;
        }
    }

    public GameObject prefab;
}
