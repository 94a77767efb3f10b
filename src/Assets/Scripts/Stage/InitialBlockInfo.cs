/// <summary>
/// Editor上でポップするブロックを定義
/// </summary>
[System.Serializable]
public class InitialBlockInfo
{
    [UniFramework.PopupDerivedClass(typeof(Block))]
    public string BlockIdentifier;
    public int index;
    public int count;
    /// <summary>
    /// Defaults to true; DestroyBlockStage sets it false for each ingredient-derived entry.
    /// </summary>
    public bool randomColor = true;
}
