/*
 * Fight modes are numbered from 1: tollgateFight is 1 and clanSevenGroupFight is 16, so 0, the
 * default value, names no mode.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum FightTypeConfig
	{
		tollgateFight = 1,
		manyizhiluanFight,
		compareFight,
		heroTopFight,
		duobaoqibingFightHorse,
		shachangdianbingFightWu,
		loulanFight,
		eliteTollgateFight,
		duobaoqibingFightBook,
		shachangdianbingFightWen,
		guoguanzhanjiangFight,
		familybossFight,
		eliteBossManyiFight,
		eliteBossTaishouFight,
		clanSafeGuardFight,
		clanSevenGroupFight
	}
}
