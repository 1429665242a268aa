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
            return TestGame.Start(player =>
            {
                player.LevelUnlocked = 5;
                player.CompletedTutorials[TutorialType.Special] = true;
                player.CompletedTutorials[TutorialType.Hyper] = true;
                edit?.Invoke(player);
            });
        }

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

            var rows = screen.Split('\n').SkipWhile(line => !line.StartsWith("board")).Skip(1).Take(8).ToArray();
            Assert.Equal('L', rows[0][4]);
            Assert.Equal('S', rows[1][4 * 2 + 4]);
            Assert.Equal('#', rows[7][4 * 3 + 4]);
            Assert.Equal(7, Context.GridModel.CountBlockStats());
            for (int y = 0; y < GridModel.Rows; y++)
                for (int x = 0; x < GridModel.Cols; x++)
                    Assert.False(Context.GridModel.CheckNeighbors(x, y, Cell(x, y).CellType, false, false));
            Assert.True(Context.MovementDetector.CountMoves(false) >= 9);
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

            var noMatch = FindSwap(false).Split(' ');
            var before = Cell(int.Parse(noMatch[1]), int.Parse(noMatch[2])).ItemController;
            game.Do(string.Join(" ", noMatch));
            game.Settle();
            Assert.Same(before, Cell(int.Parse(noMatch[1]), int.Parse(noMatch[2])).ItemController);
            Assert.Equal(25, game.Player.CurrentGame.SwapLimit);

            game.Do(FindSwap());
            game.Settle();
            Assert.Equal(24, game.Player.CurrentGame.SwapLimit);
            Assert.True(game.Player.CurrentGame.Score >= 100);
            Assert.True(game.Player.CurrentGame.Coins >= 1);
            Assert.Equal(64, UnityEngine.Object.FindObjectsOfType<ItemController>().Count(item => Cell(item.X, item.Y).ItemController == item));

            var swap = FindSwap().Split(' ');
            int x = int.Parse(swap[1]), y = int.Parse(swap[2]);
            game.Do("tap " + x + " " + y);
            Assert.Contains("selection: " + x + " " + y, game.Screen);
            game.Do(swap[3] == "right" ? "tap " + (x + 1) + " " + y : "tap " + x + " " + (y + 1));
            game.Settle();
            Assert.Equal(23, game.Player.CurrentGame.SwapLimit);
        }

        [Fact]
        public void ALockedGemDoesNotMoveAndOpensOnANormalClear()
        {
            var game = StartPlayer();
            game.OpenLevel(5);
            game.Lay(Filler((0, 2, 'R'), (0, 3, 'R'), (1, 4, 'R')));
            game.Do("drag 0 2 right");
            game.Settle();
            Assert.Equal(CellType.Red, Cell(0, 2).CellType);
            Assert.Equal(4, Context.GridModel.CountBlockStats());

            game.Do("drag 1 4 left");
            game.Settle();
            Assert.Equal(3, Context.GridModel.CountBlockStats());
            Assert.False(Context.GridModel.IsMoveLocked(0, 2));
        }

        [Fact]
        public void LinesOfFourAndFiveAndLOrTShapesMakeSpecials()
        {
            var game = StartPlayer();
            game.OpenLevel(1);
            var cases = new[]
            {
                (Filler((0, 3, 'R'), (1, 3, 'R'), (3, 3, 'R'), (2, 2, 'R')), "drag 2 2 down", 2, 3, new[] { EffectType.Horizontal, EffectType.Crosshair }),
                (Filler((0, 3, 'R'), (1, 3, 'R'), (3, 3, 'R'), (4, 3, 'R'), (2, 2, 'R')), "drag 2 2 down", 2, 3, new[] { EffectType.Grouping }),
                (Filler((1, 3, 'R'), (2, 3, 'R'), (0, 4, 'R'), (0, 5, 'R'), (0, 2, 'R')), "drag 0 2 down", 0, 3, new[] { EffectType.Grouping }),
                (Filler((1, 3, 'R'), (3, 3, 'R'), (2, 4, 'R'), (2, 5, 'R'), (2, 2, 'R')), "drag 2 2 down", 2, 3, new[] { EffectType.Grouping })
            };
            foreach (var (rows, swap, x, y, effects) in cases)
            {
                game.Lay(rows);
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
                Mark(3, 3);
                game.Session.Run(Host.Session.FrameTime);
                int marked = 0;
                for (int y = 0; y < GridModel.Rows; y++)
                    for (int x = 0; x < GridModel.Cols; x++)
                    {
                        var inRow = y == 3 && effect != EffectType.Vertical && effect != EffectType.Grouping;
                        var inColumn = x == 3 && effect != EffectType.Horizontal && effect != EffectType.Grouping;
                        var inSquare = Math.Abs(x - 3) <= 1 && Math.Abs(y - 3) <= 1 && effect == EffectType.Grouping;
                        var flagged = (Cell(x, y).Flags & CellFlags.DestroyedByEffect) != 0;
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
            game.Lay(Filler((4, 3, 'R'), (0, 0, 'R'), (1, 5, 'R')), (3, 3, EffectType.Hyper));
            var reds = Count(CellType.Red);
            game.Do("drag 3 3 right");
            game.Settle();
            Assert.True(game.Player.CurrentGame.CollectedItems[CellType.Red] >= reds);
        }

        [Fact]
        public void BlocksGoWithTheirGemAndSkullsOpenOnlyOnASweep()
        {
            var game = StartPlayer();
            game.OpenLevel(4);
            game.Lay(Filler((2, 3, 'R'), (3, 3, 'R'), (4, 2, 'R')));
            game.Do("drag 4 2 down");
            game.Settle();
            Assert.Equal(5, Context.GridModel.CountBlockStats());

            game.Do("back");
            game.Do("click Button Quit");
            game.OpenLevel(6);
            game.Lay(Filler((2, 1, 'R'), (3, 1, 'R'), (4, 0, 'R')));
            game.Do("drag 4 0 down");
            game.Settle();
            Assert.Equal(7, Context.GridModel.CountBlockStats());

            game.Lay(Filler(), (0, 1, EffectType.Horizontal));
            Mark(0, 1);
            game.Settle();
            Assert.Equal(5, Context.GridModel.CountBlockStats());
        }
    }
}
