/// <summary>
/// Keys enum whose only member, UserAgreement, is 1, so 0 names no key.
/// </summary>
public enum ePlayerPrefsKeys
{
	UserAgreement = 1
}
