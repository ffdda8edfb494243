/*
 * Failed is -1 and Win is 1, so the default value 0 reads as Processing.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum FightResult
	{
		Failed = -1,
		Processing,
		Win
	}
}
