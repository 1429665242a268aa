/*
 * Exposes the player model and a Facebook-initialized flag, both settable.
 */
using GameModel;

namespace Assets.Scripts.Runtime
{
	public interface ILoadLevelCallback
	{
		PlayerModel Player { get; set; }
		bool FacebookInitialized { get; set; }
	}
}
