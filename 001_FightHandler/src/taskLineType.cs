/// <summary>
/// Task lines by position, from mainLine at 0 through equipRefine at 24, so inserting a member
/// shifts every later value.
/// </summary>
public enum taskLineType
{
	mainLine,
	cortegeUpgrade,
	cortegeLottery,
	cortegePut,
	equipPut,
	equipUpgrade,
	horseBook,
	duobao,
	talisman,
	guoguanzhanjiang,
	shachangdianbing,
	heroTop,
	zhulu,
	manyizhiluan,
	skill,
	advanceLevel,
	officialLevel,
	collector,
	cortegeCollectMq,
	cortegeCollectSy,
	cortegeCollectSt,
	cortegeCollectSg,
	cortegeCollectQh,
	cortegeCollectCq,
	equipRefine
}
