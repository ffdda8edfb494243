/*
 * Horizontal is a second name for Linear (0); Parabola is 1.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum MoveType
	{
		Linear,
		Horizontal = Linear,
		Parabola
	}
}
