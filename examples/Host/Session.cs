/*
 * Drives the scene that Scene builds and reports it as text. Start builds the scene, runs two
 * seconds of frames and returns the first screen. Execute parses a command line and fakes input:
 * touch messages sent with SendMessage, a key press, or pans and pinches passed to Touches. For
 * most commands it then runs a settle period before returning Show. Show lists the visible
 * objects, the camera and the map or board. It then empties AudioSource.Played and Debug.Lines, so
 * each report holds only the sounds and log lines since the previous report. Quit becomes true on
 * the quit command or when the game requests quitting during Run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets.Scripts.Model;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does Unity's part for the game: runs frames of 1/60 s and turns typed commands into taps,
    /// drags and keys, then tells what the screen shows.
    /// </summary>
    public class Session
    {
        public const float FrameTime = 1f / 60f;
        /// <summary>
        /// After each input command, one second (60 frames) is run before the screen is reported.
        /// </summary>
        const float SettleTime = 1f;

        public bool Quit { get; private set; }

        public string Start()
        {
            Scene.Build();
            Run(2f);
            return Show();
        }

        /// <summary>
        /// The loop bound stops half a frame early so that float rounding cannot add a frame. One
        /// second gives exactly 60 frames, and Start's two seconds give 120. Zero seconds runs
        /// nothing. A quit request stops the loop at once and sets Quit.
        /// </summary>
        public void Run(float seconds)
        {
            for (float t = 0; t < seconds - FrameTime / 2; t += FrameTime)
            {
                Engine.RunFrame(FrameTime);
                if (Application.IsQuitRequested)
                {
                    Quit = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs one command line and returns what the screen shows after it, or an error line.
        /// </summary>
        public string Execute(string line)
        {
            // Empty entries are dropped, and the words after the command are rejoined with single
            // spaces, so "click Button   Play" looks for "Button Play".
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return string.Empty;
            var argument = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "click":
                    var target = GameObject.Find(argument);
                    // When Find returns null, no frames are run and only this line is returned.
                    if (target == null)
                        return "no visible object named \"" + argument + "\"";
                    target.SendMessage("OnClick");
                    break;
                case "tap":
                case "drag":
                    // With fewer than three words both coordinates become -1, and Number also
                    // turns non-numeric words into -1.
                    var item = FindItem(words.Length > 2 ? Number(words[1]) : -1, words.Length > 2 ? Number(words[2]) : -1);
                    if (item == null)
                        return "no gem there; usage: tap X Y, drag X Y left|right|up|down (X column, Y row, 0-7)";
                    if (words[0] == "tap")
                        Tap(item);
                    else if (!Drag(item, words.Length > 3 ? words[3] : ""))
                        return "usage: drag X Y left|right|up|down";
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "wait":
                    float seconds;
                    // Negative times are rejected. A valid wait runs exactly the given time, with
                    // no settle period, and shows the screen.
                    if (!Float(words, 1, out seconds) || seconds < 0)
                        return "usage: wait SECONDS";
                    Run(seconds);
                    return Show();
                case "pan":
                    float dx, dy;
                    if (!Float(words, 1, out dx) || !Float(words, 2, out dy))
                        return "usage: pan DX DY (screen pixels)";
                    Touches.Pan(this, dx, dy);
                    break;
                case "pinch":
                    float distance;
                    if (!Float(words, 1, out distance))
                        return "usage: pinch DISTANCE (screen pixels, negative closes)";
                    Touches.Pinch(this, distance);
                    break;
                case "show":
                    return Show();
                case "quit":
                    // Returns an empty screen; Program's loop checks Quit and stops reading input.
                    Quit = true;
                    return string.Empty;
                default:
                    return "commands: click NAME, tap X Y, drag X Y left|right|up|down, back, pan DX DY, pinch DISTANCE, wait SECONDS, show, quit";
            }
            // Reached by click, tap, drag, back, pan and pinch; each is followed by SettleTime of
            // frames.
            Run(SettleTime);
            return Show();
        }

        /// <summary>
        /// Parses with the invariant culture, so "0.5" is read the same on every system locale. A
        /// missing word yields false with value 0.
        /// </summary>
        static bool Float(string[] words, int index, out float value)
        {
            value = 0;
            return index < words.Length && float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Returns -1 for any word int.TryParse cannot read.
        /// </summary>
        static int Number(string word)
        {
            int value;
            return int.TryParse(word, out value) ? value : -1;
        }

        /// <summary>
        /// Searches every ItemController and takes the first one whose X and Y match, or returns
        /// null.
        /// </summary>
        static ItemController FindItem(int x, int y)
        {
            return UnityEngine.Object.FindObjectsOfType<ItemController>().FirstOrDefault(item => item.X == x && item.Y == y);
        }

        /// <summary>
        /// Converts the world position to screen coordinates through UICamera.currentCamera, which
        /// Build set to the game camera. The result is stored as the current touch for the handlers
        /// that read it.
        /// </summary>
        static void PointAt(Vector3 world)
        {
            var camera = UICamera.currentCamera;
            UICamera.currentTouch = new UICamera.MouseOrTouch { pos = camera.WorldToScreenPoint(world) };
        }

        /// <summary>
        /// A tap is a press and a release at the same point with no movement in between.
        /// </summary>
        static void Tap(ItemController item)
        {
            PointAt(item.transform.position);
            item.SendMessage("OnPress", true);
            item.SendMessage("OnPress", false);
        }

        /// <summary>
        /// Presses the gem, moves the touch one cell in the given direction and lets go.
        /// </summary>
        static bool Drag(ItemController item, string direction)
        {
            // One cell in world units is CellSize scaled by the board parent's x scale, so a
            // parent scaled by 2 doubles the drag distance.
            var step = GridModel.CellSize * item.transform.parent.lossyScale.x;
            Vector3 delta;
            switch (direction)
            {
                case "left": delta = new Vector3(-step, 0); break;
                case "right": delta = new Vector3(step, 0); break;
                case "up": delta = new Vector3(0, step); break;
                case "down": delta = new Vector3(0, -step); break;
                default: return false;
            }
            // The order is: press at the gem, move the touch one cell, send OnDrag with that
            // delta, then release.
            var start = item.transform.position;
            PointAt(start);
            item.SendMessage("OnPress", true);
            PointAt(start + delta);
            item.SendMessage("OnDrag", (Vector2)delta);
            item.SendMessage("OnPress", false);
            return true;
        }

        /// <summary>
        /// What the screen shows: panels, labels, buttons, the map or the board, then the sounds and
        /// log lines since the last call.
        /// </summary>
        public string Show()
        {
            var text = new StringBuilder();
            // Only transforms not hidden from the hierarchy, directly or through any parent, are
            // considered.
            var visible = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => !Hidden(t)).ToList();
            text.AppendLine("panels: " + string.Join(", ", visible.Select(t => t.name).Where(n => n.StartsWith("Panel "))));
            // A button is marked as pulsing when its TweenScale is enabled and ping-ponging.
            text.AppendLine("buttons: " + string.Join(", ", visible.Where(t => t.name.StartsWith("Button ")).Select(t => t.name + (Pulsing(t) ? " (pulsing)" : ""))));
            text.AppendLine("marks: " + string.Join(", ", visible.Select(t => t.name).Where(n => n.StartsWith("Check ") || n.StartsWith("Win Star "))));
            // Values are printed with the invariant culture and at most two decimals.
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera: {0:0.##} {1:0.##} zoom {2:0.##}", Scene.GameCamera.transform.position.x, Scene.GameCamera.transform.position.y, Scene.GameCamera.GetComponent<tk2dCamera>().ZoomFactor));
            foreach (var label in visible.SelectMany(t => t.GetComponents<UILabel>()).Where(l => !string.IsNullOrEmpty(l.text)))
                text.AppendLine("  " + label.name + ": " + label.text.Replace("\n", " / "));
            foreach (var mesh in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().Where(m => !string.IsNullOrEmpty(m.text)))
                text.AppendLine("  message: " + mesh.text);
            // Both bindings are found by the root names given in Scene.BuildMap and
            // Scene.BuildGameMenu. The map is shown only while its level list is active in the
            // hierarchy, and the board only while the play field is active.
            var map = GameObject.Find("Map Menu Binding").GetComponent<MapMenuBinding>();
            if (map.RootListLevels.activeInHierarchy)
                ShowMap(map, text);
            var game = GameObject.Find("Game Menu Binding").GetComponent<PlayGameMenuBinding>();
            if (game.PlayFieldRoot.activeInHierarchy)
                ShowBoard(game, text);
            if (AudioSource.Played.Count > 0)
                text.AppendLine("sounds: " + string.Join(", ", AudioSource.Played));
            // Cleared after reading, so sounds from a step appear once, in the next report.
            AudioSource.Played.Clear();
            foreach (var line in Debug.Lines)
                text.AppendLine("log: " + line);
            Debug.Lines.Clear();
            return text.ToString();
        }

        static bool Pulsing(Transform t)
        {
            var tween = t.GetComponent<TweenScale>();
            return tween != null && tween.enabled && tween.style == UITweener.Style.PingPong;
        }

        /// <summary>
        /// Objects the game made itself (hidden from the hierarchy) are left out, with their children.
        /// </summary>
        static bool Hidden(Transform t)
        {
            // Walks from the transform up through every parent; a single flagged ancestor hides
            // the whole branch.
            for (; t != null; t = t.parent)
                if ((t.gameObject.hideFlags & HideFlags.HideInHierarchy) != 0)
                    return true;
            return false;
        }

        static void ShowMap(MapMenuBinding map, StringBuilder text)
        {
            // Lists the chapters whose label is active, appending "(locked)" when the chapter's
            // Completed object is inactive.
            foreach (var chapter in map.Chapters.Where(c => c.Chapter.gameObject.activeSelf))
                text.AppendLine("  " + chapter.Chapter.text + (chapter.Completed.activeSelf ? "" : " (locked)") + " - " + chapter.Story.text);
            var open = map.LevelButtons.Where(b => !b.SpriteLock.activeSelf).ToList();
            // A level counts as open when its lock sprite is inactive. It is printed one-based,
            // followed by one star per active star sprite: index 0 with two stars prints "1**".
            text.AppendLine("levels open: " + string.Join(" ", open.Select(b => (b.Level + 1) + new string('*', b.SpriteStars.Count(s => s.activeSelf)))));
            text.AppendLine("levels locked: " + (map.LevelButtons.Length - open.Count));
        }

        static readonly Dictionary<EffectType, char> effectMarks = new Dictionary<EffectType, char>
        {
            { EffectType.None, ' ' }, { EffectType.Horizontal, '-' }, { EffectType.Vertical, '|' },
            { EffectType.Crosshair, '+' }, { EffectType.Grouping, '*' }, { EffectType.RandomGrouping, '?' }, { EffectType.Hyper, '@' }
        };

        /// <summary>
        /// Each gem cell is two characters: the first letter of its cell type plus its effect mark,
        /// so a Red gem with a Horizontal effect prints "R-". Items outside the grid are skipped.
        /// </summary>
        static void ShowBoard(PlayGameMenuBinding game, StringBuilder text)
        {
            var cells = new string[GridModel.Rows, GridModel.Cols];
            foreach (var item in UnityEngine.Object.FindObjectsOfType<ItemController>())
                if (item.Y >= 0 && item.Y < GridModel.Rows && item.X >= 0 && item.X < GridModel.Cols)
                    cells[item.Y, item.X] = item.CellType.ToString().Substring(0, 1) + effectMarks[item.Effect];
            var blocks = new char[GridModel.Rows, GridModel.Cols];
            foreach (var block in UnityEngine.Object.FindObjectsOfType<BlockItem>())
            {
                // A block's local position is turned back into a cell. An ice mark '#' is written
                // only into an empty cell, while lock and skull marks overwrite, so a lock on an
                // ice cell shows L.
                var cell = GridModel.GetInversePosition(block.transform.localPosition);
                var mark = block.BlockType == BlockType.Block ? '#' : block.BlockType == BlockType.Lockable ? 'L' : 'S';
                if (blocks[(int)cell.y, (int)cell.x] == '\0' || mark != '#')
                    blocks[(int)cell.y, (int)cell.x] = mark;
            }
            text.AppendLine("board (R O Y G B P C W gems; - | + * @ specials; # block, L lock, S skull):");
            for (int y = 0; y < GridModel.Rows; y++)
            {
                var row = new StringBuilder("  ");
                for (int x = 0; x < GridModel.Cols; x++)
                    row.Append((cells[y, x] ?? ". ") + (blocks[y, x] == '\0' ? ' ' : blocks[y, x]) + " ");
                text.AppendLine(row.ToString().TrimEnd());
            }
            text.AppendLine("selection: " + Cell(game.SpriteSelection) + "  hint: " + Cell(game.SpriteHint));
        }

        /// <summary>
        /// Returns "none" while the marker is inactive, otherwise its column and row as "x y".
        /// </summary>
        static string Cell(GameObject marker)
        {
            if (!marker.activeSelf)
                return "none";
            var cell = GridModel.GetInversePosition(marker.transform.localPosition);
            return (int)cell.x + " " + (int)cell.y;
        }
    }
}
