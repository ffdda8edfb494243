/*
 * Signature for debuff-create callbacks that receive the skill's SkillData.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void OnDebuffCreate(SkillData skillData);
}
