/*
 * Effect anchors are numbered 0 to 6; the later names are aliases, so Hero equals MyBody (6).
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum EffectBind
	{
		MyModel,
		TargetModel,
		MyFront,
		MyWeapon,
		EnemyCenter,
		AllyCenter,
		MyBody,
		Model = MyModel,
		Hero = MyBody,
		Target = TargetModel,
		Self = MyFront,
		enemyList = EnemyCenter,
		allyList = AllyCenter
	}
}
