/*
 * Two values: MainLevel is 0 and the default, SubLevel is 1.
 */
namespace NordeRen.UI.Tollgate
{
	public enum LevelControlType
	{
		MainLevel,
		SubLevel
	}
}
