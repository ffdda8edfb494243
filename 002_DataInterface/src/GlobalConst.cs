/// <summary>
/// Collects the ids other code compares against as constants: object types, cortege attributes and
/// the hero-advance unlock level, each cast from its enum so the values follow those enums, plus a
/// quality value and the GUI sort layer name.
/// </summary>
public class GlobalConst
{
    public static class ObjectType
    {
        public const int CORTEGE = (int)global::ObjectType.cortege;
        public const int ITEM = (int)global::ObjectType.item;
    }

    public static class CortegeAttribute
    {
        public const int Hp = (int)cortegePropertyDef.maxHp;
        public const int PhysicalAttack = (int)cortegePropertyDef.physicalAttack;
        public const int PhysicalDefence = (int)cortegePropertyDef.physicalDefence;
        public const int MagicalDefence = (int)cortegePropertyDef.magicDefence;
    }

    public enum Quality
    {
        Wu = 5,
    }

    public static class SortLayer
    {
        public const string GUI = "GUI";
    }

    public static class UnlockLevel
    {
        public const int CORTEGE_ADVANCE = (int)openLevel.heroAdvance;
    }
}
