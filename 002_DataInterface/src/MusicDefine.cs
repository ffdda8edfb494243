/// <summary>Music clip names under RootPath.MusicRootPath, loaded by AudioController.</summary>
public class MusicDefine
{
    /// <summary>
    /// These are static fields rather than constants, so code can reassign a name at run time and
    /// every later reader gets the new one.
    /// </summary>
    public static string defaultMusic = "default_music";
    public static string fightingMusic = "fighting_music";
    public static string uiEffectMusic = "ui_effect";
    public static string victoryEffectMusic = "victory_effect";
    public static string loseEffectMusic = "lose_effect";
    public static string firstSceneMusic = "first_scene_music";
}

public class RootPath
{
    public static string MusicRootPath = "Music";
}
