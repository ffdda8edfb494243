/*
 * Names which value source a calculation uses; None is 0, the default.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum BDValueCalculate
	{
		None,
		BuffValue,
		AobaiBuffValue,
		Buff2Value,
		DebuffValue
	}
}
