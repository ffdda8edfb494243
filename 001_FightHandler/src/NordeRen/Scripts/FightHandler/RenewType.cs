/*
 * Renew modes from Cover (0, the default) through Undo (5).
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum RenewType
	{
		Cover,
		StackTime,
		StackValue,
		StackTimeValue,
		CoverByValue,
		Undo
	}
}
