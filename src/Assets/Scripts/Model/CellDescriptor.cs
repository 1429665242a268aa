/*
 * Per-cell board state: type, scene object and transform, item controller, flags and effect.
 */
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model
{
    public struct CellDescriptor
    {
        public CellType CellType;
        public GameObject CellObject;
        public Transform CellTransform;
        public ItemController ItemController;
        public CellFlags Flags;
        public EffectType EffectType;

        public bool CanMove
        {
            // Only item colour types can move; for other types the check stops before reading
            // ItemController, so a null controller is fine there.
            get { return CellTypeTools.IsItem(CellType) && !ItemController.IsBusy && (Flags & CellFlags.Destroy) == 0 && (Flags & CellFlags.Blocked) == 0; }
        }
    }
}
