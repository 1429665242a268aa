/*
 * Catalogue of item, block and effect entries per game style, filled in the inspector, plus the
 * prefabs for items, blocks and locks.
 */
namespace Assets.Scripts.Model
{
    using GameModel;
    using UnityEngine;

    public class ItemSetup : MonoBehaviour
    {
        #region Public variables

        public GameStyleItem[] Items;

        public GameStyleItem[] Blocks;

        public GameStyleItem[] Effects;

        public GameStyleSpecific[] GameStyles;

        public GameObject ItemPrefab;

        public GameObject BlockPrefab;

        public GameObject LockPrefab;

        #endregion

        #region Methods
                
        /// <summary>
        /// Linear scan that returns the first item whose game style and cell type both match, or
        /// null if none does.
        /// </summary>
        public GameStyleItem FindItem(GameStyle gameStyle, CellType cellType)
        {
            foreach (var item in this.Items)
            {
                if (item.GameStyle == gameStyle && item.CellType == cellType)
                    return item;
            }
            
            return null;
        }

        /// <summary>
        /// Returns the first block entry whose game style matches, in array order, or null when
        /// none matches.
        /// </summary>
        public GameStyleItem FindBlock(GameStyle gameStyle, BlockType blockType)
        {
            foreach (var item in this.Blocks)
            {
                if (item.GameStyle == gameStyle)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// The same first-match scan over Effects, keyed on game style and effect type.
        /// </summary>
        public GameStyleItem FindEffect(GameStyle gameStyle, EffectType effectType)
        {
            foreach (var item in this.Effects)
            {
                if (item.GameStyle == gameStyle && item.EffectType == effectType)
                    return item;
            }

            return null;
        }

        #endregion
    }
}
