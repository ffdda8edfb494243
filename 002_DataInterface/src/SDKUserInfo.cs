/// <summary>
/// What the channel SDK reported about its signed-in user (ThirdPartyAPI callbacks fill it); empty
/// and offline until then.
/// </summary>
public class SDKUserInfo
{
	public bool online = false;
	public string userId = string.Empty;
	public string userName = string.Empty;
	public string token = string.Empty;
	public string yyb_refresh_token = string.Empty;
	public string yyb_pay_token = string.Empty;
	public string yyb_pf = string.Empty;
	public string yyb_pf_key = string.Empty;
	public float yyb_rate = 1f;
	public string IOSproductid = string.Empty;
	public string IOSreceipt = string.Empty;
	public string IOSreceiptMd5 = string.Empty;
}
