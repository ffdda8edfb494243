namespace NordeRen.Scripts.FightHandler
{
	/// <summary>
	/// Normal is 0 and the default.
	/// </summary>
	public enum HeroType
	{
		Normal,
		ManYi,
		ManYiNPC,
		LuZhang,
		ShaChangNPC,
		FamilyBoss
	}
}
