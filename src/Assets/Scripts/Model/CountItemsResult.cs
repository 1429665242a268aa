/*
 * Tallies a count of items with the lowest and highest index they cover, whether any is special,
 * and an optional fixed swap index. The second constructor merges two partial tallies, and
 * GenerateSwapIndex picks an index from the result.
 */
using System;
using Assets.Scripts.Helper;
using UnityEngine;

namespace Assets.Scripts.Model
{
    public struct CountItemsResult
    {
        public int Count;
        public bool HasSpecial;
        public int MinIndex;
        public int MaxIndex;
        public int SwapIndex;

        /// <summary>
        /// -1 marks each of the three index fields as unset.
        /// </summary>
        public CountItemsResult(int count)
        {
            Count = count;
            HasSpecial = false;
            SwapIndex = -1;
            MinIndex = -1;
            MaxIndex = -1;
        }

        /// <summary>
        /// Counts add, the index bounds widen to cover both, HasSpecial is ORed, and r1's SwapIndex
        /// wins when set; it throws if neither side has a MinIndex or MaxIndex. Example: {count 2,
        /// min 4, max 5} with {count 1, min 7, max 7} gives count 3, min 4, max 7.
        /// </summary>
        public CountItemsResult(CountItemsResult r1, CountItemsResult r2)
        {
            Count = r1.Count + r2.Count;
            if (r1.MinIndex != -1 && r2.MinIndex != -1)
                MinIndex = Mathf.Min(r1.MinIndex, r2.MinIndex);
            else if (r1.MinIndex != -1)
                MinIndex = r1.MinIndex;
            else if (r2.MinIndex != -1)
                MinIndex = r2.MinIndex;
            else
                throw new Exception("r1.MinIndex == -1 && r2.MinIndex == -1");
            if (r1.MaxIndex != -1 && r2.MaxIndex != -1)
                MaxIndex = Mathf.Max(r1.MaxIndex, r2.MaxIndex);
            else if (r1.MaxIndex != -1)
                MaxIndex = r1.MaxIndex;
            else if (r2.MaxIndex != -1)
                MaxIndex = r2.MaxIndex;
            else
                throw new Exception("r1.MaxIndex == -1 && r2.MaxIndex == -1");
            HasSpecial = r1.HasSpecial | r2.HasSpecial;
            SwapIndex = r1.SwapIndex != -1 ? r1.SwapIndex : r2.SwapIndex;
        }

        public int ComboLevel
        {
            // A special item forces level 1 whatever the count.
            get { return HasSpecial ? 1 : Count; }
        }

        public int GenerateSwapIndex()
        {
            // Otherwise the index comes from Rnd.Range over MinIndex and MaxIndex + 1; with both
            // bounds unset that range is -1 to 0.
            return SwapIndex != -1 ? SwapIndex : (Rnd.Range(MinIndex, MaxIndex + 1));
        }
    }
}
