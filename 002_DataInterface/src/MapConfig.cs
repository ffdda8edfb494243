using System.Collections.Generic;

/// <summary>
/// One row of map_config, filled by CsvConfigManager.readMapConfig.
/// </summary>
public class MapConfig
{
    public int id;
    public int tollgateCount;
    public List<TollgateListConfig> tollgateList;
    public List<int> needStar;
    public List<PrizeConfig> lowPrizeList;
    public List<PrizeConfig> midPrizeList;
    public List<PrizeConfig> highPrizeList;
}
