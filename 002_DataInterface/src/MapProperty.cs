using System.Collections.Generic;

/// <summary>
/// The player's state on one map. TollgateList stays null until one of its stages arrives. The
/// static part looks up map_config through CsvConfigManager.
/// </summary>
public class MapProperty
{
    public int MapID;
    public int StarCount;
    public bool IsGetLowPrize;
    public bool IsGetMidPrize;
    public bool IsGetHighPrize;
    public Dictionary<int, TollgateProperty> TollgateList;

    public static List<MapConfig> MapConfigList
    {
        get { return CsvConfigManager.MapConfigList; }
    }

    /// <summary>
    /// Returns null for a map id that has no row.
    /// </summary>
    public static MapConfig GetMapConfig(int mapID)
    {
        MapConfig config;
        CsvConfigManager.MapConfigDict.TryGetValue(mapID, out config);
        return config;
    }
}
