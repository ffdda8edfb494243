/*
 * Scene hooks the fight code calls: creating a hero's behavior with a chosen kind, setting its
 * fight origin, darkening the scene for a skill and returning it to normal, and shaking the
 * camera.
 */
namespace NordeRen.Scripts.FightHandler
{
	public interface IFightScene
	{
		void CreateHeroBehavior(HeroController controller, HeroBehaviorType behaviorType = HeroBehaviorType.Normal);

		void SetBehaviorFightOrigin(IHeroBehavior behavior);

		void DarkScene(IHeroBehavior iBehavior, SkillData skillData);

		void BackToNormal();

		void ShakeSceneCamera(ShakeCameraDef shakeCameraDef);
	}
}
