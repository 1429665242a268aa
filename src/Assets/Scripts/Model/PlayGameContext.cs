/*
 * Builds and holds everything one match-three level needs: the level limits, the current game
 * style's item types, sprites and colors, the effect pools and sprites, and the grid, matching and
 * move-detection objects. It also keeps the in-game menu labels in step with the player's current
 * game. The constructor must fill the per-style lookups before it hands itself to GridModel and
 * MatchingController. GenerateItems then fills the grid with a layout that has enough moves. The
 * Update* methods cache the last shown value and rewrite a label only when that value changes or
 * when forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GameModel;

using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;


namespace Assets.Scripts.Model 
{
    public class PlayGameContext 
    {
        public readonly PlayerModel  Player;

		public readonly MapLevelDescriptor LevelDescriptor;
        public readonly int    LevelSwapLimit;
        public readonly float  LevelTimeLimit;
        public readonly List<CellType>              ItemTypes;
        public readonly Dictionary<CellType, string> MapSprites;
        public readonly Dictionary<CellType, Color>  MapColors;

        public readonly GridModel GridModel;
        public readonly MatchingController MatchingController;
        public readonly MovementDetector   MovementDetector;

        public readonly LabelPool Labels;
        public readonly SpriteLabelPool SpriteLabels;

		public readonly BaseParticleSystemPool DestroyEffectPool;
		public readonly BaseParticleSystemPool HorizontalEffectPool;
		public readonly BaseParticleSystemPool VerticalEffectPool;
		public readonly BaseParticleSystemPool ExplosionEffectPool;
		public readonly BaseParticleSystemPool BlockEffectPool;
		public readonly BaseParticleSystemPool SkullEffectPool;
        public readonly BaseParticleSystemPool LockEffectPool;
        public readonly GameStyleSpecific GameStyleSpecific;


        public readonly string VerticalEffectSprite;
        public readonly string HorizontalEffectSprite;
        public readonly string ExplosionEffectSprite;
        public readonly string HyperEffectSprite;
        public readonly Color  HyperEffectColor;

        public readonly Dictionary<BlockType, GameStyleItem> MapExtraItems;

        // Temp state cache variables
        private long displayedSwapLimit;
        private int  displayedTimeLimit;
        private int  displayedScore;
        private int displayedFirstResource;
        private int displayedSecondResource;
        private readonly String movesFormat;
        private readonly String timeFormat;


        public TutorialType ActivateTutorial = TutorialType.None;

        public readonly PlayGameMenuBinding MenuBinding;
        public readonly LocalCoroutineRunner LocalCoroutineRunner;
        
        public PlayGameContext(PlayerModel player, MapLevelDescriptor levelDescriptor, PlayGameMenuBinding menuBinding) 
        {
            Player      = player;
            LevelDescriptor     = levelDescriptor;
			// Integer math rounds the bonus down: a limit of 20 gives 20 + 500/100 = 25, and a
			// limit of 30 gives 30 + 750/100 = 37.
			LevelSwapLimit      = levelDescriptor.SwapLimit + levelDescriptor.SwapLimit * 25 / 100; // +25%
            LevelTimeLimit      = levelDescriptor.TimeLimit;

            ItemTypes  = new List<CellType>();
            MapSprites = new Dictionary<CellType, string>();
            MapColors  = new Dictionary<CellType, Color>();

            MenuBinding = menuBinding;

            // -1 marks that nothing has been shown yet, so the first non-forced update normally
            // writes the label; the two resource caches start at 0 instead, so a zero count is
            // written only when forced.
            displayedSwapLimit = -1;
            displayedTimeLimit = -1;
            displayedScore     = -1;

          	// The scene must hold an object with exactly this name carrying a
          	// LocalCoroutineRunner, or this line throws and the context is never built.
          	LocalCoroutineRunner =  GameObject.Find("Local Coroutine Runner").GetComponent<LocalCoroutineRunner>();

		    IGlobalGameStateCallback mainModel = MainModel.Instance;
            movesFormat = mainModel.GetLocal("Moves Format");
            timeFormat = MainModel.Instance.GetLocal("Time Format");
          	
			Labels = mainModel.Labels;
			SpriteLabels = mainModel.SpriteLabels;

			GameStyle gameStyle = levelDescriptor.GameStyle;

            // Item effect pools are chosen per game style, while the ice, skull and lock block
            // pools are looked up by block type alone.
            DestroyEffectPool = mainModel.GetDestroyEffectPool(gameStyle);
            HorizontalEffectPool = mainModel.GetEffectPool(gameStyle, EffectType.Horizontal);
            VerticalEffectPool = mainModel.GetEffectPool(gameStyle, EffectType.Vertical);
            ExplosionEffectPool = mainModel.GetEffectPool(gameStyle, EffectType.Explosive);
            BlockEffectPool = mainModel.GetEffectPool(BlockType.Ice);
            SkullEffectPool = mainModel.GetEffectPool(BlockType.Skull);
            LockEffectPool = mainModel.GetEffectPool(BlockType.Lock);
        
  			ItemSetup itemSetup = mainModel.GetItemSetup();
                  	
            VerticalEffectSprite    = itemSetup.FindEffect(gameStyle, EffectType.Vertical                  ).Sprite;
            HorizontalEffectSprite  = itemSetup.FindEffect(gameStyle, EffectType.Horizontal                ).Sprite;
            ExplosionEffectSprite   = itemSetup.FindEffect(gameStyle, EffectType.Explosive                 ).Sprite;
            HyperEffectSprite       = itemSetup.FindEffect(gameStyle, EffectType.Hyper                     ).Sprite;
            HyperEffectColor		= itemSetup.FindEffect(gameStyle, EffectType.Hyper                     ).Color;

            // Only blocks of the current style are kept, and Add throws if that style lists the
            // same BlockType twice.
            MapExtraItems = new Dictionary<BlockType, GameStyleItem>();
            foreach (GameStyleItem extraItem in itemSetup.Blocks) 
            {
                if (extraItem.GameStyle == gameStyle)
                {
                    MapExtraItems.Add(extraItem.BlockType, extraItem);
                }
            }
            // If several entries match, the last one wins; if none match, GameStyleSpecific keeps
            // its default value.
            foreach (GameStyleSpecific specificItem in itemSetup.GameStyles)
            {
				if (specificItem.GameStyle == gameStyle)
				{
					this.GameStyleSpecific = specificItem;
				}
            }


            // Fills the three per-style lookups keyed by CellType, and a duplicate CellType within
            // the style makes Add throw. They are complete before the grid objects below receive
            // this context.
            foreach (GameStyleItem item in itemSetup.Items) 
            {
                if (item.GameStyle != gameStyle) 
                { 
                    continue;
                }
                ItemTypes.Add(item.CellType);
                MapSprites.Add(item.CellType, item.Sprite);
                MapColors.Add(item.CellType, item.Color);
            }

            // The cell array generated by GridModel is passed to both MatchingController and
            // MovementDetector, so both work on the same cells.
            GridModel = new GridModel(this);
            CellDescriptor[][] cells = GridModel.GenerateGrid();
            MatchingController = new MatchingController(this, cells);
            MovementDetector   = new MovementDetector(GridModel, cells);

            // Resource widgets show only when the level names a resource type, and the sprite
            // lookup throws KeyNotFoundException if that type is not among the current style's
            // items.
            MenuBinding.SpriteFirstResource.gameObject.SetActive(levelDescriptor.FirstResourceType != CellType.None);
            MenuBinding.LabelFirstResource.gameObject.SetActive(levelDescriptor.FirstResourceType  != CellType.None);
            if (levelDescriptor.FirstResourceType != CellType.None) 
            {
                MenuBinding.SpriteFirstResource.SetSprite(MapSprites[levelDescriptor.FirstResourceType]);
            }
            MenuBinding.SpriteSecondResource.gameObject.SetActive(levelDescriptor.SecondResourceType != CellType.None);
            MenuBinding.LabelSecondResource.gameObject.SetActive(levelDescriptor.SecondResourceType != CellType.None);
            if (levelDescriptor.SecondResourceType != CellType.None) 
            {
                MenuBinding.SpriteSecondResource.SetSprite(MapSprites[levelDescriptor.SecondResourceType]);
            }
        }

        /// <summary>
        /// Re-prepares the cells until MovementDetector counts at least 9 available moves, then
        /// generates items with the current game's effect count; there is no attempt limit, so it
        /// returns only once such a layout turns up.
        /// </summary>
        public void GenerateItems() 
        {
            while (true) 
            {
                GridModel.PrepareCells();
                int moves = MovementDetector.CountMoves(false);
                if (moves < 9) 
                {
                    continue;
                }
                GridModel.GenerateItems(Player.CurrentGame.EffectCount);

                break;
            }
        }

        public void UpdateTimeProgress(bool force) 
        {
            // The bar fills as the remaining time drops: with a 60 s limit and 45.7 s left, fill
            // is 1 - 45.7/60 ≈ 0.24. It is set before the cache check, so it moves every call
            // while the label changes once per whole second.
            MenuBinding.ProgressBarTime.fillAmount = 1f - Mathf.Clamp01(Player.CurrentGame.TimeLimit / LevelTimeLimit);
            if (LevelTimeLimit <= 0 || (displayedTimeLimit == (int) Player.CurrentGame.TimeLimit && !force)) 
            {
                return; 
            }
            // The label shows elapsed over total time: with a 60 s limit and 45 cached seconds it
            // shows 15 and 60 through StringPool.
            displayedTimeLimit = (int) Player.CurrentGame.TimeLimit;
			MenuBinding.LabelTime.text = String.Format(timeFormat,
				StringPool.GetTimeNumber((int) LevelTimeLimit - displayedTimeLimit),
				StringPool.GetTimeNumber((int) LevelTimeLimit),
				string.Empty);
        }

        public void UpdateSwapLimit(bool force) 
        {
            if (LevelSwapLimit <= 0 || (displayedSwapLimit == Player.CurrentGame.SwapLimit && !force)) 
            {
                return; 
            }
            displayedSwapLimit = Player.CurrentGame.SwapLimit;

            // The ratio of swaps left to the boosted limit picks the marker: with a limit of 25, 8
            // left gives 0.32 and "~~~", 5 gives 0.2 and "~~", and 3 gives 0.12 and "~".
            float amountPercent = (float) Player.CurrentGame.SwapLimit / LevelSwapLimit;
			MenuBinding.LabelSwapLimit.text = String.Format(movesFormat, 
				displayedSwapLimit,
				amountPercent >= 0.3f ? "~~~" : (amountPercent >= 0.15f ? "~~" : "~"));
			// Dark red warns when fewer than 5 swaps remain and the level is not yet won;
			// otherwise the label uses the normal dark text color.
			MenuBinding.LabelSwapLimit.color = (displayedSwapLimit < 5 && !VictoryConditions()) ?
					new Color32(96, 0, 0, 255) : new Color32(23, 16, 7, 255);
        }

        public void UpdateResourceAmount(bool force) 
        {
            // The score is truncated to int for both the cache and the label, so fractional
            // changes do not redraw it.
            if (displayedScore != (int) Player.CurrentGame.Score || force) 
            {
				MenuBinding.LabelScore.text = String.Format(MainModel.Instance.GetLocal("Score Format"), displayedScore = (int) Player.CurrentGame.Score);
            }
            if (LevelDescriptor.FirstResourceType != CellType.None) 
            {
                if (displayedFirstResource != Player.CurrentGame.CollectedItems[LevelDescriptor.FirstResourceType] || force) 
                {
                    displayedFirstResource = Player.CurrentGame.CollectedItems[LevelDescriptor.FirstResourceType];
					// The collected count is capped at the target, and both numbers are padded to
					// width 2: 3 of 10 shows " 3/10" and 12 of 10 shows "10/10".
					MenuBinding.LabelFirstResource.text = String.Format("{0,2}/{1,2}", Mathf.Min(displayedFirstResource, LevelDescriptor.FirstResourceAmount), LevelDescriptor.FirstResourceAmount);
                }
            }
            if (LevelDescriptor.SecondResourceType != CellType.None) 
            {
                if (displayedSecondResource != Player.CurrentGame.CollectedItems[LevelDescriptor.SecondResourceType] || force) 
                {
                    displayedSecondResource = Player.CurrentGame.CollectedItems[LevelDescriptor.SecondResourceType];
					MenuBinding.LabelSecondResource.text = String.Format("{0,2}/{1,2}", 
						Mathf.Min(displayedSecondResource, LevelDescriptor.SecondResourceAmount), LevelDescriptor.SecondResourceAmount);
                }
            }
        }

        /// <summary>
        /// Order matters: the player copies grid state before the grid is destroyed, and the saved
        /// game is removed by CurrentGame.LevelId before CurrentGame is set to null.
        /// </summary>
        public void Quit(bool deleteSavedGame) 
        {
            Player.Update(GridModel);
            GridModel.Destroy();

            if (deleteSavedGame)
                Player.SavedGames.Remove(Player.CurrentGame.LevelId);

            Player.CurrentGame = null;

            GC.Collect();
        }

        public bool CheckVictory() 
        {
            return VictoryConditions();
        }

        /// <summary>
        /// Every check must pass: each named resource is collected up to its amount and no blocked
        /// cells are left. A level with neither resource type is won as soon as the grid has no
        /// blocked cells.
        /// </summary>
        public bool VictoryConditions()
        {
            bool result = true;
            if(LevelDescriptor.FirstResourceType != CellType.None)
            {
                if (LevelDescriptor.FirstResourceAmount > Player.CurrentGame.CollectedItems[LevelDescriptor.FirstResourceType])
                {
                    result = false;
                }
            }
            if (LevelDescriptor.SecondResourceType != CellType.None)
            {
                if (LevelDescriptor.SecondResourceAmount > Player.CurrentGame.CollectedItems[LevelDescriptor.SecondResourceType])
                {
                    result = false;
                }
            }
            if(GridModel.HasBlockedCells()) //The level can only be completed when all blocks has removed
            {
                result = false;
            }
            return result;
        }
    }
}
