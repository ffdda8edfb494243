/// <summary>
/// The fragments the player holds of one hero or item type, from debris_list; GameData fills the
/// config part from cortege_base or item_base when the type first arrives.
/// </summary>
public class DebrisProperty
{
    public int typeId;
    public int count;
    public int composeCount;
    public int collected;
    public int category;
    public int quality;
    public long rarity;
    public ScopeType scopeType;
}
