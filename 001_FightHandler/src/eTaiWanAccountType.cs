/// <summary>
/// Account kinds: Visitor is 0, Official is 1 and the third member is 11, which leaves 2 to 10
/// unnamed.
/// </summary>
public enum eTaiWanAccountType
{
	Visitor,
	Official,
	FaceBook = 11
}
