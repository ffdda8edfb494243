/// <summary>
/// One reward to show: object type (ObjectType numbering), type id and count.
/// </summary>
public class PrizeTable
{
    public int objectType;
    public int attachType;
    public int attachCount;

    public PrizeTable()
    {
    }

    public PrizeTable(int objectType, int attachType, int attachCount)
    {
        this.objectType = objectType;
        this.attachType = attachType;
        this.attachCount = attachCount;
    }

    public PrizeTable(int objectType, int attachType, int attachCount, int attachLevel)
        : this(objectType, attachType, attachCount)
    {
    }
}
