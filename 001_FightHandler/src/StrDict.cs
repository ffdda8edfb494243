/*
 * Turns keys into display text using two dictionaries filled from XML string tables, and builds
 * the keys for objects, properties, talents, skills, maps, tollgates, cities and official levels.
 * The static constructor creates every map. The first GetStr call runs InitStrDict, which loads
 * the "string" and "name_string" tables through GameScriptProxy's resourceProxy. strDic takes
 * precedence over nameDic, and a key found in neither is returned unchanged, so missing text shows
 * up as its key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

//都用不存在的key做参数，便于扩充
//各种获取常用名字
//新测试用的字符串：字符串必须脱机时静态取出，字符串可以在游戏运行时多次取用。这两个函数分开，避免易用错。
public static class StrDict
{
    static public bool IsInit = false;
    static public Dictionary<int, string> namePrefixMap;
    static public Dictionary<int, string> descPrefixMap;
    static public Dictionary<int, string> otherObjectNameMap;
    static public Dictionary<int, string> otherIdNameMap;
    static public Dictionary<int, string> propertyNameMap;
    static public Dictionary<int, string> talentNameMap;
    static public Dictionary<string, string> strDic;
    static public Dictionary<string, string> nameDic;

    public static void InitStrDict()
    {
        if (IsInit)
        {
            return;
        }
        // Clear needs both dictionaries already created; the static constructor runs before this
        // method is first used, so they always are.
        strDic.Clear();
        nameDic.Clear();
        InitStrDic();
        InitNameDic();
        // This is set even when InitDic returned early without a resource proxy or stopped at a
        // duplicate key, so a later call never retries the load.
        IsInit = true;
    }

    static StrDict()
    {

        namePrefixMap = new Dictionary<int, string>();
        // Keyed by the eObjectType value cast to int. GetObjectName formats names only for the
        // five types added here, and GetObjectDesc reads the matching descPrefixMap.
        namePrefixMap.Add((int)eObjectType.ObjCortegeTypeId, "CORTEGE_NAME_{0}"); //格式字符串，用{} 代表通配符，下同
        namePrefixMap.Add((int)eObjectType.ObjItemTypeId, "ITEM_NAME_{0}");
        namePrefixMap.Add((int)eObjectType.ObjCortegeDebrisTypeId, "CORTEGE_DEBRIS_NAME_{0}");
        namePrefixMap.Add((int)eObjectType.ObjItemDebrisTypeId, "ITEM_DEBRIS_NAME_{0}");
        namePrefixMap.Add((int)eObjectType.ObjTalentTypeId, "TALISMAN_TALENT_NAME_{0}");
		

        descPrefixMap = new Dictionary<int, string>();
        descPrefixMap.Add((int)eObjectType.ObjCortegeTypeId, "CORTEGE_DESC_{0}");
        descPrefixMap.Add((int)eObjectType.ObjItemTypeId, "ITEM_DESC_{0}");
        descPrefixMap.Add((int)eObjectType.ObjCortegeDebrisTypeId, "CORTEGE_DEBRIS_DESC_{0}");
        descPrefixMap.Add((int)eObjectType.ObjItemDebrisTypeId, "ITEM_DEBRIS_DESC_{0}");
        descPrefixMap.Add((int)eObjectType.ObjTalentTypeId, "TALISMAN_TALENT_DESC_{0}");

        //没有统一管理对象的全局变量归并到一個统一的id类型里
        otherObjectNameMap = new Dictionary<int, string>();
        // These four object types map to one fixed key each, ignoring typeId.
        otherObjectNameMap.Add((int)eObjectType.ObjGoldId, "gold");
        otherObjectNameMap.Add((int)eObjectType.ObjMoneyId, "money");
        otherObjectNameMap.Add((int)eObjectType.ObjTalismanScoreId, "ghost");
        otherObjectNameMap.Add((int)eObjectType.ObjCortegeTournamentId, "junliang");

        otherIdNameMap = new Dictionary<int, string>();
        // Keyed by eSpecialProp rather than object type; both admin-power IDs share the same key.
        otherIdNameMap.Add((int)eSpecialProp.ObjExploit, "exploit");
        otherIdNameMap.Add((int)eSpecialProp.ObjReputation, "reputation");
        otherIdNameMap.Add((int)eSpecialProp.ObjTalismanScore, "ghost");
        otherIdNameMap.Add((int)eSpecialProp.ObjCortegeUpgradePoint, "crotege_upgrade_point");
        otherIdNameMap.Add((int)eSpecialProp.ObjAdminPower, "admin_power");
        otherIdNameMap.Add((int)eSpecialProp.ObjLocalAdminPower, "admin_power");
        otherIdNameMap.Add((int)eSpecialProp.ObjContribution, "constribution");

        //cortege_property_10	将领等级
        //cortege_property_11	将领血量
        //cortege_property_12	将领攻击
        //cortege_property_13	将领防御
        //cortege_property_14	将领破阵
        //cortege_property_15	将领内政
        //cortege_property_16	将领活力
        //item_property_10	          装备强化等级
        //item_property_20	          装备血量
        //item_property_30	          装备攻击
        //item_property_40	          装备防御
        //item_property_50	          装备内政
        //item_property_60	          装备活力
        // 前缀部分

        propertyNameMap = new Dictionary<int, string>();
        // Only cortege and item have property prefixes, and GetPropertyName rejects every other
        // object type.
        propertyNameMap.Add((int)eObjectType.ObjCortegeTypeId, "cortege_property_{0}");
        propertyNameMap.Add((int)eObjectType.ObjItemTypeId, "item_property_{0}");

        talentNameMap = new Dictionary<int, string>();
        // Entry 1 is the name prefix and entry 2 the description prefix. Neither holds a
        // placeholder, so the talent ID is appended through "{0}{1}".
        talentNameMap.Add(1, "cortege_talent_name_");
        talentNameMap.Add(2, "cortege_talent_desc_");
        strDic = new Dictionary<string, string>();
        nameDic = new Dictionary<string, string>();
    }

    /// <summary>
    /// Any key can be passed in; when no table holds it, the same string comes back.
    /// </summary>
    static public string GetStr(string key)
    {
        InitStrDict();

        if (strDic.ContainsKey(key))
        {
            return strDic[key];
        }

        if (nameDic.ContainsKey(key))
        {
            return nameDic[key];
        }

        return key;
    }

    /// <summary>
    /// An indexer on propertyNameMap would throw for other types, so the type is checked first;
    /// unknown types log an error and return an empty string.
    /// </summary>
    static public string GetPropertyName(int objectType, int propertyKey)
    {
        if (objectType == (int)eObjectType.ObjCortegeTypeId || objectType == (int)eObjectType.ObjItemTypeId)
        {
            return GetStr(Util.Strcat(propertyNameMap[objectType], propertyKey));
        }

        Debug.LogError("unknown objectType to GetPropertyName");
        return String.Empty;
    }

    static public string GetTalentName(int typeId)
    {
        // Builds the key from the name prefix followed by typeId.
        return GetStr(Util.Strcat("{0}{1}", talentNameMap[1], typeId));
    }
    static public string GetTalentDesc(int typeId)
    {
        return GetStr(Util.Strcat("{0}{1}", talentNameMap[2], typeId));
    }

	static public string GetMapName(int mapID)
	{
		// For mapID 3 the key is "MAP_NAME_3", and its text comes back if a table holds it.
		StringBuilder sb = new StringBuilder ();
		return GetStr(sb.AppendFormat("MAP_NAME_{0}",mapID).ToString());

	}

	static public string GetTollgateName(int tollgateID)
	{
		StringBuilder sb = new StringBuilder ();
		return GetStr(sb.AppendFormat ("TOLLGATE_NAME_{0}",tollgateID).ToString());

	}

	static public string GetCityName(int CityID)
	{
		StringBuilder sb = new StringBuilder ();
		return GetStr(sb.AppendFormat ("CITY_NAME_{0}",CityID).ToString());
		
	}

	static public string GetOfficialName(int level ){
		StringBuilder sb = new StringBuilder ();
		return GetStr(sb.AppendFormat ("OFFICIAL_LEVEL_NAME_{0}",level).ToString ());
	}

    //为了避免调用时的写法统一，“物品”类型以item开头
    static public string GetObjectName(int objectType, int typeId)
    {
        // Object type is checked first. The third branch tests typeId against eSpecialProp values
        // whatever objectType is, so an unlisted objectType with such a typeId still resolves
        // through otherIdNameMap.
        if (objectType == (int)eObjectType.ObjGoldId || objectType == (int)eObjectType.ObjMoneyId
            || objectType == (int)eObjectType.ObjTalismanScoreId || objectType == (int)eObjectType.ObjCortegeTournamentId
            )
        {
            return GetStr(otherObjectNameMap[objectType]);
        }
        else if (objectType == (int)eObjectType.ObjCortegeTypeId || objectType == (int)eObjectType.ObjItemTypeId
            || objectType == (int)eObjectType.ObjCortegeDebrisTypeId || objectType == (int)eObjectType.ObjItemDebrisTypeId
            || objectType == (int)eObjectType.ObjTalentTypeId
            )
        {
            // The prefix for the type and typeId go to Util.Strcat to form the lookup key.
            string str = namePrefixMap[objectType];
            string strFormat = Util.Strcat(str, typeId);
            strFormat = GetStr(strFormat);
            return strFormat;
        }
        else if (typeId == (int)eSpecialProp.ObjExploit || typeId == (int)eSpecialProp.ObjReputation
             || typeId == (int)eSpecialProp.ObjTalismanScore || typeId == (int)eSpecialProp.ObjCortegeUpgradePoint
             || typeId == (int)eSpecialProp.ObjAdminPower || typeId == (int)eSpecialProp.ObjLocalAdminPower
             || typeId == (int)eSpecialProp.ObjContribution
            )
        {
            return GetStr(otherIdNameMap[typeId]);
        }

        // This is reached only when neither objectType nor typeId matched a branch.
        Debug.LogError("unknown objectType to GetObjectName");
        return String.Empty;
    }

    static public string GetSkillName(int typeId)
    {
        // Skill keys use a literal format rather than a prefix map.
        string str = Util.Strcat("SKILL_NAME_{0}", typeId);
        return GetStr(str);
    }

    static public string GetSkillDesc(int typeId)
    {
        string str = Util.Strcat("SKILL_DESC_{0}", typeId);
        return GetStr(str);
    }

    //为了避免调用时的写法统一，“物品”类型以item开头
    static public string GetObjectDesc(int objectType, int typeId)
    {
        // Unlike GetObjectName, this has no fixed-name or special-prop branch; only the five
        // prefixed types have descriptions.
        if (objectType == (int)eObjectType.ObjCortegeTypeId || objectType == (int)eObjectType.ObjItemTypeId
            || objectType == (int)eObjectType.ObjCortegeDebrisTypeId || objectType == (int)eObjectType.ObjItemDebrisTypeId
            || objectType == (int)eObjectType.ObjTalentTypeId
            )
        {
            string str = descPrefixMap[objectType];
            string strFormat = Util.Strcat(str, typeId);
            strFormat = GetStr(strFormat);
            return strFormat;
        }

        Debug.LogError("unknown objectType to GetObjectDesc ");
        return String.Empty;
    }

    static public void InitStrDic()
    {
        InitDic(strDic, "string");
    }

    static public void InitNameDic()
    {
        InitDic(nameDic, "name_string");
    }

    /// <summary>
    /// Reads every &lt;string&gt; element under the root, using its "name" attribute as the key and
    /// its inner text as the value.
    /// </summary>
    static public void InitDic(Dictionary<string,string> dic, string fileName)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // Setting XmlResolver to null keeps the loader from fetching external resources the
        // document refers to.
        xmlDoc.XmlResolver = null;
        // Instance creates a component when none exists, so in practice this returns early only
        // when resourceProxy is unset.
        if (GameScriptProxy.Instance == null || GameScriptProxy.Instance.resourceProxy == null)
        {
            return;
        }
        // The resource proxy chooses where the named table comes from; LoadString below shows one
        // file-based way of building such a stream.
        Stream stream = GameScriptProxy.Instance.resourceProxy.LoadString(fileName);
        
        xmlDoc.Load(stream);

        XmlElement rootElement = xmlDoc.DocumentElement;
        XmlNodeList nodeList = rootElement.GetElementsByTagName("string");
        foreach (XmlNode node in nodeList)
        {
            XmlElement ele = (XmlElement)node;
            string key = ele.GetAttribute("name");
            string str = ele.InnerText;

            // On the first duplicate the load stops: entries read before it stay, and everything
            // after it is dropped.
            if (dic.ContainsKey(key))
            {
                Debug.LogError(String.Format("duplicate key in string.xml : {0}", key));
                return;
            }

            // Converts the two-character sequences backslash-t and backslash-n in the XML text
            // into real tab and newline characters.
            str = str.Replace("\\t", "\t").Replace("\\n", "\n");
            dic.Add(key, str);
        }
    }
    /// <summary>
    /// Reads Config/string_config/&lt;resName&gt;.xml from the folder above Application.dataPath
    /// into memory. For example, "string" resolves to .../Config/string_config/string.xml, and null
    /// is returned if the file is absent.
    /// </summary>
    public static Stream LoadString(string resName)
    {
        string pathFormat = Path.Combine(Application.dataPath, "../Config/string_config/{0}.xml");

        string path = String.Format(pathFormat, resName);
        if (!File.Exists(path))
        {
            Debug.LogError(String.Format("{0} not finde", resName));
            return null;
        }

        byte[] bytes = File.ReadAllBytes(path);
        MemoryStream memory = new MemoryStream(bytes);

        return memory;
    }
}
