/// <summary>
/// ThirdPartyAPI.platformFlag values ChargeUIHandle picks the payment path by; channels PlatformType
/// has no member for take numbers of their own.
/// </summary>
public static class Platform
{
	public const int YYB_ANDROID = (int)PlatformType.yyb_WX_a;
	public const int GOOGLE_ANDROID = (int)PlatformType.tw_gp_a;
	public const int EFUN_ANDROID = 140;
	public const int EFUN_IOS = 141;
	public const int MY_GAME_ANDROID = 142;
	public const int YYB_IOS = 143;
}
