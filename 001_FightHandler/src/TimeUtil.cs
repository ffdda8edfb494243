/*
 * Converts between Unix second timestamps, a server clock and readable strings. SetTimeValue must
 * run first: it stores the server's timestamp, its zone offset and the gap to the device clock.
 * GetServerTime and GetServerStandardTimeStamp then add that gap to the device's UTC seconds, with
 * and without the zone offset. Day, week and 3 a.m. rollover helpers build on these values, and
 * the formatters turn seconds or TimeSpans into clock, countdown and template strings. FormatSpan
 * reuses shared static flag tables and resets them at the start of each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class TimeUtil
{
    private static long _serverTimeStamp = 0;
    private static long _serverTimeInLocal = 0;
    /// <summary>
    /// Zone offset in seconds, 28800 (8 hours) until SetTimeValue replaces it.
    /// </summary>
    private static long _localTimeZone = 3600 * 8;
    //[2015-4-15][增加服务器标准世界时间戳与本地机器世界时间戳差(s)]
    private static long _standardTimeDelta = 0;
    //[2015-4-15][development的测试到，原来使用 _serverTimeInLocal - GetTime()会有误差，所以专门增加一个值]
    private static long _serverTimeDelta = 0;
    /// <summary>
    /// Maps each span letter to a composite-format placeholder, with index 0 to 4 meaning days,
    /// hours, minutes, seconds and milliseconds. Uppercase prints the bare number, while lowercase
    /// pads to two digits, or three for milliseconds.
    /// </summary>
    private static Dictionary<char, string> _spanFormatFields = new Dictionary<char, string> {
		{ 'D', "{0}" },{ 'H', "{1}" },{ 'M', "{2}" },{ 'S', "{3}" },{ 'I', "{4}" },
		{ 'd', "{0}" },{ 'h', "{1:D2}" },{ 'm', "{2:D2}" },{ 's', "{3:D2}" },{ 'i', "{4:D3}" }
	};

    /// <summary>
    /// Records which fields the current format uses, keyed by uppercase letter; a letter is
    /// replaced only on its first use.
    /// </summary>
    private static Dictionary<char, bool> _spanFieldFlags = new Dictionary<char, bool> {
		{ 'D', false },{ 'H', false },{ 'M', false },{ 'S', false },{ 'I', false }
	};

    /// <summary>
    /// A separate copy of the keys, so FormatSpan can reset flag values while iterating without
    /// touching the collection it enumerates.
    /// </summary>
    private static List<char> _spanFields = new List<char>(_spanFieldFlags.Keys);
    ////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 获得当前的周数（为数据计算和容错考虑，每周一凌晨3点开始计算新的一周）
    /// </summary>
    /// <returns>The weeks.</returns>
    public static int GetWeekDays(long timeValue, bool threeHourOffset = true)
    {
        // Returns DayOfWeek, 0 for Sunday through 6 for Saturday. Subtracting three hours makes
        // times before 03:00 count as the previous day: timestamp 0 is a Thursday (4), but with
        // the offset it becomes Wednesday (3).
        if (threeHourOffset)
        {
            timeValue -= 3600 * 3;
        }
        var beginDateTime = new DateTime(1970, 1, 1);
        // One second is 10,000,000 ticks.
        var timeCount = timeValue * 10000000;
        var toNow = new System.TimeSpan(timeCount);
        var represent = beginDateTime.Add(toNow);

        return (int)represent.DayOfWeek;
    }

    public static long LocalTimeZone
    {
        get
        {
            return _localTimeZone;
        }
    }

    /// <summary>
    /// 用于DateTimeKind类型为UTC的通用时间计算
    /// 用于离线状态下的时间处理
    /// </summary>
    /// <returns>The time.</returns>
    public static long GetTime()
    {
        DateTime CurrentDt = DateTime.UtcNow;

        var beginDateTime = new DateTime(1970, 1, 1);
        // Integer division drops the fractional second.
        var timeValue = (CurrentDt.Ticks - beginDateTime.Ticks) / 10000000;

        return timeValue;
    }

    public static int GetDay(long inputtime)
    {
        // Counts whole days since inputtime on the zone-shifted server clock, truncating, so
        // 86,399 seconds counts as 0.
        return (int)((GetServerTime() - inputtime) / 86400);
    }

    public static void SetTimeValue(long timeStampFromServer, long timeZone)
    {
        _localTimeZone = timeZone;
        _serverTimeStamp = timeStampFromServer;
        _serverTimeInLocal = timeStampFromServer + timeZone;

        //[2015-4-15][设置服务器世界时间戳与本地时间戳差(s) = 服务器时间戳(s) 本地时间(s)]
        //[2015-6-20][同时修正本地机器时区(UTC)的问题，目前发现机器时区不正常会导致时间计算不正常]
        _standardTimeDelta = _serverTimeStamp - GetTime();
        // For example, a stamp of 1,000,000 and a zone of 28,800 while the device reads 999,990
        // give a delta of 28,810; when the device later reads 1,000,000, GetServerTime returns
        // 1,028,810.
        _serverTimeDelta = _serverTimeInLocal - GetTime();
    }

    /// <summary>
    /// Gets the now.[服务器当前时间]
    /// </summary>
    /// <returns>The now.</returns>
    public static long GetServerTime()
    {
        return GetTime() + _serverTimeDelta;
    }

    /// <summary>
    /// Returns a day number whose boundary is 03:00 on the zone-shifted server clock: 97,199
    /// seconds gives (97,199 − 10,800) / 86,400 = 0, and one second later gives 1.
    /// </summary>
    public static int GetNewDay()
    {
        //10800 每日三点为结算时间
        return (int)((GetServerTime() - 3 * 3600) / 86400);
    }

    //[2015-4-15][测试中发现，客户端判断时间会有误差，产生计算错误,现在改用服务器标准时间]
    public static long GetServerStandardTimeStamp()
    {
        return GetTime() + _standardTimeDelta;
    }

    public static long GetLocalTime(long inputTime)
    {
        return inputTime + _localTimeZone;
    }

    //WEEK
    //为数据计算和容错考虑，每周一凌晨3点开始计算新的一周
    public static long GetCurrentWeek(bool threeHourOffset = false)
    {
        // Returns the weekday 0 to 6 of server time; unlike GetWeekDays, it skips the 3-hour shift
        // by default.
        return GetWeekDays(GetServerTime(), threeHourOffset);
    }

    /// <summary>
    /// Gets the week begin time.
    /// 根据时间戳返回该时间戳记号当前周的周一零点的时间戳记
    /// </summary>
    /// <returns>The week begin time.</returns>
    /// <param name="timeValue">Time value.</param>
    public static long GetWeekBeginTime(long timeValue)
    {
        var beginDateTime = new DateTime(1970, 1, 1);
        var timeCount = timeValue * 10000000;
        var toNow = new System.TimeSpan(timeCount);
        var represent = beginDateTime.Add(toNow);

        // (DayOfWeek + 6) % 7 counts the days since Monday, so Monday gives 0 and Sunday 6;
        // subtracting that and the time of day lands on Monday 00:00. Timestamp 0, a Thursday at
        // midnight, goes 3 days back to −259,200.
        var weekValue = timeValue - ((((int)represent.DayOfWeek + 6) % 7) * 24 * 3600 + represent.Hour * 3600 + represent.Minute * 60 + represent.Second);

        return weekValue;
    }

    //TIME
    //以默认格式化风格将时间戳格式为可读的日期和时间格式
    //如果需要格式化的是不带时区的时间戳可以传入convertTime为true并将时区参数传入，会将时区信息反映到计算值中
    public static DateTime ToDateTime(long timeValue, bool convertTime = false)
    {
        timeValue = convertTime ? GetLocalTime(timeValue) : timeValue;

        // The epoch is shifted into the device's time zone, so the result depends on the machine
        // setting, in addition to _localTimeZone when convertTime is true.
        DateTime dateTimeStart = System.TimeZone.CurrentTimeZone.ToLocalTime((new System.DateTime(1970, 1, 1)));

        // Appending seven zeros to the text multiplies by 10,000,000, which turns seconds into
        // ticks.
        var timeValueMicro = long.Parse(timeValue + "0000000");

        var TimeSpanLong = new System.TimeSpan(timeValueMicro);

        DateTime retDateTime = dateTimeStart.Add(TimeSpanLong);

        return retDateTime;
    }

    //格式化时间戳，timeValue 为要转化的时间戳
    //&formatString 为文本格式化字符串，与DateTime.toString(fomatString)参数一致
    //如果需要格式化的是不带时区的时间戳可以传入convertTime为true并将时区参数传入，会将时区信息反映到计算值中
    public static string FormatTime(long timeValue, string formatString, bool convertTime = false)
    {
        var date = ToDateTime(timeValue, convertTime);

        //formatString: yyyy-mm-dd hh:mm:ss, Date: 2004-02-12
        return date.ToString(formatString);
    }

    public static string CovertSecondsToTime(long seconds)
    {
        string formatString = "{0}:{1}";
        int hour = (int)(seconds / 3600);
        int min = (int)(seconds % 3600 / 60);
        string hourStr = hour.ToString();
        // hour / 10 == 0 holds for 0 to 9, which get a leading zero. Hours are not wrapped at 24,
        // so 90,000 seconds gives 25:00 and 3,725 gives 01:02.
        if (hour / 10 == 0)
        {
            hourStr = string.Format("0{0}", hour);
        }

        string minStr = min.ToString();
        if (min / 10 == 0)
        {
            minStr = string.Format("0{0}", min);
        }

        return string.Format(formatString, hourStr, minStr);
    }

    public static string CovertSecondsToTimeStr(long seconds)
    {
        string formatString = "{0}:{1}:{2}";
        int hour = (int)(seconds / 3600);
        int min = (int)(seconds % 3600 / 60);
        // 3,725 seconds gives 01:02:05.
        int sec = (int)(seconds % 60);

        string hourStr = hour.ToString();
        if (hour / 10 == 0)
        {
            hourStr = string.Format("0{0}", hour);
        }

        string minStr = min.ToString();
        if (min / 10 == 0)
        {
            minStr = string.Format("0{0}", min);
        }

        string secStr = sec.ToString();
        if (sec / 10 == 0)
        {
            secStr = string.Format("0{0}", sec);
        }

        return string.Format(formatString, hourStr, minStr, secStr);
    }

    /// <summary>
    /// Builds a countdown from localized unit words and skips zero parts, so 90,061 seconds gives 1
    /// day, 1 hour, 1 minute and 1 second. If every shown part is zero, as with 45 seconds and
    /// showSeconds false, the yiwancheng text is returned.
    /// </summary>
    public static string CovertSecondsToCountdownStr(long seconds, bool showSeconds = true)
    {
        int day = (int)(seconds / 86400);
        int hour = (int)(seconds % 86400 / 3600);
        int min = (int)(seconds % 3600 / 60);
        int sec = (int)(seconds % 60);

        string countStr = string.Empty;

        if (day > 0)
        {
            countStr = string.Format("{0}{1}", day, StrDict.GetStr("day_title"));
        }

        if (hour > 0)
        {
            countStr = string.Format("{0}{1}{2}", countStr, hour, StrDict.GetStr("hour_title"));
        }

        if (min > 0)
        {
            countStr = string.Format("{0}{1}{2}", countStr, min, StrDict.GetStr("minute_title"));
        }

        if (showSeconds && sec > 0)
        {
            countStr = string.Format("{0}{1}{2}", countStr, sec, StrDict.GetStr("second_title"));
        }

        if (countStr.Length == 0)
        {
            countStr = StrDict.GetStr("yiwancheng");
        }

        return countStr;
    }

    //以简单的格式化风格将时间戳格式为可读的日期和时间格式
    //如果需要格式化的是不带时区的时间戳可以传入convertTime为true并将时区参数传入，会将时区信息反映到计算值中
    public static string FormatTime(long timeValue, eTimeFormatType formatType, bool convertTime = false)
    {
        var date = ToDateTime(timeValue, convertTime);

        //Simple: 2004-02-12 15:19:21
        if (formatType == eTimeFormatType.Simple)
        {
            return (Util.Strcat("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", date.Year, date.Month, date.Day,
                date.Hour, date.Minute, date.Second));
        }
        else if (formatType == eTimeFormatType.DateOnly)
        {
            return (Util.Strcat("{0:0000}-{1:00}-{2:00}", date.Year, date.Month, date.Day));
        }
        else if (formatType == eTimeFormatType.TimeOnly)
        {
            return (Util.Strcat("{0:00}:{1:00}:{2:00}", date.Hour, date.Minute, date.Second));
        }

        // Any other format type logs an error and yields an empty string.
        Debug.LogError("错误的时间格式类型: " + formatType);
        return string.Empty;
    }


    /// <summary>
    /// 将指定的时间差格式化为易读的形式，大小写的D、H、M、S、I意义如下
    /// 占位符 含义 当使用小写时 引发的行为 格式
    /// D      天数   剩余天数       1..n 数字格式
    /// H      小时   剩余小时       1..n 数字格式
    /// M      分钟   剩余分钟       1..n 数字格式 
    /// S      秒     剩余秒         1..n 数字格式 
    /// I      毫秒   剩余毫秒       1..n 数字格式 
    /// 使用小写时宽度为2（毫秒为3），天数可以用小写d加一位数字指定宽度，如d4
    /// </summary>
    /// <param name="ts">时间差</param>
    /// <param name="fmt">格式化指令</param>
    /// <param name="inTotal">是否以总时间来计算，如果为true，23:60:60计算为小时时是24小时（如果不大写是无影响的）</param>
    /// <returns>格式化后的字符串</returns>
    public static string FormatSpan(TimeSpan ts, string fmt, bool inTotal = true)
    {
        // Clears flags left by the previous call, since the tables are static and shared.
        foreach (var f in _spanFields)
        {
            _spanFieldFlags[f] = false;
        }
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < fmt.Length; i++)
        {
            char c = fmt[i];
            var f = char.ToUpper(c);
            if (_spanFormatFields.ContainsKey(c) && !_spanFieldFlags[f])
            {
                _spanFieldFlags[f] = true;
                // A lowercase d followed by a digit sets the day width, so d4 becomes {0:D4} and
                // the digit is consumed.
                if (c == 'd' && i + 1 < fmt.Length)
                {
                    var c2 = fmt[i + 1];
                    if (c2 >= '1' && c2 <= '9')
                    {
                        builder.Append("{0:D");
                        builder.Append(c2);
                        builder.Append("}");
                        i++;
                        continue;
                    }
                }

                builder.Append(_spanFormatFields[c]);
            }
            else
            {
                // Unknown characters, and repeats of a field already used, are copied literally.
                builder.Append(c);
            }
        }

        int D, H, M, S, I;
        // In total mode each used field takes the whole remainder and then subtracts it, so unused
        // larger units roll down: a span of 1 day 2 hours with h:m gives 26:00, while the
        // component mode below gives 02:00. The casts truncate toward zero.
        if (inTotal)
        {
            D = H = M = S = I = 0;
            if (_spanFieldFlags['D'])
            {
                D = (int)ts.TotalDays;
                ts -= TimeSpan.FromDays(D);
            }
            if (_spanFieldFlags['H'])
            {
                H = (int)ts.TotalHours;
                ts -= TimeSpan.FromHours(H);
            }
            if (_spanFieldFlags['M'])
            {
                M = (int)ts.TotalMinutes;
                ts -= TimeSpan.FromMinutes(M);
            }
            if (_spanFieldFlags['S'])
            {
                S = (int)ts.TotalSeconds;
                ts -= TimeSpan.FromSeconds(S);
            }
            if (_spanFieldFlags['I'])
            {
                I = (int)ts.TotalMilliseconds;
            }
        }
        else
        {
            D = ts.Days;
            H = ts.Hours;
            M = ts.Minutes;
            S = ts.Seconds;
            I = ts.Milliseconds;
        }

        // Fields absent from the format are still passed but simply not referenced.
        return string.Format(builder.ToString(), D, H, M, S, I);
    }

    /// <summary>
    /// 以秒数转化为TimeSpan传入，调用原始格式化方法
    /// </summary>
    /// <param name="secs">秒数</param>
    /// <param name="fmt">格式</param>
    /// <param name="inTotal">是否为按整体时间，之前例子有解释</param>
    /// <returns></returns>
    public static string FormatSpanInSecs(double secs, string fmt, bool inTotal = true)
    {
        // Keeps fractional seconds in the TimeSpan, so the millisecond field can show them.
        return FormatSpan(TimeSpan.FromSeconds(secs), fmt, inTotal);
    }
}
