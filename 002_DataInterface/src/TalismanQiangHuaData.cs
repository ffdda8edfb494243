/*
 * Captures one item for ordering: its id, its total experience from
 * HorseAndBookInfoUIHandle.GetTotalExp, and its config's top level. Compare sorts by top level and
 * then by experience, both ascending. CompareTo applies the same rule, so sorting agrees with or
 * without this comparer.
 */
using System;
using System.Collections.Generic;

public class TalismanQiangHuaData : IComparer<TalismanQiangHuaData>, IComparable<TalismanQiangHuaData>
{
    public long fangruId;
    public int thisIdExp;
    public int topLevel;

    private TalismanQiangHuaData()
    { }

    public TalismanQiangHuaData(ItemProperty ip)
    {
        fangruId = ip.ID;
        thisIdExp = HorseAndBookInfoUIHandle.GetTotalExp(ip);
        topLevel = ip.Config.topLevel;
    }

    public TalismanQiangHuaData(TalismanQiangHuaData source)
    {
        fangruId = source.fangruId;
        thisIdExp = source.thisIdExp;
        topLevel = source.topLevel;
    }

    /// <summary>
    /// Example: top levels 3 and 5 give -2, so the left item sorts first. Equal top levels fall
    /// through to the experience difference.
    /// </summary>
    public int Compare(TalismanQiangHuaData leftData, TalismanQiangHuaData rightData)
    {
        int ret = leftData.topLevel - rightData.topLevel;
        if (ret != 0)
        {
            return ret;
        }
        return leftData.thisIdExp - rightData.thisIdExp;
    }

    public int CompareTo(TalismanQiangHuaData qianghuaData)
    {
        return Compare(this, qianghuaData);
    }
}
