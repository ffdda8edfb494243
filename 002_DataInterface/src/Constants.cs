/// <summary>
/// Holds a static array whose only element is the comma character.
/// </summary>
public class Constants
{
    public static readonly char[] COMMA = new char[] { ',' };
}
