using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// 称号数据
/// </summary>
public class TitleData : IComparer<TitleData>, IComparable<TitleData>
{
    /// <summary>
    /// 图标ID
    /// </summary>
    public long icon_id;
    /// <summary>
    /// 运营资源显示展示
    /// 1:无区分，2:仅EVE，3:仅怪猎，4：通用5：仅无
    /// </summary>
    public int is_show_type;
    public long small_icon_id;
    /// <summary>
    /// 1:收集类/2:BOSS/3:VIP/4:充值/
    /// </summary>
    public int type;
    /// <summary>
    /// 持续天数，0是永久
    /// </summary>
    public long duration_day;
    public long buff_skill_id;
    /// <summary>
    /// 称号ID
    /// </summary>
    public long title_id;
    public int index;

    /// <summary>
    /// 战斗类型
    /// </summary>
    public JArray fight_type_list;
	/// <summary>
	/// Sorts by index, ascending. Equal indexes return 0 and List.Sort is unstable, so titles that
	/// tie have no fixed order. A null argument throws.
	/// </summary>
	public int Compare(TitleData leftData, TitleData rightData)
	{
		if (leftData.index > rightData.index)
		{
			return 1;
		}
		else if (leftData.index < rightData.index)
		{
			return -1;
		}
		else
		{
			return 0;
		}
	}

    /// <summary>
    /// Passes this as the left side, so the lower index sorts first.
    /// </summary>
    public int CompareTo(TitleData chatInfo)
    {
        return Compare(this, chatInfo);
    }

}
