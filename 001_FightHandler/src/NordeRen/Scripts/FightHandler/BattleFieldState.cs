/*
 * Fight progress states; Waiting is 0, so an unset field reads as Waiting.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum BattleFieldState
	{
		Waiting,
		Processing,
		FightEnd
	}
}
