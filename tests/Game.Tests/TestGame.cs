using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Helper;
using Assets.Scripts.Model;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Starts the host's scene on a fresh engine with its own data folder and runs commands as a
    /// user would type them.
    /// </summary>
    public sealed class TestGame
    {
        public readonly string DataPath;
        public Host.Session Session { get; private set; }
        public string Screen { get; private set; }

        TestGame(string dataPath)
        {
            DataPath = dataPath;
        }

        /// <summary>
        /// A new game; edit, when given, changes the player saved before the start.
        /// </summary>
        public static TestGame Start(Action<PlayerModel> edit = null)
        {
            var game = new TestGame(Path.Combine(Path.GetTempPath(), "match3-test-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", game.DataPath);
            if (edit != null)
            {
                SerializationHelper.PlayerModel = new PlayerModel();
                edit(SerializationHelper.PlayerModel);
                SerializationHelper.SaveGame();
            }
            return game.Restart();
        }

        /// <summary>
        /// Starts the host again on the same data folder, as after closing the program.
        /// </summary>
        public TestGame Restart()
        {
            Engine.Reset();
            BillingService.Reset();
            typeof(MainModel).GetField("<Instance>k__BackingField", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            SerializationHelper.PlayerModel = null;
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Session = new Host.Session();
            Screen = Session.Start();
            return this;
        }

        public string Do(string command)
        {
            Screen = Session.Execute(command);
            Assert.DoesNotContain("log: Error", Screen);
            return Screen;
        }

        public PlayerModel Player
        {
            get { return SerializationHelper.PlayerModel; }
        }

        /// <summary>
        /// The player as saved on disk.
        /// </summary>
        public PlayerModel SavedPlayer()
        {
            SerializationHelper.PlayerModel = null;
            var saved = SerializationHelper.PlayerModel;
            SerializationHelper.PlayerModel = MainModel.Instance.Player;
            return saved;
        }

        public static GameObject Find(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>
        /// The context of the level being played, read off a gem on the board.
        /// </summary>
        public static PlayGameContext Context
        {
            get { return UnityEngine.Object.FindObjectsOfType<ItemController>().First().Context; }
        }

        /// <summary>
        /// Opens a level from the map: Play on the main menu, then the level's button.
        /// </summary>
        public string OpenLevel(int number)
        {
            Do("click Button Play");
            return Do("click Button Level " + number);
        }

        /// <summary>
        /// Lays the given rows (one letter a gem: R O Y G B P C W) on the board, keeping blocks and
        /// locks, and waits until it is still.
        /// </summary>
        public void Lay(string[] rows, params (int x, int y, EffectType effect)[] specials)
        {
            Settle();
            var context = Context;
            var grid = context.GridModel;
            var cells = Cells;
            for (int y = 0; y < GridModel.Rows; y++)
            {
                for (int x = 0; x < GridModel.Cols; x++)
                {
                    if (cells[y][x].ItemController)
                        cells[y][x].ItemController.Deactivate();
                    cells[y][x] = new CellDescriptor();
                }
            }
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    grid.CreateItem(context.ItemTypes.First(t => t.ToString()[0] == rows[y][x]), x, y, 0f, true);
            foreach (var special in specials)
                Special(special.x, special.y, special.effect);
            Settle();
        }

        static CellDescriptor[][] Cells
        {
            get { return (CellDescriptor[][])typeof(GridModel).GetField("cells", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Context.GridModel); }
        }

        /// <summary>
        /// Gives the gem at (x, y) a special effect, as the board does when one is made.
        /// </summary>
        public static void Special(int x, int y, EffectType effect)
        {
            Cells[y][x].EffectType = effect;
            Cells[y][x].ItemController.Effect = effect;
        }

        /// <summary>
        /// Flags the gem at (x, y) for destruction, as a match or an effect does.
        /// </summary>
        public static void Mark(int x, int y)
        {
            Cells[y][x].Flags |= CellFlags.Destroy;
            Context.GridModel.WorldVersion++;
        }

        /// <summary>
        /// Rows with no line of three in seven colours (no red) and one spare move of red gems in
        /// the bottom right corner, so the board is not rebuilt, with the given gems put over them.
        /// </summary>
        public static string[] Filler(params (int x, int y, char gem)[] gems)
        {
            return Filler(true, gems);
        }

        public static string[] Filler(bool spareMove, params (int x, int y, char gem)[] gems)
        {
            if (spareMove)
                gems = new[] { (6, 7, 'R'), (7, 7, 'R'), (5, 6, 'R') }.Concat(gems).ToArray();
            var rows = new char[GridModel.Rows][];
            for (int y = 0; y < GridModel.Rows; y++)
            {
                rows[y] = new char[GridModel.Cols];
                for (int x = 0; x < GridModel.Cols; x++)
                    rows[y][x] = "OYGBPCW"[(x + 3 * y) % 7];
            }
            foreach (var gem in gems)
                rows[gem.y][gem.x] = gem.gem;
            return rows.Select(row => new string(row)).ToArray();
        }

        public static CellDescriptor Cell(int x, int y)
        {
            return Cells[y][x];
        }

        /// <summary>
        /// Runs frames until the board is idle.
        /// </summary>
        public void Settle()
        {
            for (int i = 0; i < 600 && !(Context.GridModel.IsReady && Context.GridModel.AllItemsReady); i++)
                Session.Run(Host.Session.FrameTime);
            Session.Run(0.5f);
        }

        /// <summary>
        /// A swap of two free gems, to the right or down, that makes a line of three (or, with
        /// matching false, one that makes none), as "drag X Y right|down".
        /// </summary>
        public static string FindSwap(bool matching = true)
        {
            var grid = Context.GridModel;
            for (int y = 0; y < GridModel.Rows; y++)
                for (int x = 0; x < GridModel.Cols; x++)
                    foreach (var (dx, dy, name) in new[] { (1, 0, "right"), (0, 1, "down") })
                    {
                        if (x + dx >= GridModel.Cols || y + dy >= GridModel.Rows || grid.IsMoveLocked(x, y) || grid.IsMoveLocked(x + dx, y + dy))
                            continue;
                        var types = new CellType[GridModel.Rows, GridModel.Cols];
                        for (int i = 0; i < GridModel.Rows; i++)
                            for (int j = 0; j < GridModel.Cols; j++)
                                types[i, j] = Cell(j, i).EffectType == EffectType.Hyper ? CellType.None : Cell(j, i).CellType;
                        (types[y, x], types[y + dy, x + dx]) = (types[y + dy, x + dx], types[y, x]);
                        if ((InLine(types, x, y) || InLine(types, x + dx, y + dy)) == matching)
                            return "drag " + x + " " + y + " " + name;
                    }
            return null;
        }

        static bool InLine(CellType[,] types, int x, int y)
        {
            int Run(int dx, int dy)
            {
                int count = 0;
                for (int i = x + dx, j = y + dy; i >= 0 && j >= 0 && i < GridModel.Cols && j < GridModel.Rows && types[j, i] == types[y, x]; i += dx, j += dy)
                    count++;
                return count;
            }
            return types[y, x] != CellType.None && (Run(1, 0) + Run(-1, 0) >= 2 || Run(0, 1) + Run(0, -1) >= 2);
        }
    }
}
