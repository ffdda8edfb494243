/*
 * Wraps one owned item. itemData maps ItemPropertyDef ids to the raw values the server sent, and
 * the instance properties read them through GetValue and Get. Properties about the item type go
 * through Config, which looks up the row in CsvConfigManager.ItemConfigDict by the typeID in
 * itemData on every access. InitItemConfig only calls CsvConfigManager.readItemConfig.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One item, equipment or talisman the player owns. itemData holds the values the server sent in
/// type_item_data, keyed by ItemPropertyDef; a key that was not sent reads as 0. The static part
/// looks up item_base rows through CsvConfigManager.
/// </summary>
public class ItemProperty
{
    /// <summary>
    /// Most values follow ItemSubType, while Shoes, Shield, JewelStone and AgateItem are fixed
    /// numbers.
    /// </summary>
    public enum SubType
    {
        Weapon = (int)ItemSubType.weapon,
        Helmet = (int)ItemSubType.armet,
        Armour = (int)ItemSubType.clothing,
        Shoes = 4,
        Shield = 5,
        Mount = (int)ItemSubType.horse,
        Book = (int)ItemSubType.book,
        Jewellery = (int)ItemSubType.jewellery,
        SourceItem = (int)ItemSubType.material,
        Equipment = (int)ItemSubType.prop,
        JewelStone = 20,
        AgateItem = 21,
    }

    /// <summary>
    /// Keys are ItemPropertyDef values cast to int. Values keep whatever type the server sent, and
    /// Get converts them.
    /// </summary>
    public Dictionary<int, object> itemData = new Dictionary<int, object>();

    public long ID;

    public ItemProperty()
    {
    }

    public ItemProperty(long id)
    {
        ID = id;
    }

    public static void InitItemConfig()
    {
        CsvConfigManager.readItemConfig();
    }

    /// <summary>
    /// Returns null for a type id that has no row.
    /// </summary>
    public static ItemConfig GetItemConfig(object typeID)
    {
        ItemConfig config;
        // Convert.ToInt32 accepts a numeric or numeric-string typeID, such as the long 1001 or the
        // string "1001". A missing row leaves config null.
        CsvConfigManager.ItemConfigDict.TryGetValue(Convert.ToInt32(typeID), out config);
        return config;
    }

    /// <summary>
    /// The item_base value of a base property (ItemPropertyDef 31-45, 51-59, 61-65); 0 for any
    /// other id.
    /// </summary>
    public static float getConfigValueByIndex(ItemConfig config, int index)
    {
        // Example: the id of ItemPropertyDef.baseMaxHpPlus returns config.base_max_hp_plus. The
        // config is read only for a matching id.
        switch ((ItemPropertyDef)index)
        {
            case ItemPropertyDef.basePhysicalAttackPlus: return config.base_physical_attack_plus;
            case ItemPropertyDef.baseMagicAttackPlus: return config.base_magic_attack_plus;
            case ItemPropertyDef.basePhysicalDefencePlus: return config.base_physical_defence_plus;
            case ItemPropertyDef.baseMagicDefencePlus: return config.base_magic_defence_plus;
            case ItemPropertyDef.baseMaxHpPlus: return config.base_max_hp_plus;
            case ItemPropertyDef.baseDuckPlus: return config.base_duck_plus;
            case ItemPropertyDef.baseVeracityPlus: return config.base_veracity_plus;
            case ItemPropertyDef.baseDuckRatePlus: return config.base_duck_rate_plus;
            case ItemPropertyDef.baseVeracityRatePlus: return config.base_veracity_rate_plus;
            case ItemPropertyDef.baseCritRatePlus: return config.base_crit_rate_plus;
            case ItemPropertyDef.baseDecritRatePlus: return config.base_decrit_rate_plus;
            case ItemPropertyDef.baseCritDamagePlus: return config.base_crit_damage_plus;
            case ItemPropertyDef.baseDecritDamagePlus: return config.base_decrit_damage_plus;
            case ItemPropertyDef.baseHealPlus: return config.base_heal_plus;
            case ItemPropertyDef.baseHealRatePlus: return config.base_heal_rate_plus;
            case ItemPropertyDef.baseAllPhysicalAttackPlus: return config.base_all_physical_attack_plus;
            case ItemPropertyDef.baseAllMagicAttackPlus: return config.base_all_magic_attack_plus;
            case ItemPropertyDef.baseAllPhysicalDefencePlus: return config.base_all_physical_defence_plus;
            case ItemPropertyDef.baseAllMagicDefencePlus: return config.base_all_magic_defence_plus;
            case ItemPropertyDef.baseAllMaxHpPlus: return config.base_all_max_hp_plus;
            case ItemPropertyDef.baseAllDuckPlus: return config.base_all_duck_plus;
            case ItemPropertyDef.baseAllVeracityPlus: return config.base_all_veracity_plus;
            case ItemPropertyDef.baseAllCritRatePlus: return config.base_all_crit_rate_plus;
            case ItemPropertyDef.baseAllDecritRatePlus: return config.base_all_decrit_rate_plus;
            case ItemPropertyDef.basePhysicalAttackRate: return config.base_physical_attack_rate;
            case ItemPropertyDef.baseMaxHpRate: return config.base_max_hp_rate;
            case ItemPropertyDef.baseFinalDamagePlusRate: return config.base_final_damage_plus_rate;
            case ItemPropertyDef.baseFinalDamageSubtracRate: return config.base_final_damage_subtrac_rate;
            case ItemPropertyDef.baseMagicAttackRate: return config.base_magic_attack_rate;
            default: return 0f;
        }
    }

    private object GetValue(ItemPropertyDef key)
    {
        object value;
        // TryGetValue leaves value null when the key was not sent.
        itemData.TryGetValue((int)key, out value);
        return value;
    }

    private int Get(ItemPropertyDef key)
    {
        object value = GetValue(key);
        // Any numeric type converts, so a long 12 reads as 12.
        return value == null ? 0 : Convert.ToInt32(value);
    }

    public int typeID { get { return Get(ItemPropertyDef.typeId); } }
    /// <summary>
    /// Looked up again on every read, so a changed typeID in itemData is seen at once. CanStack,
    /// EquipIndex and TopLevel each do their own lookup.
    /// </summary>
    public ItemConfig Config { get { return GetItemConfig(typeID); } }
    public bool CanStack { get { return Config.canStack == 1; } }
    public int EquipIndex { get { return Config.equipIndex; } }
    public int TopLevel { get { return Config.topLevel; } }

    public int Count { get { return Get(ItemPropertyDef.count); } }
    public int Level { get { return Get(ItemPropertyDef.level); } }
    public int EquipOrder { get { return Get(ItemPropertyDef.equipOrder); } }
    public int CurExp { get { return Get(ItemPropertyDef.curExp); } }
    public int IsInitState { get { return Get(ItemPropertyDef.isInitState); } }
    public int IntensifyLevel { get { return Get(ItemPropertyDef.intensifyLevel); } }

    public float IntensifyCount
    {
        get
        {
            object value = GetValue(ItemPropertyDef.intensifyCount);
            // Read as a float with the invariant culture, so a string such as "1.5" parses the
            // same on any device locale.
            return value == null ? 0f : Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
