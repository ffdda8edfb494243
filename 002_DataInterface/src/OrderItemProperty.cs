/// <summary>
/// 商品的定義儲存格子
/// </summary>
public class OrderItemProperty
{
	/// <summary>
	/// Plain public fields with no checks: ints start at zero and strings at null until set.
	/// </summary>
	public int ItemId;
	public string ItemName;
	public int GoldCount;
	public int PlusCount;
	public int OrderMode;
	public int FirstCharge;
	public double ItemPrice;
	public string ProductId;
    public int ItemType;
}
