/// <summary>
/// Numbers activity kinds from 1 upward, each member one above the previous, so no member takes the
/// default value 0.
/// </summary>
public enum eActivityType
{
    HeroTop = 1,
    DuoBao,
    ZhuLuZhengShou,
    ZhuLuTanSuo,
    ManYiZhiLuan,
    HeXinPVE,
    ShaChangDianBing,
    ZhengZhanLouLan,
    TuJianZuHe,

    MeiRiRenWu,
    DengJiLiBao,
    QianDaoLiBao,
    ManHanQuanXi,
    TokenShop,
    SpiritShop,
    MysticalShop,

    ExploitShop,
    VipShip,

    ZhuLuBoss,
    GuoGuanZhanJiang,
    ClanShop,
    ClanLimitShop,
    ClanBoss,
    /// <summary>
    /// Ends at 24; inserting any earlier member would shift every later value.
    /// </summary>
    VipBag,
}
