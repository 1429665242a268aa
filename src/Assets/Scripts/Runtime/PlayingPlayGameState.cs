/*
 * Main in-level state. Each frame it handles back and tutorials, refreshes the hint and selection
 * markers, and advances the matching controller and move detector. It then counts down the
 * autosave, score-report and level timers, and decides between win, loss and a board restart. It
 * also serves the three booster buttons. It hands over to the pause, tutorial, pre-win or pre-lose
 * state through callback.SetState, and Destroy unhooks the handlers DoInitialize set.
 */
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Assets.Scripts.Model;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class PlayingPlayGameState : BasePlayGameState
    {
        private readonly PlayGameMenuBinding menuBinding;
        /// <summary>
        /// Seconds until the next autosave; reset to 15 after each save.
        /// </summary>
        private float serializationTime;
        /// <summary>
        /// Seconds until the next score report, also on a 15 s cycle.
        /// </summary>
        private float scoresReportTime;
        /// <summary>
        /// Countdown between clock sounds; tickTackSelector picks Tick or Tack and flips after each
        /// one.
        /// </summary>
        private float tickTackPause;
        private bool tickTackSelector;
        /// <summary>
        /// Last hint and selection cells drawn, with -1 meaning none. Comparing with them lets the
        /// markers be moved and retweened only when the grid's values change.
        /// </summary>
        private int displaySelectedX;
        private int displaySelectedY;
        private int displayHintX;
        private int displayHintY;
        /// <summary>
        /// True while the remove booster waits for a cell click.
        /// </summary>
        private bool removeItemMode;
        /// <summary>
        /// Last visibility applied to the shuffle button: grid ready and level number 6 or above.
        /// </summary>
        private bool gridReady;
        /// <summary>
        /// True once no more checks are needed. That holds from the start on levels without
        /// resources or blocked cells, and otherwise after the continue message has been shown.
        /// </summary>
        private bool victoryConditions;
        private float victoryConditionsCheckTime;

        public PlayingPlayGameState(PlayGameMenuBinding menuBinding)
        {
            this.menuBinding = menuBinding;
        }

        protected override void DoInitialize()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            scoresReportTime = 15f;
            serializationTime = 15f;

            victoryConditionsCheckTime = 1f;

            displaySelectedX = -1;
            displaySelectedY = -1;

            displayHintX = -1;
            displayHintY = -1;

            tickTackPause = callback.Sounds.GetDelayBetween("Tick");

            victoryConditions = !context.LevelDescriptor.HasResources() && !context.LevelDescriptor.HasBlockedCells();

            // A timed level that starts with no time left has swapping locked at once.
            context.GridModel.ItemSwapLocked = context.LevelTimeLimit > 0 && context.Player.CurrentGame.TimeLimit <= 0;

            DisableRemoveMode();

            menuBinding.ButtonPause.SetActive(true);
            menuBinding.PanelGame.SetActive(true);
            menuBinding.PanelTutorial.SetActive(false);
            menuBinding.PlayFieldRoot.SetActive(true);
            context.MenuBinding.LabelSwapLimit.gameObject.SetActive(context.LevelSwapLimit > 0);
            if (menuBinding.Boosters)
            {
                // The shuffle booster appears only from level 6 and only when the grid is ready;
                // the assignment also caches that value in gridReady.
                menuBinding.Boosters.ButtonBoosterShuffle.SetActive(gridReady = context.GridModel.IsReady && !(context.LevelDescriptor.LevelNumber < 6));
                UIEventListener.Get(menuBinding.Boosters.ButtonBoosterMoves).onClick = OnBoosterMoves;
                UIEventListener.Get(menuBinding.Boosters.ButtonBoosterShuffle).onClick = OnBoosterShuffle;
                UIEventListener.Get(menuBinding.Boosters.ButtonBoosterRemove).onClick = OnBoosterRemove;
            }

            UIEventListener.Get(menuBinding.ButtonPause).onClick = OnPauseClick;
        }

        public override void Destroy()
        {
            UIEventListener.Get(menuBinding.ButtonPause).onClick = null;
            if (menuBinding.Boosters)
            {
                UIEventListener.Get(menuBinding.Boosters.ButtonBoosterMoves).onClick = null;
                UIEventListener.Get(menuBinding.Boosters.ButtonBoosterShuffle).onClick = null;
                UIEventListener.Get(menuBinding.Boosters.ButtonBoosterRemove).onClick = null;
            }
        }

        public override void Update(float deltaTime)
        {
            // The back key pauses, like the pause button.
            if (!ignoreEvents && callback.IsBackPressed)
            {
                callback.SetState(new PausePlayGameState(menuBinding));
                return;
            }

            // A tutorial that takes over ends this frame before any game logic runs.
            if (CheckTutorials())
            {
                return;
            }

            UpdateIndicators();
            context.MatchingController.Update(deltaTime);
            context.MovementDetector.Update(deltaTime);
            CheckSerialization(deltaTime);
            CheckScoresReport(deltaTime);
            UpdatePlayTime(deltaTime);
            UpdateVictoryConditions(deltaTime);
            context.UpdateSwapLimit(false);
            context.UpdateResourceAmount(false);
            // Runs last so it sees this frame's timer, swap and grid updates.
            CheckConditions();
        }

        private void CheckConditions()
        {
            // The first time the clock runs out, swapping is still unlocked, so the message shows
            // once and the progress bar is forced to update. Later frames only keep the lock.
            if (context.LevelTimeLimit > 0 && context.Player.CurrentGame.TimeLimit <= 0)
            {
                if (!context.GridModel.ItemSwapLocked)
                {
                    callback.Labels.ShowMessage(menuBinding.PlayFieldRoot, Vector3.zero
                        , MainModel.Instance.GetLocal("No More Time Message")
                        , 1f, 2.5f, 2f
                        , TextAnchor.MiddleCenter);
                    context.UpdateTimeProgress(true);
                }
                context.GridModel.ItemSwapLocked = true;
            }

            // Outcomes are judged only once the grid has settled.
            if (!context.GridModel.IsReady)
            {
                return;
            }

            // Victory is checked first, so a match that meets the goal wins even if time or swaps
            // have just run out. Time comes next, then swaps, and when no valid move remains the
            // board restarts.
            if (context.CheckVictory())
            {
                callback.SetState(new PreWinPlayGameState(menuBinding));
            }
            else if (context.Player.CurrentGame.TimeLimit <= 0 && context.LevelTimeLimit > 0)
            {
                Lose(MainModel.Instance.GetLocal("No More Time Info"));
                context.UpdateTimeProgress(true);
            }
            else if (context.Player.CurrentGame.SwapLimit <= 0 && context.LevelSwapLimit > 0)
            {
                callback.Labels.ShowMessage(menuBinding.PlayFieldRoot, Vector3.zero
                    , MainModel.Instance.GetLocal("No Moves Message Short")
                    , 1f, 2.5f, 2f
                    , TextAnchor.MiddleCenter);
                Lose(MainModel.Instance.GetLocal("No Moves Message"));
            }
            else if (!context.MovementDetector.HasMoves)
            {
                Restart();
            }
        }

        private bool CheckTutorials()
        {
            if (context.ActivateTutorial != TutorialType.Undefined)
            {
                // A tutorial already completed is dropped without showing. A type with no matching
                // binding is dropped too, so every path clears the pending value.
                if (context.Player.CompletedTutorials.ContainsKey(context.ActivateTutorial))
                {
                    context.ActivateTutorial = TutorialType.Undefined;
                }
                else
                {
                    foreach (TutorialBinding binding in menuBinding.Tutorials)
                    {
                        if (binding.TutorialType != context.ActivateTutorial)
                        {
                            continue;
                        }

                        context.ActivateTutorial = TutorialType.Undefined;
                        callback.SetState(new TutorialPlayGameState(menuBinding, binding));
                        return true;
                    }

                    context.ActivateTutorial = TutorialType.Undefined;
                }
            }
            return false;
        }

        private void OnPauseClick(GameObject a)
        {
            if (!ignoreEvents)
            {
                callback.SetState(new PausePlayGameState(menuBinding));
            }
        }

        private void CheckSerialization(float deltaTime)
        {
            serializationTime -= deltaTime;
            if (serializationTime > 0)
            {
                return;
            }

            // Overshoot is not carried over; with 16 ms frames a save lands about every 15 s.
            serializationTime = 15f;
            callback.SaveGame(false);
        }

        private void CheckScoresReport(float deltaTime)
        {
            scoresReportTime -= deltaTime;
            if (scoresReportTime > 0)
            {
                return;
            }

            callback.ReportScoreFromGame();
            scoresReportTime = 15f;
        }

        private void UpdateIndicators()
        {
            // update display hint
            if (displayHintX != context.MovementDetector.HintX || displayHintY != context.MovementDetector.HintY)
            {
                displayHintX = context.MovementDetector.HintX;
                displayHintY = context.MovementDetector.HintY;

                // The hint shows only when both coordinates are valid. It starts at 0.8 scale and
                // pulses to full size over one second.
                menuBinding.SpriteHint.SetActive(displayHintY != -1 && displayHintX != -1);
                if (displayHintX != -1 && displayHintY != -1)
                {
                    Transform hintT = menuBinding.SpriteHint.transform;
                    hintT.localPosition = GridModel.GetPosition(displayHintX, displayHintY);
                    hintT.localScale = new Vector3(0.8f, 0.8f, 1f);
                    TweenScale.Begin(menuBinding.SpriteHint, 1.0f, new Vector3(1.0f, 1.0f, 1.0f)).style = UITweener.Style.PingPong;
                }
            }

            // update display selection
            if (context.GridModel.SelectedX != displaySelectedX ||
                context.GridModel.SelectedY != displaySelectedY)
            {
                displaySelectedX = context.GridModel.SelectedX;
                displaySelectedY = context.GridModel.SelectedY;

                CellDescriptor selectedCell = context.GridModel.GetSelection();
                CellType selectedType = selectedCell.CellType;
                // Only item cells get the selection frame. It takes the hyper effect color on
                // hyper cells and otherwise the map color of the item type, and sits 0.04 left and
                // up from the cell.
                if (selectedType.IsItem())
                {
                    menuBinding.SpriteSelection.SetActive(displaySelectedX != -1 && displaySelectedY != -1);
                    menuBinding.SpriteSelection.GetComponent<tk2dSprite>().color = selectedCell.EffectType == EffectType.Hyper ? 
                        context.HyperEffectColor : context.MapColors[selectedType];
                    if (displaySelectedX != -1 && displaySelectedY != -1)
                    {
                        menuBinding.SpriteSelection.transform.localPosition = GridModel.GetPosition(
                            displaySelectedX, displaySelectedY) + new Vector3(-0.04f, 0.04f);
                    }
                }
                else
                {
                    menuBinding.SpriteSelection.SetActive(false);
                }
            }

            // When the grid model turns ItemRemoveOnClick off, remove mode ends here, which also
            // refreshes the booster counts.
            if (removeItemMode && !context.GridModel.ItemRemoveOnClick)
            {
                DisableRemoveMode();
            }

            // Re-applies the shuffle button's visibility whenever the grid's readiness differs
            // from the cached value.
            if (gridReady != context.GridModel.IsReady && menuBinding.Boosters)
            {
                menuBinding.Boosters.ButtonBoosterShuffle.SetActive(gridReady = context.GridModel.IsReady && !(context.LevelDescriptor.LevelNumber < 6));
            }
        }

        private void UpdateVictoryConditions(float deltaTime)
        {
            if (victoryConditions)
            {
                return;
            }

            victoryConditionsCheckTime -= deltaTime;
            if (victoryConditionsCheckTime > 0)
            {
                return;
            }

            // Once per second, while the level is not yet won, checks the context's
            // VictoryConditions. The first time it holds, the continue message appears and the
            // checks stop for this state.
            if (!context.CheckVictory() && context.VictoryConditions())
            {
                victoryConditions = true;
                callback.Labels.ShowMessage(menuBinding.PlayFieldRoot, Vector3.zero
                    , MainModel.Instance.GetLocal("Continue Game Message")
                    , 1f, 1.5f, 2f
                    , TextAnchor.MiddleCenter);
            }
            else
            {
                victoryConditionsCheckTime = 1f;
            }
        }

        private void UpdatePlayTime(float deltaTime)
        {
            // Total play time grows on every level, timed or not; the pause screen reads it for
            // the rate button.
            context.Player.PlayTimeSeconds += deltaTime;

            if (context.LevelTimeLimit <= 0)
            {
                return;
            }

            context.Player.CurrentGame.TimeLimit -= deltaTime;
            // Clamped at 0, so the time-out checks and the progress bar never see negative time.
            if (context.Player.CurrentGame.TimeLimit < 0)
            {
                context.Player.CurrentGame.TimeLimit = 0;
            }

            context.UpdateTimeProgress(false);

            // The clock sound starts once remaining time falls to nine tenths of the limit: with a
            // limit of 60 it begins at 54.
            if (context.Player.CurrentGame.TimeLimit > context.LevelTimeLimit * 9 / 10)
            {
                return;
            }

            if (tickTackPause > 0f)
            {
                tickTackPause -= deltaTime;
                return;
            }

            // The delay is reloaded from the Tick sound each time, so Tick and Tack alternate at
            // that spacing.
            tickTackPause = callback.Sounds.GetDelayBetween("Tick");
            Sounds.PlaySound(tickTackSelector ? "Tick" : "Tack");
            tickTackSelector = !tickTackSelector;
        }

        private void Lose(string reason)
        {
            // Saved before the handover, so the game is stored as it stood at the loss.
            callback.SaveGame(false);
            callback.SetState(new PreLosePlayGameState(menuBinding, reason));
        }

        private void Restart()
        {
            callback.Labels.ShowMessage(menuBinding.PlayFieldRoot, Vector3.zero
                , MainModel.Instance.GetLocal("Nothing To Match Message")
                , 1f, 2.5f, 2f
                , TextAnchor.MiddleCenter);
            // Rebuilds the board when no move is possible, passing the current game's EffectCount.
            // It then fills the board with new items, saves and redraws the markers at once.
            context.GridModel.RestartAndCountEffects(context.Player.CurrentGame.EffectCount);
            context.GenerateItems();
            callback.SaveGame(false);
            UpdateIndicators();
        }

        private void OnBoosterShuffle(GameObject a)
        {
            int count;
            PlayerModel player = context.Player;
            // Needs at least one shuffle booster and a settled grid; the count drops only after
            // the shuffle.
            if (!player.Boosters.TryGetValue(BoosterType.Shuffle, out count) || count <= 0 || !context.GridModel.IsReady)
            {
                return;
            }

            context.GridModel.Shuffle();
            player.Boosters[BoosterType.Shuffle] = count - 1;
            menuBinding.UpdateBoosterText(player, context.LevelDescriptor.LevelNumber, context.GridModel.IsReady);
        }

        private void OnBoosterRemove(GameObject a)
        {
            PlayerModel player = context.Player;
            // Works as a toggle. The first press enters remove mode if a remove booster is owned,
            // without spending it here, and the second press leaves it.
            if (!removeItemMode)
            {
                int count;
                if (!player.Boosters.TryGetValue(BoosterType.Remove, out count) || count <= 0)
                {
                    return;
                }

                removeItemMode = true;
                context.GridModel.ItemRemoveOnClick = true;
                // Clears any selection so none remains while remove mode is active.
                context.GridModel.Unselect();
                menuBinding.Boosters.TweenBoosterRemove.enabled = true;
            }
            else
            {
                DisableRemoveMode();
            }
        }

        private void DisableRemoveMode()
        {
            // Without a booster bar, remove mode can't be entered, so there is nothing to reset.
            if (!menuBinding.Boosters)
            {
                return;
            }

            removeItemMode = false;
            context.GridModel.ItemRemoveOnClick = false;
            menuBinding.Boosters.TweenBoosterRemove.enabled = false;
            menuBinding.Boosters.SpriteBoosterRemoveBackground.color = Color.white;
            menuBinding.UpdateBoosterText(context.Player, context.LevelDescriptor.LevelNumber, context.GridModel.IsReady);
        }

        private void OnBoosterMoves(GameObject a)
        {
            int count;
            PlayerModel player = context.Player;
            if (!player.Boosters.TryGetValue(BoosterType.Move, out count) || count <= 0)
            {
                return;
            }

            player.Boosters[BoosterType.Move] = count - 1;
            menuBinding.UpdateBoosterText(player, context.LevelDescriptor.LevelNumber, context.GridModel.IsReady);
            // Each moves booster adds 5 swaps to the current game's limit.
            player.CurrentGame.SwapLimit += 5;
        }
    }
}
