/// <summary>
/// Records one link from a block: a column and row direction plus the destination block.
/// </summary>
public class BlockConnection
{
    public int dirCol;	// 0 or 1
    public int dirRow;	// 0 or 1 or -1
    public Block dest;	// 接続先のブロック
    public BlockConnection(int col, int row, Block dest)
    {
        dirCol = col;
        dirRow = row;
        this.dest = dest;
    }
}
