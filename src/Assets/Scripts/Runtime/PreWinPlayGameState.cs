/*
 * Winding-down state after victory. It locks swapping, hides the hint, selection and pause button,
 * and shows the victory popup. Each frame it keeps the matching controller, move detector and
 * counters running until the grid settles and DestroyAllEffects returns false. It then waits 1.5 s
 * more before switching to WinPlayGameState.
 */
using Assets.Scripts.Model;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class PreWinPlayGameState : BasePlayGameState
    {
        private readonly PlayGameMenuBinding menuBinding;
        private float pauseTime;

        public PreWinPlayGameState(PlayGameMenuBinding menuBinding)
        {
            this.menuBinding = menuBinding;
        }

        protected override void DoInitialize()
        {
            context.GridModel.ItemSwapLocked = true;
            menuBinding.SpriteHint.SetActive(false);
            menuBinding.SpriteSelection.SetActive(false);
            menuBinding.ButtonPause.SetActive(false);
            context.MatchingController.DisablePause = true;
            callback.Labels.ShowMessage(menuBinding.PlayFieldRoot, Vector3.zero
                , MainModel.Instance.GetLocal("Victory Popup")
                , 1f, 3f, 2f
                , TextAnchor.MiddleCenter);
            pauseTime = 1.5f;
        }

        public override void Update(float deltaTime)
        {
            context.MatchingController.Update(deltaTime);
            context.MovementDetector.Update(deltaTime);
            context.UpdateSwapLimit(false);
            context.UpdateTimeProgress(false);
            context.UpdateResourceAmount(false);

            if (!context.GridModel.IsReady)
            {
                return;
            }

            // While this returns true, the state waits another frame before starting the pause
            // countdown.
            if (context.GridModel.DestroyAllEffects())
            {
                return;
            }

            if (pauseTime > 0)
            {
                pauseTime -= deltaTime;
                return;
            }

            callback.SetState(new WinPlayGameState(menuBinding));
        }
    }
}
