/*
 * Signature for buff-apply callbacks: takes one float and returns nothing.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void BuffApplyHandler(float value);
}
