/*
 * Answers IGameDataProxy by passing each call straight to GameData, or to ThirdPartyAPI for the
 * platform, and keeps no state of its own.
 */
using System.Collections.Generic;

/// <summary>
/// IGameDataProxy for the 001 screens, backed by GameData.
/// </summary>
public class GameDataProxy : IGameDataProxy
{
	public long RoleId
	{
		get { return GameData.roleProperty.ID; }
	}

	public RoleProperty Role
	{
		get { return GameData.roleProperty; }
	}

	public long RoleCortegeId
	{
		get { return GameData.RoleCortegeId; }
	}

	public int PlayerLevel
	{
		get { return GameData.PlayerLevel; }
	}

	/// <summary>
	/// Returns GameData's own list, so any change made through it is a change to GameData's list.
	/// </summary>
	public List<CortegeProperty> CortegeListOrder
	{
		get { return GameData.cortegeListOrder; }
	}

	public int GetRoleProperty(int def)
	{
		return GameData.GetRoleProperty(def);
	}

	public Dictionary<int, object> ServiceData()
	{
		return GameData.ServiceData;
	}

	public string GetStringProperty(string fieldKey)
	{
		return GameData.GetStringProperty(fieldKey);
	}

	public PlatformType GetPlatformType()
	{
		// platformFlag is cast to PlatformType as it is, with no check that it names a defined
		// member.
		return (PlatformType)ThirdPartyAPI.platformFlag;
	}

	public int GetVipPropertyInt(VipProperty vp, int vipLevel = -1)
	{
		return GameData.GetVipPropertyInt(vp, vipLevel);
	}

	public int GetVipPropertyNextInt(VipProperty vp)
	{
		return GameData.GetVipPropertyNextInt(vp);
	}
}
