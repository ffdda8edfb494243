/*
 * Cast styles start at 1, so 0, the default value, has no name here.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum CastStyle
	{
		Instant = 1,
		Channel
	}
}
