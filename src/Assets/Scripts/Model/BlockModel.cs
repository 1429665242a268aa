/*
 * Serializable set of byte arrays for blocked, lock and skull cells.
 */
using System;

namespace Assets.Scripts.Model
{
    [Serializable]
    public class BlockModel
    {
        public byte[] BlockedCells;
        public byte[] LockCells;
        public byte[] SkullCells;
    }
}
