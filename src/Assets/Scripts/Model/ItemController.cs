/*
 * Drives one gem on the board as a pooled Unity component whose behaviour is delegated to a
 * swappable IItemState. Activate resets the visuals and starts a respawn state. Update passes each
 * frame's time to the current state, then brings the effect highlights in line with the Effect
 * field. NGUI press and drag messages go to the same state. States move the gem through
 * MovementUpdate and hand over control with SetState, while MoveAndDestroy and RestorePosition let
 * outside code start two scripted moves. Deactivate clears the state, hides the object and returns
 * it to the shared Pool, so Activate and Deactivate must alternate.
 */
namespace Assets.Scripts.Model
{
    using System;
    using Assets.Scripts.Helper;
    using Assets.Scripts.Runtime;
    using GameModel;
    using UnityEngine;

    public class ItemController : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Range in seconds from which the glitter countdown is drawn; randomBlinkEnd is the upper
        /// bound.
        /// </summary>
        private const float randomBlinkBegin = 5f;

        private const float randomBlinkEnd = 15f;

        /// <summary>
        /// Units per second; FallVelocity drives respawn and fall movement, MoveVelocity drives
        /// swaps and swap returns.
        /// </summary>
        public const float FallVelocity = 50f;

        public const float MoveVelocity = 20f;

        public const float MergeVelocity = 20f;

        /// <summary>
        /// Besides its name, MovementUpdate also uses this value as the distance at or below which
        /// a gem snaps onto its target.
        /// </summary>
        public const float FirstRespawnDuration = 0.1f;

        /// <summary>
        /// Extra respawn delay per row, multiplied by the gem's row distance from GridModel.Rows in
        /// ItemRespawnState.
        /// </summary>
        public const float RespawnRowDelay = 0.2f;

        /// <summary>
        /// Wait before a rejected swap starts moving back.
        /// </summary>
        public const float SwapPauseDuration = 0.2f;

        /// <summary>
        /// Default pause reported by states that are not falling, and the idle state's fallback
        /// when the grid gives no positive delay.
        /// </summary>
        public const float FallPauseDuration = 0.4f;

        /// <summary>
        /// Wait after a fall lands before the gem turns idle.
        /// </summary>
        public const float PostFallPauseDuration = 0.05f;

        #endregion

        #region Editor variables

        public tk2dSprite       Sprite;

        /// <summary>
        /// Disabled by ItemRespawnState until the gem's respawn delay ends.
        /// </summary>
        public MeshRenderer   SpriteRenderer;

        /// <summary>
        /// Overlay sprites shown per effect; all three are switched off on Activate and Deactivate.
        /// </summary>
        public tk2dSprite         HorizontalEffectHighlight;

        public tk2dSprite         VerticalEffectHighlight;

        public tk2dSprite         ExplosionEffectHighlight;

        #endregion

        #region Public variables

        [HideInInspector]
        public CellType CellType;

        /// <summary>
        /// Grid coordinates; falling moves the gem toward Y + 1.
        /// </summary>
        [HideInInspector]
        public int X;

        [HideInInspector]
        public int Y;

        /// <summary>
        /// Captured in Awake and restored on every Activate, undoing the fade applied by
        /// ItemMoveAndDestroyState.
        /// </summary>
        [HideInInspector]
        public Color OriginalColor;

        [HideInInspector]
        public GridModel GridModel;

        [HideInInspector]
        public PlayGameContext Context;

        /// <summary>
        /// Base delay added in front of the per-row respawn delay.
        /// </summary>
        [HideInInspector]
        public float RespawnGlobalDelay;

        /// <summary>
        /// Pool that Deactivate pushes this gem back into.
        /// </summary>
        [HideInInspector]
        public ArrayStack<ItemPair> Pool;

        /// <summary>
        /// Requested effect; Update shows it once it differs from displayedEffect and the gem is
        /// not respawning.
        /// </summary>
        [HideInInspector]
        public EffectType Effect;

        #endregion

        #region Fields

        /// <summary>
        /// Seconds left until the glitter timer is drawn again.
        /// </summary>
        private float randomBlinkTime;

        /// <summary>
        /// Current behaviour; null while deactivated, which makes Update return at once.
        /// </summary>
        private IItemState state;

        /// <summary>
        /// Guards Activate and Deactivate against being called twice in a row.
        /// </summary>
        private bool activated;

        /// <summary>
        /// Effect currently shown by the highlights, compared with Effect so the highlights change
        /// only when the effect changes.
        /// </summary>
        private EffectType displayedEffect;

        private Transform cachedTransform;

        #endregion

        #region Methods

        /// <summary>
        /// Runs once on creation, so OriginalColor is the prefab's color, not one left over from a
        /// fade.
        /// </summary>
        void Awake()
        {
            this.OriginalColor = this.Sprite.color;
            this.cachedTransform = this.transform;
        }

        /// <summary>
        /// Throws if called twice without Deactivate. The respawn state aims its fall from the
        /// current local position, so the caller places the gem before calling this; firstTime is
        /// passed on to choose which readiness check plays the landing sound.
        /// </summary>
        public void Activate(string spriteName, bool firstTime)
        {
            if (this.activated)
                throw new Exception("already activated");

            this.randomBlinkTime = UnityEngine.Random.Range(randomBlinkBegin, randomBlinkEnd);
            this.Sprite.color = this.OriginalColor;
            this.Sprite.SetSprite(spriteName);
            this.gameObject.SetActive(true);
            this.activated = true;
            this.Effect = this.displayedEffect = EffectType.None;
            this.VerticalEffectHighlight.gameObject.SetActive(false);
            this.HorizontalEffectHighlight.gameObject.SetActive(false);
            this.ExplosionEffectHighlight.gameObject.SetActive(false);
            
            this.state = new ItemRespawnState(this, firstTime);
        }

        /// <summary>
        /// Throws when not active. The state is cleared and the object hidden before the gem goes
        /// back into Pool.
        /// </summary>
        public void Deactivate()
        {
            if (!this.activated)
                throw new Exception("not activated");

            this.state = null;
            this.VerticalEffectHighlight.gameObject.SetActive(false);
            this.HorizontalEffectHighlight.gameObject.SetActive(false);
            this.ExplosionEffectHighlight.gameObject.SetActive(false);
            this.gameObject.SetActive(false);
            this.activated = false;
            this.Pool.Push(new ItemPair(this.gameObject, this));
        }

        void Update()
        {
            if (this.state == null)
                return;

            float delta = Time.deltaTime;
            // The state may call Deactivate or SetState here, so state is checked for null again
            // below.
            this.state.Update(delta, this);
            this.UpdateGlitter(delta);

            // Highlights stay unchanged during respawn; a pending Effect is applied on the first
            // frame after respawn ends, because displayedEffect still differs.
            if (this.displayedEffect == this.Effect || this.state == null || this.state.IsRespawn)
                return;

            this.displayedEffect = this.Effect;

            if (this.displayedEffect == EffectType.None)
            {
                this.VerticalEffectHighlight.gameObject.SetActive(false);
                this.HorizontalEffectHighlight.gameObject.SetActive(false);
                this.ExplosionEffectHighlight.gameObject.SetActive(false);
                return;
            }

            // MergedBoth turns on both the vertical and the horizontal highlight; each highlight
            // is set on its own, so switching effects also clears the ones no longer needed.
            if (this.displayedEffect == EffectType.MergedBoth || this.displayedEffect == EffectType.VerticalMerge)
            {
                this.VerticalEffectHighlight.SetSprite(this.Context.VerticalEffectSprite);
                this.VerticalEffectHighlight.gameObject.SetActive(true);
            }
            else
            {
                this.VerticalEffectHighlight.gameObject.SetActive(false);
            }

            if (this.displayedEffect == EffectType.MergedBoth || this.displayedEffect == EffectType.HorizontalMerge)
            {
                this.HorizontalEffectHighlight.SetSprite(this.Context.HorizontalEffectSprite);
                this.HorizontalEffectHighlight.gameObject.SetActive(true);
            }
            else
            {
                this.HorizontalEffectHighlight.gameObject.SetActive(false);
            }

            if (this.displayedEffect == EffectType.Explosion)
            {
                this.ExplosionEffectHighlight.SetSprite(this.Context.ExplosionEffectSprite);
                this.ExplosionEffectHighlight.gameObject.SetActive(true);
            }
            else
            {
                this.ExplosionEffectHighlight.gameObject.SetActive(false);                
            }

            // Hyper replaces the main sprite instead of showing a highlight; the three highlights
            // are already off because none of the checks above match it, and the next Activate
            // sets the sprite again.
            if (this.displayedEffect == EffectType.Hyper)
            {
                this.Sprite.SetSprite(this.Context.HyperEffectSprite);
                return;
            }
        }

        /// <summary>
        /// Counts the timer down and, once it reaches zero, draws a new interval of 5 to 15
        /// seconds.
        /// </summary>
        private void UpdateGlitter(float delta)
        {
            this.randomBlinkTime -= delta;
            if (this.randomBlinkTime > 0)
                return;

            this.randomBlinkTime = UnityEngine.Random.Range(randomBlinkBegin, randomBlinkEnd);
        }

        /// <summary>
        /// NGUI press message, passed to the current state's handler.
        /// </summary>
        void OnPress(bool pressed)
        {
            this.state.OnPressed(pressed, this);
        }

        /// <summary>
        /// NGUI drag message; the pressed state works out the drag amount itself from the touch
        /// position.
        /// </summary>
        void OnDrag(Vector2 delta)
        {
            this.state.OnDrag(this);
        }

        /// <summary>
        /// Steps the gem along a fixed direction and returns true once it sits on the target. The
        /// step is direction * delta * velocity: velocity 50 and delta 0.02 give a 1 unit step, so
        /// with 0.8 units left the gem snaps to the target. The direction is never recomputed, so
        /// callers pass the normalized vector captured when their state began.
        /// </summary>
        public bool MovementUpdate(float delta, Vector2 moveToLocation, Vector2 moveToDirection, float velocity)
        {
            var currentLocation = (Vector2)this.cachedTransform.localPosition;
            float distance      = Vector2.Distance(currentLocation, moveToLocation);
            Vector2 moveDelta   = moveToDirection * delta * velocity;
            // Snapping when within one step or 0.1 units keeps the gem from overshooting the
            // target.
            if (distance < moveDelta.magnitude || distance <= FirstRespawnDuration)
            {
                this.cachedTransform.localPosition = moveToLocation;
                return true;
            }

            this.cachedTransform.localPosition = this.cachedTransform.localPosition + (Vector3)moveDelta;
            return false;
        }

        /// <summary>
        /// Clears any effect and starts a fade-out move; throws if the current state is busy.
        /// </summary>
        public void MoveAndDestroy(Vector2 location, float velocity)
        {
            if (this.IsBusy)
                throw new Exception("MergeAndDestroy/IsBusy");

            this.Effect = EffectType.None;
            this.state = new ItemMoveAndDestroyState(this, location, velocity);
        }

        /// <summary>
        /// Moves the gem to location and then lets it idle; throws if busy.
        /// </summary>
        public void RestorePosition(Vector2 location, float velocity)
        {
            if (this.IsBusy)
                throw new Exception("RestorePosition/IsBusy");

            this.state = new ItemRestorePositionState(this, location, velocity);                
        }

        /// <summary>
        /// These three properties read the current state, so they are only valid on an active gem.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.state.IsBusy;
            }
        }

        public bool IsFallPause
        {
            get
            {
                return this.state.IsFallPause;
            }
        }

        public float FallPauseTime
        {
            get
            {
                return this.state.FallPauseTime;
            }
        }

        /// <summary>
        /// States call this to hand over control; null is rejected here, and only Deactivate sets
        /// the state to null.
        /// </summary>
        public void SetState(IItemState itemState)
        {
            if (itemState == null)
                throw new ArgumentNullException("itemState");

            this.state = itemState;
        }

        #endregion
    }
}
