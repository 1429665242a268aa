using System;
using System.Linq;

namespace GameModel
{
	public static class BoosterTools
	{
		/// <summary>
		/// Every booster type once, aliases left out.
		/// </summary>
		public static readonly BoosterType[] All = Enum.GetValues(typeof(BoosterType)).Cast<BoosterType>().Distinct().ToArray();

		/// <summary>
		/// The special a booster places on a new board; only the horizontal line booster places one.
		/// </summary>
		public static EffectType GetEffect(BoosterType boosterType)
		{
			switch (boosterType)
			{
				case BoosterType.HorizontalLine:
					return EffectType.Horizontal;
				default:
					return EffectType.None;
			}
		}
	}
}
