/*
 * Count modes: Roll is 0, the default, and FixedCount is 1.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum DoCountType
	{
		Roll,
		FixedCount
	}
}
