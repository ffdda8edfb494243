/// <summary>
/// Epochs by position, from wuchaodai at 0 to qinshihuang at 11. The lower names share those
/// values, so ChunQiu and epoch_chunqiu both equal 1, and ToString may return any name that shares
/// a value.
/// </summary>
public enum epochStatus
{
	wuchaodai,
	chunqiu,
	qinghan,
	sanguo,
	suitang,
	songyuan,
	mingqing,
	zhangliang,
	yuefei,
	sunwu,
	lvbu,
	qinshihuang,
	// Names the recruit and collection screens use for the epochs above.
	HunDun = wuchaodai,
	ChunQiu = chunqiu,
	epoch_chunqiu = chunqiu,
	QinHan = qinghan,
	epoch_qinhan = qinghan,
	SanGuo = sanguo,
	epoch_sanguo = sanguo,
	SuiTang = suitang,
	epoch_suitang = suitang,
	SongYuan = songyuan,
	epoch_songyuan = songyuan,
	MingQing = mingqing,
	epoch_mingqing = mingqing,
	ZhangLiang = zhangliang,
	YueFei = yuefei,
	SunWu = sunwu,
	LvBu = lvbu,
	QinShiHuang = qinshihuang
}
