using System.Collections.Generic;

/// <summary>
/// The player's campaign state. MapList stays null until the first map_list arrives (Init), which
/// MainView reads as "maps not loaded yet".
/// </summary>
public class MapData
{
    public Dictionary<int, MapProperty> MapList;
    public long LastRushTime;
    public int FreeResetCount;
    public int TollgateBuyCount;

    public void Init()
    {
        MapList = new Dictionary<int, MapProperty>();
    }
}
