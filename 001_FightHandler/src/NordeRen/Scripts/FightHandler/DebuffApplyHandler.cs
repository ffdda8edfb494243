/*
 * Signature for debuff-apply callbacks: takes one float and returns nothing.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void DebuffApplyHandler(float value);
}
