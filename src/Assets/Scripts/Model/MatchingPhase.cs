/*
 * Phases of matching; Idle, value zero, is the enum's default.
 */
namespace Assets.Scripts.Model
{
	public enum MatchingPhase
	{
		Idle = 0,
		WaitTriggerPause = 1,
		WaitAfterDestroy = 2,
		WaitCreatedGems = 3,
		ComboPause = 4
	}
}
