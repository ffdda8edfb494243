/// <summary>
/// 用于全局变量
/// </summary>
public class Globe
{
    /// <summary>
    /// SceneManager.LoadScene overwrites this with the target scene before switching to the Loading
    /// scene.
    /// </summary>
    public static string loadName = "Login";
    public static string preLoadResource;
}



public class FightEndData
{
    public int loopWave;
    public int loopUseTime;
    public bool isSkip;
}
