/*
 * Helpers over CellType: IsItem separates the eight colour types from all other types, and
 * GetColor maps each of those eight to a display tint.
 */
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model
{
    public static class CellTypeTools
    {
        /// <summary>
        /// Extension method, so it can also be called as cellType.IsItem(); every type not listed
        /// returns false.
        /// </summary>
        public static bool IsItem(this CellType cellType)
        {
            switch (cellType)
            {
                case CellType.Red:
                case CellType.Orange:
                case CellType.Yellow:
                case CellType.Green:
                case CellType.Blue:
                case CellType.Purple:
                case CellType.Cyan:
                case CellType.White:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tints are given as 0–255 bytes and converted to Color on return, so 255 becomes 1.0.
        /// </summary>
        public static Color GetColor(CellType cellType)
        {
            switch (cellType)
            {
                case CellType.Yellow:
                     return new Color32(255, 255, 59, 255);
                case CellType.Red:
                     return new Color32(255, 131, 131, 255);
                case CellType.Blue:
                     return new Color32(145, 148, 255, 255);
                case CellType.Purple:
                     return new Color32(255, 53, 218, 255);
                case CellType.White:
                     return new Color32(240, 240, 240, 255);
                case CellType.Green:
                     return new Color32(44, 255, 114, 255);
                case CellType.Orange:
                     return new Color32(253, 164, 66, 255);
                case CellType.Cyan:
                    return new Color32(0, 200, 200, 255);
                // Any non-item type gets plain white.
                default:
                    return Color.white;
            }
        }
    }
}
