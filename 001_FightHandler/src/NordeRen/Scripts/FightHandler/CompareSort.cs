/*
 * Sort orders for comparisons; None is 0, the default, and Random is 3.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum CompareSort
	{
		None,
		Greater,
		Less,
		Random
	}
}
