/// <summary>
/// The player's state on one stage (tollgate_list / tollgate data messages). The static part looks
/// up tollgate_base_config and tollgate_monster_prize_config through CsvConfigManager.
/// </summary>
public class TollgateProperty
{
    public int MapID;
    public int TollgateID;
    public int FightCount;
    public bool IsPassed;

    public static bool CheckIsTollgateExist(int tollgateID)
    {
        return CsvConfigManager.TollgateConfigDict.ContainsKey(tollgateID);
    }

    /// <summary>
    /// Returns null for a stage id that has no row.
    /// </summary>
    public static TollgateConfig GetTollgateConfig(object tollgateID)
    {
        TollgateConfig config;
        CsvConfigManager.TollgateConfigDict.TryGetValue(System.Convert.ToInt32(tollgateID), out config);
        return config;
    }

    public static TollgatePrizeConfig GetTollgatePrizeConfig(int tollgateID)
    {
        TollgatePrizeConfig config;
        CsvConfigManager.TollgatePrizeConfigDict.TryGetValue(tollgateID, out config);
        return config;
    }
}
