/// <summary>
/// Role properties that StrDict names as rewards, by RolePropertyDef number.
/// </summary>
public enum eSpecialProp
{
    ObjContribution = (int)RolePropertyDef.constribution,
    ObjReputation = (int)RolePropertyDef.reputation,
    ObjExploit = (int)RolePropertyDef.exploit,
    ObjCortegeUpgradePoint = (int)RolePropertyDef.crotegeUpgradePoint,
    ObjTalismanScore = (int)RolePropertyDef.spiritCoin,
    ObjAdminPower = (int)RolePropertyDef.adminPower,
    ObjLocalAdminPower = (int)RolePropertyDef.adminPowerBase,
}
