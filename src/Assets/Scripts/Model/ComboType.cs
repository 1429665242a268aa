/*
 * Combo kinds, with None as zero, the default unset value.
 */
namespace Assets.Scripts.Model
{
	public enum ComboType
	{
		None = 0,
		HorizontalLine = 1,
		VerticalLine = 2,
		T = 3,
		L = 4
	}
}
