/// <summary>
/// Number parsing that gives a default instead of throwing.
/// </summary>
public static class NgConvert
{
    public static int ToInt(string value, int defaultValue)
    {
        int result;
        return int.TryParse(value, out result) ? result : defaultValue;
    }
}
