/*
 * Shows the result screen after a battle, then sends the player back to the view the fight came
 * from. The static Create picks the win or loss prefab from "is_win", lowers the music and
 * attaches this component with the server result dictionary. Start then calls Init, which builds
 * one of several win panels, or the failure advice panel, according to "FightType". Clicking
 * continue runs ClickContinue_1 or ClickContinue_2, an optional player level-up screen,
 * LevelUpBack and the reward screens, and ends in FightEndReturn or FightGoBack, which reopens the
 * origin scene or view. Static fields (Instance, CallBackEnd, fightType, CompareType, KongGUI)
 * carry state across these steps and across instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;


public class FightEndUIHandle : MonoBehaviour
{
    /// <summary>
    /// Static end-of-screen callback. Init binds it to this instance's FightEndReturn and
    /// LevelUpBack hands it to SelectRewardUIHandle. RewardEnd rebinds it to the static FightGoBack
    /// before passing it to TianJiang.
    /// </summary>
    public static CallBackVoid CallBackEnd;
    /// <summary>
    /// Callback handed to PlayerLevelUp. It is set just before the level-up screen opens to
    /// whichever step comes next: LevelUpBack, FailLevelUPBack or GoToAction.
    /// </summary>
    public CallBackVoid LevelUpCallBack;
    /// <summary>
    /// Root GameObject of the instantiated result prefab, assigned in Init; every child lookup for
    /// buttons and labels starts from it.
    /// </summary>
    private GameObject FightEndUI;
    /// <summary>
    /// Container that new panels are added under. On a win it is the "FirstScreen" child; on a loss
    /// with a level-up it is the "Root" child, used to host PlayerLevelUp.
    /// </summary>
    private dfControl FirstScreen;
    /// <summary>
    /// Panel prefab instance that a win builder adds under FirstScreen. It is destroyed by
    /// continue, close and return.
    /// </summary>
    private GameObject FightEndOne;
    /// <summary>
    /// Key-to-path map that each panel builder rebuilds for its own prefab. If a path is missing,
    /// transform.Find returns null and the .gameObject access in the loop throws, so every path
    /// must exist in that prefab.
    /// </summary>
    private Dictionary<string, string> dfNameDic;
    private Dictionary<string, dfControl> dfControlDic;
    /// <summary>
    /// Rewards still to show on the RewardShow screen. For tollgate fights it holds the
    /// monster_prize entries left after exp and listed items are removed. For types 10,
    /// ShaChangDianBing and ZhuLu it is the whole monster_prize. LevelUpBack replaces it with
    /// random_card_prize for card-pick types.
    /// </summary>
    private Dictionary<string, object> rewardData;
    /// <summary>
    /// Continue control; the handler attached to it changes from stage to stage (ClickContinue_1,
    /// ClickContinue_2 or FightFailClose).
    /// </summary>
    private dfControl continueButton;
    /// <summary>
    /// Advice buttons on the failure panel. FightFail stores each button's config destination in
    /// Tag and GoToClick reads it.
    /// </summary>
    private dfButton adviceButton_1;
    private dfButton adviceButton_2;

    /// <summary>
    /// Server result message. It must hold at least "is_win" and "FightType"; each panel builder
    /// reads its own further keys.
    /// </summary>
    private Dictionary<string, object> _fightEndData = new Dictionary<string, object>();

    public Dictionary<string, object> FightEndData
    {
        get { return _fightEndData; }
        set { _fightEndData = value; }
    }

    /// <summary>
    /// Static copy of the result's fight type, set in Init and read by the panel builders.
    /// FightGoBack switches on FightHandle.fightType instead.
    /// </summary>
    public static int fightType;

    // The end screen compares the int fight type (FightHandle.fightType, "FightType" in the result
    // message) with these names for the server fight types.
    static class FightType
    {
        /// <summary>
        /// Inside FightEndUIHandle this nested class hides the global FightType enum, so the enum
        /// is reached through global::. The const ints make the values usable as switch case
        /// labels.
        /// </summary>
        public const int FightTollgate = (int)global::FightType.tollgateFight;
        public const int FightMonster = (int)global::FightType.manyizhiluanFight;
        public const int FightTianTi = (int)global::FightType.compareFight;
        public const int HeroRankType = (int)global::FightType.heroTopFight;
        public const int DuoBaoType = (int)global::FightType.duobaoqibingFightHorse;
        public const int ShaChangDianBingType = (int)global::FightType.shachangdianbingFightWu;
        public const int LouLanType = (int)global::FightType.loulanFight;
        public const int ZhuLuType = (int)global::FightType.eliteTollgateFight;
        public const int DuoBaoOtherType = (int)global::FightType.duobaoqibingFightBook;
        public const int GGZJType = (int)global::FightType.guoguanzhanjiangFight;
        public const int FightFamilyBoss = (int)global::FightType.familybossFight;
        public const int ZhuLuBossType = (int)global::FightType.eliteBossManyiFight;
        public const int FamilyZhuLuBossType = (int)global::FightType.eliteBossTaishouFight;
        public const int FightFamilyPVP = (int)global::FightType.clanSafeGuardFight;
        public const int ChuangGuanMengXin = (int)global::FightType.clanSevenGroupFight;
    }

    /// <summary>
    /// Second argument of Create. FightGoBack's case 3 loads the family scene when it is 1,
    /// otherwise MainCity. It is static, so it outlives the destroyed screen.
    /// </summary>
    public static int CompareType;

    /// <summary>
    /// Non-null while a result screen exists, so a second Create returns early. OnDestroy clears
    /// it.
    /// </summary>
    private static GameObject Instance;

    /// <summary>
    /// Holder GameObject made by GoToAction for the skill screen; FightGoBack destroys it when the
    /// player comes back.
    /// </summary>
    private static GameObject KongGUI;

    /// <summary>
    /// While a screen exists, later calls return without effect. The component is added and given
    /// MSG in this same call, and Unity runs its Start later, so Init sees the data and
    /// CompareType.
    /// </summary>
    public static void Create(Dictionary<string, object> MSG, int type = 0)
    {
        if (Instance != null)
        {
            return;
        }
        GameObject go;
        // A win loads FightEndUI with victory music and a loss loads FightEndFail with defeat
        // music. Both cut music to 0.3; FightGoBack and FightEndClose set it back to 1.
        if(MSG["is_win"].ToBool())
        {
            go = Instantiate(ResourceManager.Instance.LoadResource("UIPanel/FightUI/FightEndUI")) as GameObject;
            AudioController.Instance.MusicSource.volume = 0.3f;
            AudioController.PlayVictoryEffectMusic();
        }
        else
        {
            go = Instantiate(ResourceManager.Instance.LoadResource("UIPanel/FightUI/FightEndFail")) as GameObject;
            AudioController.Instance.MusicSource.volume = 0.3f;
            AudioController.PlayLoseEffectMusic();
        }
        Instance = go;
        FightEndUIHandle handle = go.AddComponent<FightEndUIHandle>();
        handle.FightEndData = MSG;
        CompareType = type;
        Debug.Log("Fight End Create");

    }
    /// <summary>
    /// Start runs after Create has finished filling FightEndData, so Init must stay here rather
    /// than in Awake, which Unity calls inside AddComponent before the data is assigned.
    /// </summary>
    void Start()
    {
        Debug.Log("FightEndUIHandle Start");
        Init();
    }

    /// <summary>
    /// Attach types of object_type 5 that FightEndTollagate lists in its scrolling row beside the
    /// silver. Other object_type 5 entries go to the later RewardShow screen.
    /// </summary>
    public List<int> NomalItemList = new List<int>()
    {
        1090001, 1090003, 1090004, 1090005, 1090006
    };

    /// <summary>
    /// Restores full music volume and removes the panel and this screen. FightEndReturn then
    /// repeats those Destroy calls and calls FightGoBack.
    /// </summary>
    public void FightEndClose()
    {
        AudioController.Instance.MusicSource.volume = 1f;
        Destroy(FightEndOne);//self destory
        Destroy(this.gameObject);//self destory
        FightEndReturn();
    }

    /// <summary>
    /// Static, so it can serve as the close callback of screens opened after this one is destroyed,
    /// such as TianJiang, lineup or hero lists. Async loads are stopped and the pool is cleaned
    /// before any navigation.
    /// </summary>
    public static void FightGoBack()
    {
        AudioController.Instance.MusicSource.volume = 1f;
        ResourceLoader.Instance.StopAsynLoad();
        PoolManager.Instance.CleanPool();
        // For the listed tutorial states the player goes straight to MainCity. This return also
        // skips the KongGUI cleanup and the tutorial calls at the end.
        int iStateIndex= Tutorial.GetInstance().GetStateIndex();
        if (iStateIndex == 3 || iStateIndex == 11 || iStateIndex == 13 || iStateIndex == 7|| iStateIndex == 22 || iStateIndex == 24|| iStateIndex == 26 || iStateIndex == 29)
        {
            SceneManager.Instance.LoadScene("MainCity");
            return;
        }
        // KongGUI is left over from the PlayerSkill route of GoToAction and is removed before the
        // origin view opens.
        if (KongGUI != null)
        {
            Destroy(KongGUI);
            KongGUI = null;
        }
        // Reopens the view of the mode that started the fight, keyed by literal values of
        // FightHandle.fightType. For example, 5 or 9 open the Horse or Book treasure view
        // according to DuobaoViewBase.currentSubType; any unmatched type lands in MainCity.
        switch (FightHandle.fightType)
        {
            case 1:
                TollgateUIHandle.FightBackAndCreate();
                break;
            case 2:
                ManyiUI.ShowManyiView(true);
                break;
            case 4:
                HeroRank.ShowHeroRankingInFight(true);
                break;
            case 7:
                LouLanUIHandle.Create();
                break;
            case 8:
            case 13:
            case 14:
                // When the fight was started with the mail flag set, the player returns to
                // MainCity instead of the ZhuLu view.
                if (ZhuluBoss.mailFightFlag)
                {
                    SceneManager.Instance.LoadScene("MainCity");
                }
                else
                {
                    ZhuLuViewHandler.Create(false);
                }
                break;
            case 5:
            case 9:
                if (DuobaoViewBase.currentSubType == DuobaoShowAndFightUI.eBusinessType.Horse)
                {
                    DuobaoHorseView.Create(true, false);
                }
                else
                {
                    DuobaoBookView.Create(true, false);
                }
                break;
            case 6:
            case 10:
                Shachangdianbing.CreateShachangdianbing(true);
                break;
            case 11:
                GGZJMainHandle.Create(true);
                break;
            case 12:
                FamilyBossUI.CreateInFightScene();
                break;
			// C# rejects duplicate case labels, and the literal cases cover 1 to 14, so the
			// FightFamilyPVP and ChuangGuanMengXin enum values must lie outside that range for
			// this switch to compile.
			case FightType.FightFamilyPVP:
				FamilyPVP.Create (true);
				break;
		case FightType.ChuangGuanMengXin:
                SevenGroupFight.Create((SevenGroupData)null, true);
                break;
            case 3:
                // CompareType comes from Create's second argument; 1 returns to the family scene.
                if (CompareType == 1)
                {
                    SceneManager.Instance.LoadScene(GameSceneDef.family);
                }
                else
                {
                    SceneManager.Instance.LoadScene("MainCity");
                }
                break;
            default:
                SceneManager.Instance.LoadScene("MainCity");
                break;
        }

        // Each fight type except FightTollgate reports these two tutorial progress calls after the
        // navigation starts.
        if (FightHandle.fightType != FightType.FightTollgate)
        {
            Tutorial.GetInstance().ProcessTutorial((short)eTutorialStep.StepSearch, null, null, null);
            Tutorial.GetInstance().ProcessExtra(777, 2, null, null, null);
        }
    }

    //Go to Main
    public void FightEndReturn()
    {
        // Init installs this as CallBackEnd, and LevelUpBack, RewardEnd and SelectRewardUIHandle
        // reach it. Unity destroys objects at the end of the frame, so FightGoBack still runs in
        // this call.
        Destroy(FightEndOne);//self destory
        Destroy(this.gameObject);
        FightGoBack();
    }

    /// <summary>
    /// Replaces the stored message only. Init reads it once from Start, so a call after Start does
    /// not rebuild any panel.
    /// </summary>
    public void FightEnd(Dictionary<string, object> MSG)
    {
        FightEndData = MSG;
    }

    /// <summary>
    /// Continue handler of the failure panel, attached at the end of FightFail.
    /// </summary>
    public void FightFailClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        continueButton.SetVisible(false);
        // On a level-up, the loser art, advice panel and continue prompt are removed.
        // PlayerLevelUp then opens inside "Root" and calls FailLevelUPBack when it closes; without
        // a level-up the player returns at once.
        if (GameData.IsLevelUp)
        {
            LevelUpCallBack = new CallBackVoid(FailLevelUPBack);
            //獎勵畫面消失
            Destroy(this.gameObject.transform.Find("UI_FightLoser").gameObject);
            Destroy(this.gameObject.transform.Find("Sliced Sprite 1").gameObject);
            Destroy(this.gameObject.transform.Find("click_to_continue").gameObject);
            FirstScreen = this.gameObject.transform.Find("Root").gameObject.transform.GetComponent<dfControl>();
            PlayerLevelUp.Create(FirstScreen, LevelUpCallBack);
        }
        else
        {
            FailLevelUPBack();
        }
    }

    /// <summary>
    /// Final step of the failure path, reached directly or from PlayerLevelUp: it drops this screen
    /// and returns to the origin view.
    /// </summary>
    public void FailLevelUPBack()
    {
        //GoTo Something
        Destroy(this.gameObject);
        FightGoBack();
    }

    public void Init()
    {
        // Binds the static callback to this instance. Only RewardEnd later rebinds it to the
        // static FightGoBack.
        CallBackEnd = new CallBackVoid(FightEndReturn);
        FightEndUI = this.gameObject;
        // The static copy is read by the panel builders below; LevelUpBack and RewardEnd read the
        // type again from FightEndData.
        fightType = Convert.ToInt32(FightEndData["FightType"]);
        Print.P(FightEndData);
        if (FightEndData["is_win"].ToBool())
        {
            FirstScreen = FightEndUI.transform.Find("FirstScreen").gameObject.GetComponent<dfControl>();
            // Several types share the FightEndCompare panel, and FightMonster gets FightManYi. The
            // switch has no default, so a type not listed here gets no panel and no continue
            // handler.
            switch (Convert.ToInt32(FightEndData["FightType"]))
            {
                case FightType.FightTollgate:
                    FightEndTollagate();
                    break;
                case FightType.ShaChangDianBingType:
                    FightEndCompare();
                    break;
                // Literal 10 sits beside the constants, so none of the constants in this switch
                // may equal 10 or the switch would not compile.
                case 10:
                    FightEndCompare();
                    break;
                case FightType.FightTianTi:
                    FightEndCompare();
                    break;
                case FightType.ZhuLuType:
                    FightEndCompare();
                    break;
                case FightType.GGZJType:
                    FightEndCompare();
                    break;
                case FightType.HeroRankType:
                    FightEndHeroTop();
                    break;
                case FightType.LouLanType:
                    FightEndHeroTop();
                    break;
                case FightType.DuoBaoOtherType:
                    FightEndDuoBao();
                    break;
                case FightType.DuoBaoType:
                    FightEndDuoBao();
                    break;
			case FightType.FightFamilyPVP:
				FightEndCompare();
				break;
			case FightType.FightMonster:
				FightManYi();
				break;
            case FightType.FightFamilyBoss:
                FightEndCompare();
                break;
            case FightType.ZhuLuBossType:
            case FightType.FamilyZhuLuBossType:
                FightEndCompare();
                break;
            }
        }
        else
        {
            // A loss always builds the advice panel, whatever the fight type.
            FightFail();
        }

    }


    public void FightManYi()
    {

        // Adds the FightPanel_2 panel with a single text line. Unlike the other win panels, it
        // shows no exp bar.
        FightEndOne = FirstScreen.AddPrefabWithPosition("UIPanel/FightUI/FightPanel_2", new Vector3(0f, 0f, 0f)).gameObject;
        dfLabel rewardLabel = FightEndOne.transform.Find("Reward_Panel/content").gameObject.GetComponent<dfLabel>();
        // Init only routes FightMonster here. The boss name is looked up in ManyiDetail's map
        // under the current FightDetailTag and formatted into the "manyiattackendtip" string.
        if (fightType == FightType.FightMonster)
        {
            string monsterName = CommonUtil.GetObjectName(4, ManyiDetail.BossNameMap[ManyiDetail.FightDetailTag]);

            rewardLabel.Text = string.Format(StrDict.GetStr("manyiattackendtip"), monsterName);
        }
        // Here continue goes to ClickContinue_2, which calls RewardEnd directly, skipping the
        // level-up screen and LevelUpBack.
        continueButton = FightEndUI.transform.Find("continue_panel").gameObject.GetComponent<dfControl>();
        continueButton.SetVisible(false);
        continueButton.Click += new MouseEventHandler(ClickContinue_2);
        continueButton.BringToFront();
        // The continue control stays hidden and appears after one second.
        StartCoroutine(RewardNameVisble(continueButton, 1f));

    }

    public void FightEndDuoBao()
    {

        // Builds the FightPanel_4 panel for both DuoBao types: player versus opponent, an animated
        // exp bar, and either an item-plus-silver reward or silver alone.
        FightEndOne = FirstScreen.AddPrefabWithPosition("UIPanel/FightUI/FightPanel_4", new Vector3(0f, 0f, 0f)).gameObject;
        continueButton = FightEndUI.transform.Find("continue_panel").gameObject.GetComponent<dfControl>();
        dfNameDic = new Dictionary<string, string>
        {
            { "exp_add", "Reward_Panel/dengji_box/exp_add" },
            { "lv_value", "Reward_Panel/dengji_box/lv_value" },
            { "lv", "Reward_Panel/dengji_box/lv" },
            { "jingdu_value", "Reward_Panel/dengji_box/jingdu/jingdu_value" },
            { "jingdu_exp", "Reward_Panel/dengji_box/jingdu/exp" },
            { "left_lv_value", "Reward_Panel/Player_left/lv_value" },
            { "left_lv", "Reward_Panel/Player_left/lv" },
            { "left_name", "Reward_Panel/Player_left/player_name" },
            { "right_lv_value", "Reward_Panel/Player_right/lv_value" },
            { "right_lv", "Reward_Panel/Player_right/lv" },
            { "right_name", "Reward_Panel/Player_right/player_name" },
            { "total_force_value_1", "Reward_Panel/total_force_1/total_force_value" },
            { "total_force_value_2", "Reward_Panel/total_force_2/total_force_value" },
            { "reward_value_1", "Reward_Panel/Reward/Reward_1/Reward_name" },
            { "reward_type_1", "Reward_Panel/Reward/Reward_1/Reward_type" },
            { "reward_type_2", "Reward_Panel/Reward/Reward_2/Reward_type" },
            { "reward_value_2", "Reward_Panel/Reward/Reward_2/Reward_value" },
            { "debris_type", "Reward_Panel/Reward/debris_type" },
            { "Reward", "Reward_Panel/Reward" },
            { "Reward_fail", "Reward_Panel/Reward_fail" },
            { "Sliver", "Reward_Panel/Reward_fail/Reward_2/Reward_value" }
        };
        dfControlDic = new Dictionary<string, dfControl>();
        // Resolves every path once into dfControlDic, so the code below reads controls by key; the
        // "as" casts give null if a control has another type.
        foreach (var item in dfNameDic)
        {
            dfControl control = FightEndOne.transform.Find(item.Value).gameObject.GetComponent<dfControl>();
            dfControlDic.Add(item.Key, control);
        }
        int playerLevel = GameData.PlayerLevel;//玩家当前等级
        int enemyLevel = this.FightEndData["guest_level"].ToInt();//打败的敌人等级
        // This panel reads the gained exp from lowercase "exp", while FightEndHeroTop reads "Exp".
        int playExp = this.FightEndData["exp"].ToInt();//获得的Exp
        int roleExp = GameData.roleCortege.CurExp;//玩家当前经验值
        int roleNeedExp = GameData.roleCortege.NextExp;//本级升级需要的总经验值
        bool islevelUp = GameData.IsLevelUp;//是否升级
        dfLabel addexpLable = dfControlDic["exp_add"] as dfLabel;
        dfLabel jingduexpLabel = dfControlDic["jingdu_exp"] as dfLabel;
        dfSprite youlvSprite = dfControlDic["lv"] as dfSprite;
        dfSprite zuolvSprite = dfControlDic["left_lv"] as dfSprite;
        dfLabel zuonameLabel = dfControlDic["left_name"] as dfLabel;
        dfLabel zuoforceLabel = dfControlDic["total_force_value_1"] as dfLabel;

        dfSprite youlvLabel = dfControlDic["right_lv"] as dfSprite;
        dfLabel younameLabel = dfControlDic["right_name"] as dfLabel;
        dfLabel youforceLabel = dfControlDic["total_force_value_2"] as dfLabel;
        dfTweenFloat jingdu = dfControlDic["jingdu_value"].gameObject.GetComponent<dfTweenFloat>();
        //设置玩家经验值，只需更改当前玩家经验值，当玩家升级时，传过来的是-1，你需要处理、
        //设置动画的及经度动画的开始与结束点
        roleExp = roleExp - playExp;
        // On a level-up, the bar is shown against the previous level, whose requirement comes from
        // role_level_config row playerLevel-1 once playerLevel has been decremented. Example: from
        // level 5 at 80/100 plus 50 exp, the player is now level 6 with 30 exp; roleExp = 30-50 =
        // -20, level 5, and if that row gives 100, roleExp = 80.
        if (islevelUp)
        {
            playerLevel--;
            //计算玩家将要获得exp的比率
            JArray jarray = JSONConfigManager.GetArrayConfigData("role_level_config");
            JObject jo = jarray[playerLevel - 1] as JObject;
            roleNeedExp = Convert.ToInt32(jo["need_exp"]);
            roleExp += roleNeedExp;
        }
        (dfControlDic["lv_value"] as dfLabel).Text = playerLevel.ToString();
        (dfControlDic["left_lv_value"] as dfLabel).Text = playerLevel.ToString();
        addexpLable.Text = string.Format("+{0}", playExp);
        zuonameLabel.Text = GameData.roleProperty.Name;
        zuoforceLabel.Text = GameData.roleProperty.TeamFightCapacity.ToString();
        jingduexpLabel.Text = string.Format("{0}/{1}", roleExp, roleNeedExp);
        // The bar tween starts at the pre-fight fraction. Example without a level-up: CurExp 70 of
        // 100 after gaining 30 gives roleExp 40 and a start of 0.4.
        jingdu.StartValue = (float)roleExp / roleNeedExp;
        // If the gain fits in this level, the bar ends at the new fraction (0.4 to 0.7, label
        // 40/100 then 70/100). Otherwise it stops full, as in the level-up example: 80+50 > 100
        // gives end 1 and label 100/100. The label changes 0.9 s later, while the tween plays.
        if (roleExp + playExp <= roleNeedExp)
        {
            StartCoroutine(DelayLabel(jingduexpLabel, string.Format("{0}/{1}", roleExp + playExp, roleNeedExp)));
            jingdu.EndValue = (float)(roleExp + playExp) / roleNeedExp;
        }
        else
        {
            StartCoroutine(DelayLabel(jingduexpLabel, string.Format("{0}/{1}", roleNeedExp, roleNeedExp)));
            jingdu.EndValue = 1f;
        }
        jingdu.Play();
        (dfControlDic["right_lv_value"] as dfLabel).Text = enemyLevel.ToString();
        younameLabel.Text = this.FightEndData["guest_name"].ToString();
        youforceLabel.Text = this.FightEndData["guest_fight_capacity"].ToString();
        // When "is_get" is true, the item name, icon and silver are shown. Otherwise the item
        // block is hidden and the fail block shows the silver only.
        if (this.FightEndData["is_get"].ToBool())
        {
            (dfControlDic["reward_value_2"] as dfLabel).Text = string.Format("+{0}", this.FightEndData["silver"].ToString());
            (dfControlDic["reward_value_1"] as dfLabel).Text = string.Format(StrDict.GetStr("getItemName"), CommonUtil.GetObjectName(this.FightEndData["object_type"].ToInt(), this.FightEndData["type_id"].ToInt()));
            dfSprite sp = dfControlDic["debris_type"] as dfSprite;
            CommonUtil.SetIcon(sp, this.FightEndData["object_type"].ToInt(), this.FightEndData["type_id"].ToInt());
        }
        else
        {
            dfControlDic["Reward"].SetVisible(false);
            dfControlDic["Reward_fail"].SetVisible(true);
            (dfControlDic["Sliver"] as dfLabel).Text = string.Format("+{0}", this.FightEndData["silver"].ToString());
        }
    
        // Continue goes to ClickContinue_1, which leads through the level-up screen to LevelUpBack
        // and then to card selection.
        continueButton.SetVisible(false);
        continueButton.Click += new MouseEventHandler(ClickContinue_1);
        continueButton.BringToFront();
        StartCoroutine(RewardNameVisble(continueButton, 1f));

    }

    public void FightEndHeroTop()
    {

        // Builds the FightPanel_3 panel shared by HeroRank and LouLan. Its three reward slots are
        // filled or rearranged by fight type below.
        FightEndOne = FirstScreen.AddPrefabWithPosition("UIPanel/FightUI/FightPanel_3", new Vector3(0f, 0f, 0f)).gameObject;
        continueButton = FightEndUI.transform.Find("continue_panel").gameObject.GetComponent<dfControl>();
        dfNameDic = new Dictionary<string, string>
        {
            { "exp_add", "Reward_Panel/dengji_box/exp_add" },
            { "jingdu_exp", "Reward_Panel/dengji_box/jingdu/exp" },
            { "lv_value", "Reward_Panel/dengji_box/lv_value" },
            { "lv", "Reward_Panel/dengji_box/lv" },
            { "jingdu_value", "Reward_Panel/dengji_box/jingdu/jingdu_value" },
            { "left_lv_value", "Reward_Panel/Player_left/lv_value" },
            { "left_lv", "Reward_Panel/Player_left/lv" },
            { "left_name", "Reward_Panel/Player_left/player_name" },
            { "right_lv_value", "Reward_Panel/Player_right/lv_value" },
            { "right_lv", "Reward_Panel/Player_right/lv" },
            { "right_name", "Reward_Panel/Player_right/player_name" },
            { "total_force_value_1", "Reward_Panel/total_force_1/total_force_value" },
            { "total_force_value_2", "Reward_Panel/total_force_2/total_force_value" },
            { "reward_1", "Reward_Panel/Reward/Reward_1" },
            { "reward_value_1", "Reward_Panel/Reward/Reward_1/Reward_value" },
            { "reward_type_1", "Reward_Panel/Reward/Reward_1/Reward_type" },
             { "reward_name_1", "Reward_Panel/Reward/Reward_1/Reward_name" },
            { "reward_2", "Reward_Panel/Reward/Reward_2" },
            { "reward_type_2", "Reward_Panel/Reward/Reward_2/Reward_type" },
            { "reward_value_2", "Reward_Panel/Reward/Reward_2/Reward_value" },
            { "reward_3", "Reward_Panel/Reward/Reward_3" },
            { "reward_type_3", "Reward_Panel/Reward/Reward_3/Reward_type" },
            { "reward_value_3", "Reward_Panel/Reward/Reward_3/Reward_value" }
        };
        dfControlDic = new Dictionary<string, dfControl>();
        foreach (var item in dfNameDic)
        {
            dfControl control = FightEndOne.transform.Find(item.Value).gameObject.GetComponent<dfControl>();
            dfControlDic.Add(item.Key, control);
        }
        int playerLevel = GameData.PlayerLevel;//玩家当前等级
        int enemyLevel = this.FightEndData["guest_level"].ToInt();//打败的敌人等级
        // This panel reads capitalised "Exp", unlike the lowercase key in FightEndDuoBao.
        int playExp = this.FightEndData["Exp"].ToInt();//获得的Exp
        int roleExp = GameData.roleCortege.CurExp;//玩家当前经验值
        int roleNeedExp = GameData.roleCortege.NextExp;//本级升级需要的总经验值
        bool islevelUp = GameData.IsLevelUp;//是否升级
        dfLabel addexpLable = dfControlDic["exp_add"] as dfLabel;
        dfLabel jingduexpLabel = dfControlDic["jingdu_exp"] as dfLabel;
        dfSprite youlvSprite = dfControlDic["lv"] as dfSprite;
        dfSprite zuolvSprite = dfControlDic["left_lv"] as dfSprite;

        dfLabel zuonameLabel = dfControlDic["left_name"] as dfLabel;
        dfLabel zuoforceLabel = dfControlDic["total_force_value_1"] as dfLabel;

        dfSprite youlvLabel = dfControlDic["right_lv"] as dfSprite;
        dfLabel younameLabel = dfControlDic["right_name"] as dfLabel;
        dfLabel youforceLabel = dfControlDic["total_force_value_2"] as dfLabel;
        dfTweenFloat jingdu = dfControlDic["jingdu_value"].gameObject.GetComponent<dfTweenFloat>();
        //设置玩家经验值，只需更改当前玩家经验值，当玩家升级时，传过来的是-1，你需要处理、
        //设置动画的及经度动画的开始与结束点
        roleExp = roleExp - playExp;
        // Same previous-level rebase as in FightEndDuoBao; with the example numbers, the bar again
        // runs from 0.8 to 1.
        if (islevelUp)
        {
            playerLevel--;
            //计算玩家将要获得exp的比率
            JArray jarray = JSONConfigManager.GetArrayConfigData("role_level_config");
            JObject jo = jarray[playerLevel - 1] as JObject;
            roleNeedExp = Convert.ToInt32(jo["need_exp"]);
            roleExp += roleNeedExp;
        }
        (dfControlDic["lv_value"] as dfLabel).Text = playerLevel.ToString();
        (dfControlDic["left_lv_value"] as dfLabel).Text = playerLevel.ToString();
        addexpLable.Text = string.Format("+{0}", playExp);
        jingdu.StartValue = (float)roleExp / roleNeedExp;
        jingduexpLabel.Text = string.Format("{0}/{1}", roleExp, roleNeedExp);
        // Keeps the bar end at or below 1 when the gain crosses into the next level.
        if (roleExp + playExp <= roleNeedExp)
        {
            StartCoroutine(DelayLabel(jingduexpLabel, string.Format("{0}/{1}", roleExp + playExp, roleNeedExp)));
            jingdu.EndValue = (float)(roleExp + playExp) / roleNeedExp;
        }
        else
        {
            StartCoroutine(DelayLabel(jingduexpLabel, string.Format("{0}/{1}", roleNeedExp, roleNeedExp)));
            jingdu.EndValue = 1f;
        }
        jingdu.Play();
        zuonameLabel.Text = GameData.roleProperty.Name;
        zuoforceLabel.Text = GameData.roleProperty.TeamFightCapacity.ToString();

        (dfControlDic["right_lv_value"] as dfLabel).Text = enemyLevel.ToString();
        // HeroRank fills all three slots from "Reputation", "up_prize" and "Silver".
        if (Convert.ToInt32(FightEndData["FightType"]) == FightType.HeroRankType)
        {
            (dfControlDic["reward_value_1"] as dfLabel).Text = string.Format("+{0}", this.FightEndData["Reputation"].ToString());
            (dfControlDic["reward_value_2"] as dfLabel).Text = string.Format("+{0}", this.FightEndData["up_prize"].ToString());
            (dfControlDic["reward_value_3"] as dfLabel).Text = string.Format("+{0}", this.FightEndData["Silver"].ToString());
        }
        else if(fightType== FightType.LouLanType)
        {
            // LouLan hides the middle slot and moves the other two to -62 and 137. Slot 1 shows a
            // name label instead of its icon, and the exp gain text is hidden.
            dfControlDic["reward_2"].SetVisible(false);
            dfControlDic["reward_1"].RelativePosition = new Vector2(-62, 0);
            dfControlDic["reward_3"].RelativePosition = new Vector2(137, 0);
            dfControlDic["reward_type_1"].SetVisible(false);
            dfControlDic["reward_name_1"].SetVisible(true);
            dfControlDic["exp_add"].SetVisible(false);
            (dfControlDic["reward_name_1"] as dfLabel).Text = StrDict.GetStr("loulan_tip5");
            (dfControlDic["reward_value_1"] as dfLabel).Text = string.Format("+{0}", this.FightEndData["Score"].ToString());
            (dfControlDic["reward_value_3"] as dfLabel).Text = string.Format("+{0}", this.FightEndData["Silver"].ToString());
        }
        else if (fightType == FightType.FightTianTi || fightType == FightType.GGZJType)
        {
            // For TianTi and GGZJ all reward slots and the exp gain are hidden, leaving only the
            // bar and the two players.
            dfControlDic["reward_1"].SetVisible(false);
            dfControlDic["reward_2"].SetVisible(false);
            dfControlDic["reward_3"].SetVisible(false);
            dfControlDic["exp_add"].SetVisible(false);
        }
        younameLabel.Text = this.FightEndData["guest_name"].ToString();
        youforceLabel.Text = this.FightEndData["guest_total_fight"].ToString();

        continueButton.SetVisible(false);
        continueButton.Click += new MouseEventHandler(ClickContinue_1);
        continueButton.BringToFront();
        StartCoroutine(RewardNameVisble(continueButton, 1f));

    }

    //FightPanel_5
    public void FightEndCompare()
    {
        // Builds the FightPanel_5 panel, which shows only the level and a static exp bar with no
        // gain and no tween; several modes share it.
        FightEndOne = FirstScreen.AddPrefabWithPosition("UIPanel/FightUI/FightPanel_5", new Vector3(0f, 0f, 0f)).gameObject;
        dfNameDic = new Dictionary<string, string>()
        {
            {"lv_value","Reward_Panel/dengji_box/lv_value"},
            {"jingdu_value","Reward_Panel/dengji_box/jingdu/jingdu_value"},
            {"jingdu_exp","Reward_Panel/dengji_box/jingdu/exp"}
        };
        dfControlDic = new Dictionary<string, dfControl>();
        foreach (var item in dfNameDic)
        {
            dfControl control = FightEndOne.transform.Find(item.Value).gameObject.GetComponent<dfControl>();
            dfControlDic.Add(item.Key, control);
        }

        int roleExp = GameData.roleCortege.CurExp;
        int roleNeedExp = GameData.roleCortege.NextExp;
        int playerLevel = GameData.PlayerLevel;//玩家当前等级
        bool islevelUp = GameData.IsLevelUp;//是否升级
        // Only these three types carry monster_prize here, and LevelUpBack sends these same three
        // types to RewardShow, which reads rewardData.
        if (fightType == FightType.ShaChangDianBingType || fightType == 10
            || fightType == FightType.ZhuLuType)
        {
            rewardData = this.FightEndData["monster_prize"] as Dictionary<string, object>;
        }
        dfSprite jingdu = (dfControlDic["jingdu_value"] as dfSprite);
        dfLabel jingduLabel = (dfControlDic["jingdu_exp"] as dfLabel);
        jingduLabel.Text = string.Format("{0}/{1}", roleExp, roleNeedExp);
        // Fill is a plain ratio, for example 30/120 gives 0.25; the bar reflects exp after the
        // fight, with no level-up rebase.
        jingdu.FillAmount = (float)roleExp / (float)roleNeedExp;
        (dfControlDic["lv_value"] as dfLabel).Text = playerLevel.ToString();

        continueButton = FightEndUI.transform.Find("continue_panel").gameObject.GetComponent<dfControl>();
        continueButton.SetVisible(false);
        continueButton.Click += new MouseEventHandler(ClickContinue_1);
        continueButton.BringToFront();
        StartCoroutine(RewardNameVisble(continueButton, 1f));
        // A ZhuLu win also reports activity completion to the tutorial.
        if (Convert.ToInt32(FightEndData["FightType"]) == FightType.ZhuLuType)
        {
            Tutorial.GetInstance().SendActivityComplete(3);
        }
    }

    public void FightEndTollagate()
    {

        // Builds the FightPanel_1 panel for tollgate fights. monster_prize is split into exp,
        // items listed in a scrolling row, and rewards left for RewardShow.
        FightEndOne = FirstScreen.AddPrefabWithPosition("UIPanel/FightUI/FightPanel_1", new Vector3(0f, 0f, 0f)).gameObject;
        dfNameDic = new Dictionary<string, string>
        {
            { "exp_add", "Reward_Panel/dengji_box/exp_add" },
            { "Reward_value", "Reward_Panel/Scroll Panel/Reward/Reward_value" },
            { "lv_value", "Reward_Panel/dengji_box/lv_value" },
            { "lv", "Reward_Panel/dengji_box/lv" },
            { "jingdu_value", "Reward_Panel/dengji_box/jingdu/jingdu_value" },
            { "jingdu_exp", "Reward_Panel/dengji_box/jingdu/exp" },
            { "Reward", "Reward_Panel/Scroll Panel/Reward" },
            { "rewerd_title", "Reward_Panel/get_rewerd_title" },
            { "dengji_box", "Reward_Panel/dengji_box" },
            { "Scroll Panel", "Reward_Panel/Scroll Panel" }
        };
        dfControlDic = new Dictionary<string, dfControl>();
        foreach (var item in dfNameDic)
        {
            dfControl control = FightEndOne.transform.Find(item.Value).gameObject.GetComponent<dfControl>();
            dfControlDic.Add(item.Key, control);
        }

        int roleExp = GameData.roleCortege.CurExp;
        int roleNeedExp = GameData.roleCortege.NextExp;
        int playExp = 0;
        int playerLevel = GameData.PlayerLevel;//玩家当前等级
        bool islevelUp = GameData.IsLevelUp;//是否升级
        Dictionary<string, object> rewardinfo = this.FightEndData["monster_prize"] as Dictionary<string, object>;
        rewardData = new Dictionary<string, object>();
        int itemcount = 0;
        // Each entry value must be a dictionary with object_type, attach_type and attach_count.
        foreach (var item in rewardinfo)
        {
            var dic = item.Value as Dictionary<string, object>;
            if (dic["object_type"].ToInt() == 14)
            {
                // object_type 14 carries the exp gain; if several such entries exist, the last one
                // enumerated wins.
                playExp = dic["attach_count"].ToInt();
            }
            else if (dic["object_type"].ToInt() == 5 && NomalItemList.Contains(dic["attach_type"].ToInt()))
            {
                //全部添加到奖励窗口
                var newReward = dfControlDic["Scroll Panel"].AddPrefab("UIPanel/FightUI/RewardItem");
                // Each listed item gets a row with its icon and count inside the scroll panel.
                var rewardType = newReward.Find("Reward_type") as dfSprite;
                var rewardValue = newReward.Find("Reward_value") as dfLabel;
                CommonUtil.SetIcon(rewardType, dic["object_type"].ToInt(), dic["attach_type"].ToInt());
                rewardValue.Text = string.Format("+{0}", dic["attach_count"].ToInt());
                // itemcount sizes the scroll panel below at 110 per item plus 160, so two listed
                // items give a width of 380.
                itemcount++;
            }
            else
            {
                // Everything else stays in rewardData for RewardShow. If nothing is left,
                // LevelUpBack skips straight to RewardEnd.
                rewardData.Add(item.Key, item.Value);
            }
        }

        //调试所得大小
        dfControlDic["Scroll Panel"].Size = new Vector2(110f * itemcount + 160f, 60);

        //计算是否升级
        roleExp = roleExp - playExp;
        // Same previous-level rebase as the other panels, using the exp found in the object_type
        // 14 entry.
        if (islevelUp)
        {
            playerLevel--;
            JArray jarray = JSONConfigManager.GetArrayConfigData("role_level_config");
            JObject jo = jarray[playerLevel - 1] as JObject;
            roleNeedExp = Convert.ToInt32(jo["need_exp"]);
            roleExp += roleNeedExp;
        }

        dfLabel addexpLable = dfControlDic["exp_add"] as dfLabel;
        dfSprite jingdu = dfControlDic["jingdu_value"] as dfSprite;
        dfLabel jingduLabel = dfControlDic["jingdu_exp"] as dfLabel;
        dfLabel rewardnameLabel = dfControlDic["Reward_value"] as dfLabel;

        dfSprite lv = dfControlDic["lv"] as dfSprite;
  
        dfTweenFloat jin = dfControlDic["jingdu_value"].gameObject.GetComponent<dfTweenFloat>();

        addexpLable.Text = string.Format("+{0}", playExp);
        jingduLabel.Text = string.Format("{0}/{1}", roleExp, roleNeedExp);
        // The tween runs from roleExp/roleNeedExp to the capped end value chosen below.
        jin.StartValue= (float)roleExp / roleNeedExp;

        if (roleExp + playExp <= roleNeedExp)
        {
            StartCoroutine(DelayLabel(jingduLabel, string.Format("{0}/{1}", roleExp + playExp, roleNeedExp)));
            jin.EndValue = (float)(roleExp + playExp) / roleNeedExp;
        }
        else
        {
            StartCoroutine(DelayLabel(jingduLabel, string.Format("{0}/{1}", roleNeedExp, roleNeedExp)));
            jin.EndValue = 1f;
        }
        jin.Play();

        // Silver comes from the top-level "Silver" key, not from monster_prize.
        rewardnameLabel.Text = string.Format("+{0}", Convert.ToInt32(FightEndData["Silver"]));
        (dfControlDic["lv_value"] as dfLabel).Text = playerLevel.ToString();


        continueButton = FightEndUI.transform.Find("continue_panel").gameObject.GetComponent<dfControl>();
        continueButton.SetVisible(false);
        // ClickContinue_1 leads to LevelUpBack, which checks rewardData to choose RewardShow or
        // RewardEnd.
        continueButton.Click += new MouseEventHandler(ClickContinue_1);
        continueButton.BringToFront();
        StartCoroutine(RewardNameVisble(continueButton, 1f));
    }

    public void FightFail()
    {
        // The advice buttons are looked up before SortFailAdvice, because IsGoto level 1 passes
        // adviceButton_1 to the tutorial.
        adviceButton_1 = FightEndUI.transform.Find("Sliced Sprite 1/go_to_1").gameObject.GetComponent<dfButton>();
        adviceButton_2 = FightEndUI.transform.Find("Sliced Sprite 1/go_to_2").gameObject.GetComponent<dfButton>();
        // FightFail uses only entries 0 and 1, one per advice slot.
        List<GoTOLevel> goToLevelList = SortFailAdvice();
        JObject jo = JSONConfigManager.GetConfigData("fail_advice");
        // The fail_advice config is keyed by level as a string and then indexed by type. Example:
        // the entry (2,1) reads jo["2"][1].
        JArray ja = (JArray)jo[goToLevelList[0].levlel.ToString()];
        JObject jot = ja[goToLevelList[0].type] as JObject;
        dfLabel tipLabel = FightEndUI.transform.Find("Sliced Sprite 1/advice_tip_1").gameObject.GetComponent<dfLabel>();
        dfLabel contentLabel = FightEndUI.transform.Find("Sliced Sprite 1/advice_content_1").gameObject.GetComponent<dfLabel>();
        tipLabel.Text = Convert.ToString(jot["advice_tip"]);
        contentLabel.Text = Convert.ToString(jot["advice_content"]);
        // When go_to is false, the button is hidden. When it is true, the destination number goes
        // into Tag, which GoToClick casts to eButtonType.
        if (Convert.ToBoolean(jot["go_to"]))
        {
            adviceButton_1.Tag = Convert.ToInt32(jot["destination"]);
            adviceButton_1.Click += GoToClick;
        }
        else
        {
            adviceButton_1.SetVisible(false);
        }

        JArray ja2 = (JArray)jo[goToLevelList[1].levlel.ToString()];
        JObject jot2 = ja2[goToLevelList[1].type] as JObject;
        dfLabel tipLabel2 = FightEndUI.transform.Find("Sliced Sprite 1/advice_tip_2").gameObject.GetComponent<dfLabel>();
        dfLabel contentLabel2 = FightEndUI.transform.Find("Sliced Sprite 1/advice_content_2").gameObject.GetComponent<dfLabel>();
        tipLabel2.Text = Convert.ToString(jot2["advice_tip"]);
        contentLabel2.Text = Convert.ToString(jot2["advice_content"]);
        if (Convert.ToBoolean(jot2["go_to"]))
        {
            adviceButton_2.Tag = Convert.ToInt32(jot2["destination"]);
            adviceButton_2.Click += GoToClick;
        }
        else
        {
            adviceButton_2.SetVisible(false);
        }

        //点击-----继续-----
        continueButton = FightEndUI.transform.Find("Sliced Sprite 1/continue_panel").gameObject.GetComponent<dfControl>();
        // Without an advice click, continue goes to FightFailClose.
        continueButton.Click += new MouseEventHandler(FightFailClose);
    }


    public List<GoTOLevel> SortFailAdvice()
    {
        // Collects (level, type) pairs from level 1 upwards until at least two exist, then
        // randomises which two reach the panel.
        List<GoTOLevel> goToLevelList = new List<GoTOLevel>();
        //筛选try
        int count = 1;
        // IsGoto calls its callback before returning, so count rises once per loop pass. Level 6
        // always yields four entries, so the loop ends by level 6 at the latest.
        while (goToLevelList.Count < 2)
        {
            IsGoto(count, (GoToList) =>
            {
                if (GoToList.Count > 0)
                {
                    foreach (var type in GoToList)
                    {
                        // Each pair records the level it came from; count is read here before the
                        // count++ below. Example: level 1 yields [1] and level 2 yields [0,1],
                        // giving (1,1),(2,0),(2,1).
                        goToLevelList.Add(new GoTOLevel(count, type));
                    }
                }
                count++;
            });

        }

        //截取数据
        if (goToLevelList.Count > 2)
        {
            // Levels are appended in rising order, so a level-6 first entry means all entries are
            // level 6. Slot 0 is then swapped with a random index from 0 to Count-1.
            if (goToLevelList[0].levlel == 6)
            {
                //失败原因没有满足任何条件，但这个条件还是取出来了，所以尝试第二个条件，因为这个条件肯定生效
                int index = UnityEngine.Random.Range(0, goToLevelList.Count);
                GoTOLevel temp = goToLevelList[0];
                goToLevelList[0] = goToLevelList[index];
                goToLevelList[index] = temp;
            }
            // Random.Range with int bounds excludes the upper bound, so i runs from 1 to Count-1
            // and that entry is copied into slot 1. In the three-entry example, i is 1 or 2.
            int i = UnityEngine.Random.Range(1, goToLevelList.Count);
            goToLevelList[1] = goToLevelList[i];
        }
        return goToLevelList;
    }

    /// <summary>
    /// One advice choice: levlel is the IsGoto level (1 to 6) and type is the index into that
    /// level's fail_advice array.
    /// </summary>
    public struct GoTOLevel
    {
        public int levlel;
        public int type;
        public GoTOLevel(int l, int t)
        {
            levlel = l;
            type = t;
        }
    }
    
    //判断level级别是否符合返回值的级别
    public void IsGoto(int level, Action<List<int>> GoToBack)
    {
        // Tests each advice candidate of one level and reports the indexes that apply, in
        // ascending order, through GoToBack.
        List<int> GoToList = new List<int>();
        switch (level)
        {
            case 1:
                // On the tutorial's first-failure extra, type 0 is always offered and the tutorial
                // is pointed at adviceButton_1.
                if (Tutorial.GetInstance().GetExtraIndex(10))
                {
                    //第一次战斗失败诱导
                    GoToList.Add(0);
                    Tutorial.GetInstance().ProcessExtra(10, 1, null, null, new dfControl[] { adviceButton_1 });
                }
                // Types 1 and 2 of level 1 depend on the player's current heroes and equipment as
                // checked by CommonUtil.
                if (CommonUtil.HasBetterHeroFree())
                {
                    GoToList.Add(1);
                }
                if (CommonUtil.HasBetterEquipmentFree())
                {
                    GoToList.Add(2);
                }
                break;
            case 2:
                if (CommonUtil.HasCortegeLevelCanUp())
                {
                    GoToList.Add(0);
                }
                if (CommonUtil.HasEquipLevelCanUp())
                {
                    GoToList.Add(1);
                }
                break;
            case 3:
                if (CommonUtil.HasCortegeSkillLevelUp())
                {
                    GoToList.Add(0);
                }
                if (CommonUtil.HasPlayerSkillLevelUp())
                {
                    GoToList.Add(1);
                }
                break;
            case 4:
                if (CommonUtil.HasHeroCanJinJie())
                {
                    GoToList.Add(0);
                }
                if (CommonUtil.CanVisit())
                {
                    GoToList.Add(1);
                }
                break;
            case 5:
                if (CommonUtil.HasZhuZhenFree())
                {
                    GoToList.Add(0);
                }
                break;
            // Level 6 always returns types 0 to 3, which guarantees SortFailAdvice at least two
            // entries.
            case 6://剩余情况直接归依到这个条件
                //选择失败点所处级别的时候（1-5） 给出随机选择，排除这个级别的其他条件
                GoToList.Add(0);
                GoToList.Add(1);
                GoToList.Add(2);
                GoToList.Add(3);
                break;
        }
        //返回这个条件下满足的值
        GoToBack(GoToList);
    }
    /// <summary>
    /// Values match the "destination" numbers from fail_advice that GoToAction casts from Tag. Nil,
    /// and any number not listed, fall to the default return.
    /// </summary>
    private enum eButtonType
    {
        Nil = 0,            
        Lineup = 1,
        Cortege = 2,
        Equip = 3,
        PlayerSkill = 4,
        MingJiang = 5,
    }
    /// <summary>
    /// Win-panel continue handler, used by every panel except FightManYi.
    /// </summary>
    public void ClickContinue_1(dfControl control, dfMouseEventArgs mouseEvent)
    {

        continueButton.SetVisible(false);
        // Removes the result panel and the win art before the level-up screen or the reward step.
        Destroy(FightEndOne.gameObject);
        Destroy(FirstScreen.gameObject.transform.Find("UI_FightWin").gameObject);
        // Unsubscribing first keeps RewardShow's later ClickContinue_2 as the only handler on the
        // same control.
        continueButton.Click -= ClickContinue_1;
        if (GameData.IsLevelUp)//玩家是否升级
        {
            // On a level-up, PlayerLevelUp opens in FirstScreen and calls LevelUpBack when closed;
            // otherwise LevelUpBack runs at once.
            LevelUpCallBack = new CallBackVoid(LevelUpBack);
            PlayerLevelUp.Create(FirstScreen, LevelUpCallBack);
        }
        else
        {
            LevelUpBack();
        }
    }

    public void LevelUpBack()
    {
        // Chooses the step after the exp screen by fight type. A type matching none of the
        // branches takes no action here.
        continueButton.SetVisible(false);
        if (Convert.ToInt32(FightEndData["FightType"]) == FightType.FightTollgate)
        {
            // For tollgate fights, an empty rewardData means every reward was already shown on the
            // panel.
            if (rewardData.Count == 0)
            {
                RewardEnd();
            }
            else
            {
                RewardShow();
            }
        }
        else if(Convert.ToInt32(FightEndData["FightType"]) == 10 || 
            Convert.ToInt32(FightEndData["FightType"]) == FightType.ShaChangDianBingType ||
            Convert.ToInt32(FightEndData["FightType"]) == FightType.ZhuLuType)
        {
            // These three types show their monster_prize rewards through RewardShow.
            RewardShow();
        }
        else if (Convert.ToInt32(FightEndData["FightType"]) == FightType.HeroRankType ||
            Convert.ToInt32(FightEndData["FightType"]) == FightType.DuoBaoType ||
            Convert.ToInt32(FightEndData["FightType"]) == FightType.DuoBaoOtherType)
        {
            // Card-pick types hand the card count and prizes to SelectRewardUIHandle, which
            // finishes through CallBackEnd, bound to FightEndReturn in Init.
            int count = FightEndData["random_card_count"].ToInt();
            rewardData = FightEndData["random_card_prize"] as Dictionary<string, object>;
            SelectRewardUIHandle.Create(FirstScreen, rewardData, count, FightEndUIHandle.CallBackEnd, continueButton);
        }
        else if(Convert.ToInt32(FightEndData["FightType"]) == FightType.LouLanType)
        {
            // LouLan and the types in the next branch have no further reward step and return
            // directly.
            FightEndReturn();
        }
        else if (Convert.ToInt32(FightEndData["FightType"]) == FightType.FightTianTi ||
                 Convert.ToInt32(FightEndData["FightType"]) == FightType.GGZJType ||
                 Convert.ToInt32(FightEndData["FightType"]) == FightType.FightFamilyBoss ||
                 Convert.ToInt32(FightEndData["FightType"]) == FightType.ZhuLuBossType ||
                 Convert.ToInt32(FightEndData["FightType"]) == FightType.FamilyZhuLuBossType ||
				Convert.ToInt32(FightEndData["FightType"]) == FightType.FightFamilyPVP)

        {
            FightEndReturn();
        }
    }
    public void RewardEnd()
    {
        // Ends the win flow after the last reward screen. A tollgate fight may still show the
        // fight_prize screen through TianJiang.
        Destroy(FightEndOne);//self destory
        Destroy(this.gameObject);
        if (Convert.ToInt32(FightEndData["FightType"]) == FightType.FightTollgate)
        {
            // fight_prize must be present for tollgate fights. An empty prize dictionary falls
            // back to a plain return.
            Dictionary<string, object> MSG = FightEndData["fight_prize"] as Dictionary<string, object>;
            //psth 如果服务器推送失败
            if (MSG.Count > 0)
            {
                // This object is destroyed at the end of the frame, so TianJiang gets the static
                // FightGoBack rather than this instance's FightEndReturn.
                CallBackEnd = new CallBackVoid(FightGoBack);
                TianJiang.Create(MSG, CallBackEnd);
            }
            else
            {
                FightEndReturn();
            }
        }
        else
        {
            FightEndReturn();
        }
    }
    /// <summary>
    /// Continue handler after RewardShow and on the FightManYi panel; both lead to RewardEnd.
    /// </summary>
    public void ClickContinue_2(dfControl control, dfMouseEventArgs mouseEvent)
    {
        continueButton.SetVisible(false);
        RewardEnd();
    }

    //副本界面每处战斗胜利的奖励
    public void RewardShow()
    {
        // Adds the RewardShow panel, then a layout prefab chosen by reward count. More than six
        // rewards use the TianBao layouts; parity picks the even or odd variant.
        var sc = FirstScreen.AddPrefabWithPosition("UIPanel/FightUI/RewardShow", new Vector3(0, 0, 0));
        dfControl reward;
        // Examples: seven rewards give TianBao Reward_odd, and four give FightUI Reward_even.
        if (rewardData.Count > 6)
        {
            if (rewardData.Count % 2 == 0)
            {
                reward = sc.AddPrefabWithPosition("UIPanel/SelectRewardPrefab/TianBao/Reward_even", new Vector3(0, 110, 0));
            }
            else
            {
                reward = sc.AddPrefabWithPosition("UIPanel/SelectRewardPrefab/TianBao/Reward_odd", new Vector3(0, 110, 0));
            }
        }
        else
        {
            if (rewardData.Count % 2 == 0)
            {
                reward = sc.AddPrefabWithPosition("UIPanel/FightUI/Reward_even", new Vector3(0, 110, 0));
            }
            else
            {
                reward = sc.AddPrefabWithPosition("UIPanel/FightUI/Reward_odd", new Vector3(0, 110, 0));
            }
        }

        // The title back sprite is brought in front of the newly added reward layout.
        var rewardTitleBack = sc.Find("RewardTitleBack");
        rewardTitleBack.BringToFront();

        // Slot controls are named reward_type1, reward_name1 and so on, counting from 1. The
        // layout must have at least as many slots as rewardData entries, or Find yields null.
        int slotNumber = 1;
        foreach (var item in rewardData)
        {
            var itemMSG = item.Value as Dictionary<string, object>;
            var typeIcon = reward.Find(string.Format("reward_type{0}", slotNumber)) as dfSprite;
            var typeName = reward.Find(string.Format("reward_name{0}", slotNumber)) as dfLabel;
            string name = CommonUtil.GetObjectName(Convert.ToInt32(itemMSG["object_type"]), Convert.ToInt32(itemMSG["attach_type"]));
            // Names of up to five characters keep the count on the same line; longer ones move "x"
            // and the count to a new line.
            if (name.Length <= 5)
            {
                typeName.Text = string.Format("{0}x{1}", name, Convert.ToInt32(itemMSG["attach_count"]));
            }
            else
            {
                typeName.Text = string.Format("{0}\nx{1}", name, Convert.ToInt32(itemMSG["attach_count"]));
            }

            CommonUtil.SetIcon(typeIcon, Convert.ToInt32(itemMSG["object_type"]), Convert.ToInt32(itemMSG["attach_type"]));

            // Object types 10 and 17 also show the fragment marker on the icon.
            if (Convert.ToInt32(itemMSG["object_type"]) == 10
               || Convert.ToInt32(itemMSG["object_type"]) == 17)
            {
                var GetIndictor = typeIcon.Find("fragment");
                GetIndictor.SetVisible(true);
            }

            CommonUtil.SetRewardNameColor(typeName, Convert.ToInt32(itemMSG["object_type"]), Convert.ToInt32(itemMSG["attach_type"]));
            typeName.SetVisible(false);
            // Names appear one after another at 1 + 0.2 × slot seconds: 1.2, 1.4, 1.6 for three
            // rewards.
            StartCoroutine(RewardNameVisble(typeName, 1f + 0.2f * slotNumber));
            slotNumber++;
        }

        continueButton.SetVisible(false);
        // slotNumber is one past the last reward here, so continue appears 0.8+0.2*slotNumber seconds in.
        // Example: 3 rewards give slotNumber 4 and 1.6 seconds, the same moment as the last name.
        StartCoroutine(RewardNameVisble(continueButton, 0.8f + 0.2f * slotNumber));
        // ClickContinue_2 then ends through RewardEnd.
        continueButton.Click += new MouseEventHandler(ClickContinue_2);
    }
    

    //奖励逐个显示
    public IEnumerator RewardNameVisble(dfControl rewardName, float delaySeconds)
    {
        // Runs as a coroutine on this component, so Unity stops it if the screen is destroyed
        // before the delay ends.
        yield return new WaitForSeconds(delaySeconds);
        rewardName.SetVisible(true);
    }

    public IEnumerator DelayLabel(dfLabel label, string txt)
    {
        // The 0.9 s delay lets the label switch to the final exp while the bar tween plays.
        yield return new WaitForSeconds(0.9f);
        label.Text = txt;
    }


    void OnDestroy()
    {
        // Clears the single-instance guard, so a later Create can build a new result screen.
        Instance = null;
    }

    /// <summary>
    /// Destination copied from the clicked advice button, kept for GoToAction, which may run only
    /// after the level-up screen closes.
    /// </summary>
    int DestinationTag;
    public void GoToClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Both advice buttons and continue lose their handlers, so a second click cannot start
        // another route.
        continueButton.SetVisible(false);
        DestinationTag = Convert.ToInt32(control.Tag);
        adviceButton_1.Click -= GoToClick;
        adviceButton_2.Click -= GoToClick;
        continueButton.Click -= FightFailClose;
        // Same level-up handling as FightFailClose, except that the closing callback is
        // GoToAction.
        if (GameData.IsLevelUp)
        {
            LevelUpCallBack = new CallBackVoid(GoToAction);
            //獎勵畫面消失
            Destroy(this.gameObject.transform.Find("UI_FightLoser").gameObject);
            Destroy(this.gameObject.transform.Find("Sliced Sprite 1").gameObject);
            Destroy(this.gameObject.transform.Find("click_to_continue").gameObject);
            FirstScreen = this.gameObject.transform.Find("Root").gameObject.transform.GetComponent<dfControl>();
            PlayerLevelUp.Create(FirstScreen, LevelUpCallBack);
        }
        else
        {
            GoToAction();
        }
    }

    public void GoToAction()
    {
        //GoTo Something
        Destroy(this.gameObject);
        // Each target screen gets FightGoBack as its close callback, so leaving it returns to the
        // fight's origin. Tag 0 or an unlisted number returns at once through the default.
        switch ((eButtonType)DestinationTag)
        {
            case eButtonType.Lineup:
                LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList, true,new CallBackVoid(FightGoBack));
                break;
            case eButtonType.Cortege:
                HeroListUIHandle.Create(FightGoBack);
                break;
            case eButtonType.Equip:
                EquipListUIHandle.Create(FightGoBack);
                break;
            case eButtonType.MingJiang:
                MingjiangUIHandle.CreateMingjiang(FightGoBack);
                break;
            case eButtonType.PlayerSkill:
                // The skill screen is built inside a fresh KongGUI holder, kept static so
                // FightGoBack can destroy it on return.
                KongGUI = Instantiate(ResourceManager.Instance.LoadResource("UIPanel/KongGUI")) as GameObject;
                SkillConfigUI.Create(KongGUI.transform.Find("Root").gameObject, FightGoBack);
                break;
            default:
                FightGoBack();
                break;
        }
    }
}
