/// <summary>
/// Task event kinds numbered from 1, with tollgateX through equipRefineCountX as 1 to 25; 0, the
/// default value, is unnamed.
/// </summary>
public enum taskEventType
{
	tollgateX = 1,
	cortegeEquipX,
	orderXToEquip,
	cortegeXUpgradeY,
	cortegeXAdvanceY,
	equipXUpgradeY,
	talismanXUpgradeY,
	cortegeXSkillY,
	roleXSkillY,
	cortegeCollectX,
	duobaoX,
	zhuluCityX,
	zhuluOfficialLevelX,
	heroTopX,
	roleUpgradeX,
	tollgateChapterPassX,
	cortegeLotteryX,
	orderXToHorseBook,
	ggzjAllPassX,
	zhuluX,
	manyizhiluanX,
	xEpochCortegeCountY,
	collectorX,
	shachangdianbingX,
	equipRefineCountX
}
