/// <summary>
/// Holds an integer for each feature name. Several names share a value (enhanceSkill, equipSkill
/// and heroAdvance are all 4), so a value cannot be mapped back to one name. dituijian is 0, the
/// default.
/// </summary>
public enum openLevel
{
	upgradeGift = 6,
	enhanceSkill = 4,
	equipSkill = 4,
	equipPvpSkill = 13,
	equipJinglian = 38,
	tianbaoPrize = 10,
	visitHero = 19,
	tokenShop = 8,
	spiritShop = 16,
	exploitShop = 1,
	mysticalShop = 9,
	vipShop = 1,
	loulan = 35,
	heroTop = 13,
	shachangdianbing = 10,
	manyizhiluan = 25,
	recovery = 16,
	eliteTollgate = 18,
	duobaoqibing = 8,
	heroUpgrade = 3,
	heroAdvance = 4,
	dailyTask = 21,
	checkin = 7,
	sweepTollgate = 20,
	qiuXian = 3,
	publicNotice = 6,
	taskSystem = 5,
	zhenyingzhajiang = 12,
	guoguanzhanjiang = 30,
	family = 22,
	dituijian = 0,
	zhongtuijian = 40,
	gaotuijian = 60,
	createFamily = 22,
	sangumaolu = 37,
	horseBookRefine = 38,
	agate = 24,
	exam = 23
}
