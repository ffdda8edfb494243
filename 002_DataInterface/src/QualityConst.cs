/// <summary>
/// Quality numbers as in the config tables (1 jia, 2 yi, 3 bing); Bai and Wuse stand for "no
/// quality" (0).
/// </summary>
public class QualityConst
{
    public const int Wuse = 0;
    public const int Bai = 0;
    public const int Jinse = 1;
    public const int Baise = 2;
    public const int Hongse = 3;
}
