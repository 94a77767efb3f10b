/*
 * Keeps one vertical stack of blocks above a base transform. A block's index in the list is its
 * row, counted upward from 0 at the bottom. Each Update gives every block a target height from its
 * row and lets it fall toward that height. When a falling block settles, Update raises that
 * block's drop event. Callers must add, insert and remove blocks so the list order matches the
 * intended stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridColumn
{
    private Transform baseTransform;
    private List<Block> blocks;

    private int validRow;

    public GridColumn(float gridSize, Transform baseTran, int validRow)
    {
        blocks = new List<Block>();

        baseTransform = baseTran;
        GridSize = gridSize;
        this.validRow = validRow;
    }

    public float GridSize { get; private set; }

    public Vector2 Offset
    {
        // The centre of row 0 sits 0.1 above the base: with GridSize 96 and the base at y 0,
        // Offset.y is -47.9.
        get { return baseTransform.position + new Vector3(0, -this.GridSize / 2 + 0.1f, 0); }
    }

    /// <summary>
    /// An empty column counts as stable.
    /// </summary>
    public bool IsStable()
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].IsStable == false)
            {
                return false;
            }
        }

        return true;
    }

    public void DestroyBase()
    {
        GameObject.Destroy(this.baseTransform.gameObject);
    }

    /// <summary>
    /// Returns -1 when the block is not in this column.
    /// </summary>
    public int GetRow(Block block)
    {
        return this.blocks.IndexOf(block);
    }

    public void ClearBlock()
    {
        this.blocks.Clear();
    }

    /// <summary>
    /// Adds the block.
    /// </summary>
    /// <param name="block">Block.</param>
    public void AddBlock(Block block)
    {
        this.blocks.Add(block);
    }
    public void InsertBlock(int index, Block block)
    {
        this.blocks.Insert(index, block);
    }

    public int GetBlockCount()
    {
        return this.blocks.Count;
    }

    public Block GetBlock(int row)
    {
        if (row >= 0 && row < blocks.Count)
        {
            return this.blocks[row];
        }

        return null;
    }

    public void RemoveBlock(Block block)
    {
        int index = blocks.IndexOf(block);
        if (index >= 0)
        {
            blocks.RemoveAt(index);
        }
    }

    /// <summary>
    /// Update uses the same formula for DestY; with GridSize 96 and the base at y 0, row 2 gives 48
    /// + 192 - 47.9 = 192.1.
    /// </summary>
    public Vector2 CalculatePosition(int row)
    {
        var offset = this.Offset;
        return new Vector2(offset.x, this.GridSize / 2 + row * GridSize + offset.y);
    }

    public void Update()
    {
        var offset = this.Offset;
        float gridSize = this.GridSize;

        for (int i = 0; i < blocks.Count; i++)
        {
            var block = blocks[i];

            block.DestY = gridSize / 2 + i * gridSize + offset.y;

            // A block is marked as falling when it sits almost a full cell above its resting
            // place: the floor slot for row 0, or the top of the block below for other rows.
            float prevBlockPositionY = 0f;

            if (i == 0)
            {
                prevBlockPositionY = this.Offset.y + gridSize / 2;
            }
            else
            {
                prevBlockPositionY = blocks[i - 1].transform.position.y + gridSize;
            }

            var blockPos = block.transform.position;

            if (blockPos.y - prevBlockPositionY > gridSize * 0.99f)
            {
                block.IsStable = false;
            }

            block.ApplyGravity();


            // A falling block counts as landed once ApplyGravity has snapped it and zeroed its
            // velocity, so the drop event fires once per landing.
            if (block.IsStable == false)
            {
                if (block.Velocity.y == 0)
                {
                    block.IsStable = true;
                    block.InvokeOnDropBlock();
                }
            }

        }
    }

    /// <summary>
    /// Sums the mass of every block, giving 0 for an empty column.
    /// </summary>
    public float TotalMass()
    {
        float total = 0;
        for (int i = 0; i < blocks.Count; i++)
        {
            total += blocks[i].Mass;
        }

        return total;
    }
    
}
