/*
 * Four values 0 to 3; None is 0, so unset fields hold None.
 */
namespace NordeRen.UI.Tollgate
{
	public enum AdjustStage
	{
		None,
		FoldSubLevel,
		AdjustMainControl,
		ExpandSubLevel
	}
}
