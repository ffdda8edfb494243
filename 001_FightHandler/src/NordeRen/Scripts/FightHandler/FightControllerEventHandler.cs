/*
 * Signature for fight-controller events that pass one HeroController.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void FightControllerEventHandler(HeroController hero);
}
