/*
 * Signature for buff-depose callbacks: takes one float and returns nothing.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void BuffDeposeHandler(float value);
}
