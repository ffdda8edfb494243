/*
 * Lets fight code fetch skill settings by id, either as a SkillConfig object or as a raw Stream.
 */
using System.IO;
namespace NordeRen.Scripts.FightHandler
{
	public interface IFightConfig
	{
		SkillConfig GetSkillConfig(int skillID);

		Stream LoadSkill(int id);
	}
}
