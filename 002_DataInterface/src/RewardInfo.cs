public class RewardInfo
{
    /// <summary>
    /// Sprite names of the currencies in the special icon atlas, which names role-property icons by
    /// RolePropertyDef number.
    /// </summary>
    public enum ID
    {
        COIN1 = (int)RolePropertyDef.goldCoin,
        COIN2 = (int)RolePropertyDef.silverCoin,
    }
}
