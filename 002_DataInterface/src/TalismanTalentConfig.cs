using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// One "effectId|level" entry of an item_base talent column: the talent and the item level that
/// unlocks it.
/// </summary>
public class TalismanTalentConfig
{
    public int effectId;
    public int level;

    public TalismanTalentConfig(int effectId, int level)
    {
        this.effectId = effectId;
        this.level = level;
    }
}

/// <summary>
/// What one talisman talent does: the property it raises (snake_case ItemPropertyDef name), by how
/// much, and its description.
/// </summary>
public class TalismanTalentData
{
    public string effectProperty;
    public float effectValue;
    public string talentDesName;
}

/// <summary>
/// The talisman talents by effect id, read from json talisman_talent_detail
/// ({"id": {effect_property, effect_value, talent_des_name}}).
/// </summary>
public class TalismanTalentDetailConfig
{
    public static Dictionary<int, TalismanTalentData> talismanDic = new Dictionary<int, TalismanTalentData>();

    public static void InitTalismanTalentDetailConfig()
    {
        talismanDic.Clear();
        JObject data = JSONConfigManager.GetConfigData("talisman_talent_detail");
        foreach (KeyValuePair<string, JToken> kp in data)
        {
            TalismanTalentData talent = new TalismanTalentData();
            talent.effectProperty = (string)kp.Value["effect_property"];
            talent.effectValue = (float)kp.Value["effect_value"];
            talent.talentDesName = (string)kp.Value["talent_des_name"];
            talismanDic.Add(System.Convert.ToInt32(kp.Key), talent);
        }
    }
}
