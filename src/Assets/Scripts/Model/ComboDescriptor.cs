/*
 * Combo type and level that cannot change, plus a settable position; the two-argument constructor
 * starts at the origin so Position can be filled in later.
 */
using UnityEngine;

namespace Assets.Scripts.Model
{
    public struct ComboDescriptor
    {
        public readonly ComboType Type;
        public readonly int ComboLevel;
        public Vector3 Position;

        public ComboDescriptor(ComboType type, int comboLevel)
        {
            Type = type;
            ComboLevel = comboLevel;
            Position = Vector3.zero;
        }

        public ComboDescriptor(ComboType type, int comboLevel, Vector3 position)
        {
            Type = type;
            ComboLevel = comboLevel;
            Position = position;
        }
    }
}
