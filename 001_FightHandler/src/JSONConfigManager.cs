/*
 * Caches parsed JSON configuration by name, in one cache for object-rooted files and one for
 * array-rooted files. GetConfigData and GetArrayConfigData return the cached value or load the
 * text through the resource proxy, parse it and store it, while the Read methods parse on every
 * call without caching. InitPreLoadConfig warms both caches from the preload lists, and
 * ClearConfigCache empties them so the next get parses again.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class JSONConfigManager
{
    public static Dictionary<string, JObject> ConfigList = new Dictionary<string, JObject>();
    public static Dictionary<string, JArray> ArrayConfigList = new Dictionary<string, JArray>();
    public static List<string> PreLoadConfigList = new List<string>(){

    };

    /// <summary>
    /// Names listed here are parsed as arrays; a file whose root is an object makes JArray.Parse
    /// throw.
    /// </summary>
    public static List<string> PreLoadArrayConfigList = new List<string>(){
        "role_level_config",
    };


    public static void InitPreLoadConfig()
    {
        foreach (string item in PreLoadConfigList)
        {
            GetConfigData(item);
        }

        foreach (string item in PreLoadArrayConfigList)
        {
            GetArrayConfigData(item);
        }
    }

    public static void ClearConfigCache()
    {
        ConfigList.Clear();
        ArrayConfigList.Clear();
    }

    //for Editor
    public static JObject ReadObjectConfigFile(string ConfigName)
    {
        string jsonDataString = GameScriptProxy.Instance.resourceProxy.LoadJson(ConfigName);
        JObject jContent = JObject.Parse(jsonDataString);
        return jContent;
    }

    // for Editor
    public static JArray ReadArrayConfigFile(string ConfigName)
    {
        string jsonDataString = GameScriptProxy.Instance.resourceProxy.LoadJson(ConfigName);
        JArray jContent = JArray.Parse(jsonDataString);
        return jContent;
    }

    public static JObject GetConfigData(string ConfigName)
    {
        // Every caller receives the same cached JObject, so changes one caller makes to it are
        // seen by all later callers.
        if (ConfigList.ContainsKey(ConfigName))
        {
            return ConfigList[ConfigName];
        }
        else
        {
            JObject data = ReadObjectConfigFile(ConfigName);
            ConfigList.Add(ConfigName, data);
            return data;
        }
    }

    public static JArray GetArrayConfigData(string ConfigName)
    {
        if (ArrayConfigList.ContainsKey(ConfigName))
        {
            return ArrayConfigList[ConfigName];
        }
        else
        {
            JArray data = ReadArrayConfigFile(ConfigName);
            ArrayConfigList.Add(ConfigName, data);
            return data;
        }

    }



}
