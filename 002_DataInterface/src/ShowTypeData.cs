/*
 * Holds one display-type entry parsed from a server message: its order, its show type and whether
 * it is in use.
 */
using System.Collections.Generic;

public class ShowTypeData 
{
    public int Order; // 排序
    public int ShowType;
    public bool InUse; // 是否使用

    public ShowTypeData(Dictionary<string, object> data)
    {
        Order = data["order"].ToInt();
        ShowType = data["show_type"].ToInt();
        InUse = data["in_use"].ToBool();
    }
}
