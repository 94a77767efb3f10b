/*
 * Holds one play's reactive score and its items, each paired with a reactive count.
 */
using System;
using System.Collections.Generic;
using UniRx;

public sealed class PuzzlePlayData {
	public IReactiveProperty<int> score {get;set;}
    public List<ItemData> itemList {get;set;}
}

[Serializable]
public sealed class ItemData
{
    public Item item;
    public IReactiveProperty<int> count;
}
