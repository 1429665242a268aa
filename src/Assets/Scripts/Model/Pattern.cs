/*
 * Holds the integer tables L1 to L4 and T1 to T4, grouped into AllL and AllT, and the result type
 * that gridModel.CheckPatterns returns to MatchingController.
 */
using GameModel;

namespace Assets.Scripts.Model
{
	public struct PatternResult
	{
		public readonly bool Result;
		public readonly int[] Pattern;
		public int SwapX, SwapY;
		public PatternResult(bool result, int[] pattern, int swapX, int swapY)
		{
			Result = result;
			SwapX = swapX;
			SwapY = swapY;
			Pattern = pattern;
		}

		/// <summary>
		/// A failed result: no pattern, and both swap coordinates -1.
		/// </summary>
		public PatternResult(bool result)
		{
			Result = result;
			Pattern = null;
			SwapX = -1;
			SwapY = -1;
		}
	}

	public static class Pattern
	{
		/// <summary>
		/// Each table has ten entries; MatchingController adds a result's Pattern length to its
		/// running score count.
		/// </summary>
		public static int[] L1 = {0, 0, 0, 1, 0, 2, -1, 2, -2, 2};
		public static int[] L2 = {0, 0, 0, 1, 0, 2, 1, 2, 2, 2};
		public static int[] L3 = {0, 0, 0, 1, 0, 2, 1, 0, 2, 0};
		public static int[] L4 = {0, 0, 1, 0, 2, 0, 2, 1, 2, 2};
		public static int[] T1 = {0, 0, 1, 0, 2, 0, 1, 1, 1, 2};
		public static int[] T2 = {0, 0, 0, 1, 0, 2, -1, 2, 1, 2};
		public static int[] T3 = {0, 0, 0, 1, 0, 2, 1, 1, 2, 1};
		public static int[] T4 = {0, 0, 0, 1, 0, 2, -1, 1, -2, 1};
		public static int[][] AllL = {L1, L2, L3, L4};
		public static int[][] AllT = {T1, T2, T3, T4};
	}
}
