/*
 * Builds two rich-text strings of customer-service contact lines from config list 3 in
 * GameData.ServiceData and exposes them through static read-only properties. UpdateServiceInfo
 * must run before readers see content; until then ServiceContent1 is null.
 */
using System.Collections.Generic;

public class ServiceInfo
{
    private static string _serviceContent1 = null;
    private static string _serviceContent2;
    private static ServiceInfo instance;

    /// <summary>
    /// Private, so the class is used only through its static members.
    /// </summary>
    private ServiceInfo()
    {
    }

    public static string ServiceContent1
    {
        get { return _serviceContent1; }
    }

    public static string ServiceContent2
    {
        get { return _serviceContent2; }
    }

    public static void UpdateServiceInfo()
    {
        int configListId = 3;       //后台对应客服数据列表
        // If the list is missing, it logs and returns, leaving both strings at their previous
        // values.
        if (!GameData.ServiceData.ContainsKey(configListId))
        {
            Print.Ef("unable to find configlist:[{0}]", configListId);
            return;
        }

        var rows = GameData.ServiceData[configListId] as Dictionary<string, object>;
        
        //列表1信息
        _serviceContent1 = string.Empty;
        // Each entry of sub-list "1" adds its "1" value in a highlighted span followed by two
        // spaces, then its "2" value and a line break, appended in enumeration order; e.g.
        // {"1":"QQ","2":"123"} yields a colored QQ, two spaces, then 123<br>. A missing sub-list
        // leaves the string empty.
        if (rows.ContainsKey("1"))
        {
            var contentArray1 = rows["1"] as Dictionary<string, object>;
            foreach (KeyValuePair<string,object> pair in contentArray1)
            {
                var content = pair.Value as Dictionary<string, object>;
                var content1 = CommonUtil.Strcat("<span style=\"color: #ECB162;\">{0}</span>  ", content["1"]);
                var content2 = CommonUtil.Strcat ("{0}<br>", content ["2"]);
                _serviceContent1 = CommonUtil.Strcat ("{0}{1}{2}", _serviceContent1, content1, content2);
            }
        }

        //列表2信息
        _serviceContent2 = string.Empty;
        // Same format for sub-list "2".
        if (rows.ContainsKey("2"))
        {
            var contentArray1 = rows["2"] as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> pair in contentArray1)
            {
                var content = pair.Value as Dictionary<string, object>;
                var content1 = CommonUtil.Strcat("<span style=\"color: #ECB162;\">{0}</span>  ", content["1"]);
                var content2 = CommonUtil.Strcat ("{0}<br>", content ["2"]);
                _serviceContent2 = CommonUtil.Strcat ("{0}{1}{2}", _serviceContent2, content1, content2);
            }
        }
    }
}
