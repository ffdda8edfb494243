/*
 * Signature for debuff-depose callbacks: takes one float and returns nothing.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void DebuffDeposeHandler(float value);
}
