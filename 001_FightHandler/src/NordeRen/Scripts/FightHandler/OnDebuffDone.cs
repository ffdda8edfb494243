/*
 * Signature for debuff-done callbacks that receive the skill's SkillData.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void OnDebuffDone(SkillData skillData);
}
