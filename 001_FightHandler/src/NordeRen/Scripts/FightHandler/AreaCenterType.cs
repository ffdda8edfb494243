/*
 * Chooses whether an area is centred on the target (0, the default) or on the caster.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum AreaCenterType
	{
		Target,
		Caster
	}
}
