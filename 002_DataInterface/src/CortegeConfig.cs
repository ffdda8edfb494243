/// <summary>
/// One row of cortege_base, filled column by column by CsvConfigManager.readCortegeConfig.
/// </summary>
public class CortegeConfig
{
    public int typeID;
    public int baseTypeID;
    public int resource;
    public int quality;
    public int category;
    public int camp;
    public int epoch;
    public int rarity;
    /// <summary>
    /// Max HP is the only base stat stored as long; the other base stats are int.
    /// </summary>
    public long baseMaxHp;
    public int basePhysicalAttack;
    public int baseMagicAttack;
    public int basePhysicalDefence;
    public int baseMagicDefence;
    public int baseDuck;
    public int baseVeracity;
    public int baseEruptRate;
    public int baseAgainstEruptRate;
    public int baseAttackSpeed;
    /// <summary>
    /// Move speed is the only fractional column.
    /// </summary>
    public float baseMoveSpeed;
    /// <summary>
    /// CortegeProperty.ScopeType turns this value into a ScopeType through
    /// CommonUtil.ExchangeScopetype.
    /// </summary>
    public int baseDamageScope;
    public int baseInitEnergy;
    public int baseAttackReply;
    /// <summary>
    /// The delta columns are all int, including max HP, unlike the long baseMaxHp.
    /// </summary>
    public int deltaMaxHp;
    public int deltaPhysicalAttack;
    public int deltaMagicAttack;
    public int deltaPhysicalDefence;
    public int deltaMagicDefence;
    /// <summary>
    /// Skill ids for the three skill columns read from the row; CortegeProperty keeps separate live
    /// skill values in cortegeData.
    /// </summary>
    public int normalSkillID;
    public int talentSkillID;
    public int awakeSkillID;
    public int composeCount;
    public int monsterLevel;
    public int autoReply;
}
