/// <summary>
/// Lets any string call StringToMD5() directly; the work is passed to CommonUtil.StringToMD5.
/// </summary>
public static class StringExtensions
{
    public static string StringToMD5(this string text)
    {
        return CommonUtil.StringToMD5(text);
    }
}
