/// <summary>
/// Treats another block as matchable only when it is a ColorBlock with an equal Color.
/// </summary>
public class BasicBlock : ColorBlock
{
    public override bool Matchable(Block block)
    {
        var cBlock = block as ColorBlock;
        if (cBlock == null) return false;
        
        // 同じ色ならマッチする
        if (Color == cBlock.Color) return true;
        
        return false;
    }
}
