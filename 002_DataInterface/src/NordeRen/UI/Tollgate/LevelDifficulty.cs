/*
 * Three values: Normal 0 and default, Hard 1, Inferno 2.
 */
namespace NordeRen.UI.Tollgate
{
	public enum LevelDifficulty
	{
		Normal,
		Hard,
		Inferno
	}
}
