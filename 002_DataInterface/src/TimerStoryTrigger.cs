/*
 * Pairs a list of story rows with an integer time; the constructor only stores both values.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 时间剧情触发对象
/// </summary>
public class TimerStoryTrigger
{
    public List<ShowStoryConfig> storyList;

    /// <summary>
    /// 设置时间
    /// </summary>
    public int time;

    public TimerStoryTrigger(List<ShowStoryConfig> _list, int _time)
    {
        storyList = _list;
        time = _time;
    }
}
