/*
 * Target selection: single target (0, the default), multiple targets or an area.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum SelectFuncType
	{
		SingleTarget,
		MultiTarget,
		AreaTarget
	}
}
