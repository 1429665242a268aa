/*
 * Checks two helpers without a running game: StringPool's score and time text, and how
 * CountItemsResult merges two runs.
 */
using System;
using Assets.Scripts.Helper;
using Assets.Scripts.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class RulesTests
    {
        [Fact]
        public void StringPoolFormatsScoresAndTimes()
        {
            Assert.Equal("+150", StringPool.GetScoreNumber(150));
            // 125 seconds is 2 minutes 5. At 6000 seconds the minutes run to three digits.
            Assert.Equal("02:05", StringPool.GetTimeNumber(125));
            Assert.Equal("100:00", StringPool.GetTimeNumber(6000));
        }

        [Fact]
        public void CountItemsResultMergesRunsAndNeedsAnIndex()
        {
            var right = new CountItemsResult(2) { MinIndex = 3, MaxIndex = 4, SwapIndex = 4 };
            var left = new CountItemsResult(1) { MinIndex = 2, MaxIndex = 2 };
            // Merges a run of 2 at indices 3–4 with a run of 1 at index 2 into 3 gems spanning
            // 2–4. The swap index 4 is kept from the run that had it.
            var merged = new CountItemsResult(right, left);
            Assert.Equal(3, merged.Count);
            Assert.Equal(2, merged.MinIndex);
            Assert.Equal(4, merged.MaxIndex);
            Assert.Equal(4, merged.GenerateSwapIndex());
            // Merging two runs whose indices were never set throws.
            Assert.Throws<Exception>(() => new CountItemsResult(new CountItemsResult(1), new CountItemsResult(2)));
        }
    }
}
