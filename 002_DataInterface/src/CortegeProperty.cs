/*
 * Wraps one hero's server values, keyed by cortegePropertyDef number, and exposes them as int
 * properties that all read through Get. Config and ScopeType chain from typeID to the cortege_base
 * row held in CsvConfigManager. They can find rows only after the table has been read, which
 * InitCortegeConfig triggers. ID is set apart from cortegeData, either by the id constructor or
 * directly.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One hero the player owns (or one shown in another player's lineup). cortegeData holds the
/// values the server sent in type_cortege_data, keyed by cortegePropertyDef; a key that was not
/// sent reads as 0. The static part looks up cortege_base rows through CsvConfigManager.
/// </summary>
public class CortegeProperty
{
    public Dictionary<int, object> cortegeData = new Dictionary<int, object>();

    public long ID;

    public CortegeProperty()
    {
    }

    public CortegeProperty(long id)
    {
        ID = id;
    }

    public static void InitCortegeConfig()
    {
        CsvConfigManager.readCortegeConfig();
    }

    /// <summary>
    /// Returns null for a type id that has no row.
    /// </summary>
    public static CortegeConfig GetCortegeConfig(object typeID)
    {
        CortegeConfig config;
        // Convert.ToInt32 throws on text that is not numeric. A type id with no row leaves config
        // at its null default.
        CsvConfigManager.CortegeConfigDict.TryGetValue(Convert.ToInt32(typeID), out config);
        return config;
    }

    private int Get(cortegePropertyDef key)
    {
        object value;
        // A missing key and a stored null both read as 0.
        if (!cortegeData.TryGetValue((int)key, out value) || value == null)
        {
            return 0;
        }
        // Convert.ToInt32 rounds fractional values to the nearest even integer, so 2.5 gives 2 and
        // 3.5 gives 4. Values outside the int range throw OverflowException.
        return Convert.ToInt32(value);
    }

    public int typeID { get { return Get(cortegePropertyDef.typeId); } }
    /// <summary>
    /// Looks up the row again on every read.
    /// </summary>
    public CortegeConfig Config { get { return GetCortegeConfig(typeID); } }
    /// <summary>
    /// Needs a row. When typeID has none, including 0 when no type id was sent, Config is null and
    /// reading baseDamageScope throws.
    /// </summary>
    public ScopeType ScopeType { get { return CommonUtil.ExchangeScopetype(Config.baseDamageScope); } }

    public int Level { get { return Get(cortegePropertyDef.level); } }
    public int CurExp { get { return Get(cortegePropertyDef.curExp); } }
    public int NextExp { get { return Get(cortegePropertyDef.nextExp); } }
    public int EquipOrder { get { return Get(cortegePropertyDef.equipOrder); } }
    public int CheerOrder { get { return Get(cortegePropertyDef.cheerOrder); } }
    public int TaishouOrder { get { return Get(cortegePropertyDef.taishouOrder); } }
    public int AdvanceLevel { get { return Get(cortegePropertyDef.advanceLevel); } }

    public int TalentSkillID { get { return Get(cortegePropertyDef.talentSkillId); } }
    public int TalentSkillLevel { get { return Get(cortegePropertyDef.talentSkillLevel); } }
    public int AwakeSkillID { get { return Get(cortegePropertyDef.awakeSkillId); } }
    public int AwakeSkillLevel { get { return Get(cortegePropertyDef.awakeSkillLevel); } }
    public int BigAttackSkillID { get { return Get(cortegePropertyDef.bigAttackSkillId); } }
    public int BigAttackSkillLevel { get { return Get(cortegePropertyDef.bigAttackSkillLevel); } }
    public int BigDefenceSkillID { get { return Get(cortegePropertyDef.bigDefenceSkillId); } }
    public int BigDefenceSkillLevel { get { return Get(cortegePropertyDef.bigDefenceSkillLevel); } }
    public int BigAllSkillID { get { return Get(cortegePropertyDef.bigAllSkillId); } }
    public int BigAllSkillLevel { get { return Get(cortegePropertyDef.bigAllSkillLevel); } }
    public int PvpAutoSkillId { get { return Get(cortegePropertyDef.pvpAutoSkillId); } }
    public int PvpAutoSkillLevel { get { return Get(cortegePropertyDef.pvpAutoSkillLevel); } }
}
