using System.Collections.Generic;

/// <summary>
/// One row of tollgate_base_config, filled by position by CsvConfigManager.readTollgateConfig.
/// </summary>
public class TollgateConfig
{
    public int id;
    public int mapID;
    public int difficultyType;
    public int bossType;
    public int levelLimit;
    public int fightLimit;
    public int strenthConsume;
    public int silver;
    public int monsterCaptain;
    public int backgroundID;
    public string sceneName;
}

/// <summary>
/// One stage group of a map_config row: the stage ids of its difficulties.
/// </summary>
public class TollgateListConfig
{
    public int[] list;
}

/// <summary>
/// One row of tollgate_monster_prize_config: up to three prize tiers.
/// </summary>
public class TollgatePrizeConfig
{
    public int id;
    public List<List<PrizeConfig>> allPrizeList;
}
