/*
 * Signature for DOT-depose callbacks: takes no arguments and returns nothing.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void DOTDeposeHandler();
}
