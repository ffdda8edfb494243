//场景名字
public class GameSceneDef
{
    /// <summary>
    /// Each field is a plain static string, not readonly, so any assignment changes it.
    /// </summary>
    public static string mainScene = "MainCity";
    public static string Loading = "Loading";
    public static string firstScene = "FirstScene";
    public static string family = "juntuan";
}
