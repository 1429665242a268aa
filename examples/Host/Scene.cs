/*
 * Builds the whole game scene in one pass. Build creates the main model node and fills it with
 * sounds, the level list, the item setup and the label and effect pools. It then adds the
 * coroutine runner, the UI time keeper, the UI and game cameras and the three menu bindings, and
 * finally gives the model the play field root. The small helpers make named GameObjects under a
 * parent. The prefab helpers make inactive templates, mark them through Engine.MakePrefab and
 * switch them on. Session.Start calls Build before any frame runs, and Session then finds objects
 * by the names given here.
 */
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Assets.Scripts.Model;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds what the game's Unity scene holds: cameras, the main model with its pools and item
    /// setup, the coroutine runner, the three menu bindings, the prefabs, the tutorials and the levels.
    /// Missing art is a sprite name only.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Each id becomes one SoundBinding in BuildSounds and also names that binding's clip; the
        /// sound names in BuildItemSetup's GameStyleSpecific are taken from this list.
        /// </summary>
        public static readonly string[] SoundIds =
        {
            "Panel Movement", "Win Star", "Tick", "Tack", "Move Forward", "Move Back", "Item Fall",
            "Item Wipe", "Hyper Effect", "Vertical Effect", "Horizontal Effect", "Explosion Effect"
        };

        /// <summary>
        /// Set by Build and read by Session.Show for the camera position and zoom, so it is null
        /// until Build has run.
        /// </summary>
        public static Camera GameCamera { get; private set; }

        /// <summary>
        /// The model's fields are all filled before any menu binding is created. The last step
        /// hands the play field built by BuildGameMenu to the model.
        /// </summary>
        public static void Build()
        {
            // Main Model starts first, as the other bindings read MainModel.Instance in their Start.
            var main = Node("Main Model", null);
            var model = main.AddComponent<MainModel>();
            // Sounds, map and item setup are all components on the Main Model node itself, not on
            // child nodes.
            model.SoundsModel = BuildSounds(main);
            model.MapModel = main.AddComponent<MapModel>();
            model.MapModel.Content = Levels();
            model.ItemSetup = BuildItemSetup(main);

            // Each label pool gets its own child node, a label prefab to copy and a count of 8
            // instances.
            model.LabelPool = Node("Label Pool", main).AddComponent<LabelPool>();
            model.LabelPool.SpriteLabelObject = LabelPrefab("Message Label");
            model.LabelPool.InstanceCount = 8;
            model.SpriteLabelPool = Node("Sprite Label Pool", main).AddComponent<SpriteLabelPool>();
            model.SpriteLabelPool.SpriteLabelObject = LabelPrefab("Sprite Label");
            model.SpriteLabelPool.InstanceCount = 8;
            // The pool sizes differ per effect: 64 for destroy effects, 16 for lightning, ice,
            // skull and lock, and 8 for fire and explosion.
            model.DestroyEffectPool = EffectPool("Destroy Effect", main, 64);
            model.FireEffectPool = EffectPool("Fire Effect", main, 8);
            model.LightningEffectPool = EffectPool("Lightning Effect", main, 16);
            model.ExplosionEffectPool = EffectPool("Explosion Effect", main, 8);
            model.IceEffectPool = EffectPool("Ice Effect", main, 16);
            model.SkullEffectPool = EffectPool("Skull Effect", main, 16);
            model.LockEffectPool = EffectPool("Lock Effect", main, 16);

            // Both are root nodes, separate from the Main Model; the UI Manager node only carries
            // the UITimeKeeper below.
            Node("Local Coroutine Runner", null).AddComponent<LocalCoroutineRunner>();
            Node("UI Manager", null).AddComponent<UITimeKeeper>();

            var uiCamera = Node("UI Camera", null);
            uiCamera.AddComponent<Camera>().orthographic = true;
            uiCamera.AddComponent<UICamera>();
            var gameCamera = Node("Game Camera", null);
            // The game camera is kept in GameCamera so that Session can report its position and
            // tk2d zoom.
            GameCamera = gameCamera.AddComponent<Camera>();
            GameCamera.orthographic = true;
            GameCamera.orthographicSize = 20f;
            gameCamera.AddComponent<tk2dCamera>();
            // CameraHelper limits zoom to between 1 and 2 and the camera position to x in -12..12
            // and y in -20..20.
            var cameraHelper = gameCamera.AddComponent<CameraHelper>();
            cameraHelper.MinZoom = 1f;
            cameraHelper.MaxZoom = 2f;
            cameraHelper.MinX = -12f;
            cameraHelper.MaxX = 12f;
            cameraHelper.MinY = -20f;
            cameraHelper.MaxY = 20f;
            // Session.PointAt projects world positions through UICamera.currentCamera, so taps and
            // drags are mapped through the game camera and not the UI camera.
            UICamera.currentCamera = GameCamera;

            BuildMainMenu();
            BuildMap();
            // BuildGameMenu returns the Play Field node, which is stored both on the game menu
            // binding and here on the model.
            model.PlayFieldRoot = BuildGameMenu();
        }

        /// <summary>
        /// With a null parent the node stays at the scene root. Passing active false is used for
        /// prefab templates and for the quit confirm panel, which starts hidden.
        /// </summary>
        static GameObject Node(string name, GameObject parent, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Creates a named node and returns the one component added to it, which callers use as the
        /// handle to that node.
        /// </summary>
        static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
        {
            return Node(name, parent, active).AddComponent<T>();
        }

        /// <summary>
        /// Text defaults to empty, and Session.Show skips labels with empty text, so such labels
        /// are listed only once the game writes into them.
        /// </summary>
        static UILabel Label(string name, GameObject parent, string text = "")
        {
            var label = Add<UILabel>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>
        /// An empty sprite name is passed straight to SetSprite, as done for the goal sprites and
        /// the label icon.
        /// </summary>
        static tk2dSprite Sprite(string name, GameObject parent, string sprite)
        {
            var result = Add<tk2dSprite>(name, parent);
            result.SetSprite(sprite);
            return result;
        }

        /// <summary>
        /// A prefab is built inactive, so no Awake runs on it, then marked as an asset and switched on:
        /// its copies come out active.
        /// </summary>
        static GameObject Prefab(GameObject go)
        {
            // The object is marked as an asset while still inactive; it is switched on only
            // afterwards.
            Engine.MakePrefab(go);
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// Every prefab in this class starts here. It must go through Prefab once its components
        /// and children have been added.
        /// </summary>
        static GameObject PrefabNode(string name)
        {
            return Node(name, null, false);
        }

        /// <summary>
        /// Builds a prefab with a single component and returns the GameObject; callers that need
        /// the component fetch it with GetComponent.
        /// </summary>
        static GameObject PrefabOf<T>(string name) where T : Component
        {
            var go = PrefabNode(name);
            go.AddComponent<T>();
            return Prefab(go);
        }

        /// <summary>
        /// Tick and Tack share the group "Clock" with Delay 0.5 and DelayBetween 1. Every other id
        /// is its own group with Delay 0.1 and DelayBetween 0. For example, "Item Fall" gets group
        /// "Item Fall" and Delay 0.1f.
        /// </summary>
        static Sounds BuildSounds(GameObject main)
        {
            var sounds = main.AddComponent<Sounds>();
            var bindings = new List<SoundBinding>();
            foreach (var id in SoundIds)
            {
                var clock = id == "Tick" || id == "Tack";
                bindings.Add(new SoundBinding
                {
                    Id = id,
                    Group = clock ? "Clock" : id,
                    Clip = new AudioClip(id),
                    Delay = clock ? 0.5f : 0.1f,
                    DelayBetween = clock ? 1f : 0f
                });
            }
            sounds.SoundBinding = bindings.ToArray();
            // Music gets its own clip, separate from the sound bindings.
            sounds.Music = new AudioClip("Music");
            return sounds;
        }

        static ItemSetup BuildItemSetup(GameObject main)
        {
            var setup = main.AddComponent<ItemSetup>();
            var items = new List<GameStyleItem>();
            // Each of the eight cell types gets a Basic-style entry: CellType.Red, for example,
            // gets sprite "Gem Red" and the colour CellTypeTools.GetColor returns for Red.
            foreach (var cellType in new[] { CellType.Red, CellType.Orange, CellType.Yellow, CellType.Green, CellType.Blue, CellType.Purple, CellType.Cyan, CellType.White })
                items.Add(new GameStyleItem { GameStyle = GameStyle.Basic, CellType = cellType, Sprite = "Gem " + cellType, Color = CellTypeTools.GetColor(cellType) });
            setup.Items = items.ToArray();
            // Block types map to sprites: Block to Ice, Lockable to Lock, Magicable to Skull, all
            // untinted.
            setup.Blocks = new[]
            {
                new GameStyleItem { GameStyle = GameStyle.Basic, BlockType = BlockType.Block, Sprite = "Ice", Color = Color.white },
                new GameStyleItem { GameStyle = GameStyle.Basic, BlockType = BlockType.Lockable, Sprite = "Lock", Color = Color.white },
                new GameStyleItem { GameStyle = GameStyle.Basic, BlockType = BlockType.Magicable, Sprite = "Skull", Color = Color.white }
            };
            // Only the Hyper effect is tinted, with colour (1, 0.9, 0.4); the line and bomb
            // highlights stay white.
            setup.Effects = new[]
            {
                new GameStyleItem { GameStyle = GameStyle.Basic, EffectType = EffectType.Vertical, Sprite = "Vertical Highlight", Color = Color.white },
                new GameStyleItem { GameStyle = GameStyle.Basic, EffectType = EffectType.Horizontal, Sprite = "Horizontal Highlight", Color = Color.white },
                new GameStyleItem { GameStyle = GameStyle.Basic, EffectType = EffectType.Explosive, Sprite = "Bomb Highlight", Color = Color.white },
                new GameStyleItem { GameStyle = GameStyle.Basic, EffectType = EffectType.Hyper, Sprite = "Hyper Gem", Color = new Color(1f, 0.9f, 0.4f, 1f) }
            };
            // The single Basic entry names its move, fall, wipe and effect sounds with ids from
            // SoundIds.
            setup.GameStyles = new[]
            {
                new GameStyleSpecific
                {
                    GameStyle = GameStyle.Basic, MoveForwardSound = "Move Forward", MoveBackSound = "Move Back",
                    ItemFallSound = "Item Fall", ItemWipeSound = "Item Wipe", HyperEffectSound = "Hyper Effect",
                    VerticalEffectSound = "Vertical Effect", HorizontalEffectSound = "Horizontal Effect",
                    ExplosionEffectSound = "Explosion Effect"
                }
            };

            // The item prefab holds the controller, its sprite, mesh renderer and 2D collider,
            // plus three highlight children that share the sprite names used in Effects.
            var item = PrefabNode("Item");
            var controller = item.AddComponent<ItemController>();
            controller.Sprite = item.AddComponent<tk2dSprite>();
            controller.SpriteRenderer = item.AddComponent<MeshRenderer>();
            item.AddComponent<BoxCollider2D>();
            controller.HorizontalEffectHighlight = Sprite("Horizontal Highlight", item, "Horizontal Highlight");
            controller.VerticalEffectHighlight = Sprite("Vertical Highlight", item, "Vertical Highlight");
            controller.ExplosionEffectHighlight = Sprite("Explosion Highlight", item, "Bomb Highlight");
            setup.ItemPrefab = Prefab(item);

            // Both faces of the block prefab use the Ice sprite.
            var block = PrefabNode("Block");
            var blockItem = block.AddComponent<BlockItem>();
            blockItem.SpriteFront = Sprite("Front", block, "Ice");
            blockItem.SpriteBack = Sprite("Back", block, "Ice");
            setup.BlockPrefab = Prefab(block);

            // The lock prefab reuses BlockItem but sets only its front sprite.
            var lockObject = PrefabNode("Lock");
            lockObject.AddComponent<BlockItem>().SpriteFront = Sprite("Front", lockObject, "Lock");
            setup.LockPrefab = Prefab(lockObject);
            return setup;
        }

        /// <summary>
        /// Both tweens are added disabled. The tk2dTextMesh child is what Session.Show reads for
        /// its "message:" lines once the text is non-empty.
        /// </summary>
        static GameObject LabelPrefab(string name)
        {
            var label = PrefabNode(name);
            label.AddComponent<TweenScale>().enabled = false;
            label.AddComponent<TweenPosition>().enabled = false;
            Add<tk2dTextMesh>("Text", label);
            Sprite("Icon", label, "");
            return Prefab(label);
        }

        /// <summary>
        /// Creates a child node named name plus " Pool" on the main node. For "Fire Effect" with
        /// count 8, that is "Fire Effect Pool", holding a prefab drawn with sprite "Fire Effect", 8
        /// instances and a Duration of 0.5.
        /// </summary>
        static BaseParticleSystemPool EffectPool(string name, GameObject main, int count)
        {
            var pool = Add<BaseParticleSystemPool>(name + " Pool", main);
            var effect = PrefabNode(name);
            effect.AddComponent<tk2dSprite>().SetSprite(name);
            pool.EffectObject = Prefab(effect);
            pool.InstanceCount = count;
            pool.Duration = 0.5f;
            return pool;
        }

        /// <summary>
        /// The node names matter outside this class. Session's click command finds objects by name,
        /// and Session.Show lists names starting with "Panel ", "Button " and "Check ". Each check
        /// sprite sits under its own button.
        /// </summary>
        static void BuildMainMenu()
        {
            var root = Node("Main Menu Binding", null);
            var binding = root.AddComponent<MainMenuBinding>();
            binding.Background = Node("Main Menu Background", root);
            binding.Panel = Node("Panel Main Menu", root);
            binding.ButtonPlay = Node("Button Play", binding.Panel);
            binding.ButtonRate = Node("Button Rate", binding.Panel);
            binding.ButtonMusic = Node("Button Music", binding.Panel);
            binding.SpriteCheckMusic = Add<UISprite>("Check Music", binding.ButtonMusic);
            binding.ButtonSounds = Node("Button Sounds", binding.Panel);
            binding.SpriteCheckSounds = Add<UISprite>("Check Sounds", binding.ButtonSounds);
            binding.ButtonHints = Node("Button Hints", binding.Panel);
            binding.SpriteCheckHints = Add<UISprite>("Check Hints", binding.ButtonHints);
            binding.ButtonFacebookShare = Node("Button Facebook Share", binding.Panel);
            binding.ButtonBillingAds = Node("Button Remove Ads", binding.Panel);
            binding.LabelBillingAds = Label("Label Remove Ads", binding.ButtonBillingAds);
        }

        /// <summary>
        /// Builds the level map binding: the map panel with its back and play buttons, the level
        /// list root, the restore-game panel and the prefabs from which the map is laid out.
        /// </summary>
        static void BuildMap()
        {
            var root = Node("Map Menu Binding", null);
            var binding = root.AddComponent<MapMenuBinding>();
            binding.PanelListLevels = Node("Panel Map", root);
            binding.ButtonBack = Node("Button Map Back", binding.PanelListLevels);
            binding.ButtonPlayNow = Node("Button Play Now", binding.PanelListLevels);
            binding.RootListLevels = Node("Map Levels", root);
            binding.LevelButtonRoot = Node("Level Button Root", binding.RootListLevels).transform;

            // The map camera's UIDraggableCamera takes the level button root as its rootForBounds.
            var mapCamera = Node("Map Camera", null);
            mapCamera.AddComponent<Camera>().orthographic = true;
            binding.MapScrollViewCamera = mapCamera.AddComponent<UIDraggableCamera>();
            binding.MapScrollViewCamera.rootForBounds = binding.LevelButtonRoot;

            binding.PanelRestoreGame = Node("Panel Restore Game", root);
            binding.ButtonRestoreGameContinue = Node("Button Continue", binding.PanelRestoreGame);
            binding.ButtonRestoreGameRestart = Node("Button Restart", binding.PanelRestoreGame);
            binding.ButtonRestoreGameBack = Node("Button Restore Back", binding.PanelRestoreGame);
            binding.LabelRestoreGameInfo = Label("Label Restore Info", binding.PanelRestoreGame);

            // The level button prefab has three star slots and three stars, named "Star Slot 1" to
            // "Star Slot 3" and "Star 1" to "Star 3". Session.ShowMap counts the active stars on
            // each button.
            var button = PrefabNode("Level Button");
            button.AddComponent<UISprite>().spriteName = "Level Button";
            button.AddComponent<UIDragCamera>();
            var data = button.AddComponent<LevelButtonData>();
            data.SpriteStars = new UISprite[3];
            data.SpriteStarSlots = new UISprite[3];
            for (int i = 0; i < 3; i++)
            {
                data.SpriteStarSlots[i] = Add<UISprite>("Star Slot " + (i + 1), button);
                data.SpriteStars[i] = Add<UISprite>("Star " + (i + 1), button);
            }
            data.LabelLevelNumber = Label("Label Level", button);
            data.SpriteLock = Add<UISprite>("Lock", button);
            binding.LevelButtonPrefab = Prefab(button);

            // The chapter and story label prefabs are built by PrefabOf and then read back as
            // their UILabel component.
            binding.LabelChapterPrefab = PrefabOf<UILabel>("Chapter Label").GetComponent<UILabel>();
            binding.LabelStoryPrefab = PrefabOf<UILabel>("Story Label").GetComponent<UILabel>();
            // Eleven chapters each get a locked and an open prefab, named "Chapter 1 Locked"
            // through "Chapter 11 Open".
            binding.ChapterLockedPrefabs = new GameObject[11];
            binding.ChapterUnlockedPrefabs = new GameObject[11];
            for (int i = 0; i < 11; i++)
            {
                binding.ChapterLockedPrefabs[i] = PrefabOf<UISprite>("Chapter " + (i + 1) + " Locked");
                binding.ChapterUnlockedPrefabs[i] = PrefabOf<UISprite>("Chapter " + (i + 1) + " Open");
            }
            binding.RoadStraightPrefab = PrefabOf<UISprite>("Road Straight");
            binding.RoadBendPrefab = PrefabOf<UISprite>("Road Bend");
        }

        /// <summary>
        /// Builds the in-game binding with its game, pause, lose, win and tutorial panels and the
        /// play field. It returns the Play Field node so that Build can also store it on the model.
        /// </summary>
        static GameObject BuildGameMenu()
        {
            var root = Node("Game Menu Binding", null);
            var binding = root.AddComponent<PlayGameMenuBinding>();
            binding.TextColor = Color.black;

            binding.PanelGame = Node("Panel Game", root);
            binding.ButtonPause = Node("Button Pause", binding.PanelGame);
            binding.SpriteFirstResource = Sprite("First Goal", binding.PanelGame, "");
            binding.LabelFirstResource = Label("Label First Goal", binding.PanelGame);
            binding.SpriteSecondResource = Sprite("Second Goal", binding.PanelGame, "");
            binding.LabelSecondResource = Label("Label Second Goal", binding.PanelGame);
            binding.ProgressBarRoot = Node("Time Bar", binding.PanelGame);
            binding.ProgressBarTime = Add<UISprite>("Time Bar Fill", binding.ProgressBarRoot);
            binding.LabelSwapLimit = Label("Label Moves", binding.PanelGame);
            binding.LabelScore = Label("Label Score", binding.PanelGame);
            binding.LabelTime = Label("Label Time", binding.PanelGame);

            // The booster binding lives under the game panel and uses that same panel as its
            // Panel, so both show and hide with the game panel.
            var boosters = Add<BoosterMenuBinding>("Boosters", binding.PanelGame);
            boosters.Panel = binding.PanelGame;
            boosters.TextColor = Color.black;
            boosters.ButtonBoosterMoves = Node("Button Booster Moves", boosters.gameObject);
            boosters.LabelBoosterMoves = Label("Label Booster Moves", boosters.ButtonBoosterMoves);
            boosters.ButtonBoosterShuffle = Node("Button Booster Shuffle", boosters.gameObject);
            boosters.LabelBoosterShuffle = Label("Label Booster Shuffle", boosters.ButtonBoosterShuffle);
            boosters.ButtonBoosterRemove = Node("Button Booster Remove", boosters.gameObject);
            boosters.LabelBoosterRemove = Label("Label Booster Remove", boosters.ButtonBoosterRemove);
            boosters.SpriteBoosterRemove = Node("Booster Remove Icon", boosters.ButtonBoosterRemove);
            boosters.SpriteBoosterRemoveBackground = Add<UISprite>("Booster Remove Background", boosters.ButtonBoosterRemove);
            // The remove-booster background gets a ping-pong colour tween from white to yellow.
            boosters.TweenBoosterRemove = boosters.SpriteBoosterRemoveBackground.gameObject.AddComponent<TweenColor>();
            boosters.TweenBoosterRemove.from = Color.white;
            boosters.TweenBoosterRemove.to = Color.yellow;
            boosters.TweenBoosterRemove.style = UITweener.Style.PingPong;
            binding.Boosters = boosters;

            binding.PanelPause = Node("Panel Pause", root);
            binding.ButtonResume = Node("Button Resume", binding.PanelPause);
            binding.LabelQuitHint = Label("Label Quit Hint", binding.PanelPause, "Quit saves the game");
            binding.ButtonRate = Node("Button Rate Game", binding.PanelPause);
            binding.ButtonQuit = Node("Button Quit", binding.PanelPause);
            // Only the quit confirm panel is created inactive, nested in the pause panel. Its
            // buttons are active under it but stay hidden until the panel is switched on.
            binding.PanelQuitConfirm = Node("Panel Quit Confirm", binding.PanelPause, false);
            binding.ButtonQuitConfirm = Node("Button Quit Confirm", binding.PanelQuitConfirm);
            binding.ButtonQuitCancel = Node("Button Quit Cancel", binding.PanelQuitConfirm);

            binding.PanelLose = Node("Panel Lose", root);
            binding.LabelLoseReason = Label("Label Lose Reason", binding.PanelLose);
            binding.LabelLoseCoins = Label("Label Lose Coins", binding.PanelLose);
            binding.ButtonLoseBack = Node("Button Lose Back", binding.PanelLose);
            binding.LabelLoseBack = Label("Label Lose Back", binding.ButtonLoseBack);
            binding.ButtonLoseRetry = Node("Button Retry", binding.PanelLose);

            binding.PanelWin = Node("Panel Win", root);
            binding.LabelWinReason = Label("Label Win Reason", binding.PanelWin);
            binding.Stars = new[] { Node("Win Star 1", binding.PanelWin), Node("Win Star 2", binding.PanelWin), Node("Win Star 3", binding.PanelWin) };
            binding.ButtonWinBack = Node("Button Win Back", binding.PanelWin);

            binding.PanelTutorial = Node("Panel Tutorial", root);
            binding.ButtonTutorialOk = Node("Button Tutorial Ok", binding.PanelTutorial);
            // Four tutorials share one panel. The first two carry level numbers 2 and 3; the last
            // two carry -1.
            binding.Tutorials = new[]
            {
                Tutorial(binding.PanelTutorial, 2, TutorialType.HorizontalLine, "A line gem is placed on your board at the start: match it to clear its row."),
                Tutorial(binding.PanelTutorial, 3, TutorialType.TimeAmount, "This level has a time limit: reach the goal before the clock runs out."),
                Tutorial(binding.PanelTutorial, -1, TutorialType.Special, "Four in a line make a line gem, an L or T shape makes a bomb, five in a line make a hyper gem."),
                Tutorial(binding.PanelTutorial, -1, TutorialType.Hyper, "Swap the hyper gem with a gem to clear every gem of that colour.")
            };

            // Hint and Selection are children of the play field. Session.Cell turns their local
            // positions back into board cells.
            var playField = Node("Play Field", root);
            binding.PlayFieldRoot = playField;
            binding.SpriteHint = Sprite("Hint", playField, "Hint").gameObject;
            binding.SpriteSelection = Sprite("Selection", playField, "Selection").gameObject;
            return playField;
        }

        /// <summary>
        /// Each tutorial gets a content node named after its type, for example "Tutorial Hyper",
        /// holding one label with the given text.
        /// </summary>
        static TutorialBinding Tutorial(GameObject panel, int levelNumber, TutorialType type, string text)
        {
            var content = Node("Tutorial " + type, panel);
            Label("Label Tutorial " + type, content, text);
            return new TutorialBinding { LevelNumber = levelNumber, TutorialType = type, Content = content };
        }

        /// <summary>
        /// Each row of a mask is one byte, the leftmost column in the high bit.
        /// </summary>
        static MapLevelDescriptor Level(int index, string name, int swapLimit, float timeLimit, CellType first, int firstAmount, CellType second, int secondAmount, byte[] blocks = null, byte[] locks = null, byte[] skulls = null)
        {
            // The level index, written as a string, is passed to the descriptor alongside the
            // style, limits and the two goals.
            var level = new MapLevelDescriptor(GameStyle.Basic, index.ToString(), swapLimit, timeLimit, first, firstAmount, second, secondAmount, name);
            // Level is zero-based and LevelNumber one-based, so index 3 gives LevelNumber 4.
            // Omitted masks are stored as null.
            level.Level = index;
            level.LevelNumber = index + 1;
            level.BlockModel.BlockedCells = blocks;
            level.BlockModel.LockCells = locks;
            level.BlockModel.SkullCells = skulls;
            return level;
        }

        /// <summary>
        /// Six levels, indices 0 to 5. In "Ice Field", rows 3 and 4 hold 0x3C, binary 00111100,
        /// which blocks columns 2 to 5. In "Locked Gems", 0x81 locks columns 0 and 7 of rows 2 and
        /// 5. Level 2 has a swap limit of 0 and a time limit of 60.
        /// </summary>
        public static MapLevelDescriptor[] Levels()
        {
            return new[]
            {
                Level(0, "First Steps", 20, 0, CellType.Red, 15, CellType.None, 0),
                Level(1, "Two Colours", 20, 0, CellType.Blue, 12, CellType.Green, 12),
                Level(2, "Against the Clock", 0, 60, CellType.Yellow, 20, CellType.None, 0),
                Level(3, "Ice Field", 25, 0, CellType.None, 0, CellType.None, 0, blocks: new byte[] { 0, 0, 0, 0x3C, 0x3C, 0, 0, 0 }),
                Level(4, "Locked Gems", 25, 0, CellType.Purple, 10, CellType.None, 0, locks: new byte[] { 0, 0, 0x81, 0, 0, 0x81, 0, 0 }),
                Level(5, "Skull Cave", 30, 0, CellType.Orange, 10, CellType.None, 0, blocks: new byte[] { 0, 0, 0, 0, 0, 0, 0x18, 0x18 }, locks: new byte[] { 0x80, 0, 0, 0, 0, 0, 0, 0 }, skulls: new byte[] { 0, 0x24, 0, 0, 0, 0, 0, 0 })
            };
        }
    }

    /// <summary>
    /// Keeps tk2d's UI time as tk2d's UI manager does: started when the scene loads, moved on each
    /// frame.
    /// </summary>
    public class UITimeKeeper : MonoBehaviour
    {
        /// <summary>
        /// Init runs once, when the UI Manager node is created in Build.
        /// </summary>
        void Awake()
        {
            tk2dUITime.Init();
        }

        /// <summary>
        /// Called on every engine frame, so the tk2d UI time advances in step with Session.Run.
        /// </summary>
        void Update()
        {
            tk2dUITime.Update();
        }
    }
}
