/// <summary>
/// One "objectType|attachType|attachCount" prize entry of map_config or
/// tollgate_monster_prize_config.
/// </summary>
public class PrizeConfig
{
    public int objectType;
    public int attachType;
    public int attachCount;
}
