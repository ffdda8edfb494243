/*
 * Holds one activity's limits exactly as passed to the constructor: whether it is open, its begin
 * and close values, the level and VIP ranges, and a per-platform flag map. It makes no checks of
 * its own.
 */
using System.Collections.Generic;

/// <summary>
/// The server's open window and level/VIP limits for one activity (huodong_limit).
/// </summary>
public class HuoDongLimitData
{
    public bool IsOpen;
    public long Begin;
    public long Close;
    public int MinLevel;
    public int MaxLevel;
    public int MinVip;
    public int MaxVip;
    /// <summary>
    /// The caller's dictionary is kept, not copied, so later changes to it show here.
    /// </summary>
    public Dictionary<PlatformType, bool> PlatformTypeDict;

    public HuoDongLimitData(bool isOpen, long begin, long close, int minLevel, int maxLevel, int minVip, int maxVip, Dictionary<PlatformType, bool> platformTypeDict)
    {
        IsOpen = isOpen;
        Begin = begin;
        Close = close;
        MinLevel = minLevel;
        MaxLevel = maxLevel;
        MinVip = minVip;
        MaxVip = maxVip;
        PlatformTypeDict = platformTypeDict;
    }
}
