/*
 * Holds a match's start cell, direction, base block and block list, and compares matches by their
 * blocks.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchedBlock
{
    public int col = 0;
    public int row = 0;

    public int dirCol = 0;
    public int dirRow = 0;

    public Block baseBlock;

    public List<Block> blocks = new List<Block>();

    public MatchedBlock(int col, int row, int dirCol, int dirRow, Block block)
    {
        this.col = col;
        this.row = row;

        this.dirCol = dirCol;
        this.dirRow = dirRow;

        this.baseBlock = block;
    }


    /// <summary>
    /// True only when both lists have equal length and hold the same blocks in the same order; two
    /// empty lists count as equal.
    /// </summary>
    public bool EqualsValue(MatchedBlock matched)
    {
        if (blocks.Count == matched.blocks.Count)
        {
            for (int i = 0; i < blocks.Count; i++)
            {
                if (blocks[i] != matched.blocks[i])
                {
                    return false;
                }
            }
            return true;
        }

        return false;
    }
}
