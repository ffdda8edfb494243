public class GlobalDefine
{
    public enum eIconType
    {
        ICON_CORTEGE = (int)ObjectType.cortege,
        ICON_ITEM = (int)ObjectType.item,
    }
}
