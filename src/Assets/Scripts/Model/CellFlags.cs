/*
 * Bit flags for a cell's status; several combine, None is zero.
 */
namespace Assets.Scripts.Model
{
	[System.Flags]
	public enum CellFlags
	{
		None = 0,
		Destroy = 1,
		Swapped = 1 << 1,
		Blocked = 1 << 2,
		MarkedByEffect = 1 << 3,
		DestroyedByEffect = 1 << 4
	}
}
