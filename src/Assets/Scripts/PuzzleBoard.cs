/*
 * Runs a column-based falling-block puzzle that sits on a seesaw. Blocks live in GridColumn
 * stacks. Moves and swaps copy the stacks into a padded jagged array, edit the copy, close gaps,
 * and write it back with ApplyArray. Runs of three are found along four axes and queued in
 * popBlockList. A three-state FSM built at the end of InitBoard drives play: Normal accepts moves,
 * WaitForStable waits for settled columns and then either pops matches or returns to Normal, and
 * Destroy plays effects and removes the queued blocks. Every grid mutation sets isChanged and
 * checkWaitCondition, so Update rebalances the seesaw once per frame and the wait state knows to
 * look for new matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniFramework.Event;
using UniFramework.Extension;
using UniFramework.Fsm;
using UniFramework.Generic;
using UniRx;
using UnityEngine;

public class PuzzleBoard : MonoBehaviour
{
    public const int EMPTY_LINE = 1;

    /// <summary>
    /// Used twice in FindMatchedBlock: as the minimum run length, and as the minimum sum of
    /// BlockPoint over that run.
    /// </summary>
    public const int MATCH_COUNT = 3;
    public Transform background;
    public Seesaw seesaw;

    /// <summary>
    /// Board area in world units. Width divided by gridColumn gives the cell size, and height caps
    /// the playable rows; with 384 and 4 columns a cell is 96, and 1343 / 96 truncates to 13 rows.
    /// </summary>
    public Vector2 size = new Vector2(384, 1343);
    public int gridColumn = 4;
    public List<GridColumn> lines;

    public GameObject destroyPrefab;
    public GameObject blockDropPrefab;

    /// <summary>
    /// Filled by AddSwapBlocks during one swap: the blocks that change side, and the blocks on the
    /// opposite side they trade with. Both sets are cleared after the swap, or when a swap is
    /// refused outside Normal.
    /// </summary>
    public HashSet<Block> swapBlocks = new HashSet<Block>();
    public HashSet<Block> swapPartners = new HashSet<Block>();

    /// <summary>
    /// Blocks queued for removal. A non-empty list makes Normal switch to Destroy, and Destroy's
    /// OnExit removes these blocks and clears the list.
    /// </summary>
    public List<Block> popBlockList = new List<Block>();
    FSMSystem fsm;
    /// <summary>
    /// Set by every grid mutation and cleared in Update after RefreshMass, so many changes in one
    /// frame cost a single mass pass.
    /// </summary>
    bool isChanged;
    /// <summary>
    /// Set by every grid mutation and cleared on entering Normal. WaitForStable looks for matches
    /// only when it is set.
    /// </summary>
    bool checkWaitCondition;

    [HideInInspector]
    public PuzzleController puzzleController;
    public ScoreManager scoreManager;

    /// <summary>
    /// Both thresholds are compared with each column's Offset.y in PuzzleNormalState to pick the
    /// character animation phase.
    /// </summary>
    public float balancePhase1Threshold;

    public float balancePhase2Threshold;

    [HideInInspector]
    public float balanceKeep = 12.0f;

    bool isDailyMission;

    /// <summary>
    /// True while SwapAndPlayEffect waits for the mitten effect; WaitForStable will not resolve
    /// while it is set.
    /// </summary>
    public bool waitForEffect;

    /// <summary>
    /// InitBoard replaces this property with a new instance, so subscriptions made before a re-init
    /// stay attached to the old one.
    /// </summary>
    public IReactiveProperty<float> leftMass { get; private set; }

    public IReactiveProperty<float> rightMass { get; private set; }

    public event Action<MatchedBlock> OnMatchedBlock;
    public event Action<List<Block>> OnDestroyedBlock;
    public event Action OnNoValidMoveBlock;
    public event Action OnMoveBlockInDailyMission;
    public event Action OnChangedBlock;
    public bool IsLockSeesaw
    {
        get
        {
            return seesaw.IsLock();
        }
    }

    public BlockFactory BlockFactory { get; private set; }

    public ActionManager ActionManager { get; private set; }

    void Awake()
    {
        // Created here so it exists before InitBoard and before any state calls InitScoreManager.
        scoreManager = new ScoreManager();
    }

    public float GridSize
    {
        get
        {
            // Cell edge length: the board width split evenly over the columns.
            return size.x / gridColumn;
        }
    }

    public int ValidGridRow
    {
        get
        {
            // The cast truncates, so a partial row at the top of the area is not counted.
            return (int)(size.y / GridSize);
        }
    }

    public int NeedRowCount
    {
        get
        {
            return 12 + 1;
        }
    }

    public int MaxRowCount
    {
        get
        {
            // Height of the tallest stack in blocks; 0 when every column is empty. ToArray sizes
            // its rows from this.
            int value = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                if (value < lines[i].GetBlockCount())
                {
                    value = lines[i].GetBlockCount();
                }
            }

            return value;
        }
    }

    public bool Interactable
    {
        get
        {
            // Input is accepted only in Normal and only once every column reports stable.
            return fsm.CurrentState is PuzzleNormalState && IsStable();
        }
    }

    public float Highest
    {
        get
        {
            // Starts at 0, so the result is never below 0 even if every stack top is lower.
            float highest = 0;

            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].GetBlockCount() > 0)
                {
                    // Top edge of the highest block: its centre y plus half a cell.
                    float h = lines[i].GetBlock(lines[i].GetBlockCount() - 1).transform.position.y + GridSize / 2;
                    if (highest < h)
                    {
                        highest = h;
                    }
                }
                else
                {
                    // An empty column contributes its base offset instead.
                    float offset = lines[i].Offset.y;
                    if (highest < offset)
                    {
                        highest = offset;
                    }
                }
            }

            return highest;
        }
    }
    void Update()
    {
        // Columns update first, then the FSM, then the mass refresh, so the seesaw reflects any
        // changes the states made this frame.
        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].Update();
        }

        if (fsm != null)
            fsm.Update();

        if (isChanged)
        {
            RefreshMass();
            isChanged = false;
        }
    }

    void OnDrawGizmos()
    {
        Vector2 c = this.transform.position;
        // The gizmo box is centred half its height above the board origin, so it spans from the
        // origin upward over ValidGridRow cells.
        c.y += ValidGridRow * GridSize / 2;
        Gizmos.DrawWireCube(c, new Vector2(size.x, ValidGridRow * GridSize));
    }

    public void PlayBackgroundAnimation()
    {
        BackgroundAnimation tweenBackground = background.GetComponent<BackgroundAnimation>();
        tweenBackground.enabled = true;
    }

    public void StopBackgroundAnimation()
    {
        BackgroundAnimation tweenBackground = background.GetComponent<BackgroundAnimation>();
        tweenBackground.enabled = false;
    }

    public void InitBoard(BlockFactory factory, int blockHeight, List<InitialBlockInfo> initBlocks, List<BlockColor> ingredientBlockColors, bool isDailyMissionStage)
    {
        // Mode and mass properties are reset before the columns are rebuilt.
        isDailyMission = isDailyMissionStage;
        StopBackgroundAnimation();
        this.leftMass = new ReactiveProperty<float>(0);
        this.rightMass = new ReactiveProperty<float>(0);

        if (this.lines != null)
        {
            // Removes the previous column bases so a re-init does not leave stale physics objects
            // behind.
            for (int i = 0; i < lines.Count; i++)
                lines[i].DestroyBase();
        }

        this.lines = new List<GridColumn>();
        this.BlockFactory = factory;
        float gridSize = GridSize;
        for (int i = 0; i < gridColumn; i++)
        {
            GameObject column = new GameObject("grid" + i);
            // Each column base is a physics object on the "Virtual" layer. Its Rigidbody2D is
            // frozen in X and rotation, so it can move only vertically.
            column.layer = LayerMask.NameToLayer("Virtual");
            Rigidbody2D rigidBody = column.AddComponent<Rigidbody2D>();
            rigidBody.mass = 0;
            rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;

            CircleCollider2D collider = column.AddComponent<CircleCollider2D>();
            // Radius is half a cell minus half a unit; with a 96 cell it is 47.5.
            collider.radius = (gridSize - 1.0f) / 2.0f;
            column.transform.parent = this.transform;
            // Columns are centred on the board. With width 384 and cell 96, column 0 sits at x =
            // -192 + 48 = -144 and column 3 at 144, all at y 48.
            column.transform.localPosition = new Vector2(-size.x / 2.0f + gridSize / 2.0f + i * gridSize, gridSize / 2.0f);
            lines.Add(new GridColumn(gridSize, column.transform, ValidGridRow));
        }

        // Mode order: the daily mission layout, else the how-to-play layout when
        // ShouldSpawnRandomBlockForHowToPlay is false, else the random normal layout.
        if (this.isDailyMission)
        {
            this.InitDailyMissionModeBoard();
        }
        else
        {
            if (!this.puzzleController.ShouldSpawnRandomBlockForHowToPlay())
            {
                this.InitHowToPlayModeBoard();
            }
            else
            {
                this.InitNormalModeBoard(blockHeight, initBlocks, ingredientBlockColors);
            }
        }

        // The FSM is built after the blocks are placed. States are keyed by their PuzzleBoardState
        // names, which every SendEvent call uses.
        fsm = new FSMSystem(this);
        fsm.AddState(new PuzzleNormalState(PuzzleBoardState.Normal, this), PuzzleBoardState.Normal.ToString());
        fsm.AddState(new PuzzleWaitForStable(PuzzleBoardState.WaitForStable, this), PuzzleBoardState.WaitForStable.ToString());
        fsm.AddState(new PuzzleDestroyState(PuzzleBoardState.Destroy, this), PuzzleBoardState.Destroy.ToString());
        fsm.Build();
        fsm.Play();
    }

    private void InitDailyMissionModeBoard()
    {
        // Stage column i becomes board column i, and blocks are pushed bottom-up in data order. If
        // the stage info is null the board stays empty.
        DailyMissionStageInfo info = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDailyMissionStageInfo(puzzleController.GetDailyMissionStageId());
        if (info != null)
        {
            for (int i = 0; i < info.columnInfos.Length; i++)
            {
                DailyMissionColumnInfo column = info.columnInfos[i];

                for (int j = 0; j < column.blockInfos.Length; j++)
                {
                    DailyMissionBlockInfo blockInfo = column.blockInfos[j];
                    Block block = null;
                    if (blockInfo.blockIdentifier == "BasicBlock")
                    {
                        block = this.BlockFactory.BasicSpawn(blockInfo.blockColor);
                    }
                    else if (blockInfo.blockIdentifier == "IngredientBlock")
                    {
                        // An ingredient id of 0 or below falls back to index 1; every other
                        // special block uses index 1.
                        block = this.BlockFactory.SpecialBlockSpawnWithIndex(blockInfo.blockIdentifier, blockInfo.blockColor, (blockInfo.ingredientId > 0) ? blockInfo.ingredientId : 1);
                    }
                    else
                    {
                        block = this.BlockFactory.SpecialBlockSpawnWithIndex(blockInfo.blockIdentifier, blockInfo.blockColor, 1);
                    }

                    // Every spawned block gets the drop handler, so landing spawns
                    // blockDropPrefab.
                    block.OnDropBlock += OnDropBlock;
                    PushBlock(block, i);
                }
            }
        }
    }

    private void InitHowToPlayModeBoard()
    {
        // Same layout procedure as the daily mission board, fed from the how-to-play stage data.
        HowToPlayStageInfo info = SingletonMonoBehaviour<MasterDataManager>.Instance.GetHowToPlayStageInfo(puzzleController.GetHowToPlayStageIdentifier());
        if (info != null)
        {
            for (int i = 0; i < info.columnInfos.Length; i++)
            {
                HowToPlayColumnInfo column = info.columnInfos[i];

                for (int j = 0; j < column.blockInfos.Length; j++)
                {
                    HowToPlayBlockInfo blockInfo = column.blockInfos[j];
                    Block block = null;
                    if (blockInfo.blockIdentifier == "BasicBlock")
                    {
                        block = this.BlockFactory.BasicSpawn(blockInfo.blockColor);
                    }
                    else if (blockInfo.blockIdentifier == "IngredientBlock")
                    {
                        block = this.BlockFactory.SpecialBlockSpawnWithIndex(blockInfo.blockIdentifier, blockInfo.blockColor, (blockInfo.ingredientId > 0) ? blockInfo.ingredientId : 1);
                    }
                    else
                    {
                        block = this.BlockFactory.SpecialBlockSpawnWithIndex(blockInfo.blockIdentifier, blockInfo.blockColor, 1);
                    }

                    block.OnDropBlock += OnDropBlock;
                    PushBlock(block, i);
                }
            }
        }
    }

    private void InitNormalModeBoard(int blockHeight, List<InitialBlockInfo> initBlocks, List<BlockColor> ingredientBlockColors)
    {
        // Ingredient colors are merged in first, so RandomColor below can pick them.
        this.BlockFactory.MergeBlockColorsList(ingredientBlockColors);

        // Only the inner columns (1 to gridColumn-2) are filled, each to blockHeight; with 4
        // columns that means columns 1 and 2, while columns 0 and 3 start empty.
        for (int j = 1; j < gridColumn - 1; j++)
        {
            for (int i = 0; i < blockHeight; i++)
            {
                Block block = this.BlockFactory.BasicSpawn(this.BlockFactory.RandomColor());
                block.OnDropBlock += OnDropBlock;
                PushBlock(block, j);

                if (block is BasicBlock)
                {
                    BasicBlock bb = block as BasicBlock;
                    // The array is a snapshot of the block references. SetBlockColor changes those
                    // same objects, so re-running FindMatchedBlock on the same snapshot sees the
                    // new color.
                    Block[][] blockArray = ToArray();
                    List<MatchedBlock> result = new List<MatchedBlock>();
                    foreach (Block blk in bb.DFS())
                        result.AddRange(FindMatchedBlock(blockArray, blk.Column, GetRow(blk)));


                    // Rerolls one random color for the whole connected group until no cell of the
                    // group starts a match, so the board never opens with a run.
                    while (result.Count != 0)
                    {
                        BlockColor color = BlockFactory.RandomColor();
                        foreach (BasicBlock blk in bb.DFS())
                        {
                            blk.SetBlockColor(color);
                        }
                        result.Clear();
                        foreach (BasicBlock blk in bb.DFS())
                            result.AddRange(FindMatchedBlock(blockArray, blk.Column, GetRow(blk)));
                    }
                    // Refresh is called once, after the color has settled.
                    foreach (BasicBlock blk in bb.DFS())
                    {
                        blk.Refresh();
                    }
                }
            }
        }

        for (int j = 0; j < initBlocks.Count; j++)
        {
            for (int i = 0; i < initBlocks[j].count; i++)
            {
                // Yellow is the default color. An ingredient takes its color from master data, and
                // randomColor overrides both.
                BlockColor color = BlockColor.Yellow;
                if (initBlocks[j].BlockIdentifier == "IngredientBlock")
                {
                    // First throws InvalidOperationException when no ingredient has that id.
                    IngredientInfo info = SingletonMonoBehaviour<MasterDataManager>.Instance.GetIngredientInfos().infos.First(o => o.ingredientId == initBlocks[j].index);
                    color = info.blockColor;
                }

                if (initBlocks[j].randomColor)
                    color = this.BlockFactory.RandomColor();
                Block block = this.BlockFactory.SpecialBlockSpawnWithIndex(initBlocks[j].BlockIdentifier, color, initBlocks[j].index);
                block.OnDropBlock += OnDropBlock;

                int col = 0, row = 0;
                Block checkBlock = null;
                do
                {
                    // Random.Range with ints excludes the upper bound. Column is therefore
                    // 1..gridColumn-2, and row is 0..(int)(blockHeight*0.7)-1; with blockHeight 10
                    // that is rows 0..6.
                    col = UnityEngine.Random.Range(1, gridColumn - 1);
                    row = UnityEngine.Random.Range(0, (int)(blockHeight * 0.7f));

                    checkBlock = GetBlock(col, row);
                }
                while (checkBlock.Connections.Length != 0);

                AddBlock(block, col, row);

                // Only random-colored basic blocks go through the same no-initial-match reroll as
                // the normal fill.
                if (initBlocks[j].randomColor && block is BasicBlock)
                {
                    BasicBlock bb = block as BasicBlock;
                    Block[][] blockArray = ToArray();
                    List<MatchedBlock> result = new List<MatchedBlock>();
                    foreach (Block blk in bb.DFS())
                        result.AddRange(FindMatchedBlock(blockArray, blk.Column, GetRow(blk)));

                    while (result.Count != 0)
                    {
                        BlockColor newcolor = BlockFactory.RandomColor();
                        foreach (BasicBlock blk in bb.DFS())
                        {
                            blk.SetBlockColor(newcolor);
                        }
                        result.Clear();
                        foreach (BasicBlock blk in bb.DFS())
                            result.AddRange(FindMatchedBlock(blockArray, blk.Column, GetRow(blk)));
                    }
                    foreach (BasicBlock blk in bb.DFS())
                    {
                        blk.Refresh();
                    }
                }
            }
        }
    }

    public void PushBlock(Block block, int column)
    {
        // Appends on top of the stack. After AddBlock the count includes the new block, so count-1
        // is its row; the full Position is set here because AddBlockInternal sets only X.
        AddBlock(block, column, lines[column].GetBlockCount());
        block.Position = CalcPosition(block.Column, lines[column].GetBlockCount() - 1);
    }

    public void PushBlock(string specialBlockIdx, BlockColor color, int column)
    {
        // Spawns a special block at index 1 and stacks it on the given column.
        Block block = this.BlockFactory.SpecialBlockSpawnWithIndex(specialBlockIdx, color, 1);
        block.OnDropBlock += OnDropBlock;
        AddBlock(block, column, lines[column].GetBlockCount());
        block.Position = CalcPosition(block.Column, lines[column].GetBlockCount() - 1);
    }

    public void SwitchBlock(string specialBlockIdx, BlockColor color, Block original)
    {
        // Does nothing for null or for a block already queued to pop, so a block about to be
        // destroyed is not replaced.
        if (original == null)
            return;

        if (popBlockList.Contains(original))
            return;

        // Replaces every block in the group one by one at the same cell. The row is read before
        // the destroy, because removal shifts the blocks above it down.
        foreach (Block blk in original.DFS())
        {
            Block block = this.BlockFactory.SpecialBlockSpawnWithIndex(specialBlockIdx, color, 1);
            block.OnDropBlock += OnDropBlock;

            int beforeRow = GetRow(blk);
            DestroyBlockInternal(blk);
            AddBlockInternal(block, blk.Column, beforeRow);
            block.Position = CalcPosition(block.Column, beforeRow);
        }
    }

    public void SwitchBlock(string specialBlockIdx, BlockColor color, int column, int row)
    {
        // Looks up the block at that cell and replaces it together with its group.
        Block block = lines[column].GetBlock(row);
        if (block != null)
        {
            SwitchBlock(specialBlockIdx, color, block);
        }
    }

    public void SwitchBlock(BlockColor color, int column, int row)
    {
        // Replaces the block at that cell with a basic block of the given color.
        SwitchBlock("BasicBlock", color, column, row);
    }

    public void LockSeesaw()
    {
        seesaw.SetLock(true);
    }

    public void UnLockSeesaw()
    {
        seesaw.SetLock(false);
    }

    public void RemoveBlock(Block block)
    {
        // Takes the whole group out of its columns without destroying any GameObject; DestroyBlock
        // does both.
        foreach (var additionalBlock in block.DFS())
        {
            RemoveBlockInternal(additionalBlock);
        }
    }

    public void AddBlock(string specialBlockIdx, BlockColor color, int column, int row)
    {
        // Spawns a special block at index 1 and inserts it at the given cell.
        Block block = this.BlockFactory.SpecialBlockSpawnWithIndex(specialBlockIdx, color, 1);
        block.OnDropBlock += OnDropBlock;
        AddBlock(block, column, row);
    }

    public void AddBlock(Block block, int column, int row)
    {
        // Removing the group first means AddBlock can also move a group that is already on the
        // board.
        RemoveBlock(block);

        foreach (Block additional in block.DFS())
        {
            // Each member is placed at the offset its connection from the root gives. For example,
            // a connection with dirCol 1 and dirRow 0 puts that member at column+1 on the same
            // row. A member with no connection from the root, such as the root itself, goes to the
            // given cell.
            BlockConnection conn = Array.Find(block.Connections, con => con.dest == additional);
            if (conn != null)
            {
                AddBlockInternal(additional, column + conn.dirCol, row + conn.dirRow);
            }
            else
            {
                AddBlockInternal(additional, column, row);
            }
        }
    }

    public void AddBlock(BlockColor color, int column, int row)
    {
        // Inserts a basic block of the given color at the given cell.
        AddBlock("BasicBlock", color, column, row);
    }

    void AddBlockInternal(Block block, int column, int row)
    {
        // Clamps the row to the stack height so no gap can form. Inserting at row 7 into a column
        // of 3 blocks puts the block at row 3.
        if (row >= lines[column].GetBlockCount())
        {
            row = lines[column].GetBlockCount();
        }
        lines[column].InsertBlock(row, block);

        block.Column = column;
        // Only X is set. PushBlock and SwitchBlock set the full Position afterwards.
        block.SetX(CalcPosition(block.Column, row).x);

        isChanged = true;
        checkWaitCondition = true;
    }

    void RemoveBlockInternal(Block block)
    {
        // Removes the block from the column stored on the block, so Column must be current.
        lines[block.Column].RemoveBlock(block);
        isChanged = true;
        checkWaitCondition = true;
    }

    void RefreshMass()
    {
        // Each column's mass is weighted by its horizontal distance from the board centre over
        // half the width. With width 384, a column at x 144 weighs 144 / 192 = 0.75, so mass 10
        // counts as 7.5.
        float totalLeftMass = 0;
        float totalRightMass = 0;

        for (int i = 0; i < lines.Count; i++)
        {
            GridColumn column = lines[i];
            Vector2 offset = column.Offset;

            // A column exactly at x 0 goes to the left total, with weight 0.
            if (offset.x > 0)
            {
                totalRightMass += column.TotalMass() * (Mathf.Abs(offset.x) / (size.x / 2));
            }
            else
            {
                totalLeftMass += column.TotalMass() * (Mathf.Abs(offset.x) / (size.x / 2));
            }
        }

        this.leftMass.Value = totalLeftMass;
        this.rightMass.Value = totalRightMass;

        // Only the difference reaches the seesaw, on the heavier side, and both sides keep
        // balanceKeep. With left 5, right 8 and keep 12, the left gets 12 and the right gets 3 +
        // 12 = 15.
        float massSub = totalRightMass - totalLeftMass;

        if (massSub < 0)
        {
            seesaw.SetLeftMass(Mathf.Abs(massSub) + this.balanceKeep);
            seesaw.SetRightMass(this.balanceKeep);
        }
        else
        {
            seesaw.SetLeftMass(this.balanceKeep);
            seesaw.SetRightMass(Mathf.Abs(massSub) + this.balanceKeep);
        }

        this.OnChangedBlock.Invoke();
    }

    public Block GetBlock(int col, int row)
    {
        // A column outside the board gives null; rows are checked by GridColumn.GetBlock.
        if (col >= 0 && col < lines.Count)
        {
            return lines[col].GetBlock(row);
        }
        return null;
    }

    public Vector2 CalcPosition(int column, int row)
    {
        // Position comes from the column's own CalculatePosition.
        return lines[column].CalculatePosition(row);
    }

    public int GetColumn(Block block)
    {
        return block.Column;
    }

    public int GetRow(Block block)
    {
        // The row is the block's index in its own column's stack.
        return lines[block.Column].GetRow(block);
    }

    public Block[][] ToArray()
    {
        // Every column row is sized to the tallest stack plus 2 spare slots. With a tallest stack
        // of 5, each array is 7 long. The spare nulls give moved blocks and the match scans room
        // above the stacks, and keep the last slot empty for the compaction in PerformMoveBlock.
        int maxRow = MaxRowCount;

        Block[][] blockArray = new Block[lines.Count][];
        for (int i = 0; i < lines.Count; i++)
        {
            blockArray[i] = new Block[maxRow + 2];
            for (int j = 0; j < lines[i].GetBlockCount(); j++)
            {
                blockArray[i][j] = lines[i].GetBlock(j);
            }
        }

        return blockArray;
    }

    public void MoveBlock(Block block, PuzzleDirection direction)
    {
        // Moves only in Normal. CheckMove gathers the chain of blocks pushed, the new layout is
        // built on a snapshot, and ApplyArray writes it back.
        if (this.fsm.CurrentState is PuzzleNormalState)
        {
            List<Block> result = new List<Block>();
            if (CheckMove(block, direction, result))
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.PuzzleBlockMove);
                Block[][] blockArray = PerformMoveBlock(result, direction);
                ApplyArray(blockArray);
                isChanged = true;
                checkWaitCondition = true;
            }
        }
    }

    public bool CheckSwap(Block block, PuzzleDirection direction)
    {
        int targetCol = 0;
        // Any direction other than LEFT or RIGHT leaves targetCol at 0.
        switch (direction)
        {
            case PuzzleDirection.LEFT:
                targetCol = block.Column - 1;
                break;
            case PuzzleDirection.RIGHT:
                targetCol = block.Column + 1;
                break;
        }
        int row = lines[block.Column].GetRow(block);
        // A row equal to the target count is the empty slot just above that stack, which still
        // counts as swappable.
        if (row <= lines[targetCol].GetBlockCount())
        {
            return true;
        }

        return false;
    }

    bool CheckMove(Block block, PuzzleDirection direction, List<Block> result)
    {
        // Every member of the block's group must be movable; one blocked member fails the whole
        // move. The result list accumulates across the recursion.
        foreach (Block additionalBlock in block.DFS())
        {
            if (!CheckMovableInternal(additionalBlock, direction, result))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A block can move if the target cell is empty (its row is at or above the target stack
    /// height), or if the block there can itself move the same way, so pushes chain sideways. It
    /// fails at the board edge. For example, take A at column 1 row 0, B at column 2 row 0, and
    /// column 3 empty. Moving A right first adds B, then A, giving [B, A].
    /// </summary>
    bool CheckMovableInternal(Block block, PuzzleDirection direction, List<Block> resultMoveBlockList)
    {
        int targetCol = 0;
        if (direction == PuzzleDirection.RIGHT)
        {
            targetCol = block.Column + 1;
        }
        else
        {
            targetCol = block.Column - 1;
        }

        int row = lines[block.Column].GetRow(block);

        if (targetCol >= 0 && targetCol < gridColumn)
        {
            if (row >= lines[targetCol].GetBlockCount())
            {
                // The Contains checks keep a block listed once when several group members reach
                // it.
                if (!resultMoveBlockList.Contains(block))
                    resultMoveBlockList.Add(block);

                return true;
            }
            Block targetBlock = lines[targetCol].GetBlock(row);
            if (CheckMove(targetBlock, direction, resultMoveBlockList))
            {
                if (!resultMoveBlockList.Contains(block))
                    resultMoveBlockList.Add(block);

                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    void OnDropBlock(Block block)
    {
        // The drop effect is parented to the board at the block's position.
        GameObject dropEffect = Instantiate(blockDropPrefab, block.Position, Quaternion.identity, this.transform);
        SpriteStudioUtil.Init(dropEffect);
    }

    /// <summary>
    /// Works only on a ToArray snapshot; the board is untouched until ApplyArray. The list order
    /// from CheckMove matters: in [B, A], B leaves column 2 before A is written there. The reverse
    /// order would let B's clearing erase A.
    /// </summary>
    Block[][] PerformMoveBlock(List<Block> list, PuzzleDirection direction)
    {
        Block[][] grid = ToArray();
        int dirCol = 0;

        if (direction == PuzzleDirection.RIGHT)
        {
            dirCol = 1;
        }
        else
        {
            dirCol = -1;
        }

        foreach (Block block in list)
        {
            int col = block.Column;
            int row = GetRow(block);
            grid[col][row] = null;
            grid[col + dirCol][row] = block;
        }

        // Closes gaps in one downward pass per column. When a block has an empty cell below it,
        // the rest of the column shifts down by one. Because the scan moves down with the shifted
        // block, [X, _, _, Y, _, _] becomes [X, Y, _, _, _, _]. Array.Copy leaves the last slot
        // unchanged, and the spare null slots keep it empty.
        for (int i = 0; i < grid.Length; i++)
        {
            for (int j = grid[i].Length - 1; j >= 1; j--)
            {
                Block[] rows = grid[i];
                if (rows[j] != null && rows[j - 1] == null)
                {
                    Array.Copy(rows, j, rows, j - 1, rows.Length - j);
                }
            }
        }

        return grid;
    }

    /// <summary>
    /// Each block in the set trades cells with whatever sits one column against the direction (col
    /// - dirCol). Partner blocks are not iterated, so each pair is exchanged once. The result is
    /// then compacted the same way as in PerformMoveBlock.
    /// </summary>
    Block[][] PerformSwapBlock(HashSet<Block> list, PuzzleDirection direction)
    {
        Block[][] grid = ToArray();
        int dirCol = 0;

        if (direction == PuzzleDirection.RIGHT)
        {
            dirCol = 1;
        }
        else
        {
            dirCol = -1;
        }

        foreach (Block block in list)
        {
            int col = block.Column;
            int row = GetRow(block);

            grid[col][row] = grid[col - dirCol][row];
            grid[col - dirCol][row] = block;
        }

        for (int i = 0; i < grid.Length; i++)
        {
            for (int j = grid[i].Length - 1; j >= 1; j--)
            {
                Block[] rows = grid[i];
                if (rows[j] != null && rows[j - 1] == null)
                {
                    Array.Copy(rows, j, rows, j - 1, rows.Length - j);
                }
            }
        }

        return grid;
    }

    public void ApplyArray(Block[][] blockArray)
    {
        // Rebuilds each column from the array in order, skipping nulls. Each placed block gets its
        // new Column and X position.
        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].ClearBlock();

            for (int j = 0; j < blockArray[i].Length; j++)
            {
                if (blockArray[i][j] != null)
                {
                    blockArray[i][j].Column = i;
                    lines[i].AddBlock(blockArray[i][j]);
                    blockArray[i][j].SetX(CalcPosition(i, j).x);
                }
            }
        }
    }

    public void WaitForStable()
    {
        // The state check keeps repeated calls from re-entering WaitForStable.
        if (!(fsm.CurrentState is PuzzleWaitForStable))
            fsm.SendEvent(PuzzleBoardState.WaitForStable.ToString());
    }

    public void SwapBlock(Block block1, PuzzleDirection direction)
    {
        // Swaps start only in Normal; otherwise any half-collected swap sets are dropped.
        if (this.fsm.CurrentState is PuzzleNormalState)
        {
            StartCoroutine(SwapAndPlayEffect(block1, direction));
        }
        else
        {
            swapBlocks.Clear();
            swapPartners.Clear();
        }
    }

    IEnumerator SwapAndPlayEffect(Block block, PuzzleDirection direction)
    {
        const float EFFECT_WAIT_TIME = 0.2f;
        // Entering WaitForStable with waitForEffect set blocks further moves, which need Normal,
        // and holds the state until the effect wait ends.
        waitForEffect = true;

        WaitForStable();

        int dirCol = 0;

        if (direction == PuzzleDirection.RIGHT)
        {
            dirCol = 1;
        }
        else
        {
            dirCol = -1;
        }

        // The effect runs between the block and its neighbour on the side opposite the direction,
        // the same cell PerformSwapBlock trades with.
        PlayMittenEffect(block.transform.localPosition, GetBlock(block.Column - dirCol, GetRow(block)).transform.localPosition);
        yield return new WaitForSeconds(EFFECT_WAIT_TIME);
        // The flag is cleared before the swap, but the rest of the coroutine runs in the same
        // frame, so WaitForStable cannot resolve in between.
        waitForEffect = false;

        AddSwapBlocks(block, dirCol, 1);
        Block[][] blockArray = PerformSwapBlock(swapBlocks, direction);

        ApplyArray(blockArray);
        isChanged = true;
        // Setting checkWaitCondition makes the waiting state check the swapped layout for matches.
        checkWaitCondition = true;
        swapBlocks.Clear();
        swapPartners.Clear();

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.Mitten);
    }

    /// <summary>
    /// Builds both sides of a swap. Each block's group members go into swapBlocks (num 1), and the
    /// block opposite each member goes into swapPartners (num 0). Each partner's group members then
    /// pull their own opposite blocks back into swapBlocks, so connected groups on either side are
    /// swapped whole. HashSet.Add returning false stops revisits.
    /// </summary>
    void AddSwapBlocks(Block block, int dirCol, int num)
    {
        foreach (Block additional in block.DFS())
        {
            if (num == 1)
            {
                if (swapBlocks.Add(additional))
                {
                    Block neighbor = GetBlock(additional.Column - dirCol, GetRow(additional));
                    // The sign flip makes the partner's look-up point back toward the swap side:
                    // from column c, the partner is at c - dirCol, and its neighbour is c again.
                    AddSwapBlocks(neighbor, -1 * dirCol, 0);
                }
            }
            else
            {
                if (swapPartners.Add(additional))
                {
                    Block neighbor = GetBlock(additional.Column - dirCol, GetRow(additional));
                    AddSwapBlocks(neighbor, -1 * dirCol, 1);
                }
            }
        }
    }

    public void DestroyBlock(Block block)
    {
        // Removes every group member from its column and destroys its GameObject at once, unlike
        // PopBlock, which only queues.
        foreach (Block additionalBlock in block.DFS())
        {
            DestroyBlockInternal(additionalBlock);
        }
    }

    void DestroyBlockInternal(Block block)
    {
        RemoveBlockInternal(block);
        // Removal comes first, so the column no longer holds a reference to the destroyed object.
        UnityEngine.GameObject.Destroy(block.gameObject);
    }

    public void PopBlock(Block block)
    {
        // Queues the whole group without duplicates; the actual removal happens when Destroy
        // exits.
        foreach (var additionalBlock in block.DFS())
        {
            if (!popBlockList.Contains(additionalBlock))
                popBlockList.Add(additionalBlock);
        }
    }

    public void PopBlock(List<Block> blocks, bool byBomb = false)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SEIndex.PuzzleBlockDestroy);

        int trashCount = 0;
        // The same-time record counts the list as passed, before groups are expanded, and only for
        // pops not caused by a bomb.
        if (!byBomb)
        {
            if (blocks.Count > SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().maxSameTimeDestroyCount)
            {
                SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().maxSameTimeDestroyCount = blocks.Count;
            }
        }

        foreach (Block block in blocks)
        {
            if (byBomb)
            {
                Vector2 pos = block.transform.localPosition;
                PlayBombEffect(pos);
            }
            PopBlock(block);

            if (block is TrashBlock)
            {
                trashCount++;
            }
        }

        if (trashCount > 0)
        {
            SingletonMonoBehaviour<UserDataManager>.Instance.GetUserInfo().totalTrashDestroyCount += trashCount;
        }

        // User data is saved on every call, even when nothing changed.
        SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserData();

        // Popping during tutorial step 1-1 advances the tutorial to step 1-2.
        if (this.puzzleController.IsHowToPlayMode1_1())
        {
            this.puzzleController.GoToHowToPlayMode1_2();
        }
    }

    public IEnumerable<Block> Near8Dir(int col, int row)
    {
        List<Block> result = new List<Block>();
        // The 3x3 square around the cell, centre included. Off-board or empty cells give null and
        // are skipped, and the hits are returned in random order.
        Vector2[] push = {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(1, 0),
            new Vector2(1, -1),
            new Vector2(0, -1),
            new Vector2(-1, -1),
            new Vector2(-1, 0),
            new Vector2(-1, 1),
        };
        Vector2 origin = new Vector2(col, row);
        for (int i = 0; i < push.Length; i++)
        {
            Vector2 pos = origin + push[i];
            Block block = GetBlock((int)pos.x, (int)pos.y);
            if (block != null)
            {
                result.Add(block);
            }
        }

        return result.Randomize();
    }

    public IEnumerable<Block> Near4Column3Row(int col, int row)
    {
        List<Block> result = new List<Block>();
        // Twenty-one offsets: column offsets from -3 to 3 with row offsets -1, 0 and 1, centre
        // included. Missing cells are skipped, and the order is randomized.
        Vector2[] push = {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(1, 0),
            new Vector2(1, -1),
            new Vector2(0, -1),
            new Vector2(-1, -1),
            new Vector2(-1, 0),
            new Vector2(-1, 1),
            new Vector2(2, 0),
            new Vector2(2, 1),
            new Vector2(2, -1),
            new Vector2(-2, 0),
            new Vector2(-2, 1),
            new Vector2(-2, -1),
            new Vector2(3, 0),
            new Vector2(3, 1),
            new Vector2(3, -1),
            new Vector2(-3, 0),
            new Vector2(-3, 1),
            new Vector2(-3, -1)
        };
        Vector2 origin = new Vector2(col, row);
        for (int i = 0; i < push.Length; i++)
        {
            Vector2 pos = origin + push[i];
            Block block = GetBlock((int)pos.x, (int)pos.y);
            if (block != null)
            {
                result.Add(block);
            }
        }

        return result.Randomize();
    }
    public IEnumerable<Block> Near4Dir(int col, int row)
    {
        List<Block> result = new List<Block>();
        // The centre plus its four orthogonal neighbours; missing cells are skipped and the order
        // is randomized.
        Vector2[] push = {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 0),
            new Vector2(0, -1),
            new Vector2(-1, 0)
        };
        Vector2 origin = new Vector2(col, row);
        for (int i = 0; i < push.Length; i++)
        {
            Vector2 pos = origin + push[i];
            Block block = GetBlock((int)pos.x, (int)pos.y);
            if (block != null)
            {
                result.Add(block);
            }
        }

        return result.Randomize();
    }

    bool IsStable()
    {
        // Stable only when every column reports stable.
        for (int i = 0; i < lines.Count; i++)
        {
            if (!lines[i].IsStable())
                return false;
        }

        return true;
    }

    public static List<MatchedBlock> FindMatchedBlock(Block[][] grid)
    {
        // Scans every cell, so a run is found once from each of its cells. A found match is kept
        // only when no earlier result EqualsValue it.
        List<MatchedBlock> result = new List<MatchedBlock>();
        for (int i = 0; i < grid.Length; i++)
        {
            for (int j = 0; j < grid[i].Length; j++)
            {
                List<MatchedBlock> temp = FindMatchedBlock(grid, i, j);
                for (int k = 0; k < temp.Count; k++)
                {
                    if (null == result.Find(o => o.EqualsValue(temp[k])))
                    {
                        result.Add(temp[k]);
                    }
                }
            }
        }

        return result;
    }

    /// <param name="column">column index</param>
    /// <param name="row">row index</param>
    public static List<MatchedBlock> FindMatchedBlock(Block[][] grid, int column, int row)
    {
        // Finds the matches that pass through one cell. For each axis it walks back to the start
        // of the run, then counts forward from there. The starting block's Matchable decides
        // membership for every cell, and an empty cell gives no result.
        List<MatchedBlock> result = new List<MatchedBlock>();
        // Horizontal, vertical and both diagonals. Each is walked both ways, so four directions
        // cover all eight neighbours.
        Vector2[] DIRECTION = {new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, -1)};

        Block block = grid[column][row];

        if (block == null)
            return result;

        for (int k = 0; k < DIRECTION.Length; k++)
        {
            int count = 0;

            int x = column;
            int y = row;

            int col = column;
            int r = row;

            // The backward walk leaves (x, y) at the last matchable cell. For colors R,R,R,B in
            // columns 0 to 3 and a start at column 1, x ends at 0.
            while (grid[col][r] != null && block.Matchable(grid[col][r]))
            {
                x = col;
                y = r;
                col -= (int)DIRECTION[k].x;
                r -= (int)DIRECTION[k].y;

                if (col < 0 || col >= grid.Length)
                    break;

                else if (r < 0 || r >= grid[col].Length)
                    break;
            }

            col = x;
            r = y;
            // The forward walk from (x, y) counts the run. In the R,R,R,B example it counts
            // columns 0, 1 and 2, then stops at B, so count is 3.
            while (grid[col][r] != null && block.Matchable(grid[col][r]))
            {
                ++count;
                col += (int)DIRECTION[k].x;
                r += (int)DIRECTION[k].y;

                if (col < 0 || col >= grid.Length)
                    break;

                else if (r < 0 || r >= grid[col].Length)
                    break;
            }

            // Length alone is not enough: the run's BlockPoint values must also sum to
            // MATCH_COUNT. For example, three blocks worth 1, 1 and 0 add up to 2 and are
            // rejected.
            if (count >= MATCH_COUNT)
            {
                int matchedBlockCount = 0;
                // The match records the queried cell and the axis; its blocks are listed from the
                // run start.
                MatchedBlock mb = new MatchedBlock(column, row, (int)DIRECTION[k].x, (int)DIRECTION[k].y, grid[column][row]);

                for (int i = 0; i < count; i++)
                {
                    int posX = x + (int)DIRECTION[k].x * i;
                    int posY = y + (int)DIRECTION[k].y * i;
                    matchedBlockCount += grid[posX][posY].BlockPoint;
                    mb.blocks.Add(grid[posX][posY]);
                }

                if (matchedBlockCount >= MATCH_COUNT)
                {
                    result.Add(mb);
                }
            }
        }

        return result;
    }

    public void StopTime()
    {
        // This method and the ones below mostly forward board requests to puzzleController.
        this.puzzleController.StopTimeOnTimeAttack();
    }

    public void RestartTime()
    {
        this.puzzleController.RestartTimeOnTimeAttack();
    }

    public bool IsHowToPlayMode()
    {
        return this.puzzleController.IsHowToPlayMode();
    }

    public bool IsHowToPlayMode1_1()
    {
        return this.puzzleController.IsHowToPlayMode1_1();
    }

    public bool IsHowToPlayMode1_2()
    {
        return this.puzzleController.IsHowToPlayMode1_2();
    }

    public bool ShouldShowExplain()
    {
        return this.puzzleController.ShouldShowExplain();
    }

    public string GetExplainIdentifier()
    {
        return this.puzzleController.GetExplainIdentifier();
    }

    public void ShowExplain()
    {
        this.puzzleController.ShowExplain(null);
    }

    public void GoReadyState()
    {
        this.puzzleController.GoReadyState();
    }

    public void MakePauseButtonDisabled()
    {
        this.puzzleController.MakePauseButtonDisabled();
    }

    public void PlayGetItemEffect(Vector2 from)
    {
        // The coroutine runs on this board, so ForceActionExit's StopAllCoroutines stops it too.
        StartCoroutine(this.puzzleController.PlayGetItemEffect(from));
    }

    public void PlayPopIngredientEffect(Vector2 from)
    {
        this.puzzleController.PlayPopIngredientEffect(from);
    }

    public void PlayBombEffect(Vector2 pos)
    {
        /*UI와 동일하게 로컬 좌표 값 넣어주시면 됩니다! :) */
        this.puzzleController.PlayBombEffect(pos);
    }

    private void PlayMittenEffect(Vector2 pos1, Vector2 pos2)
    {
        this.puzzleController.PlayMittenEffect(pos1, pos2);
    }

    public void InitScoreManager()
    {
        scoreManager.Init();
    }

    public void AddScore(int addValue)
    {
        this.puzzleController.AddScore(addValue);
    }

    public void CalculatePlayerActionScore(List<Block> blocks, bool bomb = false)
    {
        // A null or empty list adds no score.
        if (blocks == null || blocks.Count == 0)
        {
            return;
        }

        AddScore(scoreManager.CalculatePlayerActionScore(blocks, bomb));
    }

    public void PlaySelectedButtonItemEffect(ButtonItem selectedOne)
    {
        this.puzzleController.PlaySelectedButtonItemEffect(selectedOne);
    }

    public List<ButtonItem> GetSelectedButtonItemList()
    {
        return this.puzzleController.selectedButtonItems;
    }

    public void StopSelectedButtonItemEffectByItem(Item item)
    {
        this.puzzleController.StopSelectedButtonItemEffectByItem(item);
    }

    public void StopSelectedButtonItemEffectByAction(BaseAction action)
    {
        this.puzzleController.StopSelectedButtonItemEffectByAction(action);
    }

    public void StartLockAnimation()
    {
        this.puzzleController.StartLockAnimation();
    }
    public void StartFastFlashLockAnimation()
    {
        this.puzzleController.StartFastFlashLockAnimation();
    }
    public void StartEndLockAnimation()
    {
        this.puzzleController.StartEndLockAnimation();
    }

    public void StopLockAnimation()
    {
        this.puzzleController.StopLockAnimation();
    }

    public void StartStopWatchAnimation()
    {
        this.puzzleController.StartStopWatchAnimation();
    }
    public void StartFastFlashStopWatchAnimation()
    {
        this.puzzleController.StartFastFlashStopWatchAnimation();
    }
    public void StartEndStopWatchAnimation()
    {
        this.puzzleController.StartEndStopWatchAnimation();
    }

    public void StopStopWatchAnimation()
    {
        this.puzzleController.StopStopWatchAnimation();
    }

    public void ForceActionExit()
    {
        this.puzzleController.ForceActionExit();
        // Also stops a pending SwapAndPlayEffect; a swap stopped this way never reaches its
        // exchange step.
        StopAllCoroutines();
    }

    /// <summary>
    /// Common base for the three board states; each holds the board it drives.
    /// </summary>
    public abstract class PuzzleBaseState : GameFSMState<PuzzleBoardState>
    {
        protected PuzzleBoard board;

        public PuzzleBaseState(PuzzleBoardState s, PuzzleBoard board) : base(s)
        {
            this.board = board;
        }
    }

    public class PuzzleNormalState : PuzzleBaseState
    {
        public PuzzleNormalState(PuzzleBoardState s, PuzzleBoard board) : base(s, board)
        {
        }

        public override void OnEnter(IDictionary paramDic = null)
        {
            base.OnEnter(paramDic);
            // Cleared on entry, so only changes made after returning to Normal make the next
            // WaitForStable look for matches.
            board.checkWaitCondition = false;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Any queued pop, from a match or an external PopBlock call, moves the board to
            // Destroy before any animation check.
            if (board.popBlockList.Count > 0)
            {
                SendEvent(PuzzleBoardState.Destroy.ToString());
                return;
            }

            /*여기서 밸런스를 확인해서 캐릭터의 애니메이션을 설정!*/
            GameCharaAnimation.AnimationState state = GameCharaAnimation.AnimationState.Idle;

            // The first column below either threshold decides the phase, and Phase2 is tested
            // first for that column. A column below only the Phase1 threshold ends the loop, so
            // later columns are not checked for Phase2.
            for (int i = 0; i < board.lines.Count; i++)
            {
                if (board.lines[i].Offset.y < board.balancePhase2Threshold)
                {
                    state = GameCharaAnimation.AnimationState.Phase2;
                    break;
                }

                if (board.lines[i].Offset.y < board.balancePhase1Threshold)
                {
                    state = GameCharaAnimation.AnimationState.Phase1;
                    break;
                }
            }

            // Called every Normal frame; Idle is sent when no column crosses either threshold.
            board.puzzleController.PlayGameCharacterAnimation(state);
        }
    }

    public class PuzzleWaitForStable : PuzzleBaseState
    {
        public PuzzleWaitForStable(PuzzleBoardState s, PuzzleBoard board) : base(s, board)
        {
        }

        public override void OnEnter(IDictionary paramDic = null)
        {
            base.OnEnter(paramDic);
        }

        /// <summary>
        /// Nothing happens until every column is stable and no effect is pending. Then it checks
        /// for matches if the board changed, or goes straight back to Normal if it did not.
        /// </summary>
        public override void OnDetermine()
        {
            base.OnDetermine();
            if (board.IsStable() && !board.waitForEffect)
            {
                if (board.checkWaitCondition)
                {
                    List<Block> matchedBlock = CheckMatchedBlock();
                    if (matchedBlock.Count == 0)
                    {
                        // With no new match, the score manager is reset before control returns to
                        // Normal.
                        board.InitScoreManager();
                        if (board.isDailyMission)
                        {
                            if (this.board.OnMoveBlockInDailyMission != null)
                                this.board.OnMoveBlockInDailyMission();
                        }
                        else
                        {
                            // Daily missions report each finished move instead of checking for a
                            // stuck board.
                            if (CheckNoMovableBlock())
                            {
                                if (this.board.OnNoValidMoveBlock != null)
                                    this.board.OnNoValidMoveBlock();
                            }
                        }
                        Fsm.SendEvent(PuzzleBoardState.Normal.ToString());
                    }
                    else
                    {
                        // Matches are queued and Destroy runs. Destroy returns here after 0.5 s,
                        // so cascades repeat until a check finds no match.
                        board.PopBlock(matchedBlock);
                        Fsm.SendEvent(PuzzleBoardState.Destroy.ToString());
                    }
                }
                else
                {
                    Fsm.SendEvent(PuzzleBoardState.Normal.ToString());
                }
            }
        }

        bool CheckNoMovableBlock()
        {
            // Every array row has the same length (MaxRowCount + 2), so maxRow is that length.
            Block[][] blockArray = board.ToArray();
            int maxRow = 0;
            for (int i = 0; i < blockArray.Length; i++)
            {
                if (maxRow < blockArray[i].Length)
                {
                    maxRow = blockArray[i].Length;
                }
            }

            int highestRow = 0;
            int fullRow = 0;

            for (int i = 0; i < maxRow; i++)
            {
                int blockCount = 0;
                for (int j = 0; j < blockArray.Length; j++)
                {
                    if (blockArray[j][i] != null)
                    {
                        blockCount++;
                    }
                }

                // fullRow is the highest row holding exactly 4 blocks, and highestRow the highest
                // non-empty row. Both default to 0, so on a board with no full row the gap is
                // measured from row 0.
                if (blockCount == 4)
                {
                    fullRow = i;
                }

                if (blockCount > 0)
                {
                    highestRow = i;
                }
            }

            // A full row reaching ValidGridRow - 2 always counts as stuck; with 13 valid rows,
            // that is a full row at index 11 or above.
            if (fullRow >= board.ValidGridRow - 2)
            {
                return true;
            }

            // Past this point a stuck board is reported only when the controller allows game over
            // on no move.
            if (!(this.board.puzzleController.IsGameOverOnNoMove()))
            {
                return false;
            }

            // With no rows above the top full row, it reports stuck. An empty board, with both
            // rows at 0, lands here too.
            if (highestRow - fullRow == 0)
            {
                return true;
            }
            else if (highestRow - fullRow == 1 || highestRow - fullRow == 2)
            {
                if  (highestRow - fullRow == 2)
                {
                    // With two rows above the full row, any unconnected block in the top row means
                    // a move exists. Otherwise the row below the top is tested instead.
                    for (int i = 0; i < board.lines.Count; i++)
                    {
                        Block block = blockArray[i][highestRow];

                        if (block != null && block.Connections.Length == 0)
                        {
                            return false;
                        }
                    }

                    highestRow -= 1;
                }

                // Tries moving each block of that row left and right on a snapshot. Any move that
                // would create a match means the board is not stuck.
                for (int i = 0; i < board.lines.Count; i++)
                {
                    Block block = blockArray[i][highestRow];

                    if (block != null)
					{
                        foreach (PuzzleDirection direction in new[] { PuzzleDirection.LEFT, PuzzleDirection.RIGHT })
                        {
                            List<Block> resultMoveBlockList = new List<Block>();

                            if  (board.CheckMove(block, direction, resultMoveBlockList) && resultMoveBlockList.Count >= 1)
                            {
                                Block[][] movedArray = board.PerformMoveBlock(resultMoveBlockList, direction);

                                var matches = PuzzleBoard.FindMatchedBlock(movedArray);
                                if (matches.Count >= 1)
                                {
                                    return false;
                                }
                            }
                        }
					}
                }

                return true;
            }

            // Three or more rows above the top full row count as not stuck.
            return false;
        }

        public List<Block> CheckMatchedBlock()
        {
            // Collects each match's blocks plus, for every matched block, the cells one step along
            // and one step against the match axis, when those are destroyable near a match. Cells
            // inside the run are excluded, so only the cells just past each end can be added; a
            // horizontal run in columns 1 to 3 of row 2 checks (0,2) and (4,2).
            List<Block> matchedBlock = new List<Block>();
            Block[][] blockArray = board.ToArray();
            List<MatchedBlock> blockList = PuzzleBoard.FindMatchedBlock(blockArray);

            if (blockList.Count != 0)
            {
                for (int i = 0; i < blockList.Count; i++)
                {
                    blockList[i].blocks.ForEach(o =>
                    {
                        if (!matchedBlock.Contains(o))
                        {
                            // Check flow blocks
                            matchedBlock.Add(o);
                            int col = o.Column;
                            int row = board.GetRow(o);

                            Block block = board.GetBlock(col - blockList[i].dirCol, row - blockList[i].dirRow);
                            if (block != null && block.IsDestroyableWhenMatchedNearBlock() && !blockList[i].blocks.Contains(block) && !matchedBlock.Contains(block))
                            {
                                matchedBlock.Add(block);
                            }

                            block = board.GetBlock(col + blockList[i].dirCol, row + blockList[i].dirRow);
                            if (block != null && block.IsDestroyableWhenMatchedNearBlock() && !blockList[i].blocks.Contains(block) && !matchedBlock.Contains(block))
                            {
                                matchedBlock.Add(block);
                            }
                        }
                    });

                    // OnMatchedBlock and scoring fire once per match. A block shared by two
                    // crossing matches is scored in both but queued once.
                    if (board.OnMatchedBlock != null)
                    {
                        board.OnMatchedBlock(blockList[i]);
                    }

                    board.CalculatePlayerActionScore(blockList[i].blocks);
                }
            }

            return matchedBlock;
        }
    }

    public class PuzzleDestroyState : PuzzleBaseState
    {
        public PuzzleDestroyState(PuzzleBoardState s, PuzzleBoard board) : base(s, board)
        {
        }

        /// <summary>
        /// Each queued block gets its Destroy call and an effect at its position, but it stays in
        /// its column until OnExit. After 0.5 s the FSM returns to WaitForStable.
        /// </summary>
        public override void OnEnter(IDictionary paramDic = null)
        {
            base.OnEnter(paramDic);
            for (int i = 0; i < board.popBlockList.Count; i++)
            {
                Block block = board.popBlockList[i];
                block.Destroy();

                GameObject effect = GameObject.Instantiate(board.destroyPrefab, block.Position, Quaternion.identity, Owner.transform);
                SpriteStudioUtil.Init(effect);
            }

            if (this.board.OnDestroyedBlock != null)
                this.board.OnDestroyedBlock(this.board.popBlockList);

            Invoke(0.5f, () =>
            {
                SendEvent(PuzzleBoardState.WaitForStable.ToString());
            });
        }

        public override void OnExit()
        {
            base.OnExit();
            // Removal here sets checkWaitCondition, so the following wait looks for new matches
            // among the blocks that fell.
            for (int i = 0; i < board.popBlockList.Count; i++)
            {
                Block block = board.popBlockList[i];
                board.RemoveBlockInternal(block);
                GameObject.Destroy(block.gameObject);
            }

            // The queue is cleared last, so Normal does not re-enter Destroy for the same blocks.
            board.popBlockList.Clear();
        }
    }
}
