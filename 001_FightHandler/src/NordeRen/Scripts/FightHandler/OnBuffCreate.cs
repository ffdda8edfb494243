/*
 * Signature for buff-create callbacks that receive the skill's SkillData.
 */
namespace NordeRen.Scripts.FightHandler
{
	public delegate void OnBuffCreate(SkillData skillData);
}
