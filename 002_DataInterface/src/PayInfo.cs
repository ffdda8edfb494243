/// <summary>
/// The last purchase handed to the SDK (ThirdPartyAPI.Purchase).
/// </summary>
public class PayInfo
{
	public string order;
	public string name;
	public string des;
	public int count;
	public double price;
	public string cbUrl;
	public int appServerId;
	public string productId;
	public string attach;
}
