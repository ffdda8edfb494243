/*
 * Loads the "fate_list" config into AllFateConfig, keyed by quality, and checks whether a fate's
 * required objects are in place. Type 4 objects are looked up among the equipped and cheering
 * corteges; any other type is looked up in the equipment worn at a given lineup order. The lookup
 * tables start as GameData's, can be swapped with SetData and are restored with SetDefaultData, so
 * the checks can run against other data. IsActiveFate keeps each fate's isActive flag and queues
 * fates that become active into newActive, which showFateNewActive shows in one panel and then
 * empties. GetOneFateDesc turns a fate into rich-text markup for display.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;


public class FateInfo
{
    public int FateIndex;
    public int ObjectType;
    public List<int> ObjectList;
    public List<KeyValuePair<int, int>> EffectList;
    public bool isActive;

    /// <summary>
    /// These hold references to GameData's dictionaries taken at type initialization. If GameData
    /// later assigns new dictionaries, only SetDefaultData picks them up.
    /// </summary>
    public static Dictionary<int, CortegeProperty> EquipCortegeList = GameData.EquipCortegeList;
    public static Dictionary<int, CortegeProperty> CheerCortegeList = GameData.CheerCortegeList;
    public static Dictionary<int, Dictionary<int, ItemProperty>> EquipItemList = GameData.EquipItemList;


    /// <summary>
    /// InitAllFateConfig fills this once. Each list holds every fate of one quality across all
    /// object types, sorted by FateIndex.
    /// </summary>
    public static Dictionary<int, List<FateInfo>> AllFateConfig = new Dictionary<int, List<FateInfo>>();
    public static bool HasCalAllFate = false;
    /// <summary>
    /// Expects JSON shaped as quality, then object type, then fate index, then { object_list:
    /// [ids], effect_list: [{ effect_field, effect_value }] }, all keys numeric. Returns false
    /// without reloading when anything is already loaded, and true after a load.
    /// </summary>
    public static bool InitAllFateConfig()
    {
        long startTicks = System.DateTime.Now.Ticks;
        if (AllFateConfig.Count > 0)
            return false;

        JObject fateListConfig = JSONConfigManager.GetConfigData("fate_list");
        //quality
        foreach (KeyValuePair<string, JToken> qualityEntry in fateListConfig)
        {
            int quality = System.Convert.ToInt32(qualityEntry.Key);
            List<FateInfo> qualityFates = new List<FateInfo>();

            //fate
            JObject qualityTypes = (JObject)qualityEntry.Value;
            foreach (KeyValuePair<string, JToken> typeEntry in qualityTypes)
            {
                // fate part
                JObject typeFates = (JObject)typeEntry.Value;
                foreach (KeyValuePair<string, JToken> fateEntry in typeFates)
                {
                    FateInfo fate = new FateInfo();
                    fate.ObjectType = System.Convert.ToInt32(typeEntry.Key);
                    fate.FateIndex = System.Convert.ToInt32(fateEntry.Key);
                    fate.ObjectList = new List<int>();
                    fate.EffectList = new List<KeyValuePair<int, int>>();
                    JObject fateConfig = (JObject)fateEntry.Value;

                    //一个命格的条件和属性
                    JArray objectList = (JArray)fateConfig["object_list"];
                    JArray effectList = (JArray)fateConfig["effect_list"];
                    for (int i = 0; i < objectList.Count; i++)
                    {
                        int id = Convert.ToInt32(objectList[i]);
                        fate.ObjectList.Add(id);
                    }

                    for (int i = 0; i < effectList.Count; i++)
                    {
                        JObject tempJO = (JObject)effectList[i];
                        fate.EffectList.Add(new KeyValuePair<int, int>(Convert.ToInt32(tempJO["effect_field"]), Convert.ToInt32(tempJO["effect_value"])));
                    }

                    qualityFates.Add(fate);
                }
            }
            // Fates from every object type of this quality are merged before sorting, so FateIndex
            // is the only ordering inside a list.
            qualityFates.InsertSort(FateCompare);
            AllFateConfig.Add(quality, qualityFates);
        }
        long endTicks = System.DateTime.Now.Ticks;
        // The elapsed load time is handed to LineupUIHandle in DateTime ticks, which are 100 ns
        // units.
        LineupUIHandle.initAllFateConfigData = endTicks - startTicks;
        return true;
    }

    public static void SetData(Dictionary<int, CortegeProperty> EquipCortegeList,
        Dictionary<int, CortegeProperty> CheerCortegeList, Dictionary<int, Dictionary<int, ItemProperty>> EquipItemList)
    {
        FateInfo.EquipCortegeList = EquipCortegeList;
        FateInfo.CheerCortegeList = CheerCortegeList;
        FateInfo.EquipItemList = EquipItemList;
    }

    public static void SetDefaultData()
    {
        EquipCortegeList = GameData.EquipCortegeList;
        CheerCortegeList = GameData.CheerCortegeList;
        EquipItemList = GameData.EquipItemList;
    }

    /// <summary>
    /// Sorts ascending by FateIndex; equal indexes compare as 0.
    /// </summary>
    private static int FateCompare(FateInfo fateA, FateInfo fateB)
    {
        if (fateA.FateIndex < fateB.FateIndex)
            return -1;
        if (fateA.FateIndex > fateB.FateIndex)
            return 1;
        else return 0;
    }

    /// <summary>
    /// order is the lineup slot passed on to PutOnEquipment, and it is ignored for type 4 fates.
    /// For example, if objects A and B are required and only B is in place, the list reads "A, B"
    /// with B wrapped in the highlight span. That joined text is the first format argument of
    /// "fatedesc1" for type 4, or of "fatedesc2" otherwise. Each effect then appends "fateeffect"
    /// with its property name and value; the value turns green when IsActive is set, and the whole
    /// text is wrapped in a div coloured by IsActive.
    /// </summary>
    public static string GetOneFateDesc(FateInfo fateinfo, int order, bool IsActive)
    {
        StringBuilder fateDescBuilder = new StringBuilder();
        fateDescBuilder.Append(StrDict.GetStr("FATE_NAME_" + fateinfo.FateIndex));
        fateDescBuilder.Append(": ");

        StringBuilder need = new StringBuilder();
        for (int i = 0; i < fateinfo.ObjectList.Count; i++)
        {
            if (i > 0) need.Append(", ");
            string objectname = CommonUtil.GetObjectName(fateinfo.ObjectType, fateinfo.ObjectList[i]);
            if (PutOnObject(fateinfo.ObjectType, fateinfo.ObjectList[i], order))
            {
                objectname = String.Format("<span style=\"color:#caa892;\">{0}</span>",
                    CommonUtil.GetObjectName(fateinfo.ObjectType, fateinfo.ObjectList[i]));
            }
            need.Append(objectname);
        }
        if (fateinfo.ObjectType == 4)
            fateDescBuilder.Append(String.Format(StrDict.GetStr("fatedesc1"), need.ToString()));
        else
            fateDescBuilder.Append(String.Format(StrDict.GetStr("fatedesc2"), need.ToString()));

        foreach (KeyValuePair<int, int> kv in fateinfo.EffectList)
        {
            // Property names are looked up with category 4 for every effect.
            string t_PropertyName = StrDict.GetPropertyName(4, kv.Key);
            string t_value = kv.Value.ToString();
            if (IsActive == true)
                t_value = String.Format("<span style=\"color:#69d911;\">{0}</span>", kv.Value);
            fateDescBuilder.Append(String.Format(StrDict.GetStr("fateeffect"), t_PropertyName, t_value));
        }
        string fateDesc;
        if (IsActive == true)
            fateDesc = string.Format("<div><br><span style=\"color:#caa892;\">{0}</span></br></div>",fateDescBuilder.ToString());
        else
            fateDesc = string.Format("<div><br><span style=\"color:#815846;\">{0}</span></br></div>",fateDescBuilder.ToString());
       
        return fateDesc;
    }

    //当前是否装备
    public static bool HasEquipFate(int CortegeTypeID, int EquipTypeID)
    {
        return false;
    }

    public static void clearCortegeFate(int fateIndex)
    {
        List<FateInfo> fateList = AllFateConfig[fateIndex];
        foreach (var f in fateList)
        {
            f.isActive = false;
        }
    }

    /// <summary>
    /// Holds the indexes of fates that IsActiveFate found newly active since the last
    /// clearNewActive. It is static and shared by all callers.
    /// </summary>
    public static List<int> newActive = new List<int>();

    /// <summary>
    /// Checks each required object in order and stops at the first missing one, clearing isActive.
    /// An empty ObjectList counts as active. Only a change from inactive to active queues FateIndex
    /// into newActive, so checking an already active fate again adds nothing.
    /// </summary>
    public static bool IsActiveFate(FateInfo fateInfo, int order)
    {
        bool is_active_old = fateInfo.isActive;
        foreach (int objtype in fateInfo.ObjectList)
        {
            if (PutOnObject(fateInfo.ObjectType, objtype, order) == false)
            {
                fateInfo.isActive = false;
                return false;
            }
        }
        if (is_active_old == false)
            newActive.Add(fateInfo.FateIndex);
        fateInfo.isActive = true;
        return true;
    }

    /// <summary>
    /// Unlike IsActiveFate, this only asks whether at least one cortege of each required type id is
    /// owned, per GameData.GetCortegeCountByType, whatever ObjectType is. It leaves isActive and
    /// newActive untouched.
    /// </summary>
    public static bool IsActiveFateAll(FateInfo fateInfo)
    {
        foreach (int objtype in fateInfo.ObjectList)
        {
            if (GameData.GetCortegeCountByType(objtype) == 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// ObjType 4 means corteges and ignores order; every other value means equipment at slot order.
    /// </summary>
    public static bool PutOnObject(int ObjType, int TypeID, int order)
    {
        if (ObjType == 4)
            return PutOnCortege(TypeID);
        else
            return PutOnEquipment(order, TypeID);
    }

    //阵法是否存在有效的装备中
    public static bool PutOnCortege(int CortegeTypeID)
    {
        // Scans the equipped corteges first, then the cheering ones, and returns true on the first
        // typeID match.
        foreach (var c in EquipCortegeList.Values)
        {
            if (c.typeID == CortegeTypeID)
            {
                return true;
            }
        }
        foreach (var c in CheerCortegeList.Values)
        {
            if (c.typeID == CortegeTypeID)
            {
                return true;
            }
        }
        return false;
    }
    //这个位置的装备中是否存在指定种类的装备
    public static bool PutOnEquipment(int order, int EquipTypeID)
    {
        // A slot order with no entry counts as nothing equipped rather than throwing.
        if (EquipItemList.ContainsKey(order) == false)
            return false;
        foreach (var c in EquipItemList[order].Values)
        {
            if (c.typeID == EquipTypeID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds one congratulation line per queued fate index, in queue order, and shows them all in
    /// a single UI_HeroFate panel added under rootPanel. With an empty queue no panel is made. The
    /// queue is emptied either way, so each activation is announced once.
    /// </summary>
    public static void showFateNewActive(GameObject rootPanel)
    {
        bool need_show = false;
        StringBuilder fateDescBuilder = new StringBuilder();
        foreach (int t_newactive in newActive)
        {
            fateDescBuilder.Append("恭喜你 " + StrDict.GetStr("FATE_NAME_" + t_newactive) + " 已激活\n");
            need_show = true;
        }
        if (need_show == true)
        {
            UnityEngine.Object resource = ResourceManager.Instance.LoadResource("UIPanel/FateActive/UI_HeroFate");
            GameObject fightPowerPanel = UnityEngine.Object.Instantiate(resource) as GameObject;
            Transform contentTransform = fightPowerPanel.transform.FindChild("Content");
            contentTransform.GetComponent<dfLabel>().Text = fateDescBuilder.ToString();
            rootPanel.AddChild(fightPowerPanel);
        }
        clearNewActive();
    }

    /// <summary>
    /// This is a coroutine, so it does nothing unless run through StartCoroutine. After one second
    /// it sets the panel's Content label to content.
    /// </summary>
    public static IEnumerator delateShow(GameObject fightPowerPanel, string content)
    {
        yield return new WaitForSeconds(1f);
        Transform contentTransform = fightPowerPanel.transform.FindChild("Content");
        contentTransform.GetComponent<dfLabel>().Text = content;
    }

    public static void clearNewActive()
    {
        newActive.Clear();
    }
}
