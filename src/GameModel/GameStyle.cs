/*
 * Lists game styles; Basic, value zero, is the only one.
 */
namespace GameModel
{
	public enum GameStyle
	{
		Basic
	}
}
