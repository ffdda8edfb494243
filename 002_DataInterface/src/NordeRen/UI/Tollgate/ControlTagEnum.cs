/*
 * Fifteen values numbered 0 to 14 in declaration order; reordering members changes every later
 * number.
 */
namespace NordeRen.UI.Tollgate
{
	public enum ControlTagEnum
	{
		CloseSubLevel,
		NormalFight,
		HardFight,
		InfernoFight,
		NormalMultiFight,
		HardMultiFight,
		InfernoMultiFight,
		CloseTollgate,
		CloseStarExchange,
		GetLowPrize,
		GetMidPrize,
		GetHighPrize,
		CloseSweepPanel,
		EnsureFlushCount,
		CancelFlushCount
	}
}
