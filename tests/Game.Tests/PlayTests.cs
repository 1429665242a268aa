/*
 * Drives the match-3 game end to end through TestGame, checking board rules, specials, boosters,
 * timers, scoring, saving, tutorials and sound. Each test starts a fresh game with its own data
 * folder, opens a level through menu clicks, and often lays a known board with Filler and Lay. It
 * then issues drag, tap, click and wait commands and checks board cells, grid counters, the player
 * model and the rendered screen text. The static helpers Cell, Context, Mark and Special read
 * whichever level is open, so they only work after OpenLevel.
 */
using System;
using System.Linq;
using Assets.Scripts.Model;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Every level open and the special tutorials already seen, so nothing stops the board.
        /// </summary>
        static TestGame StartPlayer(Action<PlayerModel> edit = null)
        {
            // The edit runs after the defaults below, so a caller can override any of them.
            // TestGame.Start saves the edited player before the host starts.
            return TestGame.Start(player =>
            {
                // LevelUnlocked counts from zero: winning level 1 leaves it at 1 with levels 1 and
                // 2 open. So 5 opens levels 1 to 6, the highest any test here opens.
                player.LevelUnlocked = 5;
                player.CompletedTutorials[TutorialType.Special] = true;
                player.CompletedTutorials[TutorialType.Hyper] = true;
                edit?.Invoke(player);
            });
        }

        /// <summary>
        /// Scans every cell of the open board through Cell, so it needs a level on screen.
        /// </summary>
        static int Count(CellType type)
        {
            int count = 0;
            for (int y = 0; y < GridModel.Rows; y++)
                for (int x = 0; x < GridModel.Cols; x++)
                    count += Cell(x, y).CellType == type ? 1 : 0;
            return count;
        }

        [Fact]
        public void NewBoardHasBlockersNoLineEnoughMovesBoostersAndLabels()
        {
            var game = StartPlayer();
            var screen = game.OpenLevel(6);

            // Takes the eight text lines after the "board" line. The indices follow 4·x + 4, so
            // the three checks read cells (0,0), (2,1) and (3,7).
            var rows = screen.Split('\n').SkipWhile(line => !line.StartsWith("board")).Skip(1).Take(8).ToArray();
            Assert.Equal('L', rows[0][4]);
            Assert.Equal('S', rows[1][4 * 2 + 4]);
            Assert.Equal('#', rows[7][4 * 3 + 4]);
            // Level 6 starts with seven blockers. The skull test later counts from this same 7.
            Assert.Equal(7, Context.GridModel.CountBlockStats());
            // With each cell's own type and both flags false, CheckNeighbors finds no ready-made
            // line anywhere on the new board.
            for (int y = 0; y < GridModel.Rows; y++)
                for (int x = 0; x < GridModel.Cols; x++)
                    Assert.False(Context.GridModel.CheckNeighbors(x, y, Cell(x, y).CellType, false, false));
            Assert.True(Context.MovementDetector.CountMoves(false) >= 9);
            // The 64 cells of the 8×8 board are walked as x = i % 8, y = i / 8. Exactly one gem
            // starts as a horizontal special.
            Assert.Equal(1, Enumerable.Range(0, 64).Count(i => Cell(i % 8, i / 8).EffectType == EffectType.Horizontal));
            Assert.Equal(2, game.Player.Boosters[BoosterType.HorizontalLine]);
            Assert.Contains("Label First Goal:  0/10", screen);
            Assert.Contains("Label Moves: Moves: 37 ~~~", screen);
        }

        [Fact]
        public void SwapsMatchByDragOrTwoTapsAndSlideBackWithoutAMatch()
        {
            var game = StartPlayer();
            game.OpenLevel(1);
            game.Settle();

            // FindSwap(false) gives "drag x y dir", so the split parts 1 and 2 are the dragged
            // gem's coordinates.
            var noMatch = FindSwap(false).Split(' ');
            var before = Cell(int.Parse(noMatch[1]), int.Parse(noMatch[2])).ItemController;
            game.Do(string.Join(" ", noMatch));
            game.Settle();
            // The same controller is back in its cell after sliding back, and level 1's 25 moves
            // are untouched.
            Assert.Same(before, Cell(int.Parse(noMatch[1]), int.Parse(noMatch[2])).ItemController);
            Assert.Equal(25, game.Player.CurrentGame.SwapLimit);

            // A matching swap spends one move, taking 25 down to 24.
            game.Do(FindSwap());
            game.Settle();
            Assert.Equal(24, game.Player.CurrentGame.SwapLimit);
            Assert.True(game.Player.CurrentGame.Score >= 100);
            Assert.True(game.Player.CurrentGame.Coins >= 1);
            // Counts controllers whose cell links back to them. 64, one per cell, means the refill
            // left every cell with a consistent gem.
            Assert.Equal(64, UnityEngine.Object.FindObjectsOfType<ItemController>().Count(item => Cell(item.X, item.Y).ItemController == item));

            var swap = FindSwap().Split(' ');
            int x = int.Parse(swap[1]), y = int.Parse(swap[2]);
            // The first tap only selects, which the screen reports as "selection: x y".
            game.Do("tap " + x + " " + y);
            Assert.Contains("selection: " + x + " " + y, game.Screen);
            // The second tap goes on the neighbour in the swap's direction: x + 1 for right, y + 1
            // for down.
            game.Do(swap[3] == "right" ? "tap " + (x + 1) + " " + y : "tap " + x + " " + (y + 1));
            game.Settle();
            Assert.Equal(23, game.Player.CurrentGame.SwapLimit);
        }

        [Fact]
        public void ALockedGemDoesNotMoveAndOpensOnANormalClear()
        {
            var game = StartPlayer();
            game.OpenLevel(5);
            // Level 5 has a lock on (0,2), the cell IsMoveLocked is checked on below. Dragging it
            // right must leave the red gem where it is and all four blockers in place.
            game.Lay(Filler((0, 2, 'R'), (0, 3, 'R'), (1, 4, 'R')));
            game.Do("drag 0 2 right");
            game.Settle();
            Assert.Equal(CellType.Red, Cell(0, 2).CellType);
            Assert.Equal(4, Context.GridModel.CountBlockStats());

            // Moving the red gem from (1,4) to (0,4) makes the column (0,2)–(0,4). This ordinary
            // clear opens the lock, taking blockers from 4 to 3.
            game.Do("drag 1 4 left");
            game.Settle();
            Assert.Equal(3, Context.GridModel.CountBlockStats());
            Assert.False(Context.GridModel.IsMoveLocked(0, 2));
        }

        [Fact]
        public void LinesOfFourAndFiveAndLOrTShapesMakeSpecials()
        {
            var game = StartPlayer();
            // Red lines do not count towards this level's goals, so it is not won midway.
            game.OpenLevel(2);
            // Dismisses the tutorial panel so the drags reach the board.
            game.Do("click Button Tutorial Ok");
            // Each case holds the rows, the drag, the cell (x, y) the moved gem lands on, and the
            // effects accepted there. The first drops a red gem into row 3 beside (0,3), (1,3) and
            // (3,3), making four in a row, which may give Horizontal or Crosshair. The next two
            // make five in a line, giving Hyper. The last two join a row and a column at the moved
            // gem, an L and a T, giving Grouping.
            var cases = new[]
            {
                (Filler((0, 3, 'R'), (1, 3, 'R'), (3, 3, 'R'), (2, 2, 'R')), "drag 2 2 down", 2, 3, new[] { EffectType.Horizontal, EffectType.Crosshair }),
                (Filler((0, 3, 'R'), (1, 3, 'R'), (3, 3, 'R'), (4, 3, 'R'), (2, 2, 'R')), "drag 2 2 down", 2, 3, new[] { EffectType.Hyper }),
                (Filler((3, 1, 'R'), (3, 2, 'R'), (3, 4, 'R'), (3, 5, 'R'), (2, 3, 'R')), "drag 2 3 right", 3, 3, new[] { EffectType.Hyper }),
                (Filler((1, 3, 'R'), (2, 3, 'R'), (0, 4, 'R'), (0, 5, 'R'), (0, 2, 'R')), "drag 0 2 down", 0, 3, new[] { EffectType.Grouping }),
                (Filler((1, 3, 'R'), (3, 3, 'R'), (2, 4, 'R'), (2, 5, 'R'), (2, 2, 'R')), "drag 2 2 down", 2, 3, new[] { EffectType.Grouping })
            };
            foreach (var (rows, swap, x, y, effects) in cases)
            {
                // Lay settles first, so the previous case's chain is over before the board is
                // replaced.
                game.Lay(rows);
                // No Settle after the drag, so the special is looked for before later matches can
                // clear it.
                game.Do(swap);
                // The new special may have fallen down its column since.
                Assert.Contains(Enumerable.Range(y, GridModel.Rows - y), row => effects.Contains(Cell(x, row).EffectType));
            }
        }

        [Fact]
        public void ClearedSpecialsSweepTheirRowColumnBothOrSquare()
        {
            var game = StartPlayer();
            game.OpenLevel(1);
            // Swept counts leave out the special's own cell on the 8×8 board. A row or a column
            // gives 8 − 1 = 7, both give 7 + 7 = 14, and the 3×3 square gives 9 − 1 = 8.
            var cases = new[]
            {
                (EffectType.Horizontal, 7),
                (EffectType.Vertical, 7),
                (EffectType.Crosshair, 14),
                (EffectType.Grouping, 8)
            };
            foreach (var (effect, swept) in cases)
            {
                game.Lay(Filler(), (3, 3, effect));
                // Mark flags the special for destruction and bumps WorldVersion so the grid
                // notices.
                Mark(3, 3);
                // A single frame lets the effect flag its targets before anything is cleared or
                // refilled.
                game.Session.Run(Host.Session.FrameTime);
                int marked = 0;
                for (int y = 0; y < GridModel.Rows; y++)
                    for (int x = 0; x < GridModel.Cols; x++)
                    {
                        // A row sweep covers Horizontal and Crosshair, a column sweep covers
                        // Vertical and Crosshair, and only Grouping covers the square.
                        var inRow = y == 3 && effect != EffectType.Vertical && effect != EffectType.Grouping;
                        var inColumn = x == 3 && effect != EffectType.Horizontal && effect != EffectType.Grouping;
                        var inSquare = Math.Abs(x - 3) <= 1 && Math.Abs(y - 3) <= 1 && effect == EffectType.Grouping;
                        var flagged = (Cell(x, y).Flags & CellFlags.DestroyedByEffect) != 0;
                        // The centre carries Destroy from Mark, not DestroyedByEffect, so it is
                        // expected unflagged.
                        Assert.Equal((inRow || inColumn || inSquare) && !(x == 3 && y == 3), flagged);
                        marked += flagged ? 1 : 0;
                    }
                Assert.Equal(swept, marked);
                game.Settle();
            }
        }

        [Fact]
        public void SwappingAHyperGemClearsEveryGemOfThatColour()
        {
            var game = StartPlayer();
            game.OpenLevel(1);
            // Filler's base colours hold no red, so the reds are the three given here plus the
            // three of the spare move: reds is 6. The hyper sits at (3,3), and the drag swaps it
            // with the red at (4,3).
            game.Lay(Filler((4, 3, 'R'), (0, 0, 'R'), (1, 5, 'R')), (3, 3, EffectType.Hyper));
            var reds = Count(CellType.Red);
            game.Do("drag 3 3 right");
            game.Settle();
            // The check is at least, not equal, because refills can bring new reds that are also
            // cleared.
            Assert.True(game.Player.CurrentGame.CollectedItems[CellType.Red] >= reds);
        }

        [Fact]
        public void BlocksGoWithTheirGemAndSkullsOpenOnlyOnASweep()
        {
            var game = StartPlayer();
            game.OpenLevel(4);
            // A line of three in row 3, made by dropping the red at (4,2) to (4,3).
            game.Lay(Filler((2, 3, 'R'), (3, 3, 'R'), (4, 2, 'R')));
            game.Do("drag 4 2 down");
            game.Settle();
            Assert.Equal(5, Context.GridModel.CountBlockStats());

            // Back opens the pause panel and Quit leaves to the main menu, where OpenLevel can
            // click Play again.
            game.Do("back");
            game.Do("click Button Quit");
            game.OpenLevel(6);
            // The line lands in row 1, by the skulls of level 6, and the count stays at its
            // starting 7.
            game.Lay(Filler((2, 1, 'R'), (3, 1, 'R'), (4, 0, 'R')));
            game.Do("drag 4 0 down");
            game.Settle();
            Assert.Equal(7, Context.GridModel.CountBlockStats());

            // A horizontal special marked at (0,1) sweeps row 1, and the count falls from 7 to 5.
            game.Lay(Filler(), (0, 1, EffectType.Horizontal));
            Mark(0, 1);
            game.Settle();
            Assert.Equal(5, Context.GridModel.CountBlockStats());
        }
            [Fact]
        public void HintShowsAfterTenStillSecondsAndSelectingItClearsIt()
        {
            var game = StartPlayer();
            game.OpenLevel(1);
            // Twelve seconds with no input is past the ten the hint waits for.
            var screen = game.Do("wait 12");
            // The text after "hint: " up to the line end is either "x y" or "none".
            var hint = screen.Substring(screen.IndexOf("hint: ", StringComparison.Ordinal) + 6).Split('\n')[0];
            Assert.NotEqual("none", hint);
            Assert.True(Cell(int.Parse(hint.Split(' ')[0]), int.Parse(hint.Split(' ')[1])).CanMove);

            // Tapping the hinted gem selects it, and the same screen line then shows the hint
            // gone.
            Assert.Contains("selection: " + hint + "  hint: none", game.Do("tap " + hint));
        }

        [Fact]
        public void NoMovesLeftRebuildsTheBoardWithItsSpecials()
        {
            var game = StartPlayer();
            game.OpenLevel(1);
            // Without the spare move the filler has no swap at all, which forces the shuffle. The
            // vertical special is there to see if it survives.
            game.Lay(Filler(false), (2, 2, EffectType.Vertical));
            Assert.Contains("message: Nothing to match! Shuffling...", game.Do("show"));
            game.Settle();
            // The rebuilt board still holds exactly one vertical special.
            Assert.Equal(1, Enumerable.Range(0, 64).Count(i => Cell(i % 8, i / 8).EffectType == EffectType.Vertical));
            Assert.True(Context.MovementDetector.CountMoves(false) >= 9);
        }

        [Fact]
        public void BoostersAddMovesShuffleAndRemoveEachSpendingOne()
        {
            var game = StartPlayer();
            // Level 1 shows no booster buttons.
            Assert.DoesNotContain("Button Booster", game.OpenLevel(1));
            game.Do("back");
            game.Do("click Button Quit");
            var screen = game.OpenLevel(6);
            game.Settle();
            Assert.Contains("Button Booster Moves, Button Booster Shuffle, Button Booster Remove", game.Do("show"));
            // The screen from opening the level shows three move boosters.
            Assert.Contains("Label Booster Moves: +5 Moves / x3", screen);

            // One use leaves two and adds five moves to level 6's 37, giving 42.
            Assert.Contains("Label Booster Moves: +5 Moves / x2", game.Do("click Button Booster Moves"));
            Assert.Equal(42, game.Player.CurrentGame.SwapLimit);

            game.Settle();
            var before = Enumerable.Range(0, 64).Select(i => Cell(i % 8, i / 8).CellType).ToArray();
            // OnClick is sent straight to the button, and the board is read right after with no
            // frame run in between.
            TestGame.Find("Button Booster Shuffle").SendMessage("OnClick");
            var after = Enumerable.Range(0, 64).Select(i => Cell(i % 8, i / 8).CellType).ToArray();
            // Changed order but the same multiset of colours: the shuffle only rearranges gems.
            Assert.NotEqual(before, after);
            Assert.Equal(before.OrderBy(t => t), after.OrderBy(t => t));
            Assert.Equal(2, game.Player.Boosters[BoosterType.Shuffle]);

            game.Settle();
            var consumed = game.Player.CurrentGame.ItemsConsumed;
            game.Do("click Button Booster Remove");
            // With Remove active, tapping (7,3) removes that gem, which raises ItemsConsumed.
            game.Do("tap 7 3");
            Assert.True(game.Player.CurrentGame.ItemsConsumed > consumed);
            Assert.Equal(2, game.Player.Boosters[BoosterType.Remove]);

            // With no move boosters left, the click must not add moves, so 42 stays.
            game.Player.Boosters[BoosterType.Move] = 0;
            game.Do("click Button Booster Moves");
            Assert.Equal(42, game.Player.CurrentGame.SwapLimit);
        }

        [Fact]
        public void TimedLevelCountsDownTicksAndLosesWhenTimeRunsOut()
        {
            var game = StartPlayer();
            // Level 3 is timed, with a 60-second limit.
            game.OpenLevel(3);
            game.Do("click Button Tutorial Ok");
            // After 7 seconds the label shows 7 to 9 seconds elapsed out of 01:00. The bar is near
            // 7/60 ≈ 0.12, inside 0.1–0.2.
            var screen = game.Do("wait 7");
            Assert.Matches("Label Time: Time: 00:0[789] / 01:00", screen);
            Assert.Matches("sounds: .*T(ick|ack)", screen);
            Assert.InRange(TestGame.Find("Time Bar Fill").GetComponent<UISprite>().fillAmount, 0.1f, 0.2f);

            // Cutting the remaining time to 0.2 s makes it run out inside the half-second wait.
            game.Player.CurrentGame.TimeLimit = 0.2f;
            Assert.Contains("message: Time is up!", game.Do("wait 0.5"));
            Assert.True(Context.GridModel.ItemSwapLocked);
            Assert.Contains("Label Lose Reason: You ran out of time.", game.Do("wait 3"));
        }

        [Fact]
        public void RunningOutOfMovesLosesWithItsMessage()
        {
            var game = StartPlayer();
            game.OpenLevel(1);
            game.Settle();
            // One move left, so the single matching swap uses it up.
            game.Player.CurrentGame.SwapLimit = 1;
            game.Do(FindSwap());
            game.Settle();
            Assert.Contains("message: No moves left!", game.Do("show"));
            Assert.Contains("Label Lose Reason: You have used all your moves.", game.Do("wait 3"));
        }

        /// <summary>
        /// Level 1 needs red gems. Setting 15 collected ends it at once, and movesLeft sets the
        /// share of moves left that the stars are judged by.
        /// </summary>
        static string WinLevelOne(TestGame game, int movesLeft)
        {
            game.OpenLevel(1);
            game.Settle();
            game.Player.CurrentGame.SwapLimit = movesLeft;
            game.Player.CurrentGame.CollectedItems[CellType.Red] = 15;
            Assert.Contains("message: Level complete!", game.Do("wait 0.5"));
            // Specials left on the board go off first, which takes as long as their chains do.
            for (int i = 0; i < 30 && !game.Screen.Contains("panels: Panel Win"); i++)
                game.Do("wait 1");
            // The last three seconds let the win panel finish appearing before the screen is
            // returned.
            return game.Do("wait 3");
        }

        [Fact]
        public void WinningShowsStarsUnlocksTheNextLevelAndPaysCoins()
        {
            // A default player, with no tutorials done and only level 1 open.
            var game = TestGame.Start();
            // All 25 of level 1's moves left, which gives three stars.
            var screen = WinLevelOne(game, 25);

            Assert.Contains("panels: Panel Win", screen);
            Assert.Contains("Label Win Reason: Level 1 \"First Steps\" complete!", screen);
            Assert.Contains("marks: Win Star 1, Win Star 2, Win Star 3", screen);
            Assert.Equal(1, game.Player.LevelUnlocked);
            Assert.True(game.Player.Coins > 0);
            // A won level leaves no saved game to continue on disk.
            Assert.Empty(game.SavedPlayer().SavedGames);
            // The map shows level 1 with three stars and level 2 now open.
            Assert.Contains("levels open: 1*** 2\n", game.Do("click Button Win Back"));
        }

        [Fact]
        public void StarsFollowTheShareOfMovesLeftAndTheBestIsKept()
        {
            var game = TestGame.Start(player => player.CompletedTutorials[TutorialType.Special] = true);
            // 5 of 25 moves left gives two stars.
            Assert.Contains("marks: Win Star 1, Win Star 2\n", WinLevelOne(game, 5));
            game.Do("click Button Win Back");
            game.Do("click Button Map Back");
            // 3 of 25 gives one star, yet the stored stars for level 1, under key "0", stay at the
            // better 2.
            Assert.Contains("marks: Win Star 1\n", WinLevelOne(game, 3));
            Assert.Equal(2, game.Player.LevelStars["0"]);
        }

        [Fact]
        public void LosingPaysTwoThirdsOfTheCoinsAndRetryOrBackFollow()
        {
            var game = StartPlayer();
            game.OpenLevel(1);
            game.Settle();
            // Zero moves loses at once. 10 × 2/3 = 6.67, and the player ends with 6.
            game.Player.CurrentGame.Coins = 10;
            game.Player.CurrentGame.SwapLimit = 0;
            Assert.Contains("panels: Panel Lose", game.Do("wait 3"));
            Assert.Equal(6, game.Player.Coins);

            Assert.Contains("panels: Panel Game", game.Do("click Button Retry"));
            // Retry starts level 1 over with its full 25 moves.
            Assert.Equal(25, game.Player.CurrentGame.SwapLimit);
            game.Player.CurrentGame.SwapLimit = 0;
            // Five seconds is enough for the lose panel to come up again before Back is clicked.
            game.Do("wait 5");
            Assert.Contains("panels: Panel Map", game.Do("click Button Lose Back"));
            Assert.Empty(game.Player.SavedGames);
        }

        [Fact]
        public void PauseStopsTimeAndHidesTheBoardResumeGoesOnQuitSaves()
        {
            var game = StartPlayer();
            game.OpenLevel(3);
            game.Do("click Button Tutorial Ok");
            // Back during play pauses, and the board is not drawn while paused.
            var screen = game.Do("back");
            Assert.Contains("panels: Panel Pause", screen);
            Assert.DoesNotContain("board", screen);
            var time = game.Player.CurrentGame.TimeLimit;
            game.Do("wait 3");
            // Three paused seconds leave the remaining time unchanged.
            Assert.Equal(time, game.Player.CurrentGame.TimeLimit);

            Assert.Contains("board", game.Do("click Button Resume"));
            Assert.True(game.Player.CurrentGame.TimeLimit < time);
            game.Do("click Button Pause");
            Assert.Contains("panels: Panel Main Menu", game.Do("click Button Quit"));
            // Quitting from pause keeps the game, so reopening level 3 offers to restore it.
            Assert.Contains("Panel Restore Game", game.OpenLevel(3));
        }

        [Fact]
        public void PauseOffersAPulsingRateButtonUntilThePlayerRates()
        {
            // A player with long play time is offered the rate button.
            var game = StartPlayer(player => player.PlayTimeSeconds = 4000);
            game.OpenLevel(1);
            Assert.Contains("Button Rate Game (pulsing)", game.Do("click Button Pause"));
            Assert.Contains("log: Application.OpenURL: market://", game.Do("click Button Rate Game"));
            // Rating is written to disk as DisabledVote, so the button is not offered again.
            Assert.True(game.SavedPlayer().DisabledVote);

            game.Do("click Button Resume");
            Assert.DoesNotContain("Button Rate Game", game.Do("click Button Pause"));
        }

        [Fact]
        public void AutosaveKeepsBoardMovesTimeAndGoalsForContinue()
        {
            var game = StartPlayer();
            game.OpenLevel(3);
            game.Do("click Button Tutorial Ok");
            // Sixteen seconds of the 60 leaves about 44. The autosave under key "2", level 3, must
            // lie in 40–50.
            game.Do("wait 16");
            var saved = game.SavedPlayer().SavedGames["2"];
            Assert.InRange(saved.TimeLimit, 40f, 50f);

            // Restart runs the host again on the same data folder, so only what was saved
            // survives.
            game.Restart();
            game.OpenLevel(3);
            game.Do("click Button Continue");
            game.Settle();
            var current = game.Player.CurrentGame;
            Assert.Equal(saved.SwapLimit, current.SwapLimit);
            Assert.Equal(saved.CollectedItems[CellType.Yellow], current.CollectedItems[CellType.Yellow]);
            // Continuing and settling use up to four more seconds of the restored time.
            Assert.InRange(current.TimeLimit, saved.TimeLimit - 4, saved.TimeLimit);
            for (int i = 0; i < 64; i++)
                Assert.Equal(saved.Cells[i].CellType, Cell(i % 8, i / 8).CellType);
        }

        [Fact]
        public void TutorialsShowOnceGrantBoostersAndOpenOnTheFirstSpecial()
        {
            // Only levels 1 and 2 open and no tutorial done, so level 2 shows its HorizontalLine
            // tutorial.
            var game = TestGame.Start(player => player.LevelUnlocked = 1);
            var screen = game.OpenLevel(2);
            Assert.Contains("panels: Panel Game, Panel Tutorial", screen);
            Assert.Contains("Label Tutorial HorizontalLine:", screen);
            Assert.Equal(5, game.Player.Boosters[BoosterType.HorizontalLine]);
            game.Do("click Button Tutorial Ok");
            Assert.True(game.SavedPlayer().CompletedTutorials[TutorialType.HorizontalLine]);
            game.Do("back");
            game.Do("click Button Quit");
            game.OpenLevel(2);
            // Quitting kept the game, so the restore panel appears. Restart begins afresh without
            // showing the seen tutorial again.
            Assert.DoesNotContain("Panel Tutorial", game.Do("click Button Restart"));

            // The same four-in-a-row drop as the first special case, so a special is made and its
            // tutorial opens.
            game.Lay(Filler((0, 3, 'R'), (1, 3, 'R'), (3, 3, 'R'), (2, 2, 'R')));
            screen = game.Do("drag 2 2 down");
            Assert.Contains("Label Tutorial Special:", screen);
            game.Do("click Button Tutorial Ok");
            Assert.True(game.Player.CompletedTutorials[TutorialType.Special]);
        }

        [Fact]
        public void SoundsPlayOncePerGroupCooldownAndFollowTheSwitches()
        {
            var game = TestGame.Start();
            Assert.Contains("sounds: play Music", game.Screen);
            // The looping source is the music.
            var music = MainModel.Instance.Sounds.GetComponents<AudioSource>().Single(source => source.loop);

            // The second call comes in the same moment and is dropped. The third comes 0.2 s later
            // and plays, so there are two plays in all.
            Sounds.PlaySound("Move Forward");
            Sounds.PlaySound("Move Forward");
            game.Session.Run(0.2f);
            Sounds.PlaySound("Move Forward");
            Assert.Equal(2, AudioSource.Played.Count(id => id == "Move Forward"));

            game.Do("click Button Music");
            Assert.False(music.isPlaying);
            // With sounds switched off, a matching swap plays no move sound.
            game.Do("click Button Sounds");
            game.OpenLevel(1);
            game.Settle();
            Assert.DoesNotContain("Move Forward", game.Do(FindSwap()));
        }
    

        [Fact]
        public void MovesAreCountedForFreeGemsWithALineAndForHyperGems()
        {
            var game = StartPlayer();
            game.OpenLevel(5);
            // Level 5's lock sits on (0,2), above the red at (0,3).
            game.Lay(Filler((1, 2, 'R'), (2, 2, 'R'), (0, 3, 'R'), (3, 3, 'R')));
            // The spare move and the red gem at (3, 3); the one at (0, 3) would need the locked cell.
            Assert.Equal(2, Context.MovementDetector.CountMoves(false));
            // A hyper gem can swap with a neighbour to make a match, which adds one counted move.
            Special(4, 4, EffectType.Hyper);
            Assert.Equal(3, Context.MovementDetector.CountMoves(false));
        }
    }
}
