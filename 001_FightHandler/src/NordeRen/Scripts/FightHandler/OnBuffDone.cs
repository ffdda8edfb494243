/*
 * Signature for buff-done callbacks that receive the skill's SkillData.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void OnBuffDone(SkillData skillData);
}
