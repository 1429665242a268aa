/*
 * Holds the 8-by-8 match-three board as per-cell descriptors with item type, effect and flags,
 * plus separate layers of block and lock objects, all indexed [y][x] with y = 0 as the top row.
 * GenerateGrid allocates the rows first. A fresh level then runs PrepareCells, GenerateItems and
 * GenerateBlocks, while a saved one runs RestoreItems, and GenerateBoosters can add booster
 * specials afterwards. During play, the counting and pattern methods find runs, the
 * GenerateSpecial* methods merge runs into effect items, and ConsumeAndDestroyItem clears cells
 * along with any block or lock. Busy counters and WorldVersion tell callers when animations have
 * settled and when the grid has changed.
 */
namespace Assets.Scripts.Model
{
    using System;
    using System.Collections.Generic;
    using GameModel;
    using Helper;
    using UnityEngine;
    using Math = System.Math;
    using Runtime;

    public class GridModel : IGridModel
    {
        /// <summary>
        /// Cell centres sit 3 units apart, so the eight columns span -10.5 to 10.5 (7 × 3 = 21) and
        /// the board is centred on the origin.
        /// </summary>
        public const float MinX = -10.5f;
        public const float MaxX = 10.5f;
        public const float MinY = -10.5f;
        public const float MaxY = 10.5f;
        public const float CellSize = 3;
        /// <summary>
        /// Rows and Cols are equal and Size mirrors Rows; some loops and bounds checks below use
        /// one bound where the other axis is meant, which relies on that equality.
        /// </summary>
        public const int Rows = 8;
        public const int Cols = 8;
        public const int Size = Rows;
        /// <summary>
        /// Incremented after changes to grid contents or flags, so code that stored an earlier
        /// value can tell whether the board must be examined again.
        /// </summary>
        public long WorldVersion;
        public bool ItemFallLocked;
        public bool ItemSwapLocked;
        /// <summary>
        /// When set, the next RemoveItemOnClick that passes its checks spends a Remove booster and
        /// then clears this flag.
        /// </summary>
        public bool ItemRemoveOnClick;
        public int SelectedX { get; private set; }
        public int SelectedY { get; private set; }
        /// <summary>
        /// Set by RestoreItems when a saved cell is empty.
        /// </summary>
        public bool RestoredFlag { get; set; }

        /// <summary>
        /// busyCount counts every outstanding OnBusy and OnItemBusy, and busyItemCount counts only
        /// the item ones. Each increment needs a matching OnReady or OnItemReady, or IsReady and
        /// AllItemsReady stay false.
        /// </summary>
        private int busyCount;
        private int busyItemCount;
        private readonly PlayGameContext context;
        /// <summary>
        /// Item descriptors, block objects and lock objects share [y][x] indexing. The outer arrays
        /// exist from construction, but each row array is only allocated by GenerateGrid.
        /// </summary>
        private readonly CellDescriptor[][] cells = new CellDescriptor[Rows][];
        /// <summary>
        /// Scratch space with one slot per cell, handed to Shuffle.Do.
        /// </summary>
        private readonly CellDescriptor[] buffer = new CellDescriptor[Rows * Cols];
        private readonly GameObject[][] blocks = new GameObject[Rows][];
        private readonly BlockItem[][] locks = new BlockItem[Rows][];

        public GridModel(PlayGameContext context)
        {
            this.context = context;
            // -1 in both coordinates means nothing is selected, and every selection lookup tests
            // for it.
            SelectedX = -1;
            SelectedY = -1;
        }

        /// <summary>
        /// Must run before any other grid method, since it allocates the row arrays that all of
        /// them index. Returns the model's own cells array, not a copy.
        /// </summary>
        public CellDescriptor[][] GenerateGrid()
        {
            for (var y = 0; y < Rows; y++)
            {
                cells[y] = new CellDescriptor[Cols];
                blocks[y] = new GameObject[Cols];
                locks[y] = new BlockItem[Cols];
                for (var x = 0; x < Cols; x++)
                {
                    cells[y][x] = new CellDescriptor();
                }
            }
            return cells;
        }

        /// <summary>
        /// The first loop resets every descriptor so that types left from an earlier board cannot
        /// count toward a run. The second loop then fills cells in row-major order with a type
        /// picked via Rnd.Range over context.ItemTypes, re-picking while CheckNeighbors reports
        /// three or more in a row through that cell.
        /// </summary>
        public void PrepareCells()
        {
            for (var y = 0; y < Rows; y++)
            {
                var row = cells[y];
                for (var x = 0; x < Cols; x++)
                {
                    row[x] = new CellDescriptor();
                }
            }

            var itemTypes = context.ItemTypes;
            for (var y = 0; y < Rows; y++)
            {
                var row = cells[y];
                for (var x = 0; x < Cols; x++)
                {
                    var index = Rnd.Range(0, itemTypes.Count);
                    var targetType = itemTypes[index];
                    row[x].CellType = targetType;
                    // Only types are set here; no item objects exist until GenerateItems.
                    while (CheckNeighbors(x, y, targetType, false, false))
                    {
                        index = Rnd.Range(0, itemTypes.Count);
                        targetType = itemTypes[index];
                        row[x].CellType = targetType;
                    }
                }
            }
        }

        /// <summary>
        /// Reads saved cells from a flat array at index y * Cols + x, so cell (3, 2) comes from
        /// index 19. The block and lock layers are rebuilt first. An item is then created unless
        /// the saved type is Empty, and any saved effect is reapplied without touching blocks.
        /// </summary>
        public void RestoreItems(GameData gameData)
        {
            for (var y = 0; y < Rows; y++)
            {
                for (var x = 0; x < Cols; x++)
                {
                    var serializedItem = gameData.Cells[y * Cols + x];
                    // Block is tested as its own bit and the lock-layer bits are tested separately
                    // below, so one cell can carry both a block and a lock or skull.
                    if ((serializedItem.BlockType & BlockType.Block) == BlockType.Block)
                    {
                        CreateBlock(x, y, BlockType.Block);
                    }
                    else
                    {
                        blocks[y][x] = null;
                    }

                    if ((serializedItem.BlockType & (BlockType.Lockable | BlockType.Magicable)) != BlockType.Nothing)
                    {
                        // Only the Lockable and Magicable bits are passed on, so any other bits in
                        // the saved value never reach CreateBlock.
                        CreateBlock(x, y, serializedItem.BlockType & (BlockType.Lockable | BlockType.Magicable));
                    }
                    else
                    {
                        locks[y][x] = null;
                    }

                    // An empty saved cell leaves its descriptor untouched and raises RestoredFlag
                    // instead of spawning an item.
                    if (serializedItem.CellType == CellType.Empty)
                    {
                        RestoredFlag = true;
                        continue;
                    }

                    CreateItem(serializedItem.CellType, x, y, 0.1f, true);
                    if (serializedItem.EffectType != EffectType.None)
                    {
                        GenerateSpecial(x, y, serializedItem.EffectType, false);
                    }
                }
            }
            WorldVersion++;
        }

        /// <summary>
        /// Spawns one item per cell from the types that PrepareCells wrote, then scatters the given
        /// effect counts, which may be null.
        /// </summary>
        public void GenerateItems(Dictionary<EffectType, int> effectCount)
        {
            for (var y = 0; y < Rows; y++)
            {
                var row = cells[y];
                for (var x = 0; x < Cols; x++)
                {
                    CreateItem(row[x].CellType, x, y, 0.1f, true);
                }
            }
            RestoreEffects(effectCount);
        }

        /// <summary>
        /// Missing block data at any level falls back to zero masks, so a level without blocks
        /// still runs. Each row is one byte in which bit (Cols - x - 1) marks column x. The highest
        /// bit, 128, is column 0 and bit value 1 is column 7, so a row byte of 129 marks columns 0
        /// and 7.
        /// </summary>
        public void GenerateBlocks()
        {
            var blockModel = context.LevelDescriptor.BlockModel ?? new BlockModel();
            var blockedCells = blockModel.BlockedCells ?? new byte[Rows];
            var lockCells = blockModel.LockCells ?? new byte[Rows];
            var skullCells = blockModel.SkullCells ?? new byte[Rows];

            for (var y = 0; y < Rows; y++)
            {
                for (var x = 0; x < Cols; x++)
                {
                    var targetIndex = (1 << (Cols - x - 1));
                    if ((blockedCells[y] & targetIndex) == targetIndex)
                    {
                        CreateBlock(x, y, BlockType.Block);
                    }
                    // A lock takes precedence over a skull in the same cell. A block is
                    // independent of both and can share a cell with either.
                    if ((lockCells[y] & targetIndex) == targetIndex)
                    {
                        CreateBlock(x, y, BlockType.Lockable);
                    }
                    else if ((skullCells[y] & targetIndex) == targetIndex)
                    {
                        CreateBlock(x, y, BlockType.Magicable);
                    }
                }
            }
        }

        /// <summary>
        /// A Block uses the block prefab and is kept in blocks. Every other type uses the lock
        /// prefab and is kept in locks as its BlockItem. The new object replaces whatever reference
        /// that slot held.
        /// </summary>
        private void CreateBlock(int x, int y, BlockType blockType)
        {
            var setup = MainModel.Instance.GetItemSetup();
            var newBlock = (GameObject)UnityEngine.Object.Instantiate(blockType == BlockType.Block ? setup.BlockPrefab : setup.LockPrefab);
            newBlock.transform.parent = context.MenuBinding.PlayFieldRoot.transform;
            // The small offset shifts the overlay slightly left and up from the cell centre.
            newBlock.transform.localPosition = GetPosition(x, y) + new Vector3(-0.05f, 0.05f);
            var blockItem = newBlock.GetComponent<BlockItem>();
            // The sprite and tint come from context.MapExtraItems keyed by the exact block type
            // passed in, so every type given to this method needs an entry there.
            var blockSprite = context.MapExtraItems[blockType];
            blockItem.SpriteFront.SetSprite(blockSprite.Sprite);
            blockItem.SpriteFront.color = blockSprite.Color;
            // SpriteBack is optional on the prefab and only gets the sprite when present.
            if (blockItem.SpriteBack)
            {
                blockItem.SpriteBack.SetSprite(blockSprite.Sprite);
            }
            blockItem.BlockType = blockType;
            if (blockType == BlockType.Block)
            {
                blocks[y][x] = newBlock;
            }
            else
            {
                locks[y][x] = blockItem;
            }
        }

        /// <summary>
        /// A booster qualifies when its effect is not None, the player has activated it and the
        /// player still holds at least one. For each qualifying booster, the effect goes on one
        /// random item cell that has no effect yet, and one booster is spent. Each qualifying
        /// booster type places at most one special per call.
        /// </summary>
        public void GenerateBoosters()
        {
            var boosters = context.Player.Boosters;
            var activatedBoosters = context.Player.ActivatedBoosters;

            foreach (var boosterType in BoosterTools.All)
            {
                var effect = BoosterTools.GetEffect(boosterType);
                if (effect == EffectType.None || !activatedBoosters[boosterType] || boosters[boosterType] <= 0)
                {
                    continue;
                }

                var generated = false;
                // Keeps drawing random cells until one holds an item without an effect; there is
                // no attempt limit.
                while (!generated)
                {
                    var y = Rnd.Range(0, Rows);
                    var x = Rnd.Range(0, Cols);
                    var cell = cells[y][x];
                    if (!cell.CellType.IsItem() || cell.EffectType != EffectType.None)
                    {
                        continue;
                    }

                    cells[y][x].EffectType = effect;
                    cell.ItemController.Effect = effect;
                    boosters[boosterType]--;
                    generated = true;
                }
            }
        }

        /// <summary>
        /// For each effect and count, places up to count specials on random item cells without an
        /// effect. Tries are capped at twice the count, so for a count of 3 at most 6 draws are
        /// made, and misses on taken or non-item cells can leave fewer than 3 placed.
        /// </summary>
        private void RestoreEffects(Dictionary<EffectType, int> effectCount)
        {
            if (effectCount == null)
            {
                return;
            }

            foreach (var itemCount in effectCount)
            {
                var generated = 0;
                var attempts = 0;
                while (generated < itemCount.Value && attempts < itemCount.Value * 2)
                {
                    var targetY = Rnd.Range(0, Rows);
                    var targetX = Rnd.Range(0, Cols);
                    if (cells[targetY][targetX].EffectType != EffectType.None || !cells[targetY][targetX].CellType.IsItem())
                    {
                        attempts++;
                        continue;
                    }

                    GenerateSpecial(targetX, targetY, itemCount.Key, false);
                    generated++;
                    attempts++;
                }
            }
        }

        /// <summary>
        /// Takes an item from the pool, starts it at the row -1 position just above the top row (y
        /// = 13.5) and gives it target coordinates (x, y). The new descriptor replaces whatever the
        /// cell held, and the item counts as busy until OnItemReady is called.
        /// </summary>
        public void CreateItem(CellType cellType, int x, int y, float respawnGlobalDelay, bool firstTime)
        {
            var cell = MainModel.Instance.ItemPool.Pop();
            cell.Object.transform.localPosition = GetPosition(x, -1);
            cell.Controller.CellType = cellType;
            var controller = cell.Controller;
            controller.X = x;
            controller.Y = y;
            controller.GridModel = this;
            controller.Context = context;
            controller.RespawnGlobalDelay = respawnGlobalDelay;
            cells[y][x] = new CellDescriptor
                          {
                              ItemController = controller,
                              CellType = cellType,
                              CellObject = cell.Object,
                              CellTransform = cell.Object.transform
                          };
            OnItemBusy();

            controller.Activate(context.MapSprites[cellType], firstTime);
        }

        /// <summary>
        /// Removes only a skull-type lock, with its effect; a plain lock or an empty slot is left
        /// alone.
        /// </summary>
        public void UnlockByMagic(int x, int y)
        {
            if (!locks[y][x] || locks[y][x].BlockType != BlockType.Magicable)
            {
                return;
            }

            context.SkullEffectPool.SafeActivate(context.MenuBinding.PlayFieldRoot, GetPosition(x, y));
            UnityEngine.Object.Destroy(locks[y][x].gameObject);
            locks[y][x] = null;
        }

        /// <summary>
        /// Empties the cell descriptor and returns the type it held; the item object itself is left
        /// to the caller, and the GenerateSpecial* methods call MoveAndDestroy on it first. The
        /// type's collected count rises only when CollectedItems already has that key. A block in
        /// the cell is always destroyed, a skull only when magic is true, and a lock only when
        /// magic is false.
        /// </summary>
        public CellType ConsumeAndDestroyItem(int x, int y, bool magic)
        {
            var targetType = cells[y][x].CellType;

            var collectedItems = context.Player.CurrentGame.CollectedItems;
            int itemCount;
            if (collectedItems.TryGetValue(targetType, out itemCount))
            {
                collectedItems[targetType] = itemCount + 1;
            }

            cells[y][x] = new CellDescriptor();
            if (blocks[y][x])
            {
                context.BlockEffectPool.SafeActivate(context.MenuBinding.PlayFieldRoot, GetPosition(x, y));
                UnityEngine.Object.Destroy(blocks[y][x]);
                blocks[y][x] = null;
            }

            var lockItem = locks[y][x];
            if (lockItem)
            {
                if ((lockItem.BlockType == BlockType.Magicable && magic) || (lockItem.BlockType == BlockType.Lockable && !magic))
                {
                    if (lockItem.BlockType == BlockType.Magicable)
                    {
                        context.SkullEffectPool.SafeActivate(context.MenuBinding.PlayFieldRoot, GetPosition(x, y));
                    }
                    else if (lockItem.BlockType == BlockType.Lockable)
                    {
                        context.LockEffectPool.SafeActivate(context.MenuBinding.PlayFieldRoot, GetPosition(x, y));
                    }

                    UnityEngine.Object.Destroy(lockItem.gameObject);
                    locks[y][x] = null;
                }
            }

            // Drops the selection only if it was this cell.
            Unselect(x, y);
            context.Player.CurrentGame.ItemsConsumed++;
            return targetType;
        }

        /// <summary>
        /// Only an item that is not yet flagged Destroy and is not a hyper gem can be removed.
        /// Removal also needs ItemRemoveOnClick armed and at least one Remove booster. The cell is
        /// only flagged Destroy here, and the removal mode turns off after one use.
        /// </summary>
        public void RemoveItemOnClick(int x, int y)
        {
            if (!cells[y][x].CellType.IsItem() || IsDestroyed(x, y) || !ItemRemoveOnClick
                || cells[y][x].EffectType == EffectType.HyberColorBlock)
            {
                return;
            }

            int itemCount;
            if (!context.Player.Boosters.TryGetValue(BoosterType.Remove, out itemCount) || itemCount <= 0)
            {
                return;
            }

            context.Player.Boosters[BoosterType.Remove] = itemCount - 1;
            cells[y][x].Flags |= CellFlags.Destroy;
            ItemRemoveOnClick = false;
            WorldVersion++;
        }

        /// <summary>
        /// Maps grid coordinates to local field positions with y growing downward: (0, 0) becomes
        /// (-10.5, 10.5) and (7, 7) becomes (10.5, -10.5). Off-board rows work too, so row -1 lies
        /// above the field and row Rows below it.
        /// </summary>
        public static Vector3 GetPosition(int x, int y)
        {
            return new Vector3(MinX + x * CellSize, MaxY - y * CellSize);
        }

        /// <summary>
        /// Inverse of GetPosition, rounding to the nearest cell: (-4.5, 1.5) gives ((-4.5 + 10.5) /
        /// 3, (10.5 - 1.5) / 3) = (2, 3). Results are not clamped, so points off the board give
        /// indices outside 0 to 7.
        /// </summary>
        public static Vector2 GetInversePosition(Vector3 position)
        {
            return new Vector3((float)Math.Round((position.x - MinX) / CellSize, MidpointRounding.AwayFromZero),
                (float)Math.Round((MaxY - position.y) / CellSize, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// True when the cell holds exactly this item type and passes whichever optional tests are
        /// on: not busy, not flagged Blocked, and not a hyper item. A non-item type never matches,
        /// even when the cell holds it.
        /// </summary>
        private bool MatchItem(int x, int y, CellType cellType, bool checkBusy, bool checkBlock, bool checkHyper)
        {
            return cellType.IsItem() &&
                   cells[y][x].CellType == cellType &&
                   (!checkBusy || !cells[y][x].ItemController.IsBusy) &&
                   (!checkBlock || (cells[y][x].Flags & CellFlags.Blocked) != CellFlags.Blocked) &&
                   (!checkHyper || cells[y][x].EffectType != EffectType.HyberColorBlock);
        }

        /// <summary>
        /// Walks from (x, y) in steps of direction until the edge or the first mismatch. Along the
        /// way it counts matches, tracks the smallest and largest x reached, records whether any
        /// cell carries an effect and notes the x of a cell flagged Swapped. The == -1 tests treat
        /// -1 as unset.
        /// </summary>
        private CountItemsResult CountAdjHorizontal(int direction, int x, int y, CellType cellType, bool checkBusy, bool checkBlock)
        {
            var result = new CountItemsResult(0);
            while (x >= 0 && x < Cols)
            {
                if (!MatchItem(x, y, cellType, checkBusy, checkBlock, true))
                {
                    return result;
                }
                var targetCell = cells[y][x];
                result.HasSpecial |= targetCell.EffectType != EffectType.None;
                result.Count++;
                if (result.MaxIndex < x || result.MaxIndex == -1)
                {
                    result.MaxIndex = x;
                }
                if (result.MinIndex > x || result.MinIndex == -1)
                {
                    result.MinIndex = x;
                }
                if ((targetCell.Flags & CellFlags.Swapped) == CellFlags.Swapped)
                {
                    // With several swapped cells, the last one reached wins.
                    result.SwapIndex = x;
                }
                x += direction;
            }
            return result;
        }

        /// <summary>
        /// Scans right from x including x, then left from x - 1, so the starting cell is counted
        /// once. With matches at x = 2 to 5 and a start at 3, the right scan counts 3 and the left
        /// scan 1, and the two-argument constructor joins the partial results.
        /// </summary>
        public CountItemsResult CountAdjHorizontal(int x, int y, CellType cellType, bool checkBusy, bool checkBlock)
        {
            if (!MatchItem(x, y, cellType, checkBusy, checkBlock, true))
            {
                return new CountItemsResult(0);
            }
            var sides = CountAdjHorizontal(1, x, y, cellType, checkBusy, checkBlock);
            var others = x > 0 ? CountAdjHorizontal(-1, x - 1, y, cellType, checkBusy, checkBlock) : new CountItemsResult(0);
            return new CountItemsResult(sides, others);
        }

        /// <summary>
        /// Same walk as the horizontal version but along y within column x, where y grows toward
        /// the bottom of the board.
        /// </summary>
        private CountItemsResult CountAdjVertical(int direction, int x, int y, CellType cellType, bool checkBusy, bool checkBlock)
        {
            var result = new CountItemsResult(0);
            while (y >= 0 && y < Rows)
            {
                if (!MatchItem(x, y, cellType, checkBusy, checkBlock, true))
                {
                    return result;
                }
                var targetCell = cells[y][x];
                result.HasSpecial |= targetCell.EffectType != EffectType.None;
                result.Count++;
                if (result.MaxIndex < y || result.MaxIndex == -1)
                {
                    result.MaxIndex = y;
                }
                if (result.MinIndex > y || result.MinIndex == -1)
                {
                    result.MinIndex = y;
                }
                if ((targetCell.Flags & CellFlags.Swapped) == CellFlags.Swapped)
                {
                    result.SwapIndex = y;
                }
                y += direction;
            }
            return result;
        }

        /// <summary>
        /// Scans down from y including y, then up from y - 1, joining both halves the same way as
        /// the horizontal count.
        /// </summary>
        public CountItemsResult CountAdjVertical(int x, int y, CellType cellType, bool checkBusy, bool checkBlock)
        {
            if (!MatchItem(x, y, cellType, checkBusy, checkBlock, true))
            {
                return new CountItemsResult(0);
            }
            var sides = CountAdjVertical(1, x, y, cellType, checkBusy, checkBlock);
            var others = y > 0 ? CountAdjVertical(-1, x, y - 1, cellType, checkBusy, checkBlock) : new CountItemsResult(0);
            return new CountItemsResult(sides, others);
        }

        /// <summary>
        /// Reports whether (x, y) sits in a horizontal or vertical run of at least three of
        /// cellType. The vertical count is skipped once the horizontal one succeeds.
        /// </summary>
        public bool CheckNeighbors(int x, int y, CellType cellType, bool checkBusy, bool checkBlock)
        {
            if (!cellType.IsItem() || !MatchItem(x, y, cellType, checkBusy, checkBlock, true))
            {
                return false;
            }

            var horizontal = CountAdjHorizontal(x, y, cellType, checkBusy, checkBlock);
            if (horizontal.Count >= 3)
            {
                return true;
            }

            var vertical = CountAdjVertical(x, y, cellType, checkBusy, checkBlock);
            return vertical.Count >= 3;
        }

        /// <summary>
        /// OnBusy and OnReady track non-item work in busyCount only.
        /// </summary>
        public void OnReady()
        {
            busyCount--;
        }

        public void OnBusy()
        {
            busyCount++;
        }

        /// <summary>
        /// Item work raises both counters. OnItemReady lowers both and also bumps WorldVersion, so
        /// a settled item signals a change.
        /// </summary>
        public void OnItemBusy()
        {
            busyCount++;
            busyItemCount++;
        }

        public void OnItemReady()
        {
            busyCount--;
            busyItemCount--;
            WorldVersion++;
        }

        /// <summary>
        /// Ready only when every busy call, item or not, has been balanced.
        /// </summary>
        public bool IsReady
        {
            get { return busyCount == 0; }
        }

        public bool AllItemsReady
        {
            get { return busyItemCount == 0; }
        }

        /// <summary>
        /// Selecting the currently hinted cell clears the hint.
        /// </summary>
        public void Select(int x, int y)
        {
            SelectedX = x;
            SelectedY = y;

            if (context.MovementDetector.HintX == x && context.MovementDetector.HintY == y)
            {
                context.MovementDetector.ResetHint();
            }
        }

        public void Unselect()
        {
            SelectedX = -1;
            SelectedY = -1;
        }

        public void Unselect(int x, int y)
        {
            if (SelectedX != x || SelectedY != y)
            {
                return;
            }

            SelectedX = -1;
            SelectedY = -1;
        }

        /// <summary>
        /// A drag must exceed 0.75 of a cell, 2.25 units, on an axis to pick a neighbour.
        /// Directions are tried right, left, down, up, so a drag of (2.5, -3) picks the right
        /// neighbour. Negative y means down the screen and therefore row y + 1. Short drags and
        /// drags off the edge get an empty descriptor.
        /// </summary>
        public CellDescriptor GetMoveTarget(int x, int y, Vector2 localDifference)
        {
            if (localDifference.x > CellSize * 0.75f && x < Cols - 1)
            {
                return cells[y][x + 1];
            }
            if (localDifference.x < -CellSize * 0.75f && x > 0)
            {
                return cells[y][x - 1];
            }
            if (localDifference.y < -CellSize * 0.75f && y < Rows - 1)
            {
                return cells[y + 1][x];
            }
            if (localDifference.y > CellSize * 0.75f && y > 0)
            {
                return cells[y - 1][x];
            }
            return new CellDescriptor();
        }

        /// <summary>
        /// Exchanges the two descriptors and the controllers' coordinates. A forward swap flags
        /// both cells Swapped, which run counting and pattern checks use to place a new special,
        /// and spends one move when the level has a swap limit. A backward swap clears both flags
        /// and refunds the move, so calling it again with forward false reverts a forward swap.
        /// </summary>
        public void SwapItems(ItemController first, ItemController second, bool forward)
        {
            var firstCell = cells[first.Y][first.X];
            var firstX = first.X;
            var firstY = first.Y;
            cells[first.Y][first.X] = cells[second.Y][second.X];
            first.X = second.X;
            first.Y = second.Y;
            cells[second.Y][second.X] = firstCell;
            second.X = firstX;
            second.Y = firstY;
            if (forward)
            {
                cells[first.Y][first.X].Flags |= CellFlags.Swapped;
                cells[second.Y][second.X].Flags |= CellFlags.Swapped;
                if (context.LevelSwapLimit > 0)
                {
                    context.Player.CurrentGame.SwapLimit--;
                }
            }
            else
            {
                cells[first.Y][first.X].Flags &= ~CellFlags.Swapped;
                cells[second.Y][second.X].Flags &= ~CellFlags.Swapped;
                if (context.LevelSwapLimit > 0)
                {
                    context.Player.CurrentGame.SwapLimit++;
                }
            }
        }

        /// <summary>
        /// Exchanges the item's descriptor with whatever is at (x, y) and moves the controller's
        /// coordinates there.
        /// </summary>
        public void MoveItem(ItemController item, int x, int y)
        {
            var firstCell = cells[item.Y][item.X];
            cells[item.Y][item.X] = cells[y][x];
            cells[y][x] = firstCell;
            item.X = x;
            item.Y = y;
            WorldVersion++;
        }

        /// <summary>
        /// Returns the selected cell only when (x, y) is directly left of, right of, above or below
        /// it. Diagonal or distant cells, and no selection, give an empty descriptor.
        /// </summary>
        public CellDescriptor GetSelectionIfNearby(int x, int y)
        {
            if (SelectedX == -1 || SelectedY == -1)
            {
                return new CellDescriptor();
            }

            if (((x == SelectedX + 1) || (x == SelectedX - 1)) && y == SelectedY
                || ((y == SelectedY + 1) || y == SelectedY - 1) && x == SelectedX)
            {
                return cells[SelectedY][SelectedX];
            }
            return new CellDescriptor();
        }

        public CellDescriptor GetSelection()
        {
            if (SelectedX == -1 || SelectedY == -1)
            {
                return new CellDescriptor();
            }
            return cells[SelectedY][SelectedX];
        }

        /// <summary>
        /// Clears the selection and destroys every block and lock object. Each item goes back
        /// through Deactivate, or its bare object is destroyed when it has no controller.
        /// </summary>
        public void Destroy()
        {
            SelectedX = -1;
            SelectedY = -1;
            for (var y = 0; y < Rows; y++)
            {
                for (var x = 0; x < Cols; x++)
                {
                    if (blocks[y][x])
                    {
                        UnityEngine.Object.Destroy(blocks[y][x]);
                    }
                    if (locks[y][x])
                    {
                        UnityEngine.Object.Destroy(locks[y][x].gameObject);
                    }

                    if (!cells[y][x].CellObject)
                    {
                        continue;
                    }

                    if (cells[y][x].ItemController)
                    {
                        cells[y][x].ItemController.Deactivate();
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(cells[y][x].CellObject);
                    }
                    cells[y][x] = new CellDescriptor();
                }
            }
        }

        /// <summary>
        /// Clears effectCount, then counts the effects on every occupied cell into it. Each item is
        /// sent toward the row just below the board, GetPosition(x, Rows), to be destroyed, and the
        /// cell is emptied. The counts can later be passed to GenerateItems so that a new board
        /// gets the same specials.
        /// </summary>
        public void RestartAndCountEffects(Dictionary<EffectType, int> effectCount)
        {
            effectCount.Clear();
            Unselect();
            for (var y = 0; y < Rows; y++)
            {
                for (var x = 0; x < Cols; x++)
                {
                    if (!cells[y][x].CellObject)
                    {
                        continue;
                    }

                    var effect = cells[y][x].EffectType;
                    if (effect != EffectType.None)
                    {
                        int count;
                        if (effectCount.TryGetValue(effect, out count))
                        {
                            effectCount[effect] = count + 1;
                        }
                        else
                        {
                            effectCount.Add(effect, 1);
                        }
                    }

                    var item = cells[y][x].ItemController;
                    if (item)
                    {
                        item.MoveAndDestroy(GetPosition(x, Rows), ItemController.FallVelocity);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(cells[y][x].CellObject);
                    }
                    cells[y][x] = new CellDescriptor();
                }
            }
        }

        /// <summary>
        /// pattern is a flat list of (dx, dy) offset pairs from (x, y). Every offset must land on
        /// the board on an idle, unblocked, non-hyper item of cellType with no effect, or the match
        /// fails at once. The last offset flagged Swapped becomes the spot for the new special.
        /// </summary>
        private PatternResult CheckPattern(int x, int y, CellType cellType, int[] pattern)
        {
            var swapX = -1;
            var swapY = -1;
            for (var i = 0; i < pattern.Length; )
            {
                var testX = x + pattern[i++];
                var testY = y + pattern[i++];
                if (testX < 0 || testX >= Rows || testY < 0 || testY >= Cols)
                {
                    return new PatternResult(false);
                }
                if (!MatchItem(testX, testY, cellType, true, true, true))
                {
                    return new PatternResult(false);
                }
                var currentCell = cells[testY][testX];
                if (currentCell.EffectType != EffectType.None)
                {
                    return new PatternResult(false);
                }

                if ((currentCell.Flags & CellFlags.Swapped) == CellFlags.Swapped)
                {
                    swapX = testX;
                    swapY = testY;
                }
            }
            return new PatternResult(true, pattern, swapX, swapY);
        }

        /// <summary>
        /// Tries every L shape before any T shape and returns the first that fits, so a cell that
        /// fits both gets the L result.
        /// </summary>
        public PatternResult CheckPatterns(int x, int y)
        {
            var cellType = cells[y][x].CellType;
            if (!cellType.IsItem())
            {
                return new PatternResult(false);
            }

            foreach (var pattern in Pattern.AllL)
            {
                var result = CheckPattern(x, y, cellType, pattern);
                if (result.Result)
                {
                    return result;
                }
            }

            foreach (var pattern in Pattern.AllT)
            {
                var result = CheckPattern(x, y, cellType, pattern);
                if (result.Result)
                {
                    return result;
                }
            }

            return new PatternResult(false);
        }

        /// <summary>
        /// Without a swapped cell in the match, picks a random offset pair; the index is rounded
        /// down to even, so with a 10-entry pattern a draw of 7 becomes 6 and uses entries 6 and 7.
        /// That cell becomes a square bomb, and every other cell in the pattern merges toward it
        /// and is consumed.
        /// </summary>
        public Vector3 GenerateSpecialPattern(int x, int y, PatternResult result)
        {
            var pattern = result.Pattern;
            if (result.SwapX == -1 || result.SwapY == -1)
            {
                var random = Rnd.Range(0, pattern.Length);
                random = random - (random % 2);
                result.SwapX = x + pattern[random];
                result.SwapY = y + pattern[random + 1];
            }

            var targetPosition = GetPosition(result.SwapX, result.SwapY);
            GenerateSpecial(result.SwapX, result.SwapY, EffectType.BombsSquare, true);

            for (var i = 0; i < pattern.Length; )
            {
                var testX = x + pattern[i++];
                var testY = y + pattern[i++];
                if (testX == result.SwapX && testY == result.SwapY)
                {
                    continue;
                }
                cells[testY][testX].ItemController.MoveAndDestroy(targetPosition, ItemController.MergeVelocity);
                ConsumeAndDestroyItem(testX, testY, false);
            }
            return targetPosition;
        }

        /// <summary>
        /// Places the new special at the index chosen by GenerateSwapIndex, then merges and
        /// consumes every other cell from MinIndex to MaxIndex in row y. Returns the position of
        /// the special.
        /// </summary>
        public Vector3 GenerateSpecialHorizontal(int y, CountItemsResult result)
        {
            var swapIndex = result.GenerateSwapIndex();
            // A run of five or more makes a hyper gem. Shorter runs choose between a line clear
            // and a row bomb with even odds.
            var effect = result.Count >= 5 ? EffectType.HyberColorBlock :
                Rnd.Value() >= 0.5f ? EffectType.Rows : EffectType.BombsRow;
            GenerateSpecial(swapIndex, y, effect, true);
            var targetPosition = GetPosition(swapIndex, y);
            // The cell that received the special is skipped, so its item is kept and never
            // consumed.
            for (var x = result.MinIndex; x <= result.MaxIndex; x++)
            {
                if (x == swapIndex)
                {
                    continue;
                }
                cells[y][x].ItemController.MoveAndDestroy(targetPosition, ItemController.MergeVelocity);
                ConsumeAndDestroyItem(x, y, false);
            }
            return targetPosition;
        }

        /// <summary>
        /// Column counterpart of the horizontal version: a run of five or more becomes a hyper gem,
        /// and shorter runs choose Columns or BombsRow with even odds.
        /// </summary>
        public Vector3 GenerateSpecialVertical(int x, CountItemsResult result)
        {
            var swapIndex = result.GenerateSwapIndex();
            var effect = result.Count >= 5 ? EffectType.HyberColorBlock :
                Rnd.Value() >= 0.5f ? EffectType.Columns : EffectType.BombsRow;
            GenerateSpecial(x, swapIndex, effect, true);
            var targetPosition = GetPosition(x, swapIndex);
            for (var y = result.MinIndex; y <= result.MaxIndex; y++)
            {
                if (y == swapIndex)
                {
                    continue;
                }
                cells[y][x].ItemController.MoveAndDestroy(targetPosition, ItemController.MergeVelocity);
                ConsumeAndDestroyItem(x, y, false);
            }
            return targetPosition;
        }

        /// <summary>
        /// Writes the effect to both the descriptor and its controller and clears all flags,
        /// including Swapped and Destroy. The edited descriptor is stored back into the grid.
        /// </summary>
        private void GenerateSpecial(int x, int y, EffectType effectType, bool destroyBlocks)
        {
            var cell = cells[y][x];
            cell.EffectType = effectType;
            cell.Flags = CellFlags.None;
            cell.ItemController.Effect = effectType;
            cells[y][x] = cell;

            var showTutorial = effectType == EffectType.Rows || effectType == EffectType.Columns ||
                               effectType == EffectType.BombsSquare || effectType == EffectType.HyberColorBlock ||
                               effectType == EffectType.BombsRow;
            // Only one tutorial can be pending at a time. The hyper gem gets its own tutorial and
            // every other listed effect the general one, and either is queued only if the player
            // has not completed it.
            if (showTutorial && context.ActivateTutorial == TutorialType.None)
            {
                var tutorial = effectType == EffectType.HyberColorBlock ? TutorialType.Hyper : TutorialType.Special;
                if (!context.Player.CompletedTutorials.ContainsKey(tutorial))
                {
                    context.ActivateTutorial = tutorial;
                }
            }

            // When destroyBlocks is set, a block in the cell is removed without a block effect;
            // locks are kept.
            if (!destroyBlocks || !blocks[y][x])
            {
                return;
            }

            UnityEngine.Object.Destroy(blocks[y][x]);
            blocks[y][x] = null;
        }

        /// <summary>
        /// The Blocked flag keeps the cell out of matches that test for it. The busy counters are
        /// raised and lowered with the flag, so each block call needs a matching unblock.
        /// </summary>
        public void BlockGem(int x, int y, bool block)
        {
            if (block)
            {
                cells[y][x].Flags |= CellFlags.Blocked;
                OnItemBusy();
            }
            else
            {
                cells[y][x].Flags &= ~CellFlags.Blocked;
                OnItemReady();
            }
        }

        /// <summary>
        /// A row is ready only when it has no empty cells and no busy items.
        /// </summary>
        public bool IsRowReady(int y)
        {
            for (var x = 0; x < Cols; x++)
            {
                var targetType = cells[y][x].CellType;
                if (targetType == CellType.Empty)
                {
                    return false;
                }
                if (targetType.IsItem() && cells[y][x].ItemController.IsBusy)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Like IsRowReady, but empty cells are skipped, so only busy items make it false.
        /// </summary>
        public bool IsRowFallReady(int y)
        {
            for (var x = 0; x < Cols; x++)
            {
                var targetType = cells[y][x].CellType;
                if (targetType == CellType.Empty)
                {
                    continue;
                }
                if (targetType.IsItem() && cells[y][x].ItemController.IsBusy)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walking from the top, empty cells are allowed only before the first filled one. A column
        /// with two empty top cells and idle items below is ready, but an empty cell under any
        /// filled cell makes it false, as does a busy item.
        /// </summary>
        public bool IsColReadyBottom(int x)
        {
            var empty = true;
            for (var y = 0; y < Rows; y++)
            {
                var targetType = cells[y][x].CellType;
                if (targetType == CellType.Empty)
                {
                    if (!empty)
                    {
                        return false;
                    }
                    continue;
                }
                empty = false;
                if (targetType.IsItem() && cells[y][x].ItemController.IsBusy)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Requires every cell in column x to be filled and idle.
        /// </summary>
        public bool IsColReady(int x)
        {
            for (var y = 0; y < Rows; y++)
            {
                var targetType = cells[y][x].CellType;
                if (targetType == CellType.Empty)
                {
                    return false;
                }
                if (targetType.IsItem() && cells[y][x].ItemController.IsBusy)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For each y, walks cells[x][y] as x runs 0 to 7, which goes down column y from the top.
        /// Returns true at the first empty cell found after a filled one.
        /// </summary>
        public bool CheckInternalHoles()
        {
            for (var y = 0; y < Rows; y++)
            {
                var isEmpty = true;
                for (var x = 0; x < Cols; x++)
                {
                    var targetType = cells[x][y].CellType;
                    if (targetType == CellType.Empty)
                    {
                        if (!isEmpty)
                        {
                            return true;
                        }
                        continue;
                    }
                    isEmpty = false;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the cell is above the bottom row and the cell below it is empty.
        /// </summary>
        public bool CanFallDown(int x, int y)
        {
            return y != Rows - 1 && cells[y + 1][x].CellType == CellType.Empty;
        }

        public bool IsDestroyed(int x, int y)
        {
            return (cells[y][x].Flags & CellFlags.Destroy) == CellFlags.Destroy;
        }

        public bool HasBlockedCells()
        {
            for (var y = 0; y < Rows; y++)
            {
                var row = blocks[y];
                var rowLocks = locks[y];
                for (var x = 0; x < Cols; x++)
                {
                    if (row[x] || rowLocks[x])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Out-of-range coordinates return false. Only a Lockable lock blocks a move, not a skull.
        /// </summary>
        public bool IsMoveLocked(int x, int y)
        {
            return x >= 0 && x < Cols && y >= 0 && y < Rows && locks[y][x] && locks[y][x].BlockType == BlockType.Lockable;
        }

        /// <summary>
        /// Fires only when the original item is a hyper gem, its partner is an ordinary item, and
        /// both are idle. Both are flagged Destroy, along with every other idle, non-hyper item of
        /// the partner's type, so swapping a hyper gem with a red item marks every idle red item.
        /// Otherwise it returns false with no changes.
        /// </summary>
        public bool CheckHyperColorEffect(ItemController originalItem, ItemController pairItem)
        {
            var originalCell = cells[originalItem.Y][originalItem.X];
            var pairCell = cells[pairItem.Y][pairItem.X];

            if (!originalCell.CellType.IsItem() || !pairCell.CellType.IsItem())
            {
                return false;
            }

            if (originalCell.EffectType != EffectType.HyberColorBlock || pairCell.EffectType == EffectType.HyberColorBlock)
            {
                return false;
            }
            if (!MatchItem(originalItem.X, originalItem.Y, originalCell.CellType, true, false, false) ||
                !MatchItem(pairItem.X, pairItem.Y, pairItem.CellType, true, false, false))
            {
                return false;
            }

            cells[originalItem.Y][originalItem.X].Flags |= CellFlags.Destroy;
            cells[pairItem.Y][pairItem.X].Flags |= CellFlags.Destroy;
            WorldVersion++;
            for (var y = 0; y < Rows; y++)
            {
                var row = cells[y];
                for (var x = 0; x < Cols; x++)
                {
                    if ((x == originalItem.X && y == originalItem.Y) || (x == pairItem.X && y == pairItem.Y))
                    {
                        continue;
                    }
                    // Cells already flagged are skipped, and hyper items of that type are left out
                    // by the last MatchItem test.
                    if (!MatchItem(x, y, pairCell.CellType, true, false, true) || ((row[x].Flags & CellFlags.Destroy) == CellFlags.Destroy))
                    {
                        continue;
                    }
                    row[x].Flags |= CellFlags.Destroy;
                }
            }


            return true;
        }

        /// <summary>
        /// Reorders the grid in place through Shuffle.Do, using buffer as scratch.
        /// </summary>
        public void Shuffle()
        {
            Assets.Scripts.Model.Shuffle.Do(cells, buffer);
        }

        /// <summary>
        /// Flags every item that carries an effect for destruction, first turning hyper gems into
        /// square bombs. Returns whether any cell was flagged, and bumps WorldVersion only in that
        /// case.
        /// </summary>
        public bool DestroyAllEffects()
        {
            var result = false;
            for (var y = 0; y < Cols; y++)
            {
                var row = cells[y];
                for (var x = 0; x < Rows; x++)
                {
                    if (!row[x].CellType.IsItem())
                    {
                        continue;
                    }

                    var effect = row[x].EffectType;
                    if (effect == EffectType.None)
                    {
                        continue;
                    }
                    if (effect == EffectType.HyberColorBlock)
                    {
                        row[x].EffectType = EffectType.BombsSquare;
                    }
                    row[x].Flags |= CellFlags.Destroy;
                    result = true;
                }
            }

            if (result)
            {
                WorldVersion++;
            }

            return result;
        }

        /// <summary>
        /// Packs a cell for saving. The block bit comes from the blocks layer and the lock's
        /// BlockType is OR'd in, so a cell with a block and a skull reports Block | Magicable.
        /// RestoreItems reads these same bits back.
        /// </summary>
        public SerializedCell this[int y, int x]
        {
            get
            {
                var cell = cells[y][x];
                var blockType = blocks[y][x] ? BlockType.Block : BlockType.Nothing;
                var rowLock = locks[y][x];
                blockType |= rowLock ? rowLock.BlockType : BlockType.Nothing;

                return new SerializedCell
                {
                    CellType = cell.CellType,
                    EffectType = cell.EffectType,
                    BlockType = blockType
                };
            }
        }

        public int Height { get { return Rows; } }
        public int Width { get { return Cols; } }

        /// <summary>
        /// Returns the pause time of the item below when that item is in a fall pause, and 0
        /// otherwise. For y of Rows - 2 or more it returns 0 without looking below.
        /// </summary>
        public float GetNextFallDelay(int x, int y)
        {
            if (y + 1 >= Rows - 1)
            {
                return 0.0f;
            }

            if (cells[y + 1][x].CellType.IsItem() && cells[y + 1][x].ItemController.IsFallPause)
            {
                return cells[y + 1][x].ItemController.FallPauseTime;
            }
            return 0.0f;
        }

        /// <summary>
        /// Blocks and locks are counted separately, so a cell with both a block and a lock adds 2.
        /// </summary>
        public int CountBlockStats()
        {
            var counter = 0;
            for (var y = 0; y < Rows; y++)
            {
                for (var x = 0; x < Cols; x++)
                {
                    if (blocks[y][x])
                    {
                        counter++;
                    }
                    if (locks[y][x])
                    {
                        counter++;
                    }
                }
            }
            return counter;
        }
    }
}
