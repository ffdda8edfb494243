/*
 * NoCalculate shares 0 with None, and BuffDuration follows it as 1, so DebuffDuration is 3.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum DurationCaculate
	{
		None,
		NoCalculate = None,
		BuffDuration,
		Buff2Duration,
		DebuffDuration
	}
}
