/// <summary>
/// eObjectType gives ObjectType values other names, so casting between the two enums keeps each
/// number.
/// </summary>
public class TableCommon
{
    public enum eObjectType
    {
        superEquipStar = (int)ObjectType.cortege,
        mountEquipStar = (int)ObjectType.item,
        heroDebris = (int)ObjectType.cortegeDebris,
        ghostDebris = (int)ObjectType.itemDebris,
    }
}
