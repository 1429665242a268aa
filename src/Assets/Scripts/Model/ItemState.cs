/*
 * Implements the per-gem state machine that ItemController delegates to. A gem starts in
 * ItemRespawnState, drops onto its cell and settles in ItemIdleState, which watches the grid's
 * world version and starts ItemFallState when space opens below. A press moves an idle gem to
 * ItemPressedState. Releasing onto a valid target, or pressing next to a selection, starts a
 * linked pair of ItemSwapState objects; the second of the pair to finish either keeps the swap or
 * sends both gems into ItemSwapReturnState. ItemMoveAndDestroyState and ItemRestorePositionState
 * are started from outside through ItemController. The fall, destroy and restore states call
 * GridModel.OnItemBusy when created and OnItemReady when done, and the respawn state also reports
 * OnItemReady when it lands.
 */
namespace Assets.Scripts.Model
{
    using Assets.Scripts.Runtime;
    using GameModel;
    using UnityEngine;

    /// <summary>
    /// Keeps a newly activated gem hidden and unclickable for a delay, then drops it onto its grid
    /// cell and hands it to the fall or idle state.
    /// </summary>
    class ItemRespawnState : IItemState
    {
        #region Fields

        /// <summary>
        /// Starts at RespawnGlobalDelay + (GridModel.Rows - Y) * 0.2 s; with Rows 8 and Y 6 that is
        /// the global delay plus 0.4 s, so rows with a larger Y appear first.
        /// </summary>
        private float respawnDelayTime;

        /// <summary>
        /// False while waiting out the delay, true while moving.
        /// </summary>
        private bool respawnStarted;

        private readonly Vector2 moveToLocation;

        private readonly Vector2 moveToDirection;

        private readonly Transform cachedTransform;

        private readonly bool firstTime;

        #endregion

        #region Constructor

        public ItemRespawnState(ItemController item, bool firstTime)
        {
            this.firstTime = firstTime;
            this.cachedTransform = item.transform;
            this.respawnDelayTime = item.RespawnGlobalDelay + (GridModel.Rows - item.Y) * ItemController.RespawnRowDelay;
            this.moveToLocation = GridModel.GetPosition(item.X, item.Y);
            // Direction from the gem's position at activation to its cell; the gem keeps this
            // direction all the way.
            this.moveToDirection = (this.moveToLocation - (Vector2)this.cachedTransform.localPosition).normalized;
            // Hidden and unclickable until the delay runs out; the collider comes back in
            // ItemIdleState's constructor.
            item.SpriteRenderer.enabled = false;
            item.collider2D.enabled = false;
        }

        #endregion

        #region IItemState members

        /// <summary>
        /// Marks the respawn so ItemController leaves the effect highlights alone in the meantime.
        /// </summary>
        public bool IsRespawn
        {
            get { return true; }
        }

        public bool IsBusy
        {
            get { return true; }
        }

        public bool IsFallPause
        {
            get { return false; }
        }

        public float FallPauseTime
        {
            get { return ItemController.FallPauseDuration; }
        }

        public void Update(float time, ItemController item)
        {
            if (!this.respawnStarted)
                this.RespawnStartUpdate(time, item);
            else
                this.RespawnFallUpdate(time, item);
        }

        public void OnPressed(bool pressed, ItemController item)
        {}

        public void OnDrag(ItemController item)
        {}

        #endregion

        #region Helpers

        /// <summary>
        /// Only makes the sprite visible when the delay ends; movement begins on the next frame.
        /// </summary>
        void RespawnStartUpdate(float delta, ItemController item)
        {
            this.respawnDelayTime -= delta;
            if (this.respawnDelayTime > 0)
                return;

            item.SpriteRenderer.enabled = true;
            this.respawnStarted = true;
        }

        void RespawnFallUpdate(float delta, ItemController item)
        {
            if (!item.MovementUpdate(delta, this.moveToLocation, this.moveToDirection, ItemController.FallVelocity))
                return;

            // Snaps again so the landing spot is exact before the grid checks below.
            this.cachedTransform.localPosition = this.moveToLocation;
            var gridModel = item.GridModel;

            // If the cell below is free the gem keeps falling, first waiting the grid's delay for
            // the next cell.
            if (gridModel.CanFallDown(item.X, item.Y))
            {
                gridModel.OnItemReady();
                item.SetState(new ItemFallState(item, gridModel.GetNextFallDelay(item.X, item.Y + 1)));
            }
            else
            {
                gridModel.OnItemReady();
                item.SetState(new ItemIdleState(item));

                // On a first-time fill the landing sound plays when the whole row is ready; later
                // refills check the column instead.
                if ((this.firstTime && gridModel.IsRowReady(item.Y)) || (!this.firstTime && gridModel.IsColReady(item.X)))
                    Sounds.PlaySound(item.Context.GameStyleSpecific.ItemFallSound);
            }            
        }

        #endregion
    }

    /// <summary>
    /// Resting state, the one that re-enables clicks and watches for an opening below.
    /// </summary>
    class ItemIdleState : IItemState
    {
        /// <summary>
        /// Last GridModel.WorldVersion seen; starts at 0, so the first check runs as soon as the
        /// grid version differs from 0.
        /// </summary>
        private long worldVersion;

        public ItemIdleState(ItemController item)
        {
            item.collider2D.enabled = true;
        }

        #region IItemState members

        public bool IsRespawn
        {
            get { return false; }
        }

        public bool IsBusy
        {
            get { return false; }
        }

        public bool IsFallPause
        {
            get { return false; }
        }

        public float FallPauseTime
        {
            get { return ItemController.FallPauseDuration; }
        }

        /// <summary>
        /// Skipped while falls are locked or this cell is destroyed; otherwise the fall is checked
        /// again only when WorldVersion has changed.
        /// </summary>
        public void Update(float time, ItemController item)
        {
            var gridModel = item.GridModel;
            if (gridModel.ItemFallLocked || gridModel.IsDestroyed(item.X, item.Y))
                return;

            if (this.worldVersion == gridModel.WorldVersion)
                return;

            this.worldVersion = gridModel.WorldVersion;
            if (!gridModel.CanFallDown(item.X, item.Y))
                return;

            // Drops any selection on this cell before the gem moves away.
            gridModel.Unselect(item.X, item.Y);
            var pause = gridModel.GetNextFallDelay(item.X, item.Y + 1);
            // A grid delay of zero or less falls back to FallPauseDuration: a grid delay of 0
            // gives 0.4 s, while 0.3 gives 0.3 s.
            item.SetState(new ItemFallState(item, pause > 0 ? pause : ItemController.FallPauseDuration));
        }

        /// <summary>
        /// Handles press-down only; ignored when there is no grid, the cell is destroyed, swaps are
        /// locked or this cell is move-locked.
        /// </summary>
        public void OnPressed(bool pressed, ItemController item)
        {
            var gridModel = item.GridModel;
            if (gridModel == null || !pressed || gridModel.IsDestroyed(item.X, item.Y) || gridModel.ItemSwapLocked  || gridModel.IsMoveLocked(item.X, item.Y))
                return;

            // In remove-on-click mode the press removes the item instead of selecting or swapping
            // it.
            if (gridModel.ItemRemoveOnClick)
            {
                gridModel.RemoveItemOnClick(item.X, item.Y);
                return;
            }

            // If a movable selection is adjacent, the press completes a swap at once; otherwise
            // the gem enters the pressed state, which is told whether this gem was already the
            // selected cell.
            var cell = gridModel.GetSelectionIfNearby(item.X, item.Y);

            var itemController = cell.ItemController;
            if (cell.CanMove && !gridModel.IsMoveLocked(itemController.X, itemController.Y))
                ItemPressedState.BeginSwap(item, cell, false);
            else if (gridModel.SelectedX == item.X && gridModel.SelectedY == item.Y)
                item.SetState(new ItemPressedState(item, true));
            else
                item.SetState(new ItemPressedState(item, false));            
        }

        public void OnDrag(ItemController item)
        {}

        #endregion
    }

    /// <summary>
    /// Follows the finger along one axis while pressed and, on release, either swaps with the cell
    /// the drag points to or snaps back.
    /// </summary>
    class ItemPressedState : IItemState
    {
        #region Fields

        /// <summary>
        /// World position at press time; drag offsets are added to it.
        /// </summary>
        private readonly Vector2 pressedGlobalPosition;

        /// <summary>
        /// Local position at press time, used both to snap back and to measure the drag passed to
        /// GetMoveTarget.
        /// </summary>
        private readonly Vector2 moveFromPosition;

        /// <summary>
        /// Touch point in world space at press time, the origin of every drag delta.
        /// </summary>
        private readonly Vector2 savedWorldPosition;

        private readonly bool wasSelected;

        private readonly Transform cachedTransform;

        #endregion

        #region Constructor

        public ItemPressedState(ItemController item, bool wasSelected)
        {            
            this.wasSelected = wasSelected;

            this.cachedTransform = item.transform;
            this.pressedGlobalPosition = this.cachedTransform.position;
            this.moveFromPosition = this.cachedTransform.localPosition;
            // Reads NGUI's current camera and touch, so this constructor only works inside a touch
            // event such as OnPress.
            this.savedWorldPosition = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
            
            // The pressed gem becomes the selection.
            item.GridModel.Select(item.X, item.Y);
        }

        #endregion

        #region IItemState members

        public bool IsRespawn
        {
            get { return false; }
        }

        public bool IsBusy
        {
            get { return false; }
        }

        public bool IsFallPause
        {
            get { return false; }
        }

        public float FallPauseTime
        {
            get { return ItemController.FallPauseDuration; }
        }

        public void Update(float time, ItemController item)
        {}

        /// <summary>
        /// Acts on release only; the gem's local offset from its start picks the target cell.
        /// </summary>
        public void OnPressed(bool pressed, ItemController item)
        {
            var gridModel = item.GridModel;
            if (pressed || gridModel.IsDestroyed(item.X, item.Y))
                return;

            var cell = gridModel.GetMoveTarget(item.X, item.Y, (Vector2)this.cachedTransform.localPosition - this.moveFromPosition);
            var itemController = cell.ItemController;

            // Any lock or an immovable target cancels the move: if this gem was already selected
            // before the press and still is, it is deselected, then the gem snaps back and idles.
            if (!cell.CanMove || gridModel.ItemSwapLocked || gridModel.IsMoveLocked(item.X, item.Y) || gridModel.IsMoveLocked(itemController.X, itemController.Y))
            {
                if (this.wasSelected && gridModel.SelectedX == item.X && gridModel.SelectedY == item.Y)
                    gridModel.Unselect();

                this.cachedTransform.localPosition = this.moveFromPosition;
                item.SetState(new ItemIdleState(item));
                return;
            }

            BeginSwap(item, cell, true);
        }

        /// <summary>
        /// Starts a swap between item and the cell's gem; originalGem tells which side started it.
        /// The two states point at each other so the one that finishes last can settle the swap,
        /// and the move sound plays once here.
        /// </summary>
        public static void BeginSwap(ItemController item, CellDescriptor cell, bool originalGem)
        {
            var itemController = cell.ItemController;

            var originalState = new ItemSwapState(item, itemController, originalGem);
            var pairState = new ItemSwapState(itemController, item, !originalGem);

            originalState.PairState = pairState;
            pairState.PairState = originalState;
            
            item.SetState(originalState);
            itemController.SetState(pairState);

            Sounds.PlaySound(item.Context.GameStyleSpecific.MoveForwardSound);
        }

        public void OnDrag(ItemController item)
        {
            var currentWorldPosition = (Vector2)UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
            var delta = currentWorldPosition - this.savedWorldPosition;

            // Keeps only the larger axis, and y on a tie; for example (0.4, 0.5) becomes (0, 0.5).
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                delta.y = 0;
            else
                delta.x = 0;

            this.cachedTransform.position = this.pressedGlobalPosition + delta;

            // Limit gem move inside 1 cell in both directions
            var localPosition = this.cachedTransform.localPosition;
            // With moveFromPosition.x = 5 the gem stays within x 2 to 8, narrowed further by the
            // grid's MinX and MaxX.
            localPosition.x = Mathf.Clamp(localPosition.x, Mathf.Max(this.moveFromPosition.x - 3, GridModel.MinX), Mathf.Min(this.moveFromPosition.x + 3, GridModel.MaxX));
            localPosition.y = Mathf.Clamp(localPosition.y, Mathf.Max(this.moveFromPosition.y - 3, GridModel.MinY), Mathf.Min(this.moveFromPosition.y + 3, GridModel.MaxY));
            this.cachedTransform.localPosition = localPosition;
        }

        #endregion
    }

    /// <summary>
    /// Moves one gem of a swap onto its partner's cell; the two states together decide whether the
    /// swap stands.
    /// </summary>
    class ItemSwapState : IItemState
    {
        #region Fields

        /// <summary>
        /// Partner state, set by BeginSwap right after construction; reading movementComplete
        /// through it is how each side learns the other has arrived.
        /// </summary>
        public ItemSwapState PairState;
        private readonly ItemController pair;
        private readonly Vector2 moveToLocation;
        private readonly Vector2 moveToDirection;
        /// <summary>
        /// True on the side that started the swap; whichever side finishes last uses it to tell the
        /// starting gem from the target.
        /// </summary>
        private readonly bool isOriginal;

        private bool movementComplete;

        #endregion

        #region Constructor

        public ItemSwapState(ItemController original, ItemController pair, bool isOriginal)
        {
            this.pair = pair;
            this.isOriginal = isOriginal;
            this.IsBusy = true;
            // The target is the partner's cell as it is at construction, before any grid swap.
            this.moveToLocation = GridModel.GetPosition(pair.X, pair.Y);
            this.moveToDirection = (this.moveToLocation - (Vector2) original.transform.localPosition).normalized;
            // Blocks this cell, drops the selection and disables clicks for the length of the
            // swap.
            original.GridModel.BlockGem(original.X, original.Y, true);
            original.GridModel.Unselect();
            original.collider2D.enabled = false;
        }

        #endregion

        #region IItemState members

        public bool IsRespawn
        {
            get { return false; }
        }

        public bool IsBusy
        {
            get; private set; 
        }

        public bool IsFallPause
        {
            get { return false; }
        }

        public float FallPauseTime
        {
            get { return ItemController.FallPauseDuration; }
        }

        public void Update(float time, ItemController item)
        {
            if (this.movementComplete)
                return;

            if (!item.MovementUpdate(time, this.moveToLocation, this.moveToDirection, ItemController.MoveVelocity))
                return;

            // The first side to arrive just waits; only the later one runs the code below.
            this.movementComplete = true;
            if (!this.PairState.movementComplete) 
                return;
            
            var originalItem  = this.isOriginal ?       item : this.pair;
            var pairItem      = this.isOriginal ? this.pair : item;

            this.IsBusy = false;
            this.PairState.IsBusy = false;

            var gridModel = originalItem.GridModel;
            // When the level has a swap limit and none is left, or swaps are locked, both gems
            // bounce back and only the starting gem plays the return sound.
            if ((item.Context.LevelSwapLimit > 0 && item.Context.Player.CurrentGame.SwapLimit <= 0) || gridModel.ItemSwapLocked)
            {
                originalItem.SetState(new ItemSwapReturnState(originalItem, true));
                pairItem.SetState(new ItemSwapReturnState(pairItem, false));
            }
            else
            {
                // If the hyper color check does not take the swap, both gems are checked for
                // matches after a grid swap; with no match on either side the grid swap is undone
                // and both gems return.
                if (!gridModel.CheckHyperColorEffect(originalItem, pairItem))
                {
                    gridModel.SwapItems(originalItem, pairItem, true); // Temporary swap items

                    var originalMatches = gridModel.CheckNeighbors(originalItem.X, originalItem.Y, originalItem.CellType, true, false);
                    var targetMatches   = gridModel.CheckNeighbors(pairItem.X, pairItem.Y, pairItem.CellType, true, false);

                    if (!originalMatches && !targetMatches)
                    {
                        gridModel.SwapItems(originalItem, pairItem, false);
                        originalItem.SetState(new ItemSwapReturnState(originalItem, true));
                        pairItem.SetState(new ItemSwapReturnState(pairItem, false));
                        return;
                    }
                }

                // An accepted swap unblocks both cells and idles both gems, which re-enables their
                // colliders.
                gridModel.BlockGem(originalItem.X, originalItem.Y, false);
                originalItem.SetState(new ItemIdleState(originalItem));

                gridModel.BlockGem(pairItem.X, pairItem.Y, false);
                pairItem.SetState(new ItemIdleState(pairItem));
            }
        }

        public void OnPressed(bool pressed, ItemController item)
        {}

        public void OnDrag(ItemController item)
        {}

        #endregion
    }

    /// <summary>
    /// Waits SwapPauseDuration, then moves a gem back to its cell and lets it idle.
    /// </summary>
    class ItemSwapReturnState : IItemState
    {
        #region Fields
        
        /// <summary>
        /// Set for only one gem of the pair, so the return sound plays once.
        /// </summary>
        private readonly bool playSound;

        private readonly Vector2 moveToLocation;

        private readonly Vector2 moveToDirection;

        private float pauseTime;

        #endregion

        #region Constructor

        public ItemSwapReturnState(ItemController original, bool playSound)
        {
            this.playSound = playSound;
            // Target and direction are fixed at creation; the gem does not move during the pause,
            // so the direction stays valid.
            this.moveToLocation = GridModel.GetPosition(original.X, original.Y);
            this.moveToDirection = (this.moveToLocation - (Vector2) original.transform.localPosition).normalized;
            this.pauseTime = ItemController.SwapPauseDuration;
        }

        #endregion

        #region IItemState members

        public bool IsRespawn
        {
            get { return false; }
        }

        public bool IsBusy
        {
            get { return true; }
        }

        public bool IsFallPause
        {
            get { return false; }
        }

        public float FallPauseTime
        {
            get { return ItemController.FallPauseDuration; }
        }

        public void Update(float time, ItemController item)
        {
            if (this.pauseTime > 0)
            {
                this.pauseTime -= time;
                // The sound fires on the frame the pause runs out; the move starts on the next
                // frame.
                if (this.pauseTime <= 0 && this.playSound)
                    Sounds.PlaySound(item.Context.GameStyleSpecific.MoveBackSound);
                return;
            }

            if (!item.MovementUpdate(time, this.moveToLocation, this.moveToDirection, ItemController.MoveVelocity))
                return;

            // Clears the block set by ItemSwapState.
            item.GridModel.BlockGem(item.X, item.Y, false);
            item.SetState(new ItemIdleState(item));
        }

        public void OnPressed(bool pressed, ItemController item)
        {}

        public void OnDrag(ItemController item)
        {}

        #endregion
    }

    /// <summary>
    /// Slides a gem to a point while fading it out, then returns it to the pool.
    /// </summary>
    public class ItemMoveAndDestroyState : IItemState
    {
        #region Fields

        private readonly Vector2 moveFromPosition;

        private readonly Vector2 moveToLocation;

        private readonly float velocity;

        private readonly Vector2 moveToDirection;

        private readonly Transform cachedTransform;

        #endregion

        #region Constructor

        public ItemMoveAndDestroyState(ItemController item, Vector2 moveToLocation, float velocity)
        {
            this.cachedTransform  = item.transform;
            this.moveFromPosition = this.cachedTransform.localPosition;
            this.moveToLocation   = moveToLocation;
            this.velocity         = velocity;
            this.moveToDirection  = (moveToLocation - this.moveFromPosition).normalized;
            // Reports the gem busy to the grid; the OnItemReady call on arrival balances it.
            item.GridModel.OnItemBusy();
            item.collider2D.enabled = false;
        }

        #endregion

        #region IItemState members

        public bool IsRespawn
        {
            get { return false; }
        }

        public bool IsBusy
        {
            get { return true; }
        }

        public bool IsFallPause
        {
            get { return false; }
        }

        public float FallPauseTime
        {
            get { return ItemController.FallPauseDuration; }
        }

        public void Update(float time, ItemController item)
        {
            if (!item.MovementUpdate(time, this.moveToLocation, this.moveToDirection, this.velocity))
            {
                // Alpha drops with progress: t = 1 - remaining / total, so with 4 units in total
                // and 1 left, t is 0.75 and alpha 0.25. This branch only runs while more than 0.1
                // units remain, since MovementUpdate snaps below that.
                var distance = Vector2.Distance(this.cachedTransform.localPosition, this.moveToLocation);

                item.Sprite.color = Color.Lerp(Color.white,
                    new Color(1f, 1f, 1f, 0f), 1f - distance / Vector2.Distance(this.moveFromPosition, this.moveToLocation));
                
                return;
            }

            // OnItemReady runs before Deactivate, which clears the state and pushes the gem into
            // the pool.
            item.GridModel.OnItemReady();
            item.Deactivate();
        }

        public void OnPressed(bool pressed, ItemController item)
        {}

        public void OnDrag(ItemController item)
        {}

        #endregion
    }

    /// <summary>
    /// Moves a gem to a given point at a given speed and then lets it idle, with the same busy and
    /// ready calls as the destroy state but no fade.
    /// </summary>
    public class ItemRestorePositionState : IItemState
    {
        #region Fields

        private readonly Vector2 moveFromPosition;

        private readonly Vector2 moveToLocation;

        private readonly float velocity;

        private readonly Vector2 moveToDirection;

        private readonly Transform cachedTransform;

        #endregion

        #region Constructor

        public ItemRestorePositionState(ItemController item, Vector2 moveToLocation, float velocity)
        {
            this.cachedTransform  = item.transform;
            this.moveFromPosition = this.cachedTransform.localPosition;
            this.moveToLocation   = moveToLocation;
            this.velocity         = velocity;
            this.moveToDirection  = (moveToLocation - this.moveFromPosition).normalized;
            item.GridModel.OnItemBusy();
            item.collider2D.enabled = false;
        }

        #endregion

        #region IItemState members

        public bool IsRespawn
        {
            get { return false; }
        }

        public bool IsBusy
        {
            get { return true; }
        }

        public bool IsFallPause
        {
            get { return false; }
        }

        public float FallPauseTime
        {
            get { return ItemController.FallPauseDuration; }
        }

        public void Update(float time, ItemController item)
        {
            if (!item.MovementUpdate(time, this.moveToLocation, this.moveToDirection, this.velocity))
                return;

            item.GridModel.OnItemReady();
            item.SetState(new ItemIdleState(item));
        }

        public void OnPressed(bool pressed, ItemController item)
        {}

        public void OnDrag(ItemController item)
        {}

        #endregion
    }

    /// <summary>
    /// Moves a gem down one cell at a time, with an optional pause before each step, until nothing
    /// below is free.
    /// </summary>
    class ItemFallState : IItemState
    {
        #region Fields

        private Vector2 moveToLocation;

        private Vector2 moveToDirection;

        /// <summary>
        /// Seconds still to wait before the next move, reported through IsFallPause and
        /// FallPauseTime.
        /// </summary>
        private float fallDelay;

        /// <summary>
        /// Short wait after landing, before the gem turns idle.
        /// </summary>
        private float postFallDelay;

        #endregion

        #region Constructor

        public ItemFallState(ItemController item, float pause)
        {
            this.fallDelay = pause;
            this.postFallDelay = ItemController.PostFallPauseDuration;

            // The grid is told of the move before any animation, and the target is then read from
            // the gem's X and Y.
            item.GridModel.MoveItem(item, item.X, item.Y + 1);

            this.moveToLocation = GridModel.GetPosition(item.X, item.Y);
            this.moveToDirection = (this.moveToLocation - (Vector2)item.transform.localPosition).normalized;
            // One OnItemBusy covers the whole fall across several cells; OnItemReady is called
            // once when the gem settles.
            item.GridModel.OnItemBusy();
            item.collider2D.enabled = false;
        }

        #endregion

        #region IItemState members

        public bool IsRespawn
        {
            get { return false; }
        }

        public bool IsBusy
        {
            get { return true; }
        }

        public bool IsFallPause
        {
            get { return this.fallDelay > 0; }
        }

        public float FallPauseTime
        {
            get { return this.fallDelay; }
        }

        public void Update(float time, ItemController item)
        {
            if (this.fallDelay > 0)
            {
                this.fallDelay -= time;
                return;
            }

            if (!item.MovementUpdate(time, this.moveToLocation, this.moveToDirection, ItemController.FallVelocity))
                return;

            var gridModel = item.GridModel;
            // Still free below: take the next cell, retarget and wait the grid's delay for it, all
            // without leaving this state.
            if (gridModel.CanFallDown(item.X, item.Y))
            {
                gridModel.MoveItem(item, item.X, item.Y + 1);

                this.moveToLocation = GridModel.GetPosition(item.X, item.Y);
                this.moveToDirection = (this.moveToLocation - (Vector2)item.transform.localPosition).normalized;
                this.fallDelay = gridModel.GetNextFallDelay(item.X, item.Y);
            }
            else
            {
                // During this wait MovementUpdate keeps returning true, because the gem already
                // sits on its target.
                if (this.postFallDelay > 0)
                {
                    this.postFallDelay -= time;
                    return;
                }

                gridModel.OnItemReady();
                item.SetState(new ItemIdleState(item));

                // The landing sound plays only when both the row and the column report ready.
                if (gridModel.IsRowFallReady(item.Y) && gridModel.IsColReadyBottom(item.X))
                    Sounds.PlaySound(item.Context.GameStyleSpecific.ItemFallSound);
            }
        }

        public void OnPressed(bool pressed, ItemController item)
        {}

        public void OnDrag(ItemController item)
        {}

        #endregion
    }
}
