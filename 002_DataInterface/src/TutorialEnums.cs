// Ids the tutorial callers pass to Tutorial.ProcessTutorial / ProcessExtra / SendActivityComplete;
// each value is the key Tutorial's own tables (stateList, extraList, extraIndex) use for it.

/// <summary>Activity ids sent by SendActivityComplete; equal to the extraIndex keys 1 to 12.</summary>
public enum ActivityList
{
    ACTIVITY_1 = 1,
    ACTIVITY_2 = 2,
    ACTIVITY_6 = 6,
    ACTIVITY_7 = 7,
    ACTIVITY_8 = 8,
    ACTIVITY_9 = 9,
    ACTIVITY_10 = 10,
    ACTIVITY_11 = 11,
    ACTIVITY_12 = 12,
}

/// <summary>extraList keys.</summary>
public enum ExtraIndex
{
    BATTLE_LOSE_TIP = 10,
}

/// <summary>Keys of ShowStoryHandle.TutorialStoryConfigDict (map 0 rows, order + 1), in guide order.</summary>
public class HeroStoryEnum
{
    public const int TutorialStart1 = 1;
    public const int Tutorial_PutOn = 2;
    public const int Tutorial_GeneralBreakThrough = 3;
    public const int Tutorial_EquipEnhance = 4;
    public const int Tutorial_Recruit = 5;
}

/// <summary>extraList key 1 (ExtraFirstHeroRank).</summary>
public enum TutorialPosi
{
    EquipEvent = 1,
}

/// <summary>ExtraFirstHeroRank scenario that starts the ranking fight from its callback.</summary>
public enum PosiExtra
{
    BattleFight = 2,
}

public enum QuestType
{
    POSTMAN = 1,
}

/// <summary>Main guide steps (GuideStepList) that show a battle or story tip.</summary>
public enum TipType
{
    TT_FIRSTBATTLE = 2,
    TT_PUTONFIRSTCORTEGE = 3,
    TT_SECONDBATTLE = 4,
    FIFTH_BATTLE = 5,
    SIXTH_BATTLE = 6,
    NINETH_BATTLE = 10,
    EIGHTEENTH_BATTLE = 12,
    SIXTEENTH_BATTLE = 18,
    // Where step 720 (AfterFirstCompose) hands back to: the step held back at 27 (the snatch step 26 is played before 27).
    TT_DUOBAO = 29,
}

/// <summary>Equipment guide: extra 12 (ExtraEquipUpgrade) and the step 702 scenarios 16 and 35.</summary>
public class TutorialID
{
    public const int PanelGuid = 12;
    public const int UpgradeEquip = 16;
    public const int PanleOpenByStage = 35;
}

/// <summary>Guide point stages around the fight exhibit's point (5, 1).</summary>
public static class TutorialOpenType
{
    public const int TUTORIAL_FIRST_FIGHT_START = 4;
    public const int TUTORIAL_FIRST_FIGHT_END = 6;
}

/// <summary>The no-op battle scenario every battle step lists.</summary>
public static class TutorialType
{
    public const int KILL_ENEMY_AND_GET_BOX = 37;
}

/// <summary>Player levels that unlock the main city titles (MainView greys the same titles).</summary>
public enum UIFUNCTION
{
    DAILYBATTLE = 1,
    CORTEGEVISIT = 3,
    MYSTICALSHOP = 5,
    TOWER = 8,
    HERORANK = 13,
}

/// <summary>The level-up extra (777) and its closing scenario.</summary>
public enum eTutorialMenu
{
    Battle = 777,
}

public enum eTutorialCtl
{
    Return = 47,
}

/// <summary>Scenario 47 closes step 33 (FirstHeroRank) after a non-tollgate fight.</summary>
public enum eTutorialStep
{
    StepSearch = 47,
}

/// <summary>UseFirstUlt is FightExhibit's scenario 100; the others are extraList keys (777 level-up, 7 world boss).</summary>
public class EventId
{
    public const int UseFirstUlt = 100;
    public const int ExamProcess = 777;
    public const int WorldBossOpen = 7;
}
