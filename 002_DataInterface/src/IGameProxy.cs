/// <summary>
/// Account channels ErrorCollect compares ThirdPartyAPI.platformFlag with.
/// </summary>
public class IGameProxy
{
	public enum GameAccountType
	{
		I4 = (int)PlatformType.as_i,
		DH = 144,
		Android = (int)PlatformType.Android,
	}
}
