/// <summary>
/// Table kind whose only member shares the cortege object type's number.
/// </summary>
public enum TableType
{
    TAISHOU = (int)ObjectType.cortege,
}
