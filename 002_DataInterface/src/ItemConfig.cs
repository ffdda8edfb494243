/*
 * Holds the static settings of one item type as plain public fields: ids and flags, the base stat
 * bonuses that ItemProperty.getConfigValueByIndex maps from ItemPropertyDef ids, a talent list and
 * a few counts. It has no logic; readers reach a row through ItemProperty.GetItemConfig.
 */
using System.Collections.Generic;

/// <summary>
/// One row of item_base, filled by position by CsvConfigManager.readItemConfig.
/// </summary>
public class ItemConfig
{
    /// <summary>
    /// The first two values follow ItemSubType; the three consumable ones are fixed numbers.
    /// </summary>
    public enum eSubType
    {
        ITEM_STUFF = (int)ItemSubType.material,
        ITEM_PROP = (int)ItemSubType.prop,
        ITEM_PROP_CONSUMABLE_XUANYUANDAN = 16,
        ITEM_PROP_CONSUMABLE_XINGDUDAN = 17,
        ITEM_PROP_CONSUMABLE_ERSHUANGDAN = 18,
    }

    public int typeID;
    public int resource;
    public int quality;
    public int mainType;
    public int subType;
    public int topLevel;
    public int rarity;
    /// <summary>
    /// ItemProperty.CanStack treats only the value 1 as stackable.
    /// </summary>
    public int canStack;
    public int canUse;
    public int equipIndex;
    public int unitType;
    public int itemExp;
    public float base_physical_attack_plus;
    public float base_magic_attack_plus;
    public float base_physical_defence_plus;
    public float base_magic_defence_plus;
    public float base_max_hp_plus;
    public float base_duck_plus;
    public float base_veracity_plus;
    public float base_duck_rate_plus;
    public float base_veracity_rate_plus;
    public float base_crit_rate_plus;
    public float base_decrit_rate_plus;
    public float base_crit_damage_plus;
    public float base_decrit_damage_plus;
    public float base_heal_plus;
    public float base_heal_rate_plus;
    public float base_all_physical_attack_plus;
    public float base_all_magic_attack_plus;
    public float base_all_physical_defence_plus;
    public float base_all_magic_defence_plus;
    public float base_all_max_hp_plus;
    public float base_all_duck_plus;
    public float base_all_veracity_plus;
    public float base_all_crit_rate_plus;
    public float base_all_decrit_rate_plus;
    public float base_physical_attack_rate;
    public float base_max_hp_rate;
    public float base_final_damage_plus_rate;
    public float base_final_damage_subtrac_rate;
    public float base_magic_attack_rate;
    public List<TalismanTalentConfig> talent_list;
    public int composeCount;
    public int strengthPlus;
    public int energyPlus;
    public int scriptFun;
    public int order;
}
