/*
 * HP is 1 and Power is 2; 0, the default value, has no name.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum ModifyType
	{
		HP = 1,
		Power
	}
}
