/*
 * Serializable description of one map level: game style, swap and time limits, two resource goals
 * and a block layout. Its query methods look for any nonzero byte in the block arrays and treat
 * Spawner as the empty resource type.
 */
namespace Assets.Scripts.Model
{
    using Assets.Scripts.Helper;
    using GameModel;
    using UnityEngine;

    [System.Serializable]
    public class MapLevelDescriptor
    {
        #region Public variables

        public string           Id;

        public int              Level;

        public GameStyle        GameStyle;

        public int              SwapLimit;

        public float            TimeLimit;

        public CellType         FirstResourceType;

        public int              FirstResourceAmount;

        public CellType         SecondResourceType;

        public int              SecondResourceAmount;

        [BlockDrawer]
        public BlockModel       BlockModel;

        [HideInInspector]
        public string           Name;

        [HideInInspector]
        public int              CoinsCost;

        [HideInInspector]
        public int              LevelNumber;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Sets nothing; every field keeps its default until assigned.
        /// </summary>
        public MapLevelDescriptor()
        {}

        /// <summary>
        /// Sets everything except Level, CoinsCost and LevelNumber, and gives the level an empty
        /// BlockModel.
        /// </summary>
        public MapLevelDescriptor(GameStyle gameStyle, string id, int swapLimit, float timeLimit, CellType firstResourceType, int firstResourceAmount, CellType secondResourceType, int secondResourceAmount, string name)
        {
            this.GameStyle = gameStyle;
            this.Id = id;
            this.SwapLimit = swapLimit;
            this.TimeLimit = timeLimit;
            this.FirstResourceType = firstResourceType;
            this.FirstResourceAmount = firstResourceAmount;
            this.SecondResourceType = secondResourceType;
            this.SecondResourceAmount = secondResourceAmount;
            this.Name = name;
            this.BlockModel = new BlockModel();
        }

        #endregion

        /// <summary>
        /// True when any of the blocked, lock or skull arrays has a nonzero entry.
        /// </summary>
        public bool HasBlockedCells()
        {
            return 
                this.CheckBlocks(this.BlockModel.BlockedCells) ||
                this.CheckBlocks(this.BlockModel.LockCells) ||
                this.CheckBlocks(this.BlockModel.SkullCells);
        }

        public bool HasSkulls()
        {
            return this.CheckBlocks(this.BlockModel.SkullCells);
        }

        /// <summary>
        /// Null and empty arrays count as having no blocks; otherwise any nonzero byte counts, so
        /// {0, 0, 2} gives true.
        /// </summary>
        private bool CheckBlocks(byte[] blocks)
        {
            if (blocks == null || blocks.Length == 0)
                return false;

            foreach (var block in blocks)
                if (block != 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Spawner marks an unused resource slot, so this is true when at least one slot names
        /// another type.
        /// </summary>
        public bool HasResources()
        {
            return this.FirstResourceType != CellType.Spawner || this.SecondResourceType != CellType.Spawner;
        }
    }    
}
