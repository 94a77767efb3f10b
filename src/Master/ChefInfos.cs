/*
 * Chef table: id, rarity, sprite, an egg amount and a collectable flag.
 */
using UnityEngine;

public class ChefInfos : ScriptableObject
{
    public ChefInfo[] chefInfos;
}

[System.Serializable]
public class ChefInfo
{
    public int id;
    public int rarity;
    public Sprite sprite;
    public int eggAmountToGet;
    public bool collectable;
}
