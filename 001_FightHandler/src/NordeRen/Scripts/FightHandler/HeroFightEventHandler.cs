/*
 * Signature for hero fight events that pass the target HeroController.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void HeroFightEventHandler(HeroController target);
}
