/*
 * Builds, on first read of Instance, a table of title records from the title_base_index_data
 * config. Each of the first three inner arrays becomes a sorted TitleData list keyed by
 * NameSysType 1, 2 and 3. The setter can replace the cached instance; after it is set to null, the
 * next read loads the config again.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;


public class NameSysArray
{
    JArray TitleJarray;
    public Dictionary<NameSysType, List<TitleData>> TitleDic = new Dictionary<NameSysType, List<TitleData>>();

    static private NameSysArray _instance;
    private NameSysArray()
    {
        TitleJarray = JSONConfigManager.GetArrayConfigData("title_base_index_data");
        // k is both the NameSysType value and one more than the array position. Example: array 0
        // fills type 1.
        for (int k = 1; k <= 3; k++)
        {
            // A missing config or a null entry skips that type, so TitleDic may hold fewer than
            // three keys.
            if (TitleJarray != null && TitleJarray[k - 1] != null)
            {
                List<TitleData> list = new List<TitleData>();
                JArray ja = TitleJarray[k-1] as JArray;
                foreach (JObject jab in ja)
                {
                    TitleData td = new TitleData();
                    td.icon_id = Convert.ToInt64(jab["icon_id"]);
                    td.small_icon_id = Convert.ToInt64(jab["small_icon_id"]);
                    td.duration_day = Convert.ToInt64(jab["duration_day"]);
                    td.buff_skill_id = Convert.ToInt64(jab["buff_skill_id"]);
                    td.title_id = Convert.ToInt64(jab["title_id"]);

                    td.type = Convert.ToInt32(jab["type"]);
                    td.is_show_type = Convert.ToInt32(jab["is_show_type"]);
                    td.index = Convert.ToInt32(jab["index"]);
                    td.fight_type_list = jab["fight_type_list"] as JArray;
                    list.Add(td);
                }
                list.Sort();
                TitleDic.Add((NameSysType)k, list);
            }
        }
    }
    static public NameSysArray Instance
    {
        get
        {
            if(_instance != null)
            {
                return _instance;
            }
            // Not locked; the first caller builds the instance from config.
            _instance = new NameSysArray();
            return _instance;
        }
        set 
        {
            _instance = value;
        }
    }
}
