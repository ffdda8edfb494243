/*
 * Collects tag and object names as string constants so code can write Tags.enemy and similar
 * instead of repeating literals. Const members belong to the type, so they are read without any
 * instance even though the class derives from MonoBehaviour.
 */
using UnityEngine;
using System;

/// <summary>
/// it's designed for caching Tag,Name in unity3d
/// </summary>
public class Tags : MonoBehaviour
{
    //头部Tag
    public const String gameController = "GameController";
    public const String enemy = "Enemy";
    public const String player = "Player";
    public const String cards = "Cards";
    public const String normalAttack = "NormalAttack";
    public const String fightController = "FightController";
    public const String mainCamera = "MainCamera";
    public const String fightUI = "FightUI";
    public const String bkg = "Background";
    public const String uiCamera = "UICamera";
    public const String mainCitySphere = "MainCitySphere";
    public const String mainCityCamera = "MainCityCamera";
    public const String choujiangobj = "choujiangobj";
    public const String trophy = "Trophy";
    public const String loading = "Loading";
    /// <summary>
    /// string is the C# alias of System.String, so these lines differ from the ones above only in
    /// spelling.
    /// </summary>
    public const string battleField = "Battlefield";
    public const string fightNumPool = "FightNumPool";
    public const string fightCamera = "FightCamera";
    public const string gameSetting = "GameSetting";
    public const string versionManager = "VersionManager";
    public const string firstScene = "FirstScene";
    public const string selectRole = "SelectRole";
    public const string mainView = "MainView";
    public const string family = "Family";
}
