/// <summary>
/// Implicit values from 0 to 11. Reordering members changes the stored numbers.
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
	qinshihuang
}
