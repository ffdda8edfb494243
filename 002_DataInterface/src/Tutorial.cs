/*
 * Runs a scripted in-game tutorial. Server messages set the current main step (stateIndex) and
 * extra step (stateIndex2) and clear finished extras. UI and battle code then call ProcessTutorial
 * or ProcessExtra with a scenario number, and the handler registered for that step runs only if it
 * lists that scenario. Handlers put up a shade panel with a clickable trigger, dialogs with a hero
 * model, slide hints, new-skill and new-gameplay popups, and halos on city models; these live in
 * fields, so each new one replaces the last, and a trigger click tears them down before running
 * its callback. Many steps need their scenarios in a set order, because early scenarios store
 * callbacks, targets or flags in fields that later ones read. Progress goes back to the server
 * through SendStateComplete, SendActivityComplete and SendDotComplete, and positions are in a 1280
 * by 720 layout shifted by a cached vertical margin from GetOffsetValue.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// All tutorial state sits in fields of one instance, reached through the static GetInstance. The
/// static tables are rebuilt by every Init, so the last instance to run Init owns them.
/// </summary>
public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Rectangle in the 1280 by 720 layout, with sx, sy the corner position (y counted downward
    /// from the top) and sw, sh the size. AddShade turns it into a normalised ClipRect by dividing
    /// by 1280 and the full height and flipping y, and values outside the layout, as in
    /// fullScreenShadow, are accepted.
    /// </summary>
    public class zone
    {
        public float sx;
        public float sy;
        public float sw;
        public float sh;

        public zone(float _sx, float _sy, float _sw, float _sh)
        {
            sx = _sx;
            sy = _sy;
            sw = _sw;
            sh = _sh;
        }
    }

    /// <summary>
    /// One arrow layout for AddDescWithArrow. x and y place the big arrow in the hint panel,
    /// rotation turns it about z, arrow names the child sprite to show, and offsetX, offsetY are
    /// how far its tween moves it from that place.
    /// </summary>
    public class directionAttr
    {
        public float x;
        public float y;
        public float rotation;
        public string arrow;
        public float offsetX;
        public float offsetY;

        public directionAttr(float _x, float _y, float r, string a, float ox, float oy)
        {
            x = _x;
            y = _y;
            rotation = r;
            arrow = a;
            offsetX = ox;
            offsetY = oy;
        }
    }

    /// <summary>
    /// Pairs a handler with the scenario numbers it accepts. ProcessTutorial and ProcessExtra only
    /// test the keys of scenario with ContainsKey, so its bool values (true in every entry here)
    /// are never read.
    /// </summary>
    public class state
    {
        public Dictionary<int, bool> scenario;
        public StateFunc stateFunc;

        public state(Dictionary<int, bool> s, StateFunc c)
        {
            scenario = s;
            stateFunc = c;
        }
    }

    /// <summary>
    /// The order matches directionList, so a member's int value is the index AddDescWithArrow
    /// takes: left is 0 and righttop is 5.
    /// </summary>
    private enum Directions
    {
        left,
        right,
        top,
        bottom,
        lefttop,
        righttop
    }

    // Step, scenario and extra numbers the screens name. Scenario numbers are the cases of the
    // state functions below (9 and 10 of FirstCortegeEnhance, 20 and 77 of the advance steps, 3 of
    // extra 1, 106 of the level-gift and check-in steps); 7 and 17 are main steps (GuideStepList).
    public enum StepIndex { CORTEGE_UPGRADE_1 = 9, CORTEGE_UPGRADE_2 = 10 }
    public enum FlowChart { ADVANCE_CONFIRM = 0, JINJIE_SQUARE = 7, SECOND_CORTEGE_LEVEL_UP = 17, SECOND_CORTEGE_JINJIE = 20, CORTEGE_ADVANCED_SUCCESS = 77 }
    public static class TutorialStep { public const int Huodong = 106; }
    public enum eExtraType { eClickUI = 1 }
    public enum eClickUI { eClickShenwangShop1 = 3 }
    // Scenarios of extra 12 (ExtraEquipUpgrade, TutorialID.PanelGuid).
    public enum ePanelGuidStage { EquipDetailInfo = 1, EquipRefine = 2, EquipRefineGuide = 12 }
    // CHAMPION_ARENA is extra 10 (ExtraBattleLose), whose scenario 5 presses the advance screen's confirm; no extra
    // below handles FUSION yet: it takes an unused extra id.
    public enum Activity { CHAMPION_ARENA = 10, FUSION = 15 }
    public enum ChampionArena { CORTEGE_JINJIE = 5 }
    public enum Fusion { OTHER_WU = 1 }

    /// <summary>
    /// Type of every shade trigger callback and tutorial hook. AddShade hands its attribute value
    /// to the trigger callback through this argument; most callbacks here ignore it, and
    /// equipUpgradeStep uses it as the next scenario.
    /// </summary>
    public delegate void CallbackFunc(int attr = 0);
    /// <summary>
    /// Signature of every step and extra handler. scenarioID picks the case; callback, attr and
    /// bindTarget are whatever the calling screen passes, read by position, so each case relies on
    /// the caller filling the slots it reads.
    /// </summary>
    public delegate void StateFunc(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget);

    /// <summary>
    /// Set to this instance by Init and returned by GetInstance.
    /// </summary>
    private static Tutorial tutorialScript;
    /// <summary>
    /// Main-step redirects. While stateIndex equals a key, the next ChangeState moves to the mapped
    /// step and keeps the incoming step in nextState. Init maps 27 to 720, so leaving step 27
    /// through ChangeState always lands on 720 (AfterFirstCompose) first.
    /// </summary>
    private Dictionary<int, int> tempStateList;
    /// <summary>
    /// Steps that re-arm an extra on entry: when ChangeState or ChangeState2 reaches step 9, extra
    /// 717 is marked pending again, even if the server had cleared it.
    /// </summary>
    private Dictionary<int, int> afterExtraList;
    /// <summary>
    /// Player level to the play id that ProcessLevelUp stores in levelUpPlayId. Ids 101 and 102,
    /// like 10, make ExtraLevelUp show a three-skill group instead of a gameplay popup.
    /// </summary>
    private Dictionary<int, int> newLevelList;
    /// <summary>
    /// Main steps by step number: scenario set and handler, looked up with stateIndex.
    /// </summary>
    private static Dictionary<int, state> stateList;
    /// <summary>
    /// Extra steps looked up with stateIndex2 and tried before stateList, so a match here hides the
    /// main step's handler for that scenario.
    /// </summary>
    private static Dictionary<int, state> stateList2;
    /// <summary>
    /// Extra handlers by extra id, run by ProcessExtra only while that id is a key of extraIndex.
    /// </summary>
    private static Dictionary<int, state> extraList;
    /// <summary>
    /// Gets the step ChangeState received while it took a tempStateList redirect; nextState2 does
    /// the same for ChangeState2.
    /// </summary>
    private int nextState;
    private int nextState2;
    /// <summary>
    /// Play id chosen by ProcessLevelUp, from newLevelList or 23 at level 37; ExtraLevelUp branches
    /// on it in most scenarios.
    /// </summary>
    private int levelUpPlayId;
    /// <summary>
    /// Arrow hint from AddDescWithArrow. At most one exists, because each call and each trigger
    /// click destroys the previous one.
    /// </summary>
    private dfControl tutorialPanel;
    private float resolutionOffest;
    /// <summary>
    /// Dialog from AddTutorialDialog. Each call replaces it, and ShadeTriggerFunc removes it.
    /// </summary>
    private dfControl dialogPanel;
    /// <summary>
    /// Model inside the latest dialog, kept so callers can move and scale it right after
    /// AddTutorialDialog. It is a child of the dialog, so destroying the panel takes the model with
    /// it.
    /// </summary>
    private HeroModel dialogModel;
    /// <summary>
    /// Current shade. AddShade and AddDragShade destroy any earlier one, and many handlers read
    /// this field right after those calls to set opacity, visibility or the hand effect.
    /// </summary>
    private dfControl shadePanel;
    /// <summary>
    /// Slide hint from AddSlide. ShadeTriggerFunc does not remove it, so callers and DragDropHandle
    /// destroy it themselves.
    /// </summary>
    private dfControl slidePanel;
    /// <summary>
    /// Popup from NewSkill or NewSkillGroup. NewSkillGroup does nothing while one exists.
    /// </summary>
    private dfControl skillPanel;
    /// <summary>
    /// Popup from NewGameplay. NewGameplay ignores calls while one is open, and GameplayClick,
    /// GameplayClose and GameplayTweenEnd clear it.
    /// </summary>
    private dfControl gameplayPanel;
    /// <summary>
    /// Glow effect placed on a city model by many main-city cases. ShadeTriggerFunc destroys it,
    /// and so do the first scenarios of several later steps.
    /// </summary>
    private GameObject halo;
    /// <summary>
    /// Callback stored by the first pass of a step's scenario 1 (callback[1] there). GameplayClick
    /// runs it for play ids that continue in the main city, so one of those steps must have stored
    /// it before that popup's Go button is pressed.
    /// </summary>
    private CallbackFunc mainCityProcessTutorial;
    /// <summary>
    /// Cached result of GetOffsetValue; offsetInit turns true once it has been computed.
    /// </summary>
    private float offset;
    private bool offsetInit;
    /// <summary>
    /// Shade callbacks. shadeTriggerCallback runs after a click in click mode, with triggerAttr as
    /// its argument. The mouse-down and mouse-up pair run in press mode, which AddShade picks when
    /// it gets a mouseUp callback. Each AddShade only overwrites the fields of the mode it uses.
    /// </summary>
    private CallbackFunc shadeTriggerCallback;
    private CallbackFunc shadeMouseDownCallback;
    private CallbackFunc shadeMouseUpCallback;
    private int triggerAttr;
    /// <summary>
    /// Button bound by the last AddShade that got a dfButton. The trigger mirrors its pressed
    /// state, and ShadeTriggerFunc forwards the mouse-up to it and then clears it.
    /// </summary>
    private dfControl bindTarget;
    /// <summary>
    /// 3D object whose renderer's _RimPower the trigger changes while pressed.
    /// </summary>
    private GameObject bindGo;
    /// <summary>
    /// Set by AddDragShade. dragStart runs on trigger mouse-down; on mouse-up DragDropHandle runs
    /// dragEnd, then dragDrop, then clears all three.
    /// </summary>
    private CallbackFunc dragStart;
    private CallbackFunc dragDrop;
    private CallbackFunc dragEnd;
    private int dragTag;
    private zone dropZone;
    /// <summary>
    /// Runs once when the NewSkill popup finishes, then is cleared.
    /// </summary>
    private CallbackFunc skillCallback;
    /// <summary>
    /// Target of the skill icon tween. SkillTweenEnd puts its follow-up shade 23 units up and left
    /// of this point, 140 units square.
    /// </summary>
    private float skillX;
    private float skillY;
    /// <summary>
    /// tweenBegun makes repeated clicks ignored while the icon tween runs; noAnimation makes the
    /// first click close the popup without any tween.
    /// </summary>
    private bool tweenBegun;
    private bool noAnimation;
    /// <summary>
    /// Icon tween of the NewSkill popup, played by SkillClick and, for play id 7, by GameplayClick.
    /// </summary>
    private dfTweenVector3 iconTween;
    /// <summary>
    /// One-based skill slot from NewSkill; the follow-up shade requests slot requestIndex - 1.
    /// </summary>
    private int requestIndex;
    /// <summary>
    /// Set by NewSkill for the plain star_box icon: no fight pause and no follow-up shade.
    /// </summary>
    private bool isNakedIcon;
    /// <summary>
    /// Level passed to NewSkillGroup; clickNewSkillGroup branches on it.
    /// </summary>
    private int skillGroupLevel;
    /// <summary>
    /// Id of the open gameplay popup; GameplayClick uses it to decide what the Go button does.
    /// </summary>
    private int playid;
    private CallbackFunc gameplayCallback;
    /// <summary>
    /// Callback that the delayTollgate shade runs. Scenario 3 of each battle step overwrites it, so
    /// only the latest one is used.
    /// </summary>
    private CallbackFunc tollgateCb;
    /// <summary>
    /// Objects tagged hideDuringAnimation, collected by prepareForStory and restored by
    /// delayFirstBattleGuide, so prepareForStory must run first.
    /// </summary>
    private GameObject[] hideItems;
    /// <summary>
    /// Stored by FourthBattle scenario 41 and used by its scenario 36. Before 41 runs it is null,
    /// and that shade's click only closes the shade.
    /// </summary>
    private CallbackFunc FourthBattleEvent;
    /// <summary>
    /// Set when FifthBattle's auto-fight tip is dismissed, so its scenario 90 shows the tip only
    /// once per instance.
    /// </summary>
    private bool autofightFlag;
    /// <summary>
    /// Draw callback and button stored by FirstCortegeRecruit or SecondPositionRecruit. Scenario 51
    /// of SecondCortegeDraw and SecondPositionNextDraw reuses them, so those steps need them set
    /// first.
    /// </summary>
    private CallbackFunc secondDrawCB;
    private dfControl secondDrawBT;
    /// <summary>
    /// Stored by FirstCortegeEnhance scenario 8 for the delayed shade in delayCortegeEnhance.
    /// </summary>
    private dfControl enhanceBTarget;
    private CallbackFunc enhanceCB;
    /// <summary>
    /// Gate for FirstCortegeEnhance scenario 8. Its scenario 1 clears it, and the slot or confirm
    /// clicks of steps 3, 16 and 17 set it.
    /// </summary>
    private bool EnhanceSelect;
    /// <summary>
    /// Callback that delayTollgateHideHint runs after its wait; it must be assigned before that
    /// coroutine starts.
    /// </summary>
    private CallbackFunc delayTollgateHideHintFunc;
    /// <summary>
    /// Set by delayMainHideHint 0.3 s after that coroutine starts.
    /// </summary>
    private bool EnableMainHideHint;
    /// <summary>
    /// Cleared when a recruit step's scenario 48 shows the page shade and set when that shade is
    /// clicked. Scenarios 49 and 50 of those steps do nothing until then.
    /// </summary>
    private bool secondPageFlag;
    /// <summary>
    /// Set whenever a recruit-button shade is clicked.
    /// </summary>
    private bool recruitFlag;
    /// <summary>
    /// Set by SecondPositionRecruit; it makes SecondPositionNextDraw skip scenario 50.
    /// </summary>
    private bool secondRecruit;
    /// <summary>
    /// equipClose is stored by scenario 8 of the equip steps for delayEnhanceClose. equipBind and
    /// equipAttr are stored by scenario 15 or 16 for delayEnhanceEquip.
    /// </summary>
    private dfControl equipClose;
    private dfControl equipBind;
    private long equipAttr;
    /// <summary>
    /// StarReward keeps the star boxes and two callbacks from its scenario 2 for its scenario 16
    /// and for delayScrollStar.
    /// </summary>
    private dfControl[] starBox;
    private CallbackFunc showStar;
    private CallbackFunc scrollStar;
    /// <summary>
    /// Set when the last hero-rank tip is clicked; read through GetHeroRankFlag.
    /// </summary>
    private bool heroRankFlag;
    /// <summary>
    /// Set by ExtraFirstZhulu scenario 4 and consumed by scenario 5.
    /// </summary>
    private bool zhuluSelectHero;
    /// <summary>
    /// Set by the Go button of play 23; ExtraSangumaolu scenario 30 waits for it.
    /// </summary>
    private bool sangumaoluFlag;
    /// <summary>
    /// Each flag is set by an opening scenario of its extra (scenario 1, or 11 for
    /// equipUpgradeFlag) and gates the later scenarios. The closing scenario, or its click, clears
    /// it.
    /// </summary>
    private bool extraManyiFlag;
    private bool battleLoseFlag;
    private bool equipUpgradeFlag;
    /// <summary>
    /// Equipment slot found by ExtraEquipUpgrade scenario 11 and clicked by that scenario's shade.
    /// </summary>
    private dfControl equipTargetControl;
    /// <summary>
    /// Set when ExtraLevelUp scenario 82 reaches its fourth entry. ExtraLevelUp scenario 1 for play
    /// 26 then shows its second shade instead of the lineup.
    /// </summary>
    private bool manaoSecondRoute;
    /// <summary>
    /// Stored by ExtraLevelUp scenario 83 for scenario 86.
    /// </summary>
    private CallbackFunc manaoCallback;
    /// <summary>
    /// Stored by ExtraLevelUp scenario 51 for delaySpiritShop.
    /// </summary>
    private CallbackFunc spiritCB;
    private dfControl spiritBT;

    /// <summary>
    /// Clip rectangle reaching 500 units past the layout on every side. Passed as indShadow, it
    /// makes the clip span the whole screen while the trigger keeps its own size.
    /// </summary>
    private readonly zone fullScreenShadow =  new zone(-500, -500, 2280, 1720);
    /// <summary>
    /// Current main step. It is -2 until the first ChangeState, and GetBlockBullitin treats
    /// anything below 8 as blocking.
    /// </summary>
    private int stateIndex = -2;
    /// <summary>
    /// Current extra step; the starting value 50 is not a stateList2 key.
    /// </summary>
    private int stateIndex2 = 50;
    /// <summary>
    /// Set of pending extras: only the keys matter, and every value is 1. Init adds 1 to 12;
    /// ChangeExtraStep, handlers and popups remove ids as they finish. Code that may meet an id
    /// already present uses the indexer, which adds or overwrites without throwing.
    /// </summary>
    private Dictionary<int, int> extraIndex = new Dictionary<int, int>();
    /// <summary>
    /// Read through GetHeroStatusRotationEnable. FirstSkillBuild clears it for the drag step, and
    /// the drop in delaySkillBuild sets it again.
    /// </summary>
    private bool heroStatusRotateEnable = true;
    /// <summary>
    /// Two-pass switch for scenario 1 of several steps. When true, the first pass shows the story
    /// or popup and clears it; the next pass sets it true again and shows the pointer.
    /// </summary>
    private bool mainCityShowNewGameplay = true;
    /// <summary>
    /// Last guide point sent by SendDotComplete; -1 means it has not been read from the role yet.
    /// </summary>
    private int dotStage = -1;
    private int dotStep = -1;
    private static bool IsInit = false;

    /// <summary>
    /// Indexed by Directions. Example: bottom (3) puts the big arrow at (53, 79), turned 180
    /// degrees, shows Tutorial_BottomArrow, and its tween runs from (53, 79) to (53, 99).
    /// </summary>
    private static readonly directionAttr[] directionList = new directionAttr[]
    {
        new directionAttr(-99, -8, 90, "Tutorial_LeftArrow", -20, 0),
        new directionAttr(188, -8, 270, "Tutorial_RightArrow", 20, 0),
        new directionAttr(53, -91, 0, "Tutorial_TopArrow", 0, -20),
        new directionAttr(53, 79, 180, "Tutorial_BottomArrow", 0, 20),
        new directionAttr(-65, -91, 45, "Tutorial_TopArrow", -15, -15),
        new directionAttr(173, -86, 315, "Tutorial_TopArrow", 15, -15)
    };

    /// <summary>
    /// idToName, idToIcon and idToSize are parallel tables of 27 entries, indexed by play ids 0 to
    /// 26 and read by NewGameplay. idToName gives the title text, and idToIcon gives the sprite
    /// name, or the texture name under Bkg/NewGamePlay.
    /// </summary>
    private static readonly string[] idToName = new string[] { "", "duobaoqibing", "hero_rank", "dengjilibao", "xinzhaoxianwei", "cortege_upgrade", "daily_check_in", "star_prize", "recycle_altar", "zhuluzhongyuan", "cortege_visit", "daily_quest_title", "manyizhiluan", "shachangdianbing", "yingxiongzhaomu", "equipment_qianghua", "activity_name_8", "activity_name_17", "activity_name_18", "activity_name_19", "activity_name_20", "activity_name_21", "activity_name_22", "sangumaolu", "horse_and_book_refine", "activity_name_25", "activity_name_26" };
    private static readonly string[] idToIcon = new string[] { "", "duobaoqibing", "yingxiongbang", "dengjilibao_new", "qiuxian", "upgrade", "check_in", "star_box", "jianghun_shop", "zhuluzhongyuan", "mingjiangbaifang", "daily_quest", "manyizhiluan", "shachangdianbing", "jiuguankaiqi", "zhuangbeiqianghua", "zhengzhanloulan", "renwu_1", "zheng_rong_1", "", "mysticshop", "guoguanzhanjiang", "family", "sangumaolu", "shumajinglian", "keju", "manao" };

    /// <summary>
    /// Icon size and pulse start for the function popup. Every id that this code opens with
    /// isFunction true has a non-zero size here; the zero entries belong to ids opened only with
    /// the texture prefab, which does not read this table. Example: play 5 is 145 by 158.
    /// </summary>
    private static readonly Vector2[] idToSize = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(110, 110), new Vector2(81, 118), new Vector2(145, 158), new Vector2(110, 110), new Vector2(100, 79), new Vector2(200, 180), new Vector2(0, 0), new Vector2(0, 0), new Vector2(160, 150), new Vector2(0, 0), new Vector2(0, 0), new Vector2(180, 180), new Vector2(150, 170), new Vector2(0, 0), new Vector2(100, 100), new Vector2(96, 99), new Vector2(100, 100), new Vector2(196, 171), new Vector2(196, 171), new Vector2(332, 286), new Vector2(100, 100), new Vector2(100, 100), new Vector2(100, 100), new Vector2(110, 110) };

    /// <summary>
    /// Init runs from Start, so GetInstance does not return this instance before its Start has run.
    /// </summary>
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Builds the lookup tables and subscribes to the two server messages. It must run once per
    /// instance: extraIndex is filled with Add, so a second Init throws as soon as it re-adds an id
    /// that is still present.
    /// </summary>
    public void Init()
    {
        tutorialScript = this;

        tempStateList = new Dictionary<int, int>();
        afterExtraList = new Dictionary<int, int>();
        newLevelList = new Dictionary<int, int>();
        stateList = new Dictionary<int, state>();
        stateList2 = new Dictionary<int, state>();
        extraList = new Dictionary<int, state>();
        // Step 27 redirects to 720, and reaching step 9 re-arms extra 717.
        tempStateList.Add(27, 720);
        afterExtraList.Add(9, 717);

        // Extras 1 to 12 start pending. Ids 3, 4, 5 and 11 have no handler; ExtraFirstZhulu reads
        // 3 to 5 as sub-stage flags and ProcessLevelUp reads 11.
        extraIndex.Add(1, 1);
        extraIndex.Add(2, 1);
        extraIndex.Add(3, 1);
        extraIndex.Add(4, 1);
        extraIndex.Add(5, 1);
        extraIndex.Add(6, 1);
        extraIndex.Add(7, 1);
        extraIndex.Add(8, 1);
        extraIndex.Add(9, 1);
        extraIndex.Add(10, 1);
        extraIndex.Add(11, 1);
        extraIndex.Add(12, 1);

        // Level to play id. Example: level 19 gives play 10, which ExtraLevelUp shows as a skill
        // group; level 18 gives play 9, which it shows as a gameplay popup.
        newLevelList.Add(16, 8);
        newLevelList.Add(18, 9);
        newLevelList.Add(19, 10);
        newLevelList.Add(21, 11);
        newLevelList.Add(25, 12);
        newLevelList.Add(10, 13);
        newLevelList.Add(35, 16);
        newLevelList.Add(9, 20);
        newLevelList.Add(30, 21);
        newLevelList.Add(22, 22);
        newLevelList.Add(38, 24);
        newLevelList.Add(23, 25);
        newLevelList.Add(11, 101);
        newLevelList.Add(15, 102);

        // Each entry lists the scenarios its handler accepts; ProcessTutorial ignores any other
        // scenario while that step is current.
        stateList.Add(0, new state(new Dictionary<int, bool> { { 1, true }}, CreateRoleFunc));
        stateList.Add(1, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 36, true }, { 100, true } }, FightExhibit));
        stateList.Add(2, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 36, true }, { 37, true }, { 40, true } }, FirstBattle));
        stateList.Add(3, new state(new Dictionary<int, bool> { { 1, true }, { 6, true }, { 7, true } }, PutOnFirstCortege));
        stateList.Add(4, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 8, true }, { 36, true }, { 37, true } }, SecondBattle));
        stateList.Add(5, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 8, true }, { 90, true } }, ThirdBattle));
        stateList.Add(6, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 8, true }, { 36, true }, { 37, true }, { 41, true } }, FourthBattle));
        stateList.Add(10, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 19, true }, { 25, true }, { 26, true }, { 37, true }, { 70, true }, { 90, true } }, FifthBattle));
        stateList.Add(12, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 16, true }, { 70, true } }, SixthBattle));
        stateList.Add(18, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 10, true }, { 11, true } }, SeventhBattle));
        stateList.Add(13, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 48, true } }, FirstCortegeDraw));
        stateList.Add(14, new state(new Dictionary<int, bool> { { 1, true }, { 48, true }, { 49, true } }, FirstCortegeRecruit));
        stateList.Add(15, new state(new Dictionary<int, bool> { { 1, true }, { 48, true }, { 49, true }, { 51, true } }, SecondCortegeDraw));
        stateList.Add(16, new state(new Dictionary<int, bool> { { 1, true }, { 6, true }, { 7, true }, { 49, true } }, FirstCortegeInline));
        stateList.Add(17, new state(new Dictionary<int, bool> { { 1, true }, { 6, true }, { 8, true }, { 9, true }, { 10, true } }, FirstCortegeEnhance));
        stateList.Add(21, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 55, true } }, GapState));
        stateList.Add(7, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 4, true }, { 6, true }, { 19, true }, { 20, true } }, FirstUpgrade));
        stateList.Add(8, new state(new Dictionary<int, bool> { { 1, true }, { 6, true }, { 19, true }, { 20, true }, { 21, true }, { 22, true }, { 77, true } }, FirstSkillBuild));
        stateList.Add(9, new state(new Dictionary<int, bool> { { 1, true }, { 6, true }, { 19, true }, { 22, true }, { 23, true }, { 24, true } }, FirstSkillUpgrade));
        stateList.Add(22, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 4, true }, { 32, true }, { 106, true } }, LevelReward));
        stateList.Add(26, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 4, true }, { 27, true }, { 29, true }, { 30, true }, { 31, true }, { 32, true }, { 42, true } }, Duobaoqibing));
        stateList.Add(29, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 48, true }, { 50, true } }, SecondPositionDraw));
        stateList.Add(30, new state(new Dictionary<int, bool> { { 1, true }, { 48, true }, { 49, true }, { 50, true }}, SecondPositionRecruit));
        stateList.Add(31, new state(new Dictionary<int, bool> { { 1, true }, { 48, true }, { 49, true }, { 50, true }, { 51, true }}, SecondPositionNextDraw));
        stateList.Add(27, new state(new Dictionary<int, bool> { { 1, true }, { 27, true }, { 29, true }, { 30, true }, { 91, true }}, FirstCompose));
        stateList.Add(33, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 4, true }, { 27, true }, { 47, true }, {55, true}}, FirstHeroRank));
        stateList.Add(24, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 28, true }, { 106, true } }, FirstCheckIn));
        stateList.Add(11, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 8, true }, { 13, true }, { 14, true }, { 15, true } }, FirstEnhanceEquip));
        // Registered in stateList2, so while stateIndex2 is 702 its scenarios 1, 16 and 35 run
        // this handler instead of the main step's.
        stateList2.Add(702, new state(new Dictionary<int, bool> { { 1, true }, { 16, true }, { 35, true } }, AfterSecondEnhanceEquip));
        stateList.Add(19, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 16, true }, { 18, true }, { 66, true } }, StarReward));
        stateList.Add(20, new state(new Dictionary<int, bool> { { 1, true }, { 18, true }, { 66, true }, { 67, true }, { 80, true } }, MainCourseQuest));
        // Unlike 702, step 703 is a main step and is matched against stateIndex.
        stateList.Add(703, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 10, true }, { 11, true }, { 66, true }, { 81, true }, { 82, true }, { 83, true } }, AfterMainCourseQuest));
        stateList.Add(720, new state(new Dictionary<int, bool> { { 1, true }, { 6, true }, { 78, true }, { 79, true }}, AfterFirstCompose));

        // Extra 2 accepts only scenario 999, so ProcessExtra(2, ...) reaches ExtraFirstHeroRank
        // only with that scenario.
        extraList.Add(1, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }}, ExtraFirstHeroRank));
        extraList.Add(2, new state(new Dictionary<int, bool> { { 999, true }}, ExtraFirstHeroRank));
        extraList.Add(6, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 4, true }, { 5, true }, { 6, true }, { 7, true }, { 8, true }, { 9, true }, { 10, true }, { 11, true }, { 20, true } }, ExtraFirstZhulu));
        extraList.Add(7, new state(new Dictionary<int, bool> { { 1, true }, { 30, true } }, ExtraSangumaolu));
        extraList.Add(8, new state(new Dictionary<int, bool> { { 2, true }, { 3, true }, { 4, true }, { 5, true }, { 6, true } }, ExtraFamily));
        extraList.Add(9, new state(new Dictionary<int, bool> { { 1, true }, { 2, true } }, ExtraManyi));
        extraList.Add(10, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 4, true }, { 5, true } }, ExtraBattleLose));
        extraList.Add(12, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 3, true }, { 4, true }, { 5, true }, { 11, true }, { 12, true } }, ExtraEquipUpgrade));
        extraList.Add(13, new state(new Dictionary<int, bool> { { 10, true }, { 11, true }}, ExtraFirstZhulu2));
        // Extra 717 is the one that afterExtraList re-arms when step 9 is entered.
        extraList.Add(717, new state(new Dictionary<int, bool> { { 25, true }, { 26, true }, { 40, true } }, ExtraAfterFirstSkillUpgrade));
        // Extra 777 is armed by ProcessLevelUp, and ExtraLevelUp reads levelUpPlayId to choose
        // what to show.
        extraList.Add(777, new state(new Dictionary<int, bool> { { 1, true }, { 2, true }, { 27, true }, { 30, true }, { 47, true }, { 51, true }, { 52, true }, { 53, true }, { 55, true }, { 56, true }, { 60, true }, { 61, true }, { 62, true }, { 63, true }, { 70, true }, { 71, true }, { 80, true }, { 81, true }, { 82, true }, { 83, true }, { 84, true }, { 85, true }, { 86, true }, { 87, true } }, ExtraLevelUp));

        // Trigger info updates both steps; role activity updates clear finished extras. OnDestroy
        // removes both handlers.
        MsgHandler.RegistEventFun(eMsgEventID.eMsgCommonTriggerInfo, ChangeGuideStep);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgCommonRoleActivity, ChangeExtraStep);
    }

    /// <summary>
    /// Unregisters the same two event ids and methods that Init registered.
    /// </summary>
    void OnDestroy()
    {
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgCommonTriggerInfo, ChangeGuideStep);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgCommonRoleActivity, ChangeExtraStep);
    }

    /// <summary>
    /// Both keys must be present and convertible to int, because the indexer and Convert.ToInt32
    /// throw otherwise. The main step is applied before the extra step.
    /// </summary>
    public void ChangeGuideStep(Dictionary<string, object> msg)
    {
        int newStep = System.Convert.ToInt32(msg["main_guide_step"]);
        int newExtraStep = System.Convert.ToInt32(msg["extra_guide_step"]);
        Debug.Log("changeStep main" + newStep + " extra" + newExtraStep);
        ChangeState(newStep);
        ChangeState2(newExtraStep);
    }

    /// <summary>
    /// Each entry of activity_status names an activity by its type, and that id is removed from
    /// extraIndex, which ends the matching extra. Removing an id that is not pending does nothing.
    /// Example: entries of types 1 and 6 clear extras 1 and 6, after which ProcessExtra(6, ...) no
    /// longer runs ExtraFirstZhulu.
    /// </summary>
    public void ChangeExtraStep(Dictionary<string, object> msg)
    {
        Dictionary<string, object> status = msg["activity_status"] as Dictionary<string, object>;
        foreach (var activity in status.Values)
        {
            extraIndex.Remove(System.Convert.ToInt32((activity as Dictionary<string, object>)["type"]));
        }
    }

    public static Tutorial GetInstance()
    {
        return tutorialScript;
    }

    /// <summary>
    /// Sets the main step, following tempStateList redirects and afterExtraList re-arming. Example:
    /// at step 27, ChangeState(28) sets stateIndex to 720 and nextState to 28. A later
    /// ChangeState(30) then sets stateIndex to 30, because 720 has no redirect.
    /// </summary>
    public void ChangeState(int state)
    {
        if (tempStateList.ContainsKey(stateIndex))
        {
            stateIndex = tempStateList[stateIndex];
            nextState = state;
        }
        else
        {
            stateIndex = state;
        }

        // Checked on the step just set, whether or not it came from a redirect. The indexer marks
        // the extra pending even after it was removed.
        if (afterExtraList.ContainsKey(stateIndex))
        {
            extraIndex[afterExtraList[stateIndex]] = 1;
        }
    }

    /// <summary>
    /// Same as ChangeState, applied to stateIndex2 and nextState2.
    /// </summary>
    private void ChangeState2(int state)
    {
        if (tempStateList.ContainsKey(stateIndex2))
        {
            stateIndex2 = tempStateList[stateIndex2];
            nextState2 = state;
        }
        else
        {
            stateIndex2 = state;
        }

        if (afterExtraList.ContainsKey(stateIndex2))
        {
            extraIndex[afterExtraList[stateIndex2]] = 1;
        }
    }

    private void ChangeExtra(int state)
    {

    }

    /// <summary>
    /// Picks the level-up play for inputLevel, or for the player's level when inputLevel is 0, and
    /// arms extra 777 for it. Example: level 25 gives play 12; level 16 gives play 8 only while
    /// extra 11 is pending, and otherwise nothing changes.
    /// </summary>
    public void ProcessLevelUp(int inputLevel = 0)
    {
        int level = GameData.PlayerLevel;
        if (inputLevel != 0)
        {
            level = inputLevel;
        }

        if (newLevelList.ContainsKey(level))
        {
            // Returning here leaves levelUpPlayId and extra 777 as they were.
            if (level == 16)
            {
                if (!extraIndex.ContainsKey(11))
                {
                    return;
                }
            }

            levelUpPlayId = newLevelList[level];
            // The indexer add-or-sets, so a level-up while 777 is still pending only replaces the
            // play id.
            extraIndex[777] = 1;
        }

        // At level 37, if extra 7 is pending and any quality-1 cortege has advance level 4 or
        // higher, play 23 is queued. A level-37 entry in newLevelList would be replaced by play
        // 23.
        if (level == 37)
        {
            if (extraIndex.ContainsKey(7))
            {
                bool foundMingjiang = false;
                foreach (KeyValuePair<long, CortegeProperty> kvp in GameData.cortegeList)
                {
                    if (kvp.Value.AdvanceLevel >= 4 && kvp.Value.Config.quality == 1)
                    {
                        foundMingjiang = true;
                        break;
                    }
                }

                if (foundMingjiang)
                {
                    levelUpPlayId = 23;
                    extraIndex[777] = 1;
                }
            }
        }
    }

    /// <summary>
    /// Entry point for screens. It runs the extra step's handler if stateList2 has stateIndex2 and
    /// that handler accepts the scenario, otherwise the main step's handler under the same test,
    /// otherwise nothing; at most one handler runs per call. Example: with stateIndex 17 and
    /// stateIndex2 50, scenario 9 runs FirstCortegeEnhance case 9, and scenario 11 does nothing
    /// because step 17 does not list it.
    /// </summary>
    public void ProcessTutorial(int scenarioID, CallbackFunc[] callback = null, long[] attr = null, params dfControl[] bindTarget)
    {
        if (stateList2.ContainsKey(stateIndex2) && stateList2[stateIndex2].scenario.ContainsKey(scenarioID))
        {
            stateList2[stateIndex2].stateFunc(scenarioID, callback, attr, bindTarget);
        }
        else if (stateList.ContainsKey(stateIndex) && stateList[stateIndex].scenario.ContainsKey(scenarioID))
        {
            stateList[stateIndex].stateFunc(scenarioID, callback, attr, bindTarget);
        }
    }

    /// <summary>
    /// Runs an extra's handler only while extraID is pending and the handler lists scenarioID. A
    /// pending id must also be a key of extraList, because that lookup uses the indexer.
    /// </summary>
    public void ProcessExtra(int extraID, int scenarioID, CallbackFunc[] callback = null, long[] attr = null, params dfControl[] bindTarget)
    {
        if (extraIndex.ContainsKey(extraID) && extraList[extraID].scenario.ContainsKey(scenarioID))
        {
            extraList[extraID].stateFunc(scenarioID, callback, attr, bindTarget);
        }
    }

    /// <summary>
    /// Reports a finished trigger. The step sent is stateIndex2 for TRIGGER_TYPE_EXTRA and
    /// stateIndex for any other type, so the report must go out before the local step changes.
    /// Example: at main step 17, SendStateComplete(TRIGGER_TYPE_NONE, 5) sends step 17, the type, 5
    /// and an empty string.
    /// </summary>
    public void SendStateComplete(int type, long intArgs1 = 0, string strArgs1 = "")
    {
        Dictionary<string, object> msg = new Dictionary<string, object>();
        if (type == (int)TriggerType.TRIGGER_TYPE_EXTRA)
        {
            msg["step"] = stateIndex2;
        }
        else
        {
            msg["step"] = stateIndex;
        }
        msg["type"] = type;
        msg["int_args1"] = intArgs1;
        msg["str_args1"] = strArgs1;
        Network.SendCommonMsg(eMsgEventID.eMsgCommonTriggerInfoRequest, msg);
    }

    /// <summary>
    /// Only sends the activity id. extraIndex is not changed here; extras leave it through
    /// ChangeExtraStep or through explicit removal in the handlers.
    /// </summary>
    public void SendActivityComplete(int activity)
    {
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg["activity"] = activity;
        Network.SendCommonMsg(eMsgEventID.eMsgCommonRoleActivityRequest, msg);
    }

    /// <summary>
    /// Sends guide progress points, keeping them in order.
    /// </summary>
    public void SendDotComplete(int stage, int step = 0)
    {
        // Seeds the last point from the role on first use. The role's main point is one less than
        // the stage numbers used here, hence the + 1 here and the - 1 when sending.
        if (dotStage == -1)
        {
            dotStage = GameData.roleProperty.MainGuidPoint + 1;
            dotStep = GameData.roleProperty.SubGuidPoint;
        }

        // Sends only points later than the last one, comparing stage first and then step, so
        // repeated or earlier calls are dropped. Example: role points 12 and 2 give (13, 2).
        // SendDotComplete(13, 2) sends nothing, (13, 3) sends main_point 12 and sub_point 3, and a
        // later (12, 4) sends nothing.
        if (stage > dotStage || (stage == dotStage && step > dotStep))
        {
            Dictionary<string, object> msg = new Dictionary<string, object>();
            msg["main_point"] = stage - 1;
            msg["sub_point"] = step;
            Network.SendCommonMsg(eMsgEventID.eMsgCommonGuidePointRequest, msg);
            dotStage = stage;
            dotStep = step;
        }
    }

    public int GetStateIndex()
    {
        return stateIndex;
    }

    public int GetStateIndex2()
    {
        return stateIndex2;
    }

    /// <summary>
    /// True while extra i is pending.
    /// </summary>
    public bool GetExtraIndex(int i)
    {
        return extraIndex.ContainsKey(i);
    }

    public bool GetHeroRankFlag()
    {
        return heroRankFlag;
    }

    public bool GetHeroStatusRotationEnable()
    {
        return heroStatusRotateEnable;
    }

    /// <summary>
    /// True during the first steps (stateIndex below 8, including the starting -2) or while a
    /// shade, arrow hint or gameplay popup is open. An open dialog alone does not count.
    /// </summary>
    public bool GetBlockBullitin()
    {
        if(stateIndex < 8 || shadePanel != null  || tutorialPanel != null || gameplayPanel != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True while any tutorial overlay exists, dialog included. The fields are set to null when
    /// their panels are destroyed, so this turns false at once rather than after Unity's deferred
    /// Destroy.
    /// </summary>
    public bool IsInTutorial()
    {
        if (dialogPanel != null || shadePanel != null || tutorialPanel != null || gameplayPanel != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Half the difference between the layout height that fits the screen and 720.
    /// </summary>
    private float GetOffsetValue()
    {
        // Computed once, so a later change of window size is not picked up.
        if (!offsetInit)
        {
            float windowaspect = (float)Screen.width / Screen.height;
            // 720 * 16 / 9 is integer arithmetic and equals exactly 1280, so newWidth is 1280
            // divided by the aspect: the height that keeps 1280 units across. Example: 1920 by
            // 1080 gives 720 and an offset of 0; 1024 by 768 gives 960 and 120; 2160 by 1080 gives
            // 640 and -40.
            float newWidth = 720 * 16 / 9 / windowaspect;
            float extraWidth = newWidth - 720;
            offset = (extraWidth / 2);
            offsetInit = true;
        }
        return offset;
    }

    /// <summary>
    /// Shows an arrow hint with text at (x, y) plus offset times the margin, with the main arrow
    /// laid out by directionList[direction]. Each extraDirection entry adds another big arrow from
    /// a prefab and starts its tween. The parameter offset hides the field of the same name;
    /// GetOffsetValue still reads the field.
    /// </summary>
    public void AddDescWithArrow(float x, float y, string content, int direction, float offset = 0, int[] extraDirection = null)
    {
        // Keeps a single hint by destroying the old panel first.
        if (tutorialPanel != null)
        {
            Destroy(tutorialPanel.gameObject);
            tutorialPanel = null;
        }

        // Uses the last entry of dfGUIManager.ActiveManagers; at least one manager must be active,
        // or the prefab is added to null.
        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_Panel") as GameObject;
        tutorialPanel = manager.AddPrefab(prefab) as dfControl;
        // Example: y 300 with offset 1 on a 4:3 screen (margin 120) places the panel at y 420.
        tutorialPanel.SetRelativePosition(new Vector3(x, y + GetOffsetValue() * offset, 0));
        tutorialPanel.BringToFront();

        dfLabel descLable = tutorialPanel.Find("Tutorial_Message") as dfLabel;
        descLable.Text = content;

        dfControl bigArrow = tutorialPanel.Find("Tutorial_BigArrow");
        directionAttr dir = directionList[direction];
        bigArrow.RelativePosition = new Vector3(dir.x, dir.y, 0);
        bigArrow.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, dir.rotation));
        // The tween runs between the arrow's place and that place moved by offsetX, offsetY; for
        // left (0) that is (-99, -8) to (-119, -8).
        dfTweenVector3 bigArrowTween = bigArrow.GetComponent<dfTweenVector3>();
        bigArrowTween.StartValue = new Vector3(dir.x, dir.y, 0);
        bigArrowTween.EndValue = new Vector3(dir.x + dir.offsetX, dir.y + dir.offsetY, 0);

        // Only the small arrow named by the layout is made visible; the others keep the prefab's
        // visibility.
        var arrow = tutorialPanel.Find(dir.arrow);
        arrow.IsVisible = true;

        if (extraDirection != null)
        {
            for (int i = 0; i < extraDirection.Length; i++)
            {
                directionAttr exDir = directionList[extraDirection[i]];
                // The new big arrow is a child prefab, but its small arrow is looked up by name on
                // the whole panel rather than inside that prefab.
                dfControl exBigArrow = tutorialPanel.AddPrefab("UIPanel/Tutorial/Tutorial_BigArrow");
                exBigArrow.RelativePosition = new Vector3(exDir.x, exDir.y, 0);
                exBigArrow.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, exDir.rotation));
                var exArrow = tutorialPanel.Find(exDir.arrow);
                exArrow.IsVisible = true;
                dfTweenVector3 exArrowTween = exBigArrow.GetComponent<dfTweenVector3>();
                exArrowTween.StartValue = new Vector3(exDir.x, exDir.y, 0);
                exArrowTween.EndValue = new Vector3(exDir.x + exDir.offsetX, exDir.y + exDir.offsetY, 0);
                // The extra tweens are started here; the main arrow's tween above is only
                // configured.
                exArrowTween.Play();
            }
        }
    }

    /// <summary>
    /// Shows a dialog with text and a hero model at (x, y) plus offset times the margin. invert
    /// mirrors the bubble sprite and moves the model to the other side. The model is stored in
    /// dialogModel so callers can adjust it.
    /// </summary>
    public void AddTutorialDialog(float x, float y, string content, float offset = 0, bool invert = false)
    {
        if(dialogPanel != null)
        {
            Destroy(dialogPanel.gameObject);
            dialogPanel = null;
        }

        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/TutorialDialog") as GameObject;
        dialogPanel = manager.AddPrefab(prefab) as dfControl;
        dialogPanel.SetRelativePosition(new Vector3(x, y + GetOffsetValue() * offset, 0));
        dialogPanel.BringToFront();

        dfLabel dialogLable = dialogPanel.Find("Dialog") as dfLabel;
        dialogLable.Text = content;

        // The model is parented under the dialog, so it is destroyed with the panel.
        HeroModel hero = HeroModel.CreateByResourceID(4004);
        Transform parent = dialogPanel.gameObject.transform;
        hero.transform.parent = parent;
        hero.SetLayer("GUI");
        hero.SetLocalPosition(new Vector3(-0.32f, -0.51f, -1.5f));
        hero.SetLocalRotation(new Vector3(0, 180, 0));
        hero.SetLocalScale(new Vector3(0.5f, 0.5f, 0.5f));
        // Two children are switched off by path; if the model lacked them, Find would return null
        // and this would throw.
        hero.transform.Find("Model/wuqi").gameObject.SetActive(false);
        hero.transform.Find("Model/wuqi 1").gameObject.SetActive(false);

        // Inverted layout: the bubble is flipped and moved to (227, 27), and the model moves from
        // x -0.32 to x 1.01.
        if (invert)
        {
            dfSprite sprite = dialogPanel.Find("Sprite") as dfSprite;
            sprite.Flip = dfSpriteFlip.FlipHorizontal;
            sprite.RelativePosition = new Vector3(227, 27, 0);

            hero.SetLocalPosition(new Vector3(1.01f, -0.45f, -1.5f));
        }

        dialogModel = hero;
    }

    /// <summary>
    /// Click handler of the trigger in click mode. It removes the button and rim bindings and
    /// forwards the mouse-up to the bound button. It then destroys the shade, hint, dialog and
    /// halo, and only after that runs the stored callback with triggerAttr. Because teardown comes
    /// first, a callback can open the next shade or dialog without it being destroyed here. Slides
    /// and skill or gameplay popups are left alone.
    /// </summary>
    public void ShadeTriggerFunc(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Looked up before the shade is destroyed, because the handlers must be removed from this
        // trigger.
        dfControl trigger = shadePanel.Find("Tutorial_Trigger");
        if(bindTarget != null)
        {
            trigger.MouseDown -= ButtonMouseDown;
            trigger.MouseUp -= ButtonMouseUp;
            // The trigger above the button took the input, so the bound button gets the mouse-up
            // through OnMouseUpAgent.
            bindTarget.OnMouseUpAgent(control, mouseEvent);
            bindTarget = null;
        }

        if(bindGo != null)
        {
            bindGo = null;
            trigger.MouseUp -= RimMouseUp;
            trigger.MouseDown -= RimMouseDown;
        }

        Destroy(shadePanel.gameObject);
        shadePanel = null;
        if (tutorialPanel != null)
        {
            Destroy(tutorialPanel.gameObject);
            tutorialPanel = null;
        }

        if (dialogPanel != null)
        {
            Destroy(dialogPanel.gameObject);
            dialogPanel = null;
        }

        if (halo != null)
        {
            Destroy(halo);
            halo = null;
        }

        // The callback field is not cleared, so it stays until the next click-mode AddShade. A
        // null triggerFunc makes the click only dismiss.
        if (shadeTriggerCallback != null)
        {
            shadeTriggerCallback(triggerAttr);
        }
    }

    /// <summary>
    /// Press mode: mouse-down runs the callback given as triggerFunc. Nothing is torn down in this
    /// mode, so the callbacks must remove the shade themselves.
    /// </summary>
    public void ShadeMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (shadeMouseDownCallback != null)
        {
            shadeMouseDownCallback(0);
        }
    }

    /// <summary>
    /// Press mode: mouse-up runs the mouseUp callback.
    /// </summary>
    public void ShadeMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (shadeMouseUpCallback != null)
        {
            shadeMouseUpCallback(0);
        }
    }

    /// <summary>
    /// Sets the bound object's rim power back to 3 on release; RimMouseDown lowers it to 0.5 on
    /// press.
    /// </summary>
    public void RimMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
    {
        bindGo.GetComponent<Renderer>().material.SetFloat("_RimPower", 3);
    }

    public void RimMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
    {
        bindGo.GetComponent<Renderer>().material.SetFloat("_RimPower", 0.5f);
    }

    /// <summary>
    /// Mirrors the press on the bound dfButton, which sits under the trigger and gets no input of
    /// its own. AddShade only binds targets that are dfButtons, so the cast holds.
    /// </summary>
    public void ButtonMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
    {
        (bindTarget as dfButton).State = dfButton.ButtonState.Default;
    }

    public void ButtonMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
    {
        (bindTarget as dfButton).State = dfButton.ButtonState.Pressed;
    }

    /// <summary>
    /// Shows a shade with a trigger of width by height at (x, y). The ClipRect comes from
    /// indShadow, or from the trigger rectangle when that is null. offset sets how many vertical
    /// margins are added: -1 none, 0 one, 1 two. With mouseUp null, a click runs
    /// triggerFunc(attribute) after ShadeTriggerFunc's teardown; otherwise mouse-down runs
    /// triggerFunc and mouse-up runs mouseUp, with no teardown. bTarget and bGo add press feedback,
    /// showHand adds the hand effect, and absolutePos moves the trigger to (x, y) as a position
    /// afterwards.
    /// </summary>
    public void AddShade(float offset, float x, float y, float width, float height, CallbackFunc triggerFunc, int attribute, zone indShadow = null, dfControl bTarget = null, CallbackFunc mouseUp = null, GameObject bGo = null, bool showHand = true, bool absolutePos = false)
    {
        // The earlier shade is destroyed, but its callback fields are only overwritten for the
        // mode used now.
        if(shadePanel != null)
        {
            Destroy(shadePanel.gameObject);
            shadePanel = null;
        }

        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_Shade") as GameObject;
        shadePanel = manager.AddPrefab(prefab) as dfControl;
        shadePanel.BringToFront();
        // The panel starts one margin above the layout and grows by one margin at each end, with a
        // few units to spare, so it covers the layout and both margins.
        shadePanel.SetRelativePosition(new Vector3(-5, -4 - GetOffsetValue(), 0));
        shadePanel.SetSize(new Vector2(1290, 728 + 2 * GetOffsetValue()));
        shadePanel.transform.localPosition = new Vector3(shadePanel.transform.localPosition.x, shadePanel.transform.localPosition.y, 0);

        // Clip in normalised units: x is divided by 1280, and y is flipped as 1 minus the shifted
        // top over the full height. Example: AddShade(1, 1040, 540, 140, 140, ...) at 16:9 (margin
        // 0) gives (0.8125, 0.25, 0.109, 0.194). At 4:3 (margin 120) the top becomes 540 + 240 =
        // 780 over 960, so y is 0.1875.
        if (indShadow != null)
        {
            (shadePanel as dfTextureSprite).ClipRect = new Rect(indShadow.sx / 1280, 1 - (indShadow.sy + GetOffsetValue() * (1 + offset)) / (720 + GetOffsetValue() * 2), indShadow.sw / 1280, indShadow.sh / (720 + GetOffsetValue() * 2));
        }
        else
        {
            (shadePanel as dfTextureSprite).ClipRect = new Rect(x / 1280, 1 - (y + GetOffsetValue() * (1 + offset)) / (720 + GetOffsetValue() * 2), width / 1280, height / (720 + GetOffsetValue() * 2));
        }
 
        // The trigger always uses x, y, width and height, even when indShadow sets the clip, so
        // the clickable area can differ from the clipped one.
        dfControl trigger = shadePanel.Find("Tutorial_Trigger");
        trigger.Size = new Vector3(width, height);
        // Example of the shift with a 120 margin: offset -1 keeps y, 0 adds 120 and 1 adds 240.
        trigger.SetRelativePosition(new Vector3(x, y + GetOffsetValue() * (1 + offset), 0));

        // Callers pass a world position from GetPosition here, and it replaces the relative
        // position set above.
        if (absolutePos)
        {
            trigger.gameObject.SetPosition(new Vector3(x, y, 0));
        }    

        // Instantiate names the effect UI_hand(Clone). Many callers find it by that path right
        // after AddShade to change its z, which only works with showHand true.
        if(showHand)
        {
            UnityEngine.Object handResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_hand");
            GameObject handEffect = GameObject.Instantiate(handResource) as GameObject;
            handEffect.transform.parent = trigger.gameObject.transform;
            handEffect.transform.localPosition = new Vector3(0.14f, -0.16f, 0);
            // Inside the tollgate UI the hand sits at z -1 instead of 0.
            if(TollgateUIHandle.isInTollgateUIHandle)
            {
                handEffect.transform.localPosition = new Vector3(0.14f, -0.16f, -1);
            }
        }

        // Handlers go onto the trigger of a fresh prefab instance each time, so none pile up on an
        // old one.
        if(mouseUp == null)
        {
            shadeTriggerCallback = triggerFunc;
            triggerAttr = attribute;
            trigger.Click += ShadeTriggerFunc;
        }
        else
        {
            shadeMouseUpCallback = mouseUp;
            shadeMouseDownCallback = triggerFunc;
            trigger.MouseDown += ShadeMouseDown;
            trigger.MouseUp += ShadeMouseUp;
        }

        // Only dfButton targets are bound; other controls passed as bTarget get no press feedback
        // and no forwarded mouse-up.
        if (bTarget != null && bTarget as dfButton != null)
        {
            bindTarget = bTarget;
            trigger.MouseDown += ButtonMouseDown;
            trigger.MouseUp += ButtonMouseUp;
        }

        if (bGo != null)
        {
            bindGo = bGo;
            trigger.MouseUp += RimMouseUp;
            trigger.MouseDown += RimMouseDown;
        }
    }

    /// <summary>
    /// Destroys the shade without running any callback or removing bindings; the hint, dialog and
    /// halo stay.
    /// </summary>
    public void RemoveShade()
    {
        if (shadePanel != null)
        {
            Destroy(shadePanel.gameObject);
            shadePanel = null;
        }   
    }

    /// <summary>
    /// Destroys only the arrow hint.
    /// </summary>
    public void RemoveHint()
    {
        if (tutorialPanel != null)
        {
            Destroy(tutorialPanel.gameObject);
            tutorialPanel = null;
        }
    }

    /// <summary>
    /// Mouse-down on the drag trigger runs dragStart.
    /// </summary>
    public void DragStartHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if(dragStart != null)
        {
            dragStart(0);
        }
    }

    /// <summary>
    /// Mouse-up on the drag trigger. It runs dragEnd, then dragDrop once, clears the drag
    /// callbacks, unhooks and destroys the shade, and removes the slide. The dialog is left to the
    /// drop callback, as delaySkillBuild does.
    /// </summary>
    public void DragDropHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Vector2 dropPos = shadePanel.GetManager().ScreenToGui(Input.mousePosition);
        if (dragEnd != null)
        {
            dragEnd(0);
        }

        if (dragDrop != null)
        {
            dragDrop(0);
            dragDrop = null;
        }
        dragStart = null;
        dragEnd = null;

        dfControl trigger = shadePanel.Find("Tutorial_Trigger");
        trigger.MouseDown -= DragStartHandle;
        trigger.MouseUp -= DragDropHandle;
        Destroy(shadePanel.gameObject);
        shadePanel = null;

        if (slidePanel != null)
        {
            Destroy(slidePanel.gameObject);
            slidePanel = null;
        }
    }

    /// <summary>
    /// Drag variant of AddShade. The clip and trigger always add one margin whatever shadeoffset
    /// is, since shadeoffset only feeds the logged value. The trigger's mouse-down and mouse-up
    /// drive DragStartHandle and DragDropHandle, and startTag and zone are stored in dragTag and
    /// dropZone.
    /// </summary>
    public void AddDragShade(float shadeoffset, float x, float y, float width, float height, int startTag, zone zone, CallbackFunc dStart, CallbackFunc dEnd, CallbackFunc dDrop)
    {
        if (shadePanel != null)
        {
            Destroy(shadePanel.gameObject);
            shadePanel = null;
        }

        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_Shade") as GameObject;
        shadePanel = manager.AddPrefab(prefab) as dfControl;
        shadePanel.SetRelativePosition(new Vector3(0, 0, 0));
        shadePanel.BringToFront();

        shadePanel.SetRelativePosition(new Vector3(0, -GetOffsetValue(), 0));
        // The panel is exactly 1280 wide, starts one margin above the layout and grows by one
        // margin at each end.
        shadePanel.SetSize(new Vector2(1280, 720 + 2 * GetOffsetValue()));
        

        (shadePanel as dfTextureSprite).ClipRect = new Rect(x / 1280, 1 - (y + GetOffsetValue()) / (720 + GetOffsetValue() * 2), width / 1280, height / (720 + GetOffsetValue() * 2));
        shadePanel.transform.localPosition = new Vector3(shadePanel.transform.localPosition.x, shadePanel.transform.localPosition.y, 0);
       
        dfControl trigger = shadePanel.Find("Tutorial_Trigger");
        float forShow = y + GetOffsetValue() * (1 + shadeoffset);
        Debug.Log(forShow.ToString());
        trigger.Size = new Vector3(width, height);
        trigger.SetRelativePosition(new Vector3(x, y + GetOffsetValue(), 0));
  
        dragStart = dStart;
        dragEnd = dEnd;
        dragDrop = dDrop;
        dragTag = startTag;
        dropZone = zone;
        trigger.MouseDown += DragStartHandle;
        trigger.MouseUp += DragDropHandle;
    }

    /// <summary>
    /// Pauses the fight at the end of the current frame. An object tagged FightController must
    /// exist, or FindWithTag returns null and the next call throws.
    /// </summary>
    private IEnumerator delaySetTimeScale()
    {
        yield return new WaitForEndOfFrame();
        FightProcess _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
        _fightProcess.PauseFightBehavior();
    }

    /// <summary>
    /// Runs when the skill icon tween completes. It removes the popup, runs skillCallback once and
    /// resets the popup state. For a skill icon it then shades the skill button, and the click
    /// sends point (10, 1), resumes the fight and uses that skill. Example: FirstBattle's
    /// NewSkill(805, 559, ..., 1) gives a shade at (782, 536) that requests slot 0.
    /// </summary>
    private void SkillTweenEnd(dfTweenPlayableBase tween)
    {
        skillPanel.Click -= SkillClick;
        Destroy(skillPanel.gameObject);
        skillPanel = null;

        if (skillCallback != null)
        {
            skillCallback(0);
            skillCallback = null;
        }
        tweenBegun = false;
        noAnimation = false;
        iconTween = null;

        if(isNakedIcon)
        {
            if (skillCallback != null)
            {
                skillCallback(0);
                skillCallback = null;
            }
        }
        else
        {
            AddShade(1, skillX - 23, skillY - 23, 140, 140,
            delegate (int i) {
                SendDotComplete(10, 1);

                FightProcess _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                _fightProcess.ResumeFightBehavior();
                _fightProcess.Controller.MyMainHeroRequestUseSp(requestIndex - 1);
            }, 4);
        }
    }

    /// <summary>
    /// Click on the skill popup. With noAnimation the first click closes the popup and runs the
    /// callback at once, without the tween. Otherwise the first click hides the popup's text and
    /// starts the icon tween, and later clicks are ignored until SkillTweenEnd.
    /// </summary>
    public void SkillClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if(noAnimation)
        {
            skillPanel.Click -= SkillClick;
            Destroy(skillPanel.gameObject);
            skillPanel = null;

            if (skillCallback != null)
            {
                skillCallback(0);
                skillCallback = null;
            }
            tweenBegun = false;
            noAnimation = false;
            iconTween = null;
            return;
        }

        if(tweenBegun)
        {
            return;
        }

        dfControl sameAsClick = skillPanel.Find("Tutorial_NewSkill");
        sameAsClick.IsVisible = false;
        iconTween.Play();
        tweenBegun = true;
    }

    /// <summary>
    /// Shows a new-skill popup whose icon flies to a target when clicked. For a skill icon, the
    /// label and icon come from skillID and the icon ends at (x, y + 67 + margin). For the star_box
    /// icon, the frame and name are hidden and the icon ends at (x, y). skillIndex is the one-based
    /// slot that SkillTweenEnd requests.
    /// </summary>
    public void NewSkill(float x, float y, int skillID, CallbackFunc callback, bool nAnimation, int skillIndex, bool nakedIcon = false)
    {
        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_NewSkillRoot") as GameObject;
        skillPanel = manager.AddPrefab(prefab) as dfControl;
        skillPanel.SetRelativePosition(new Vector3(-10, -77, 0));
        skillPanel.BringToFront();
        skillCallback = callback;
        skillX = x;
        skillY = y;
        noAnimation = nAnimation;
        requestIndex = skillIndex;
        isNakedIcon = nakedIcon;

        dfLabel nameLabel = skillPanel.Find("Tutorial_NewSkillName") as dfLabel;
        dfControl icon = skillPanel.Find("Tutorial_NewSkillIcon");
        if (!nakedIcon)
        {
            nameLabel.Text = StrDict.GetSkillName(skillID);
            CommonUtil.SetSkillIcon(icon as dfSprite, skillID);
        }
        else
        {
            (icon as dfSprite).SpriteName = "star_box";
            icon.Size = new Vector2(92, 94);
        }
  
        Vector3 iconOriginPos = icon.RelativePosition;
        iconTween = icon.GetComponent<dfTweenVector3>();
        iconTween.StartValue = iconOriginPos;

        if(nakedIcon)
        {
            skillPanel.Find("Sprite").IsVisible = false;
            nameLabel.IsVisible = false;
            iconTween.EndValue = new Vector3(x, y, 0);
        }
        else
        {
               iconTween.EndValue = new Vector3(x, y + 67 + GetOffsetValue(), 0);
        }

        // Only an animated skill icon pauses the fight; the follow-up shade in SkillTweenEnd,
        // which only those popups get, resumes it.
        if(!noAnimation && !isNakedIcon)
        {
            StartCoroutine(delaySetTimeScale());
        }
        // The handlers attach to this popup's own tween and panel, which are destroyed with it.
        iconTween.TweenCompleted += SkillTweenEnd;
        skillPanel.Click += SkillClick;
    }

    /// <summary>
    /// Closes the skill group on click. For level 11 or 15 this ends extra 777. For level 19 it
    /// opens play 10 and leaves 777 pending, so ExtraLevelUp keeps acting for play 10.
    /// </summary>
    private void clickNewSkillGroup(dfControl control, dfMouseEventArgs mouseEvent)
    {
        skillPanel.Click -= clickNewSkillGroup;
        Destroy(skillPanel.gameObject);
        skillPanel = null;
        switch(skillGroupLevel)
        {
            case 11:
                extraIndex.Remove(777);
                break;
            case 15:
                extraIndex.Remove(777);
                break;
            case 19:
                NewGameplay(10, true, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows three skills at once, so skillID needs at least three entries. A call while any skill
    /// popup is open is dropped, not queued.
    /// </summary>
    public void NewSkillGroup(int[] skillID, int level)
    {
        if(skillPanel != null)
        {
            return;
        }

        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_NewSkillGroup") as GameObject;
        skillPanel = manager.AddPrefab(prefab) as dfControl;
        skillPanel.SetRelativePosition(new Vector3(-10, -77, 0));
        skillPanel.BringToFront();

        for(int i = 0; i < 3; ++i)
        {
            dfLabel nameLabel = skillPanel.Find("Tutorial_NewSkillName" + (i + 1).ToString()) as dfLabel;
            nameLabel.Text = StrDict.GetSkillName(skillID[i]);

            dfControl icon = skillPanel.Find("Tutorial_NewSkillIcon" + (i + 1).ToString());
            CommonUtil.SetSkillIcon(icon as dfSprite, skillID[i]);
        }

        skillGroupLevel = level;
        skillPanel.Click += clickNewSkillGroup;
    }

    /// <summary>
    /// Tween-end handler for the gameplay popup: unhooks its buttons, destroys it and runs scenario
    /// 16 of the current step.
    /// </summary>
    private void GameplayTweenEnd(dfTweenPlayableBase tween)
    {
        dfControl close = gameplayPanel.Find("Tutorial_NewGameplayClose");
        close.Click -= GameplayClose;
        dfControl goTo = gameplayPanel.Find("Tutorial_NewGameplayGoto");
        goTo.Click -= GameplayClick;
        

        Destroy(gameplayPanel.gameObject);
        gameplayPanel = null;
        ProcessTutorial(16, null, null, null);
    }

    /// <summary>
    /// Go button of the gameplay popup. For play 7 the popup stays, its text and icon pulse stop,
    /// and the tween held in iconTween plays. For any other id the popup is removed, and the id
    /// decides what follows: reloading MainCity, running mainCityProcessTutorial, or opening a
    /// screen.
    /// </summary>
    public void GameplayClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if(playid == 7)
        {
            gameplayPanel.Find("Tutorial_NewGameplay").IsVisible = false;
            gameplayPanel.Find("Tutorial_NewGameplayIcon").GetComponent<dfTweenVector2>().Stop();
            iconTween.Play();
            iconTween = null;
        }
        else
        {
            dfControl close = gameplayPanel.Find("Tutorial_NewGameplayClose");
            close.Click -= GameplayClose;
            dfControl goTo = gameplayPanel.Find("Tutorial_NewGameplayGoto");
            goTo.Click -= GameplayClick;

            Destroy(gameplayPanel.gameObject);
            gameplayPanel = null;

            // Example: play 3 from LevelReward sends guide point (33, 1) and then runs the
            // callback that LevelReward stored in mainCityProcessTutorial.
            switch(playid)
            {
                case 2:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 16:
                case 17:
                case 20:
                case 21:
                case 22:
                case 25:
                case 26:
                    SceneManager.Instance.LoadScene("MainCity");
                    break;
                case 3:
                    SendDotComplete(33, 1);
                    mainCityProcessTutorial(0);
                    break;
                case 1:
                case 4:
                case 5:
                case 6:
                case 14:
                case 15:
                case 18:
                    mainCityProcessTutorial(0);
                    break;
                case 19:
                    SceneManager.Instance.LoadScene("MainCity");
                    break;
                // Play 23 is what ExtraSangumaolu waits for: it sets sangumaoluFlag and ends extra
                // 777 before opening the activity.
                case 23:
                    sangumaoluFlag = true;
                    extraIndex.Remove(777);
                    ActivityListUIHandleBase.OnActivityOpen(huodongType.HUODONG_GUOGUANZHANJIANG);
                    break;
                case 24:
                    LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Close button: removes the popup, runs scenario 47 of the current step (FirstHeroRank reports
    /// completion there) and ends extra 777 if it is pending.
    /// </summary>
    public void GameplayClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        dfControl close = gameplayPanel.Find("Tutorial_NewGameplayClose");
        close.Click -= GameplayClose;
        dfControl goTo = gameplayPanel.Find("Tutorial_NewGameplayGoto");
        goTo.Click -= GameplayClick;

        Destroy(gameplayPanel.gameObject);
        gameplayPanel = null;
        ProcessTutorial(47, null, null, null);
        if(extraIndex.ContainsKey(777))
        {
            extraIndex.Remove(777);
        }
    }

    /// <summary>
    /// Waits 0.05 s before making the popup's frame and icon visible.
    /// </summary>
    IEnumerator DelayPopNewGameplay()
    {
        yield return new WaitForSeconds(0.05f);
        gameplayPanel.Find("Tutorial_NewGameplay").IsVisible = true;
        gameplayPanel.Find("Tutorial_NewGameplayIcon").IsVisible = true;
    }

    /// <summary>
    /// Shows the new-gameplay popup for playID, which must be 0 to 26 to index the id tables.
    /// isFunction picks the function prefab with a pulsing sprite icon sized from idToSize;
    /// otherwise it picks the gameplay prefab with a texture loaded through idToIcon. With
    /// showClose false, the close button is hidden and the background swapped, so only Go can
    /// dismiss it. A call while a popup is open is dropped.
    /// </summary>
    public void NewGameplay(int playID, bool showClose, bool isFunction, CallbackFunc callback = null)
    {
        if (gameplayPanel != null)
        {
            return;
        }
        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject prefab;
        if (isFunction)
        {
            prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_NewFunctionRoot") as GameObject;
        }
        else
        {
            prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_NewGameplayRoot") as GameObject;
        }
        gameplayPanel = manager.AddPrefab(prefab) as dfControl;
        gameplayPanel.SetRelativePosition(new Vector3(0, 0, 0));
        gameplayPanel.BringToFront();

        // Play 19 gets its own title here and its own icon below.
        if (playID == 19)
        {
            dfLabel titleLabel = gameplayPanel.Find("Title") as dfLabel;
            titleLabel.Text = "get_new_equipment";
        }

        playid = playID;
        gameplayCallback = callback;

        dfLabel nameLabel = gameplayPanel.Find("Tutorial_NewGameplayName") as dfLabel;
        dfLabel descLabel = gameplayPanel.Find("Tutorial_NewGameplayDesc") as dfLabel;

        nameLabel.Text = idToName[playID];
        descLabel.Text = ("GAMEPLAY_TIP_" + playID.ToString());

        if (isFunction)
        {
            dfSprite icon = gameplayPanel.Find("Tutorial_NewGameplayIcon") as dfSprite;
            icon.SpriteName = idToIcon[playID];
            icon.Size = idToSize[playID];

            if (playID == 19)
            {
                CommonUtil.SetIcon(icon, 5, 3073004);
            }

            // The pulse runs from the table size to 1.1 times it, e.g. 110 by 110 to 121 by 121
            // for play 3.
            dfTweenVector2 iconTween = icon.GetComponent<dfTweenVector2>();
            iconTween.StartValue = idToSize[playID];
            iconTween.EndValue = new Vector2(idToSize[playID].x * 1.1f, idToSize[playID].y * 1.1f);
        }
        else
        {
            dfTextureSprite icon = gameplayPanel.Find("Tutorial_NewGameplayIcon") as dfTextureSprite;
            icon.Texture = ResourceManager.Instance.LoadResource("Bkg/NewGamePlay/" + idToIcon[playID]) as Texture;
        }

        dfControl goTo = gameplayPanel.Find("Tutorial_NewGameplayGoto");
        goTo.Click += GameplayClick;

        dfControl close = gameplayPanel.Find("Tutorial_NewGameplayClose");
        if (showClose)
        {
            close.Click += GameplayClose;
        }
        else
        {
            close.IsVisible = false;
            (gameplayPanel.Find("Tutorial_NewGameplay") as dfPanel).BackgroundSprite = "bg_without_close";
        }

        StartCoroutine(DelayPopNewGameplay());
    }

    /// <summary>
    /// Adds a slide hint at (x, y); revert picks the other prefab.
    /// </summary>
    public void AddSlide(float x, float y, bool revert)
    {
        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject prefab;
        if(revert)
        {
            prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_SlideRevert") as GameObject;
        }
        else
        {
            prefab = ResourceManager.Instance.LoadResource("UIPanel/Tutorial/Tutorial_Slide") as GameObject;
        }
        slidePanel = manager.AddPrefab(prefab) as dfControl;
        slidePanel.SetRelativePosition(new Vector3(x, y, 0));
        slidePanel.BringToFront();
    }

    /// <summary>
    /// Step 0: any accepted scenario opens role creation.
    /// </summary>
    private void CreateRoleFunc(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        CreateRole.Create();
    }

    /// <summary>
    /// Step 1. Scenario 1 reports the step, hides the city UI, plays the camera animation under a
    /// blocking shade and continues in delayFirstBattleGuide after 7 s. Scenario 36 pauses the
    /// fight and points at the main hero's skill, and scenario 100 only reports the step.
    /// </summary>
    private void FightExhibit(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
                dfPanel root1 = prepareForStory(true);
                var animator1 = GameObject.FindWithTag("MainCityCamera").GetComponent<Animator>();
                animator1.SetTrigger(HashIDs.Instance.Tutorial);
                // With a null callback and no hand, this shade only blocks input until
                // delayFirstBattleGuide destroys it.
                AddShade(0, 0, 0, 0, 0, null, 1, fullScreenShadow, null, null, null, false, false);
                StartCoroutine(delayFirstBattleGuide(root1));
                break;
            case 36:
                StartCoroutine(delaySetTimeScale());
                // Offset 1 adds two margins to y. The click resumes the fight, uses skill slot 2
                // and sends point (5, 1).
                AddShade(1, 1040, 540, 140, 140, 
                    delegate(int _attr) {
                        FightProcess _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                        _fightProcess.ResumeFightBehavior();
                        _fightProcess.Controller.MyMainHeroRequestUseSp(2);
                        SendDotComplete(5, 1);
                    }, 1);
                AddTutorialDialog(750, 465, "fight_exhibit_tutorial", 1);
                break;
            case 100:
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// After 7 s, restores what prepareForStory hid; five titles come back only once the player
    /// level reaches their UIFUNCTION threshold. It then removes the blocking shade and plays the
    /// TutorialStart1 story, which ends in DoAfterStory. shadePanel must still be that blocking
    /// shade here.
    /// </summary>
    private IEnumerator delayFirstBattleGuide(dfPanel root)
    {
        int i = 0;
        yield return new WaitForSeconds(7f);
        for (; i < hideItems.Length; ++i)
        {
            if (hideItems[i].name.Equals("RootPanel"))
            {
                hideItems[i].GetComponent<dfControl>().IsVisible = true;
            }
            else
            {
                // Example: below the MYSTICALSHOP level ShangDianTitle stays inactive; at or above
                // it the title is activated again.
                switch (hideItems[i].name)
                {
                    case "ShangDianTitle":
                        if (GameData.PlayerLevel < (int)(UIFUNCTION.MYSTICALSHOP))
                        {
                            hideItems[i].SetActive(false);
                        }
                        else
                        {
                            hideItems[i].SetActive(true);
                        }
                        break;
                    case "HeroTitle":
                        if (GameData.PlayerLevel < (int)(UIFUNCTION.HERORANK))
                        {
                            hideItems[i].SetActive(false);
                        }
                        else
                        {
                            hideItems[i].SetActive(true);
                        }
                        break;
                    case "RiChangTitle":
                        if (GameData.PlayerLevel < (int)(UIFUNCTION.DAILYBATTLE))
                        {
                            hideItems[i].SetActive(false);
                        }
                        else
                        {
                            hideItems[i].SetActive(true);
                        }
                        break;
                    case "ShiLianTitle":
                        if (GameData.PlayerLevel < (int)(UIFUNCTION.TOWER))
                        {
                            hideItems[i].SetActive(false);
                        }
                        else
                        {
                            hideItems[i].SetActive(true);
                        }
                        break;
                    case "QiuXianTitle":
                        if (GameData.PlayerLevel < (int)(UIFUNCTION.CORTEGEVISIT))
                        {
                            hideItems[i].SetActive(false);
                        }
                        else
                        {
                            hideItems[i].SetActive(true);
                        }
                        break;
                    default:
                        hideItems[i].SetActive(true);
                        break;
                }
            }
        }

        Destroy(shadePanel.gameObject);
        shadePanel = null;

        List<ShowStoryConfig> _startStoryConfigList = ShowStoryHandle.TutorialStoryConfigDict[HeroStoryEnum.TutorialStart1];
        ShowStoryHandle.ShowStory(_startStoryConfigList, GetStoryPanel(root), DoAfterStory);
    }

    /// <summary>
    /// Runs when a story ends, choosing by the current step rather than by which story ran. In the
    /// first battle step it points at the city gate model. In the put-on-first-cortege step it
    /// opens play 18 and clears mainCityShowNewGameplay, so the next scenario 1 goes straight to
    /// SelectLineup.
    /// </summary>
    private void DoAfterStory()
    {
        switch (stateIndex)
        {
            case (int)TipType.TT_FIRSTBATTLE:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(49.9f, 66.2f, 70);
                halo.transform.rotation = Quaternion.Euler(new Vector3(13, 0, 0));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                // The gate model is passed as bGo, so pressing the trigger changes its rim power;
                // the shade is then set to 0.9 opacity.
                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate (int int_attr)
                    {
                        TollgateUIHandle.Create();
                        SendDotComplete(7, 1);
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                shadePanel.Opacity = 0.9f;
                AddTutorialDialog(543f, 455f, "set_off_and_battle", 0f, true);
                break;
            case (int)TipType.TT_PUTONFIRSTCORTEGE:
                NewGameplay(18, false, true);
                mainCityShowNewGameplay = false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Waits 0.02 s, so the shade is made after the caller's work in this frame, then shades the
    /// tollgate button. The click runs tollgateCb and sends the guide point of whichever battle
    /// step is current; for example, in FIFTH_BATTLE it sends (14, 2).
    /// </summary>
    private IEnumerator delayTollgate()
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0f, 967, 323, 150, 70, 
            delegate(int _attr) {
                tollgateCb(0);
                if(stateIndex == (int)TipType.TT_FIRSTBATTLE)
                {
                    SendDotComplete(9, 1);
                }
                else if(stateIndex == (int)TipType.TT_SECONDBATTLE)
                {
                    SendDotComplete(13, 3);
                }
                else if(stateIndex == (int)TipType.FIFTH_BATTLE)
                {
                    SendDotComplete(14, 2);
                }
                else if(stateIndex == (int)TipType.SIXTH_BATTLE)
                {
                    SendDotComplete(15, 2);
                }
                else if (stateIndex == (int)TipType.NINETH_BATTLE)
                {
                    SendDotComplete(18, 3);
                }
                else if (stateIndex == (int)TipType.EIGHTEENTH_BATTLE)
                {
                    SendDotComplete(20, 3);
                }
                else if (stateIndex == (int)TipType.SIXTEENTH_BATTLE)
                {
                    SendDotComplete(29, 3);
                }
            }, 1, null, null, null, null, true,false);
    }

    /// <summary>
    /// Collects every object tagged hideDuringAnimation into hideItems and returns the RootPanel
    /// among them, or null if there is none. With hide true it also hides RootPanel and deactivates
    /// the rest. FindGameObjectsWithTag only finds active objects, so items already inactive are
    /// not collected or restored.
    /// </summary>
    private dfPanel prepareForStory(bool hide)
    {
        dfPanel root = null;
        hideItems = GameObject.FindGameObjectsWithTag("hideDuringAnimation");
        for (int i = 0; i < hideItems.Length; ++i)
        {
            if (hideItems[i].name.Equals("RootPanel"))
            {
                if(hide)
                {
                    hideItems[i].GetComponent<dfControl>().IsVisible = false;
                }
                root = hideItems[i].GetComponent<dfPanel>();
            }
            else
            {
                if (hide)
                {
                    hideItems[i].SetActive(false);
                }
            }        
        }
        return root;
    }
    
    /// <summary>
    /// Step 2. Scenario 1 repeats FightExhibit's intro, 2 points at a tollgate row, 3 queues the
    /// tollgate shade, 36 depends on the fight round, and 40 shades a target with callback[0].
    /// </summary>
    private void FirstBattle(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                dfPanel root1 = prepareForStory(true);
                var animator1 = GameObject.FindWithTag("MainCityCamera").GetComponent<Animator>();
                animator1.SetTrigger(HashIDs.Instance.Tutorial);
                AddShade(0, 0, 0, 0, 0, null, 1, fullScreenShadow, null, null, null, false, false);
                StartCoroutine(delayFirstBattleGuide(root1));
                break;
            case 2:
                AddShade(0f, 235f, 129f, 606f, 150f,
                    delegate (int _attr) {
                        callback[0](0);
                        SendDotComplete(8, 1);
                    }, 1, fullScreenShadow, null, null, null, true, false);
                break;
            case 3:
                tollgateCb = callback[0];
                StartCoroutine(delayTollgate());
                break;
            case 36:
                // Round 0 shows the first skill popup for slot 1, and its callback reveals skill
                // slot 0 in the fight UI. Round 1 pauses the fight and shows a tip.
                if (GameObject.FindWithTag("FightController").GetComponent<FightProcess>().CurrentRound == 0)
                {
                    GetInstance().NewSkill(805, 559, 41101, delegate(int _attr) {
                        FightProcess _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                        _fightProcess.UIHandle.SetSkillVisible(0, true);
                    }, false, 1);
                }
                else if(GameObject.FindWithTag("FightController").GetComponent<FightProcess>().CurrentRound == 1)
                {
                    StartCoroutine(delaySetTimeScale());
                    // Offset -1 keeps y at -500 with no margin, and the trigger spans the layout
                    // width and past the bottom, so any click resumes. The clip is the smaller
                    // zone at (650, 0).
                    AddShade(-1, 0, -500, 1280, 1720, delegate(int _attr) {
                        FightProcess _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                        _fightProcess.ResumeFightBehavior();
                        if (dialogPanel != null)
                        {
                            Destroy(dialogPanel.gameObject);
                            dialogPanel = null;
                        }
                    }, 1, new zone(650, 0, 320, 150), null, null, null, false, false);
                    AddTutorialDialog(850, 173, "cortege_skill_tip", -1, true);
                }
                break;
            case 37:
                break;
            case 40:
                AddShade(0, 741, 196, 200, 200, callback[0], 1, null, null, null, null, true, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// At the end of the frame, brings the StoryPanel(Clone) child of root to the front; the name
    /// carries Unity's Instantiate suffix.
    /// </summary>
    private IEnumerator delayStoryBringToFront(dfPanel root)
    {
        yield return new WaitForEndOfFrame();
        root.Find("StoryPanel(Clone)").BringToFront();
    }

    /// <summary>
    /// Returns a StoryPanel sibling of root (a child of root's parent) if one exists, otherwise
    /// root itself.
    /// </summary>
    dfPanel GetStoryPanel(dfPanel root)
    {
        dfPanel storyPanel = null;
        if (root.transform.parent != null)
        {
            Transform t = root.transform.parent.Find("StoryPanel");
            if (t != null)
            {
                storyPanel = t.GetComponent<dfPanel>();
            }
        }
        return storyPanel == null ? root : storyPanel;
    }

    /// <summary>
    /// Step 3. Scenario 1 sends point (11, 1). On its first pass it stores callback[1] and plays
    /// the Tutorial_PutOn story, whose end runs DoAfterStory; on the pass after DoAfterStory
    /// cleared the switch, it goes to SelectLineup. Scenarios 6 and 7 point at the lineup slot and
    /// the confirm button.
    /// </summary>
    private void PutOnFirstCortege(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                SendDotComplete(11, 1);

                if (mainCityShowNewGameplay)
                {
                    mainCityProcessTutorial = callback[1];
                }
                else
                {
                    SelectLineup();
                    mainCityShowNewGameplay = true;
                    break;
                }

                dfPanel root1 = prepareForStory(false);
                List<ShowStoryConfig> _startStoryConfigList = ShowStoryHandle.TutorialStoryConfigDict[HeroStoryEnum.Tutorial_PutOn];
                ShowStoryHandle.ShowStory(_startStoryConfigList, GetStoryPanel(root1), DoAfterStory);
                break;
            case 6:
                AddShade(0f, 380f, 166f, 500f, 400f,
                    delegate (int _attr) {
                        callback[0](0);
                        SendDotComplete(12, 2);
                    }, 1);
                AddTutorialDialog(500f, 500f, "add_lineup_tutorial");
                break;
            case 7:
                // The click does not call bindTarget[0].DoClick; the button gets the forwarded
                // mouse-up from ShadeTriggerFunc. The step is then reported with attr[0] as its
                // argument.
                AddShade(0, 829, 118, 130, 64,
                    delegate (int _attr) {
                        WaitUIHandle.Start(20);
                        EnhanceSelect = true;
                        SendDotComplete(12, 3);
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, attr[0]);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 4: the same gate, tollgate row and tollgate shade as the first battle, with the row at
    /// y 253. Scenario 36 adds the second skill popup and scenario 8 a close button.
    /// </summary>
    private void SecondBattle(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(-2.9f, -6.7f, 49.6f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(13, 0, 0));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate (int int_attr)
                    {
                        TollgateUIHandle.Create();
                        SendDotComplete(13, 1);
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                shadePanel.Opacity = 0.9f;
                AddTutorialDialog(543f, 455f, "second_battle_tutorial", 0f, true);
                break;
            case 2:
                AddShade(0f, 235f, 253f, 606f, 150f,
                    delegate (int _attr) {
                        callback[1](0);
                        SendDotComplete(13, 2);
                    }, 1, fullScreenShadow, null, null, null, true, false);
                break;
            case 3:
                tollgateCb = callback[0];
                StartCoroutine(delayTollgate());
                break;
            case 36:
                FightProcess _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                // Gives the main hero 500 power before the popup; skillIndex 2 makes the follow-up
                // shade request slot 1.
                _fightProcess.Controller.GivePowerToMainHero(500);
                NewSkill(932, 559, 41201, delegate(int _attr) {
                    FightProcess _fightProcess2 = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                    _fightProcess2.UIHandle.SetSkillVisible(1, true);
                    SendDotComplete(13, 4);
                }, false, 2);
                break;
            case 8:
                AddShade(-1, 1185, 0, 90, 90, 
                    delegate(int _attr) {
                        SendDotComplete(12, 4);
                        bindTarget[1].DoClick();
                    }, 1, fullScreenShadow, bindTarget[1], null, null, true, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removes the slide hint 3 s after starting, if it still exists.
    /// </summary>
    private IEnumerator DelayThirdBattleSlide()
    {
        yield return new WaitForSeconds(3);
        if (slidePanel != null)
        {
            Destroy(slidePanel.gameObject);
            slidePanel = null;
        }
    }

    /// <summary>
    /// Step 5: battle flow with the row at y 385, plus a pause tip in scenario 90 and a close
    /// button in scenario 8.
    /// </summary>
    private void ThirdBattle(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(-2.9f, -6.7f, 49.6f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(13, 0, 0));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate (int int_attr)
                    {
                        TollgateUIHandle.Create();
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 2:
                AddShade(0f, 235f, 385f, 606f, 150f,
                    delegate (int _attr) {
                        (bindTarget[4] as dfControl).DoClick();
                        SendDotComplete(14, 1);
                    }, 1, fullScreenShadow, bindTarget[4], null, null, true, false);
                break;
            case 3:
                tollgateCb = callback[0];
                StartCoroutine(delayTollgate());
                break;
            case 90:
                FightProcess _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                _fightProcess.PauseFightBehavior();
                AddSlide(300, 300, true);
                // Press mode with a null triggerFunc: mouse-down does nothing, and mouse-up
                // removes the slide, shade and dialog and resumes the fight. Nothing is torn down
                // automatically in this mode, so the release callback destroys each panel itself.
                AddShade(0, 0, 0, 1280, 720, null, 1, fullScreenShadow, null, 
                    delegate(int att) {
                        if(slidePanel != null)
                        {
                            Destroy(slidePanel.gameObject);
                            slidePanel = null;
                        }
                        if (shadePanel != null)
                        {
                            Destroy(shadePanel.gameObject);
                            shadePanel = null;
                        }
                        if (dialogPanel != null)
                        {
                            Destroy(dialogPanel.gameObject);
                            dialogPanel = null;
                        }

                        FightProcess _fightProcess2 = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                        _fightProcess2.ResumeFightBehavior();
                    }, null, false, false);
                AddTutorialDialog(368, 150, "camera_tutorial");
                break;
            case 8:
                AddShade(-1, 1185, 0, 90, 90,
                    delegate(int _attr) {
                        bindTarget[1].DoClick();
                    }, 1, null, bindTarget[1], null, null, true, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 6. Scenario 41 must come before 36, because it stores the callback that 36's shade
    /// runs.
    /// </summary>
    private void FourthBattle(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(-2.9f, -6.7f, 49.6f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(13, 0, 0));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate(int int_attr) {
                        TollgateUIHandle.Create();
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 2:
                AddShade(0f, 235f, 385f, 606f, 150f,
                    delegate(int _attr) {
                        (bindTarget[4] as dfControl).DoClick();
                        SendDotComplete(15, 1);
                    }, 1, fullScreenShadow, bindTarget[4], null, null, true, false);
                break;
            case 3:
                tollgateCb = callback[0];
                StartCoroutine(delayTollgate());
                break;
            case 36:
                GameObject troop = GameObject.FindWithTag("MainCamera");
                // The trigger row comes from the camera's local z: each 8 units move it one
                // 150-unit row, truncated toward zero. Example: z 4 gives (8 / 8) = 1 and y 387; z
                // -4 gives y 237; z 12 gives y 537.
                AddShade(0, 799, 237 + 150 * (int)((troop.GetLocalPosition().z + 4) / 8), 200, 200, FourthBattleEvent, 1, null, null, null, null, true, false);
                break;
            case 8:
                AddShade(-1, 1185, 0, 90, 90, 
                    delegate(int _attr) {
                        bindTarget[1].DoClick();
                    }, 1, null, bindTarget[1], null, null, true, false);
                break;
            case 41:
                FourthBattleEvent = callback[0];
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 10. Scenarios 25, 26, 19 and 70 walk four buttons with guide points (17, 7) to (17,
    /// 10); scenario 90 shows the auto-fight tip once.
    /// </summary>
    private void FifthBattle(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(-2.9f, -6.7f, 49.6f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(13, 0, 0));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate(int int_attr) {
                        SendDotComplete(18, 1);
                        TollgateUIHandle.Create();
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 2:
                AddShade(0f, 235f, 385f, 606f, 150f,
                    delegate(int _attr) {
                        (bindTarget[4] as dfControl).DoClick();
                        SendDotComplete(18, 2);
                    }, 1, fullScreenShadow, bindTarget[4], null, null, true, false);
                break;
            case 3:
                tollgateCb = callback[0];
                StartCoroutine(delayTollgate());
                break;
            case 25:
                AddShade(0, 828, 44, 90, 90, 
                    delegate(int _attr) {
                        callback[0](0);
                        SendDotComplete(17, 7);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
            case 26:
                AddShade(0, 1144, 5, 90, 90, 
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                        SendDotComplete(17, 8);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
            case 19:
                AddShade(0, 1180, 27, 90, 90, 
                    delegate(int _attr) {
                        bindTarget[1].DoClick();
                        SendDotComplete(17, 9);
                    }, 1, null, bindTarget[1], null, null, true, false);
                break;
            case 70:
                AddShade(-1, 1185, 0, 90, 90, 
                    delegate(int _attr) {
                        bindTarget[0].DoClick();
                        SendDotComplete(17, 10);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
            case 90:
                if(autofightFlag)
                {
                    return;
                }
                FightProcess _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                _fightProcess.PauseFightBehavior();
                AddShade(1, 17, 595, 150, 150, null, 1, null, null,
                    delegate (int att) {
                        if (slidePanel != null)
                        {
                            Destroy(slidePanel.gameObject);
                            slidePanel = null;
                        }
                        if (shadePanel != null)
                        {
                            Destroy(shadePanel.gameObject);
                            shadePanel = null;
                        }
                        if (dialogPanel != null)
                        {
                            Destroy(dialogPanel.gameObject);
                            dialogPanel = null;
                        }

                        FightProcess _fightProcess2 = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
                        _fightProcess2.ResumeFightBehavior();

                        // Clicks the auto-fight button only when its sprite is auto_fight1, so a
                        // button in the other state is left as it is; autofightFlag then blocks
                        // scenario 90.
                        dfButton autofight = GameObject.FindWithTag("FightUI").FindCtl("RootPanel/AutoFight") as dfButton;
                        if (autofight.BackgroundSprite == "auto_fight1")
                        {
                            autofight.DoClick();
                        }
                        autofightFlag = true;
                    }, null, false, false);
                AddTutorialDialog(322, 487, "autofight_tutorial", 1);
                shadePanel.Opacity = 0.9f;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 12: battle flow with the row at y 410, plus buttons in scenarios 16 and 70.
    /// </summary>
    private void SixthBattle(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(-2.9f, -6.7f, 49.6f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(13, 0, 0));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate(int int_attr) {
                        TollgateUIHandle.Create();
                        SendDotComplete(20, 1);
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 2:
                AddShade(0f, 235f, 410f, 606f, 150f,
                    delegate(int _attr) {
                        (bindTarget[4] as dfControl).DoClick();
                        SendDotComplete(20, 2);
                    }, 1, fullScreenShadow, bindTarget[4], null, null, true, false);
                break;
            case 3:
                tollgateCb = callback[0];
                StartCoroutine(delayTollgate());
                break;
            case 16:
                AddShade(0, 1129, 62, 80, 80, 
                    delegate(int _attr) {
                        bindTarget[1].DoClick();
                        SendDotComplete(19, 6);
                    }, 1, fullScreenShadow, bindTarget[1], null, null, true, false);
                break;
            case 70:
                AddShade(-1, 1185, 0, 90, 90, 
                    delegate(int _attr) {
                        bindTarget[0].DoClick();
                        SendDotComplete(19, 7);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 18: battle flow with the row at y 524. Scenario 10 points at a button, and 11 queues
    /// the return shade of delayCortegeEnhanceReturn.
    /// </summary>
    private void SeventhBattle(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(-2.9f, -6.7f, 49.6f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(13, 0, 0));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate(int int_attr) {
                        TollgateUIHandle.Create();
                        SendDotComplete(29, 1);
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 2:
                AddShade(0f, 235f, 524f, 606f, 150f,
                    delegate(int _attr) {
                        (bindTarget[4] as dfControl).DoClick();
                        SendDotComplete(29, 2);
                    }, 1, fullScreenShadow, bindTarget[4], null, null, true, false);
                break;
            case 3:
                tollgateCb = callback[0];
                StartCoroutine(delayTollgate());
                break;
            case 10:
                AddShade(0, 1020, 78, 90, 90, 
                    delegate(int _attr) {
                        callback[0](0);
                        SendDotComplete(28, 3);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
             case 11:
                StartCoroutine(delayCortegeEnhanceReturn(callback[0], bindTarget[0]));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 13. Scenario 1 removes any halo. Its first pass plays the Tutorial_Recruit story, and
    /// the story's end opens play 14, stores callback[1] and clears the switch; the next pass puts
    /// a halo on the jiuguan model and shades it.
    /// </summary>
    private void FirstCortegeDraw(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 2:
                NewGameplay(14, false, true);
                break;
            case 1:
                if (halo != null)
                {
                    Destroy(halo);
                    halo = null;
                }

                if (mainCityShowNewGameplay)
                {
                    dfPanel root1 = prepareForStory(false);
                    List<ShowStoryConfig> _startStoryConfigList = ShowStoryHandle.TutorialStoryConfigDict[HeroStoryEnum.Tutorial_Recruit];
                    ShowStoryHandle.ShowStory(_startStoryConfigList, GetStoryPanel(root1), delegate { NewGameplay(14, false, true); mainCityProcessTutorial = callback[1]; mainCityShowNewGameplay = false; });
                }
                else
                {
                    mainCityShowNewGameplay = true;
                    UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                    halo = GameObject.Instantiate(haloResource) as GameObject;
                    halo.transform.parent = GameObject.FindWithTag("City").transform;
                    halo.transform.localPosition = new Vector3(9, -5, 33.5f);
                    halo.transform.rotation = Quaternion.Euler(new Vector3(15, 352, 352));
                    halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                    AddShade(0f, 676f, 187f, 400f, 300f,
                        delegate (int _attr) {
                            RecruitHeroUIHandle.Create();
                            SendDotComplete(21, 1);
                        }, 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("jiuguan/jiuguan")).gameObject);
                    shadePanel.Opacity = 0.9f;
                }
                break;
            case 48:
                // Draw button, with offset 1; the click runs callback[0], starts the guided
                // recruit, reports the step and sends (22, 1).
                AddShade(1, 943, 645, 128, 64,
                    delegate (int _attr)
                    {
                        callback[0](0);
                        RecruitHeroUIHandle.GuideRecruit();
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
                        SendDotComplete(22, 1);
                    }, 7, null, bindTarget[0], null, null, true, false);
                AddTutorialDialog(950, 450, "first_cortege_draw_tutorial");
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 14. Scenarios 48 and 49 store the draw callback and button in secondDrawCB and
    /// secondDrawBT for step 15's scenario 51, then point at the recruit button.
    /// </summary>
    private void FirstCortegeRecruit(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                if (halo != null)
                {
                    Destroy(halo);
                    halo = null;
                }
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(9, -5, 33.5f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(15, 352, 352));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 676f, 187f, 400f, 300f,
                    delegate (int _attr) {
                        RecruitHeroUIHandle.Create();
                    }, 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("jiuguan/jiuguan")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 48:
            case 49:
                secondDrawCB = callback[0];
                secondDrawBT = bindTarget[0];
                AddShade(1, 910, 645, 200, 64,
                    delegate (int _attr)
                    {
                        callback[1](0);
                        recruitFlag = true;
                        RecruitHeroUIHandle.GuideRecruit();
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
                        SendDotComplete(23, 1);
                    }, 7, null, bindTarget[0], null, null, true, false);
                AddTutorialDialog(950, 450, "first_cortege_recruit_tutorial");
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 15. Scenario 51 sends point (24, 1) at once and reuses the draw callback and button
    /// stored by step 14, so step 14 must have run in this instance.
    /// </summary>
    private void SecondCortegeDraw(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                if (halo != null)
                {
                    Destroy(halo);
                    halo = null;
                }
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(9, -5, 33.5f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(15, 352, 352));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 676f, 187f, 400f, 300f,
                    delegate (int _attr) {
                        RecruitHeroUIHandle.Create();
                    }, 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("jiuguan/jiuguan")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 48:
                AddShade(1, 943, 645, 128, 64,
                    delegate (int _attr)
                    {
                        callback[0](0);
                        RecruitHeroUIHandle.GuideRecruit();
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
                        SendDotComplete(25, 1);
                    }, 7, null, bindTarget[0], null, null, true, false);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            case 51:
                SendDotComplete(24, 1);
                AddShade(1, 943, 645, 128, 64,
                    delegate (int _attr)
                    {
                        secondDrawCB(0);
                        RecruitHeroUIHandle.GuideRecruit();
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
                        SendDotComplete(25, 1);
                    }, 7, null, secondDrawBT, null, null, true, false);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// First of three chained tips. Each of the first two triggers covers the whole screen, so any
    /// click starts the next coroutine after ShadeTriggerFunc has removed this shade and dialog.
    /// The third tip points at bTarget and runs cb with point (26, 1).
    /// </summary>
    private IEnumerator RecruitTipScene(CallbackFunc cb, dfControl bTarget)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0, -500, -500, 2280, 1720,
                    delegate (int _attr2)
                    {
                        StartCoroutine(RecruitTipScene2(cb, bTarget));
                    }, 1, new zone(0, -112, 815, 945), null, null, null, false, false);

        AddTutorialDialog(584, 246, "tutorial_tip1", 0, true);
    }

    /// <summary>
    /// Second tip: the same full-screen trigger, with a clip zone at (600, -12).
    /// </summary>
    private IEnumerator RecruitTipScene2(CallbackFunc cb, dfControl bTarget)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0, -500, -500, 2280, 1720,
                    delegate (int _attr3)
                    {
                        StartCoroutine(RecruitTipScene3(cb, bTarget));
                    }, 1, new zone(600, -12, 815, 945), null, null, null, false, false);

        AddTutorialDialog(980, 466, "tutorial_tip2", 0, false);
        yield return new WaitForSeconds(0.02f);
    }

    /// <summary>
    /// Last tip: the top-right button with no margin (offset -1), bound to bTarget.
    /// </summary>
    private IEnumerator RecruitTipScene3(CallbackFunc cb, dfControl bTarget)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(-1, 1164, 36, 100, 100,
                    delegate (int _attr) {
                        cb(0);
                        SendDotComplete(26, 1);
                    }, 1, null, bTarget, null, null, true, false);
        (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
    }

    /// <summary>
    /// Same shade and dialogs as SelectLineup, made one frame later.
    /// </summary>
    private IEnumerator delaySelectLineup()
    {
        yield return new WaitForEndOfFrame();
        AddShade(1, 600, 602, 120, 120, 
            delegate(int _attr) {
                LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList);
                if(stateIndex == 3)
                {
                    SendDotComplete(12, 1);
                }
                else if (stateIndex == 7)
                {
                    SendDotComplete(16, 1);
                }
                else if (stateIndex == 11)
                {
                    SendDotComplete(19, 1);
                }
                else if (stateIndex == 16)
                {
                    SendDotComplete(27, 1);
                }
            }, 1, null, null, null, null, true, false);
        shadePanel.Opacity = 0.9f;

        if(stateIndex == 16)
        {
            AddTutorialDialog(1000, 420, "second_cortege_inline_tutorial");
        }
        else if(stateIndex == 3)
        {
            AddTutorialDialog(1000, 420, "first_cortege_inline_tutorial");
        }
    }

    /// <summary>
    /// Points at the lineup button. The click opens the lineup and sends the current step's guide
    /// point: step 3 gives (12, 1), 7 gives (16, 1), 11 gives (19, 1), 16 gives (27, 1), and any
    /// other step none. Only steps 3 and 16 add a dialog.
    /// </summary>
    private void SelectLineup()
    {
        AddShade(1, 600, 602, 120, 120,
            delegate(int _attr) {
                LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList);
                if (stateIndex == 3)
                {
                    SendDotComplete(12, 1);
                }
                else if (stateIndex == 7)
                {
                    SendDotComplete(16, 1);
                }
                else if (stateIndex == 11)
                {
                    SendDotComplete(19, 1);
                }
                else if (stateIndex == 16)
                {
                    SendDotComplete(27, 1);
                }
            }, 1, null, null, null, null, true, false);
        shadePanel.Opacity = 0.9f;

        if (stateIndex == 16)
        {
            AddTutorialDialog(1000, 420, "second_cortege_inline_tutorial");
        }
        else if (stateIndex == 3)
        {
            AddTutorialDialog(1000, 420, "first_cortege_inline_tutorial");
        }
    }

    /// <summary>
    /// Step 16: lineup, slot, confirm (which sets EnhanceSelect and reports with attr[0]) and, in
    /// scenario 49, the three recruit tips with callback[2] and bindTarget[1].
    /// </summary>
    private void FirstCortegeInline(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                SelectLineup();
                break;
            case 6:
                AddShade(0f, 380f, 166f, 500f, 400f,
                    delegate (int _attr) {
                        callback[0](0);
                        SendDotComplete(27, 2);
                    }, 1, null, null, null, null, true, false);
                break;
            case 7:
                AddShade(0, 829, 118, 130, 64,
                    delegate (int _attr) {
                        EnhanceSelect = true;
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, attr[0]);
                        SendDotComplete(27, 3);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
            case 49:
                StartCoroutine(RecruitTipScene(callback[2], bindTarget[1]));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shades the enhance button stored by FirstCortegeEnhance scenario 8, 0.02 s later; the click
    /// runs enhanceCB and sends (28, 1).
    /// </summary>
    private IEnumerator delayCortegeEnhance()
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(1, 316, 646, 174, 64,
            delegate (int _attr) {
                enhanceCB(0);
                SendDotComplete(28, 1);
            }, 1, null, enhanceBTarget, null, null, true, false);
    }

    /// <summary>
    /// Step 17. Scenario 1 clears EnhanceSelect, so scenario 8 acts only once scenario 6's click,
    /// or a confirm click of steps 3 or 16, has set it. Scenario 9 reports the step before running
    /// callback[0].
    /// </summary>
    private void FirstCortegeEnhance(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                EnhanceSelect = false;
                SelectLineup();
                break;
            case 6:
                AddShade(-1, 35, 364, 100, 100,
                    delegate (int _attr) {
                        EnhanceSelect = true;
                        callback[1](0);
                    }, 1, null, null, null, null, true, false);
                break;
            case 8:
                if(!EnhanceSelect)
                {
                    return;
                }
                enhanceBTarget = bindTarget[0];
                enhanceCB = callback[0];
                StartCoroutine(delayCortegeEnhance());
                break;
            case 9:
                AddShade(0, 886, 480, 128, 64,
                    delegate (int _attr) {
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, attr[0]);
                        SendDotComplete(28, 2);
                        callback[0](0);
                    }, 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 10:
                AddShade(0, 1020, 78, 90, 90, 
                    delegate(int _attr) {
                        callback[0](0);
                        SendDotComplete(28, 3);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Top-right return button, 0.02 s later; the click runs cb and sends (28, 4).
    /// </summary>
    private IEnumerator delayCortegeEnhanceReturn(CallbackFunc cb, dfControl bTarget)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(-1, 1185, 0, 90, 90,
            delegate (int _attr) {
                cb(0);
                SendDotComplete(28, 4);
            }, 1, null, bTarget, null, null, true, false);
    }

    /// <summary>
    /// Runs delayTollgateHideHintFunc after 0.2 s.
    /// </summary>
    private IEnumerator delayTollgateHideHint()
    {
        yield return new WaitForSeconds(0.2f);
        delayTollgateHideHintFunc(0);
    }

    IEnumerator delayMainHideHint()
    {
        yield return new WaitForSeconds(0.3f);
        EnableMainHideHint = true;
    }

    /// <summary>
    /// Step 21 accepts scenarios 1, 2, 3 and 55 and does nothing, so those calls show no guidance
    /// while it is the current step. AfterMainCourseQuest sets this step locally.
    /// </summary>
    private void GapState(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 55:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Advance button 0.02 s later; the click runs cb and sends (16, 3).
    /// </summary>
    private IEnumerator delayCortegeAdvance(CallbackFunc cb, dfControl bTarget)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0, 420, 633, 128, 64,
            delegate(int _attr) {
                cb(0);
                SendDotComplete(16, 3);
            }, 1, fullScreenShadow, bTarget, null, null, true, false);
    }

    /// <summary>
    /// Confirm button at the end of the frame; the click sends (16, 4) and reports the step with
    /// GameData.RoleCortegeId.
    /// </summary>
    private IEnumerator delayCortegeAdvanceConfirm(dfControl bTarget)
    {
        yield return new WaitForEndOfFrame();
        AddShade(0, 547, 591, 200, 64,
            delegate (int _attr) {
                // The new shade survives because ShadeTriggerFunc destroyed the clicked one before
                // this callback ran. With no callback and no hand, it blocks input until something
                // replaces or removes it.
                AddShade(0, -500, -500, 2280, 1720, null, 1, fullScreenShadow, null, null, null, false, false);
                SendDotComplete(16, 4);
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, GameData.RoleCortegeId);
            }, 1, fullScreenShadow, bTarget, null, null, true, false);
    }

    /// <summary>
    /// Step 7: two-pass scenario 1 with the Tutorial_GeneralBreakThrough story and play 5, then a
    /// card click (6), the advance button (19) and its confirm (20).
    /// </summary>
    private void FirstUpgrade(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 2:
                NewGameplay(5, false, true);
                break;
            case 1:
                if (mainCityShowNewGameplay)
                {
                    dfPanel root1 = prepareForStory(false);
                    List<ShowStoryConfig> _startStoryConfigList = ShowStoryHandle.TutorialStoryConfigDict[HeroStoryEnum.Tutorial_GeneralBreakThrough];
                    ShowStoryHandle.ShowStory(_startStoryConfigList, GetStoryPanel(root1), delegate { NewGameplay(5, false, true); mainCityProcessTutorial = callback[1]; mainCityShowNewGameplay = false; });
                }
                else
                {
                    mainCityShowNewGameplay = true;
                    SelectLineup();
                }
                break;
            case 6:
                AddShade(0, 433, 187, 400, 300,
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                        SendDotComplete(16, 2);
                    }, 1, null, null, null, null, true, false);
                break;
            case 19:
                StartCoroutine(delayCortegeAdvance(callback[0], bindTarget[0]));
                break;
            case 20:
                StartCoroutine(delayCortegeAdvanceConfirm(bindTarget[0]));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets up the drag tip one frame after scenario 22. It moves bTarget and adds a drag shade
    /// whose start and end callbacks come from the caller; the drop turns hero rotation back on,
    /// sends (17, 4), reports the step and waits on WaitUIHandle. After another frame it moves the
    /// drag trigger to (175, 520 + margin), away from the (274, 494) set by AddDragShade, while the
    /// clip stays where it was.
    /// </summary>
    private IEnumerator delaySkillBuild(CallbackFunc cb1, CallbackFunc cb2, dfControl bTarget)
    {
        yield return new WaitForEndOfFrame();
        bTarget.RelativePosition = new Vector3(474, 528);
        AddDragShade(1f, 274, 494, 466, 188, 9, new zone(150, 150, 202, 530), cb1, cb2,
            delegate (int int_attr)
            {
                heroStatusRotateEnable = true;
                SendDotComplete(17, 4);
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1, " ");
                if (dialogPanel != null)
                {
                    Destroy(dialogPanel.gameObject);
                    dialogPanel = null;
                }
                WaitUIHandle.Start(20);

            });

        AddTutorialDialog(400, 250, "drag_tutorial", 1);
        // The dialog's model is moved and shrunk to 0.4 scale right after AddTutorialDialog, which
        // is why dialogModel is kept.
        dialogModel.SetLocalPosition(new Vector3(0, -0.41f, -1.5f));
        dialogModel.SetLocalScale(new Vector3(0.4f, 0.4f, 0.4f));

        AddSlide(216, 479, true);
        slidePanel.Find("Sprite").Size = new Vector2(220, 40);
        slidePanel.Find("Sprite").RelativePosition = new Vector2(193, 71);
        // The slide's moving sprite runs from x 340 to x 160 at y 75.
        var changeTween = slidePanel.Find("Sprite 1").GetComponent<dfTweenVector3>();
        changeTween.StartValue = new Vector3(340, 75, 0);
        changeTween.EndValue = new Vector3(160, 75, 0);
        yield return new WaitForEndOfFrame();
        shadePanel.Find("Tutorial_Trigger").RelativePosition = new Vector3(175, 520 + GetOffsetValue(), 0);
    }

    /// <summary>
    /// Step 8. Scenario 19 opens the skill popup without animation, so its first click runs the
    /// callback at once. That callback shows a press-mode shade where mouse-down runs callback[2]
    /// and mouse-up runs callback[3]. Scenario 21 clears the slide, shade and dialog and turns hero
    /// rotation off until the drop in delaySkillBuild.
    /// </summary>
    private void FirstSkillBuild(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                SelectLineup();
                break;
            case 6:
                AddShade(0, 433, 187, 400, 300,
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                    }, 1, null, null, null, null, true, false);
                break;
            case 19:
                GetInstance().NewSkill(0f, 0f, 41303,
                    delegate(int _attr) {
                        AddShade(0, 650, 38, 515, 645, 
                            delegate(int _tr) {
                                callback[2](0);
                                SendDotComplete(17, 2);
                            }, 1, new zone(500, -112, 815, 945), null, callback[3], null, false, false);
                        AddSlide(563, 265, true);
                        AddTutorialDialog(340, 300, "slide_tutorial");
                        dialogModel.SetLocalPosition(new Vector3(0, -0.41f, -1.5f));
                        dialogModel.SetLocalScale(new Vector3(0.4f, 0.4f, 0.4f));
                        SendDotComplete(17, 1);
                    }, true, 1, false);
                break;
            case 21:
                if (slidePanel != null)
                {
                    Destroy(slidePanel.gameObject);
                    slidePanel = null;
                }
                if (shadePanel != null)
                {
                    Destroy(shadePanel.gameObject);
                    shadePanel = null;
                }
                if (dialogPanel != null)
                {
                    Destroy(dialogPanel.gameObject);
                    dialogPanel = null;
                }
                heroStatusRotateEnable = false;
                AddShade(0, 932, 595, 200, 80,
                    delegate(int _attr) {
                        callback[0](0);
                        SendDotComplete(17, 3);
                    }, 1, new zone(500, -112, 815, 945), bindTarget[0], null, null, true, false);
                break;
            case 22:
                StartCoroutine(delaySkillBuild(callback[0], callback[1], bindTarget[0]));
                break;
            case 77:
                if (shadePanel != null)
                {
                    Destroy(shadePanel.gameObject);
                    shadePanel = null;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Skill upgrade button one frame later, with attribute 9; the click runs the callback and
    /// sends (17, 5).
    /// </summary>
    private IEnumerator delaySkillUpgrade(CallbackFunc skillUpgradeCB)
    {
        yield return new WaitForEndOfFrame();
        AddShade(0, 554, 503, 130, 130, 
            delegate(int _attr) {
                skillUpgradeCB(0);
                SendDotComplete(17, 5);
            }, 9, fullScreenShadow, null, null, null, true, false);
    }

    /// <summary>
    /// Confirm 0.02 s later; the click reports the step and sends (17, 6).
    /// </summary>
    private IEnumerator delaySkillUpgradeConfirm(dfControl bTarget)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0, 546, 575, 200, 80, 
            delegate(int _attr) {
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1, " ");
                SendDotComplete(17, 6);
            }, 9, fullScreenShadow, bTarget, null, null, true, false);
    }

    /// <summary>
    /// Step 9; entering it through ChangeState also re-arms extra 717. Scenarios 6, 19 and 22 pass
    /// the caller's callbacks straight to AddShade, so those callbacks get attribute 1 or 9.
    /// </summary>
    private void FirstSkillUpgrade(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                SelectLineup();
                break;
            case 6:
                AddShade(1, 433, 187, 400, 300, callback[2], 1);
                break;
            case 19:
                AddShade(0, 932, 595, 200, 80, callback[4], 1, fullScreenShadow, bindTarget[2], null, null, true, false);
                break;
            case 22:
                AddShade(0, 552, 500, 130, 130, callback[2], 9, fullScreenShadow, null, null, null, true, false);
                break;
            case 23:
                StartCoroutine(delaySkillUpgrade(callback[0]));
                break;
            case 24:
                StartCoroutine(delaySkillUpgradeConfirm(bindTarget[0]));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reward button 0.02 s later; the click reports the step with 6 and sends (33, 3).
    /// </summary>
    private IEnumerator delayLevelReward(dfControl bTarget)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0, 1053, 182, 128, 64,
            delegate(int _attr) {
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 6, " ");
                SendDotComplete(33, 3);
            }, 1, fullScreenShadow, bTarget, null, null, true, false);
        shadePanel.BringToFront();
    }

    /// <summary>
    /// Step 22. Scenario 1 has no story: its first pass opens play 3, and the second points at the
    /// top activity button. Scenario 106 shades an entry with callback[0].
    /// </summary>
    private void LevelReward(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 2:
                NewGameplay(3, false, true);
                break;
            case 1:
                if (mainCityShowNewGameplay)
                {
                    NewGameplay(3, false, true);
                    mainCityProcessTutorial = callback[1];
                    mainCityShowNewGameplay = false;
                }
                else
                {
                    mainCityShowNewGameplay = true;
                    AddShade(-1, 842, 76, 102, 102,
                        delegate (int _attr) {
                            HuoDongListUI.Create(MainUIHandle.MainRoot, HuoDongType.HUODONG_TYPE_NONE);
                            SendDotComplete(33, 2);
                        }, 1, fullScreenShadow);
                    shadePanel.Opacity = 0.9f;
                    (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                }
                break;
            case 4:
                break;
            case 32:
                StartCoroutine(delayLevelReward(bindTarget[0]));
                break;
            case 106:
                AddShade(0, 57, 397, 240, 100, callback[0], 1, fullScreenShadow);
                shadePanel.BringToFront();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shades the bind button 0.02 s later with the clip zone (285, 165, 700, 400). The click sets
    /// the view's last enemy index and type id, reports the step with 3073004 and waits on
    /// WaitUIHandle.
    /// </summary>
    private IEnumerator delayBind(dfControl bindObj)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0f, 741f, 330f, 128f, 64f,
            delegate(int _attr) {
                DuobaoViewBase.viewBase.LastEnemyIndex = 1;
                DuobaoViewBase.LastSelcetTypeId = 3073004;
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 3073004, " ");
                WaitUIHandle.Start(20);
            }, 4, new zone(285, 165, 700, 400), bindObj, null, null, true, false);
        (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
    }

    /// <summary>
    /// Step 26: two-pass scenario 1 with play 1 and a halo on the pijingzhanji model, then entries
    /// in 27 and 29, a two-stage pick in 30 and the bind button in 31.
    /// </summary>
    private void Duobaoqibing(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 2:
                NewGameplay(1, false, false);
                break;
            case 1:
                if (mainCityShowNewGameplay)
                {
                    NewGameplay(1, false, false);
                    mainCityProcessTutorial = callback[1];
                    mainCityShowNewGameplay = false;
                }
                else
                {
                    mainCityShowNewGameplay = true;
                    UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                    halo = GameObject.Instantiate(haloResource) as GameObject;
                    halo.transform.parent = GameObject.FindWithTag("City").transform;
                    halo.transform.localPosition = new Vector3(16, -7.6f, 18);
                    halo.transform.rotation = Quaternion.Euler(new Vector3(353, -5, 348));
                    halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                    AddShade(1, 808, 300, 400, 450, callback[0], 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("pijingzhanji/pijingzhanji")).gameObject);
                    shadePanel.Opacity = 0.9f;
                }
                break;
            case 27:
                AddShade(0, 4, 4, 363, 702, callback[0], 4, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 29:
                AddShade(0, 156, 205, 360, 360,
                    delegate(int _attr) {
                        DuobaoBookView.Create(false, true);
                    }, 4, fullScreenShadow, bindTarget[0]);
                break;
            case 30:
                // The first click, on the clip zone at (-15, 525), replaces this shade with one on
                // a 3D object found under bindTarget[0]'s parent. ShadeTriggerFunc's teardown has
                // already run by then, so the new shade and dialog stay.
                AddShade(1, 24, 555, 150, 150,
                    delegate(int _attr) {
                        AddShade(0, 460, 200, 350, 300, callback[0], 4, null, null, null, (bindTarget[0] as dfControl).gameObject.transform.parent.gameObject.FindGo("duobao_hebian(Clone)/hebian/chuan_3/chuan"), true, false);
                        AddTutorialDialog(982, 210, "duobao_tutorial_select_opponent");
                        (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                    }, 4, new zone(-15, 525, 800, 200), null, null, null, true, false);
                AddTutorialDialog(210, 370, "duobao_tutorial_select_item", 1);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            case 31:
                StartCoroutine(delayBind(bindTarget[0]));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Draw button 0.02 s later; the click runs cb, starts the guided recruit and reports the step.
    /// </summary>
    private IEnumerator delayDraw(CallbackFunc cb, dfControl bTarget, int tag)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(1, 943, 645, 128, 64,
            delegate (int _attr)
            {
                cb(0);
                RecruitHeroUIHandle.GuideRecruit();
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
            }, 7, fullScreenShadow, bTarget, null, null, true, false);
        (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
    }

    /// <summary>
    /// Step 29. Scenario 48 clears secondPageFlag and points at the page tab; the click sets the
    /// flag and clicks bindTarget[1]. Scenario 50 acts only after that.
    /// </summary>
    private void SecondPositionDraw(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 2:
                NewGameplay(4, false, true);
                break;
            case 1:
                if (halo != null)
                {
                    Destroy(halo);
                    halo = null;
                }
                if (mainCityShowNewGameplay)
                {
                    NewGameplay(4, false, true);
                    mainCityProcessTutorial = callback[1];
                    mainCityShowNewGameplay = false;
                }
                else
                {
                    mainCityShowNewGameplay = true;
                    UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                    halo = GameObject.Instantiate(haloResource) as GameObject;
                    halo.transform.parent = GameObject.FindWithTag("City").transform;
                    halo.transform.localPosition = new Vector3(9, -5, 33.5f);
                    halo.transform.rotation = Quaternion.Euler(new Vector3(15, 352, 352));
                    halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                    AddShade(0f, 676f, 187f, 400f, 300f,
                        delegate (int _attr) {
                            RecruitHeroUIHandle.Create();
                        }, 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("jiuguan/jiuguan")).gameObject);
                    shadePanel.Opacity = 0.9f;
                }
                break;
            case 48:
                secondPageFlag = false;
                AddShade(0, 74, 319, 533, 153,
                    delegate(int _attr) {
                        secondPageFlag = true;
                        (bindTarget[1] as dfControl).DoClick();
                    }, 7, fullScreenShadow, null, null, null, true, false);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            case 50:
                if(!secondPageFlag)
                {
                    return;
                }
                StartCoroutine(delayDraw(callback[0], bindTarget[0], 1));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Recruit button 0.02 s later; the click runs cb, sets recruitFlag and reports the step.
    /// </summary>
    private IEnumerator delayRecruit(CallbackFunc cb, dfControl bTarget)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(1, 910, 645, 200, 64,
            delegate (int _attr)
            {
                cb(0);
                recruitFlag = true;
                RecruitHeroUIHandle.GuideRecruit();
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
            }, 7, fullScreenShadow, bTarget, null, null, true, false);
        (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
    }

    /// <summary>
    /// Step 30. Scenarios 49 and 50 wait for the page flag, then store the draw callback and button
    /// for the next step's scenario 51 and set secondRecruit.
    /// </summary>
    private void SecondPositionRecruit(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                if (halo != null)
                {
                    Destroy(halo);
                    halo = null;
                }
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(9, -5, 33.5f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(15, 352, 352));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 676f, 187f, 400f, 300f,
                    delegate (int _attr) {
                        RecruitHeroUIHandle.Create();
                    }, 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("jiuguan/jiuguan")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 48:
                secondPageFlag = false;
                AddShade(0, 74, 319, 533, 153,
                    delegate(int _attr) {
                        secondPageFlag = true;
                        (bindTarget[1] as dfControl).DoClick();
                    }, 7, fullScreenShadow, null, null, null, true, false);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            case 49:
            case 50:
                if(!secondPageFlag)
                {
                    return;
                }
                secondDrawCB = callback[0];
                secondDrawBT = bindTarget[0];
                secondRecruit = true;
                StartCoroutine(delayRecruit(callback[1], bindTarget[0]));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 31. Scenario 50 does nothing once secondRecruit is set, leaving the draw to scenario
    /// 51, which uses the stored callback and button.
    /// </summary>
    private void SecondPositionNextDraw(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                if (halo != null)
                {
                    Destroy(halo);
                    halo = null;
                }
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(9, -5, 33.5f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(15, 352, 352));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 676f, 187f, 400f, 300f,
                    delegate (int _attr) {
                        RecruitHeroUIHandle.Create();
                    }, 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("jiuguan/jiuguan")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 48:
                secondPageFlag = false;
                AddShade(0, 74, 319, 533, 153,
                    delegate(int _attr) {
                        secondPageFlag = true;
                        (bindTarget[1] as dfControl).DoClick();
                    }, 7, fullScreenShadow, null, null, null, true, false);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            case 50:
                if (!secondPageFlag)
                {
                    return;
                }
                if (secondRecruit)
                {
                    return;
                }
                StartCoroutine(delayDraw(callback[0], bindTarget[0], 2));
                break;
            case 51:
                AddShade(1, 943, 645, 128, 64,
                    delegate(int _attr) {
                        secondDrawCB(0);
                        RecruitHeroUIHandle.GuideRecruit();
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1);
                    }, 7, fullScreenShadow, secondDrawBT, null, null, true, false);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Step 27, which ChangeState leaves through 720. Scenario 30 places the trigger at the world
    /// position of bindTarget[1] and then resets the trigger's local z to 0.
    /// </summary>
    private void FirstCompose(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(16, -7.6f, 18);
                halo.transform.rotation = Quaternion.Euler(new Vector3(353, -5, 348));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(1, 808, 300, 400, 450, callback[0], 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("pijingzhanji/pijingzhanji")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 27:
                AddShade(0, 4, 4, 363, 702, callback[0], 4, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 29:
                AddShade(0, 156, 205, 360, 360,
                    delegate(int _attr) {
                        DuobaoBookView.Create(false, true);
                    }, 4, fullScreenShadow, bindTarget[0]);
                break;
            case 30:
                Vector3 p1 = (bindTarget[1] as dfControl).gameObject.GetPosition();
                AddShade(1, p1.x, p1.y, 128, 64, 
                    delegate(int _attr) {
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 3073004, " ");
                    }, 4, new zone(340, 170, 600, 300), bindTarget[1], null, null, true, true);
                AddTutorialDialog(460, 100, "compose_tutorial");
                Vector3 pLocal = (shadePanel.Find("Tutorial_Trigger")).gameObject.GetLocalPosition();
                pLocal.z = 0;
                (shadePanel.Find("Tutorial_Trigger")).gameObject.SetLocalPosition(pLocal);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            case 91:
                AddTutorialDialog(300, 570, "select_card_tutorial");
                dialogModel.SetLocalPosition(new Vector3(0.11f, -0.05f, -1.5f));
                dialogModel.SetLocalScale(new Vector3(0.25f, 0.25f, 0.25f));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// After 1.1 s, removes the blocking shade from FirstHeroRank scenario 1, stops the sphere
    /// animator that scenario started, and shades the statue model with attribute 8.
    /// </summary>
    private IEnumerator delayHeroRank(CallbackFunc cb)
    {
        yield return new WaitForSeconds(1.1f);
        Destroy(shadePanel.gameObject);
        shadePanel = null;
        var animator2 = GameObject.FindWithTag("MainCitySphere").GetComponent<Animator>();
        animator2.enabled = false;
        UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
        halo = GameObject.Instantiate(haloResource) as GameObject;
        halo.transform.parent = GameObject.FindWithTag("City").transform;
        halo.transform.localPosition = new Vector3(32, -6.6f, 34);
        halo.transform.rotation = Quaternion.Euler(new Vector3(348, 326, 343));
        halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        AddShade(0, 796, 150, 400, 450, cb, 8, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_diaoxiang/zhuchengdiaoxiang")).gameObject);
        shadePanel.Opacity = 0.9f;
    }

    /// <summary>
    /// Step 33. Scenario 1 reports the step at once and shows the statue after the delay. The popup
    /// of play 2 has a close button, and closing it runs scenario 47, which reports again.
    /// </summary>
    private void FirstHeroRank(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID) {
            case 2:
                NewGameplay(2, true, false);
                break;
            case 1:
                var animator2 = GameObject.FindWithTag("MainCitySphere").GetComponent<Animator>();
                animator2.enabled = true;
                AddShade(0, 0, 0, 0, 0, null, 1, fullScreenShadow, null, null, null, false, false);
                StartCoroutine(delayHeroRank(callback[0]));
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1, " ");
                break;
            case 47:
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1, " ");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 24: two-pass scenario 1 with play 6 and the top activity button, then the check-in
    /// button (28) and an entry with callback[1] (106).
    /// </summary>
    private void FirstCheckIn(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID) {
            case 2:
                NewGameplay(6, false, true);
                break;
            case 1:
                if (mainCityShowNewGameplay)
                {
                    NewGameplay(6, false, true);
                    mainCityProcessTutorial = callback[1];
                    mainCityShowNewGameplay = false;
                }
                else
                {
                    mainCityShowNewGameplay = true;
                    AddShade(-1, 842, 76, 102, 102,
                        delegate (int _attr) {
                            HuoDongListUI.Create(MainUIHandle.MainRoot, HuoDongType.HUODONG_TYPE_NONE);
                        }, 1, fullScreenShadow);
                    shadePanel.Opacity = 0.9f;
                    (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                }
                break;
            case 28:
                AddShade(0, 1076, 175, 128, 64,
                    delegate(int _attr) {
                        callback[0](0);
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1, " ");
                    }, 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 106:
                AddShade(0, 57, 181, 240, 100, callback[1], 1, fullScreenShadow);
                shadePanel.BringToFront();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Enhance button 0.02 s later, using equipBind and equipAttr from scenario 15 or 16; the click
    /// sends (19, 5) and reports the step with equipAttr.
    /// </summary>
    private IEnumerator delayEnhanceEquip()
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0, 589, 560, 200, 64,
            delegate(int _attr) {
                SendDotComplete(19, 5);
                SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, equipAttr, " ");
            }, 1, fullScreenShadow, equipBind, null, null, true, false);
    }

    /// <summary>
    /// Step 11: two-pass scenario 1 with the Tutorial_EquipEnhance story and play 15, then four
    /// shades sending points (19, 2) to (19, 5). Scenario 8 also keeps the close button for
    /// delayEnhanceClose.
    /// </summary>
    private void FirstEnhanceEquip(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 2:
                NewGameplay(15, false, true);
                break;
            case 1:
                if (mainCityShowNewGameplay)
                {
                    dfPanel root1 = prepareForStory(false);
                    List<ShowStoryConfig> _startStoryConfigList = ShowStoryHandle.TutorialStoryConfigDict[HeroStoryEnum.Tutorial_EquipEnhance];
                    ShowStoryHandle.ShowStory(_startStoryConfigList, GetStoryPanel(root1), delegate { NewGameplay(15, false, true); mainCityProcessTutorial = callback[1]; mainCityShowNewGameplay = false; });
                }
                else
                {
                    mainCityShowNewGameplay = true;
                    if (halo != null)
                    {
                        Destroy(halo);
                        halo = null;
                    }
                    SelectLineup();
                }
                break;
            case 8:
                equipClose = bindTarget[1];
                AddShade(1, 486, 584, 274, 164,
                    delegate (int _attr) {
                        callback[1](0);
                        SendDotComplete(19, 2);
                    }, 1, null, null, null, null, true, false);
                break;
            case 13:
                AddShade(0, 186, 7, 200, 200,
                    delegate (int _attr) {
                        callback[0](0);
                        SendDotComplete(19, 3);
                    }, 1, null, null, null, null, true, false);
                break;
            case 14:
                AddShade(0, 692, 550, 128, 64,
                    delegate (int _attr) {
                        callback[0](0);
                        SendDotComplete(19, 4);
                    }, 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 15:
                equipBind = bindTarget[0];
                equipAttr = attr[0];
                StartCoroutine(delayEnhanceEquip());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same flow as FirstEnhanceEquip without guide points; scenarios 15 and 16 both store the
    /// button and value for delayEnhanceEquip.
    /// </summary>
    private void SecondEnhanceEquip(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                if (halo != null)
                {
                    Destroy(halo);
                    halo = null;
                }
                SelectLineup();
                break;
            case 8:
                equipClose = bindTarget[1];
                AddShade(0, 536, 634, 174, 64, callback[1], 1);
                break;
            case 13:
                AddShade(0, 211, 32, 150, 150, callback[0], 1);
                break;
            case 14:
                AddShade(0, 690, 551, 128, 64, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 15:
                equipBind = bindTarget[0];
                equipAttr = attr[0];
                StartCoroutine(delayEnhanceEquip());
                break;
            case 16:
                equipBind = bindTarget[0];
                equipAttr = attr[0];
                StartCoroutine(delayEnhanceEquip());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Top-right close button 0.02 s later, bound to equipClose from scenario 8; the click clicks
    /// it.
    /// </summary>
    private IEnumerator delayEnhanceClose()
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(-1, 1183, 0, 90, 90,
            delegate (int _attr) {
                (equipClose as dfControl).DoClick();
            }, 1, fullScreenShadow, equipClose, null, null, true, false);
    }

    /// <summary>
    /// Extra step 702: scenario 16 points at a button, and 35 at the close button stored earlier.
    /// </summary>
    private void AfterSecondEnhanceEquip(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                if (stateIndex2 < 55)
                {
                    AddShade(0f, 433f, 187f, 400f, 300f,
                delegate (int int_attr) {
                    TollgateUIHandle.Create();
                }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                    shadePanel.Opacity = 0.9f;
                }
                break;
            case 16:
                AddShade(0, 585, 73, 80, 80,
                    delegate(int _attr) {
                        (bindTarget[1] as dfControl).DoClick();
                    }, 1, fullScreenShadow, bindTarget[1], null, null, true, false);
                break;
            case 35:
                StartCoroutine(delayEnhanceClose());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs scrollStar 0.02 s later; StarReward assigns it before starting this coroutine.
    /// </summary>
    private IEnumerator delayScrollStar()
    {
        yield return new WaitForSeconds(0.02f);
        scrollStar(0);
    }

    /// <summary>
    /// Step 19. Scenario 2 keeps the star boxes and callbacks and shows the star_box icon; once the
    /// icon has flown, its callback runs scenario 16, which reveals two boxes and shades showStar.
    /// Scenario 18 shades the first row whose attr value is 0, and 66 shows a hidden shade again.
    /// </summary>
    private void StarReward(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                halo = GameObject.Instantiate(haloResource) as GameObject;
                halo.transform.parent = GameObject.FindWithTag("City").transform;
                halo.transform.localPosition = new Vector3(-2.9f, -6.7f, 49.6f);
                halo.transform.rotation = Quaternion.Euler(new Vector3(13, 0, 0));
                halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate(int int_attr) {
                        TollgateUIHandle.Create();
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                shadePanel.Opacity = 0.9f;
                break;
            case 2:
                scrollStar = callback[2];
                StartCoroutine(delayScrollStar());
                starBox = bindTarget;
                showStar = callback[3];
                NewSkill(61, 502, 0,
                    delegate (int _a) {
                        ProcessTutorial(16, null, null, null);
                    }, false, 0, true);
                break;
            case 16:
                starBox[0].IsVisible = true;
                starBox[1].IsVisible = true;
                AddShade(0, 0, 440, 236, 96, showStar, 1, null, null, null, null, true, false);
                break;
            case 18:
                // Example: attr {1, 0, 0} shades the second row at y 378, and {1, 1, 0} the third
                // at y 540, whose click reports the step. If all three are non-zero, no shade is
                // made.
                if(attr[0] == 0)
                {
                    AddShade(0, 845, 218, 140, 133,
                        delegate(int _attr) {
                            bindTarget[0].DoClick();
                        }, 1, null, bindTarget[0], null, null, true, false);
                }
                else if(attr[1] == 0)
                {
                    AddShade(0, 845, 378, 140, 133,
                        delegate(int _attr) {
                            bindTarget[1].DoClick();
                        }, 1, null, bindTarget[1], null, null, true, false);
                    // While a PriceLessThanFourPanel(Clone) is open beside bindTarget[3], the
                    // shade and hand are hidden; scenario 66 shows them again.
                    if(bindTarget[3].gameObject.transform.parent.Find("PriceLessThanFourPanel(Clone)") != null)
                    {
                        shadePanel.IsVisible = false;
                        (shadePanel.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).gameObject.SetActive(false);
                    }
                }
                else if(attr[2] == 0)
                {
                    AddShade(0, 845, 540, 140, 133,
                        delegate(int _attr) {
                            SendDotComplete(30, 1);
                            SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, 1, " ");
                        }, 1, null, bindTarget[2], null, null, true, false);
                    if (bindTarget[3].gameObject.transform.parent.Find("PriceLessThanFourPanel(Clone)"))
                    {
                        shadePanel.IsVisible = false;
                        (shadePanel.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).gameObject.SetActive(false);
                    }
                }
                break;
            case 66:
                shadePanel.IsVisible = true;
                (shadePanel.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 20. The quest button (1) reports the step with QuestType.POSTMAN and opens the quest
    /// UI. Scenarios 18 and 66 follow StarReward's hide-and-show rule, and 67 opens play 17.
    /// </summary>
    private void MainCourseQuest(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                AddShade(-1, 1, 125, 120, 120, 
                    delegate(int _attr) {
                        SendDotComplete(31, 1);
                        SendStateComplete((int)TriggerType.TRIGGER_TYPE_NONE, (int)QuestType.POSTMAN);
                        QuestUIHandle.Create(bindTarget[0]);
                    }, 1, null, null, null, null, true, false);
                shadePanel.Opacity = 0.9f;
                break;
            case 18:
                AddShade(0, 952, 92, 100, 100, 
                    delegate(int _attr) {
                        (bindTarget[4] as dfControl).DoClick();
                    }, 1, null, bindTarget[4], null, null, true, false);
                if (bindTarget[3].gameObject.transform.parent.Find("PriceLessThanFourPanel(Clone)") != null)
                {
                    shadePanel.IsVisible = false;
                    (shadePanel.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).gameObject.SetActive(false);
                }
                break;
            case 66:
                shadePanel.IsVisible = true;
                (shadePanel.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).gameObject.SetActive(true);
                break;
            case 67:
                NewGameplay(17, false, true);
                break;
            case 80:
                AddShade(0, 1070, 165, 128, 64, 
                    delegate(int _attr) {
                        SendDotComplete(31, 1);
                    }, 1, new zone(173, 120, 1100, 170), bindTarget[0], null, null, true, false);
                break;
             default:
                break;
        }
    }

    /// <summary>
    /// Step 703. Scenario 81 creates its shade hidden until 66 shows it. Scenario 3 sets the
    /// tollgate callback to move the local step to 21 before running callback[0], so later calls
    /// land in GapState.
    /// </summary>
    private void AfterMainCourseQuest(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 2:
                AddShade(0, 233, 100, 196, 601,
                    delegate(int _attr) {
                        (bindTarget[3] as dfControl).DoClick();
                        SendDotComplete(31, 3);
                    }, 1, fullScreenShadow, bindTarget[3], null, null, true, false);
                break;
            case 66:
                shadePanel.IsVisible = true;
                (shadePanel.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).gameObject.SetActive(true);
                break;
            case 81:
                AddShade(0, 1070, 165, 128, 64, 
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                        SendDotComplete(31, 2);
                    }, 1, new zone(173, 120, 1100, 170), bindTarget[0], null, null, true, false);
                shadePanel.IsVisible = false;
                (shadePanel.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).gameObject.SetActive(false);
                break;
            case 82:
                AddShade(0f, 368f, 150f, 400f, 300f,
                    delegate(int int_attr) {
                        TollgateUIHandle.Create();
                    }, 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_chengmen/chengmen/chengmen")).gameObject);
                break;
            case 83:
                AddShade(0, 426, 137, 606, 150,
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                        SendDotComplete(31, 4);
                    }, 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 3:
                tollgateCb = delegate(int _attr) {
                    ChangeState(21);
                    callback[0](0);
                    SendDotComplete(31, 5);
                };
                StartCoroutine(delayTollgate());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Step 720. Scenario 78 skips to TT_DUOBAO if the rune item list holds rune_duobao, otherwise
    /// it opens play 19. Scenario 79 clicks its button and changes to TT_DUOBAO. These ChangeState
    /// calls only move the local step.
    /// </summary>
    private void AfterFirstCompose(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 78:
                // EquipItemList must hold the RUNE key, because the indexer throws otherwise.
                if (GameData.EquipItemList[(int) ItemType.RUNE].ContainsKey((int)ItemSubType.rune_duobao))
                {
                    ChangeState((int)TipType.TT_DUOBAO);
                }
                else
                {
                    NewGameplay(19, false, true);
                }
                break;
            case 6:
                AddShade(0, 227, 187, 120, 120,
                    delegate(int _attr) {
                        (bindTarget[1] as dfControl).DoClick();
                    }, 1, null, bindTarget[1], null, null, true, false);
                break;
            case 79:
                AddShade(0, 746, 185, 128, 64, 
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                        ChangeState((int)TipType.TT_DUOBAO);
                    }, 1, null, bindTarget[0], null, null, true, false);
                break;
            case 1:
                LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList,
                           GameData.CheerCortegeList, GameData.EquipItemList);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Middle tip of the hero-rank chain, which HeroRankScene3 starts: full-screen trigger, clip
    /// zone (396, 4, 481, 469) and a smaller model. Any click starts HeroRankScene2.
    /// </summary>
    private IEnumerator HeroRankScene(CallbackFunc cb)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0f, -500f, -500f, 2280f, 1720f,
                    delegate (int _attr2)
                    {
                        StartCoroutine(HeroRankScene2(cb));
                    }, 1, new zone(396, 4, 481, 469), null, null, null, false, false);

        AddTutorialDialog(376, 431, "top_three");
        dialogModel.SetLocalPosition(new Vector3(0, -0.27f, -1.5f));
        dialogModel.SetLocalScale(new Vector3(0.4f, 0.4f, 0.4f));

    }

    /// <summary>
    /// Last tip. Its target moves left on narrower screens by 100 units per unit of aspect below
    /// 16:9. Example: 16:9 gives x 305, 4:3 gives 305 - 44.4 = 260.6, and 2:1 gives 327.2. The
    /// click sets heroRankFlag and runs cb.
    /// </summary>
    private IEnumerator HeroRankScene2(CallbackFunc cb)
    {
        yield return new WaitForSeconds(0.02f);
        float windowaspect = (float)Screen.width / Screen.height;
        float x = (float)(305 - 100 * (16.0 / 9.0 - windowaspect));
        AddShade(0f, x, 315f, 300f, 300f,
                    delegate (int _attr3)
                    {
                        heroRankFlag = true;
                        cb(0);
                    }, 1);
    }

    /// <summary>
    /// First tip, with the clip zone (95, 388, 1068, 308); any click starts HeroRankScene.
    /// </summary>
    private IEnumerator HeroRankScene3(CallbackFunc cb)
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(0f, -500f, -500f, 2280f, 1720f,
                    delegate (int _attr)
                    {
                        StartCoroutine(HeroRankScene(cb));
                    }, 1, new zone(95, 388, 1068, 308), null, null, null, false, false);

        AddTutorialDialog(393, 265, "challengeable");
        dialogModel.SetLocalPosition(new Vector3(0, -0.41f, -1.5f));
        dialogModel.SetLocalScale(new Vector3(0.4f, 0.4f, 0.4f));
    }

    /// <summary>
    /// Extras 1 and 2. Scenario 1 starts the three-tip chain while extra 1 is pending. Scenario 2
    /// reports ACTIVITY_1 as soon as its shade appears, not on click; scenario 3 reports ACTIVITY_2
    /// when its full-screen tip is clicked. Extra 1 stays pending until ChangeExtraStep removes it.
    /// </summary>
    private void ExtraFirstHeroRank(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch(scenarioID)
        {
            case 1:
                if(extraIndex.ContainsKey(1))
                {
                    StartCoroutine(HeroRankScene3(callback[0]));
                }
                else
                {
                    AddShade(-1, 895, 13, 120, 120,
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                    }, 1, null, bindTarget[0], null, null, true, false);
                }
                break;
            case 2:
                if (extraIndex.ContainsKey(1))
                {
                    AddShade(0, 722, 222, 250, 250, callback[0], 1, fullScreenShadow);
                    SendActivityComplete((int)ActivityList.ACTIVITY_1);
                }
                break;
            case 3:
                AddShade(0, -500, -500, 2280, 1720,
                    delegate (int _attr)
                    {
                        SendActivityComplete((int)ActivityList.ACTIVITY_2);
                    }, 1, new zone(334, 174, 300, 300), null, null, null, false, false);

                AddTutorialDialog(550, 367, "honour_shop_tutorial_tip", 0, true);
                dialogModel.SetLocalPosition(new Vector3(0.78f, -0.36f, -1.5f));
                dialogModel.SetLocalScale(new Vector3(0.4f, 0.4f, 0.4f));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Extra 6, with the pending extras 3, 4, 5 and 6 serving as sub-stages: each scenario acts on
    /// the earliest one still pending. Example: with 3 and 4 cleared and 5 pending, scenario 1 runs
    /// callback[4] and shades callback[1].
    /// </summary>
    private void ExtraFirstZhulu(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                if (extraIndex.ContainsKey(3) || extraIndex.ContainsKey(4))
                {
                    AddShade(0, 318, 138, 250, 250, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                }
                else if (extraIndex.ContainsKey(5)) 
                {
                    callback[4](0);
                    AddShade(0, 318, 138, 250, 250, callback[1], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                }
                else if (extraIndex.ContainsKey(6))
                {
                    // attr[0] equal to 1 ends the sub-stage locally and reports ACTIVITY_6; any
                    // other value points at bindTarget[1].
                    if(attr[0] == 1)
                    {
                        extraIndex.Remove(6);
                        SendActivityComplete((int)ActivityList.ACTIVITY_6);
                    }
                    else
                    {
                        AddShade(1, 34, 592, 120, 120, callback[2], 1, fullScreenShadow, bindTarget[1], null, null, true, false);
                    }
                }
                break;
            case 2:
                if (extraIndex.ContainsKey(3))
                {
                    AddShade(1, 491, 594, 100, 100, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                }
                else if (extraIndex.ContainsKey(4))
                {
                    AddShade(1, 361, 594, 100, 100, callback[1], 1, fullScreenShadow, bindTarget[1], null, null, true, false);
                }
                break;
            case 3:
                if(extraIndex.ContainsKey(3))
                {
                    AddShade(0, 578, 622, 128, 64, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                }
                break;
            case 4:
                if (extraIndex.ContainsKey(4))
                {
                    // Scenario 5 shows its shade only after this is set and clears it, so each
                    // scenario 4 allows one scenario 5.
                    zhuluSelectHero = true;
                    AddShade(0, 767, 204, 100, 100, callback[0], 1, fullScreenShadow, null, null, null, true, false);
                }
                break;
            case 5:
                if (extraIndex.ContainsKey(4) && zhuluSelectHero)
                {
                    zhuluSelectHero = false;
                    AddShade(0, 829, 118, 130, 64, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                }
                break;
            case 6:
                if (extraIndex.ContainsKey(5))
                {
                    callback[1](0);
                    AddShade(0, 318, 138, 250, 250, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                }
                break;
            case 7:
                if(extraIndex.ContainsKey(6) && tutorialPanel != null)
                {
                    tutorialPanel.IsVisible = true;
                    shadePanel.IsVisible = true;
                }
                break;
            case 8:
                if (extraIndex.ContainsKey(6))
                {
                    AddShade(1, 1138, 590, 120, 120, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                    // Created hidden; scenario 7 shows the shade again.
                    shadePanel.IsVisible = false;
                }
                break;
            case 9:
                if (extraIndex.ContainsKey(6))
                {
                    AddShade(0, 539, 524, 200, 64, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                }
                break;
            case 20:
                if (extraIndex.ContainsKey(6))
                {
                    // Hands over to extra 13 (ExtraFirstZhulu2) and reports with type 6; Add
                    // throws if 13 is already pending.
                    extraIndex.Add(13, 1);
                    extraIndex.Remove(6);
                    SendStateComplete(6, 0);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Extra 13: scenario 11 ends it and reports MILLION_TERRITORY_1, and scenario 10 is accepted
    /// and does nothing.
    /// </summary>
    private void ExtraFirstZhulu2(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 10:
                break;
            case 11:
                extraIndex.Remove(13);
                SendStateComplete((int)TriggerType.MILLION_TERRITORY_1, 0);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Extra 7. Scenario 1 opens play 23. Only after that popup's Go button sets sangumaoluFlag
    /// does scenario 30 scroll to 570 and shade the entry, reporting ACTIVITY_7 as it appears.
    /// Example chain: reaching level 37 with extra 7 pending and a quality-1 cortege at advance
    /// level 4 sets play 23, so ExtraLevelUp scenario 2 shows the same popup.
    /// </summary>
    private void ExtraSangumaolu(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                NewGameplay(23, true, false);
                break;
            case 30:
                if(sangumaoluFlag)
                {
                    StartCoroutine(delayScroll(bindTarget[1].GetComponent<dfScrollPanel>(), 570));
                    CallbackFunc enSangumaoluCallback = delegate(int _attr)
                    {
                        Sangumaolu.Create();
                    };
                    AddShade(0, 807, 4, 363, 702, enSangumaoluCallback, 4, fullScreenShadow, bindTarget[3], null, null, true, false);
                    SendActivityComplete((int)ActivityList.ACTIVITY_7);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Extra 8: five full-screen tips, and each click calls ProcessExtra for the next scenario (2
    /// to 6), so the chain stops if extra 8 is no longer pending. The last click reports
    /// ACTIVITY_8.
    /// </summary>
    private void ExtraFamily(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch(scenarioID)
        {
            case 2:
                AddShade(0, -500, -500, 2280, 1720,
                    delegate (int _attr)
                    {
                        ProcessExtra(8, 3, null, null, null);
                    }, 1, new zone(-500, -500, 2280, 1720), null, null, null, false, false);

                AddTutorialDialog(560, 293, "extra_family_tip1");
                break;
            case 3:
                AddShade(0, -500, -500, 2280, 1720,
                    delegate (int _attr)
                    {
                        ProcessExtra(8, 4, null, null, null);
                    }, 1, new zone(463, 96, 400, 300), null, null, null, false, false);

                AddTutorialDialog(572, 428, "extra_family_tip2", 0, true);
                break;
            case 4:
                AddShade(0, -500, -500, 2280, 1720,
                    delegate (int _attr)
                    {
                        ProcessExtra(8, 5, null, null, null);
                    }, 1, new zone(926, 356, 330, 300), null, null, null, false, false);

                AddTutorialDialog(495, 472, "extra_family_tip3", 0, true);
                break;
            case 5:
                AddShade(0, -500, -500, 2280, 1720,
                    delegate (int _attr)
                    {
                        ProcessExtra(8, 6, null, null, null);
                    }, 1, new zone(880, 170, 300, 260), null, null, null, false, false);

                AddTutorialDialog(446, 366, "extra_family_tip4", 0, true);
                break;
            case 6:
                AddShade(0, -500, -500, 2280, 1720,
                    delegate (int _attr)
                    {
                        SendActivityComplete((int)ActivityList.ACTIVITY_8);
                    }, 1, new zone(102, 165, 340, 280), null, null, null, false, false);

                AddTutorialDialog(584, 344, "extra_family_tip5");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Extra 9. Scenario 1 clicks through to the next screen and sets extraManyiFlag. Scenario 2
    /// runs once per scenario 1 and adds a slide; its click removes the slide itself, because
    /// ShadeTriggerFunc leaves slides, and then reports ACTIVITY_9.
    /// </summary>
    private void ExtraManyi(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                AddShade(1, 1149, 620, 100, 100,
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                    }, 1, null, bindTarget[0], null, null, true, false);

                AddTutorialDialog(967, 422, "extra_manyi_tip_1");
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -0.1f);
                extraManyiFlag = true;
                break;
            case 2:
                if(!extraManyiFlag)
                {
                    return;
                }
                AddShade(0, -500, -500, 2280, 1720,
                    delegate(int _attr) {
                        if (slidePanel != null)
                        {
                            Destroy(slidePanel.gameObject);
                            slidePanel = null;
                        }

                        SendActivityComplete((int)ActivityList.ACTIVITY_9);
                    }, 1, new zone(310, 80, 600, 200), null, null, null, false, false);

                AddTutorialDialog(801, 344, "extra_manyi_tip_2", 0, true);
                AddSlide(243, 54, true);
                extraManyiFlag = false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Extra 10, gated by battleLoseFlag from scenario 1. Scenario 2 shades at bindTarget[2]'s
    /// world position, and its click passes the same callbacks on to scenario 3 of
    /// ExtraIndex.BATTLE_LOSE_TIP. Scenario 5 runs callback[1] at once; its confirm click reports
    /// ACTIVITY_10 and clears the flag.
    /// </summary>
    private void ExtraBattleLose(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch(scenarioID)
        {
            case 1:
                AddShade(0, 957, 410, 128, 64, 
                    delegate(int _attr) {
                        (bindTarget[0] as dfControl).DoClick();
                    }, 1, null, bindTarget[0], null, null, true, false);
                AddTutorialDialog(967, 199, "extra_battle_lose_tip");
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -0.1f);
                battleLoseFlag = true;
                break;
            case 2:
                if(!battleLoseFlag)
                {
                    return;
                }
                Vector3 position = (bindTarget[2] as dfControl).gameObject.GetPosition();
                AddShade(0, position.x, position.y, 100, 100,
                    delegate(int _attr) {
                        callback[3](0);
                        ProcessExtra((int)ExtraIndex.BATTLE_LOSE_TIP, 3, callback, null, null);
                    }, 1, new zone(-500, -500, 2280, 1720), null, null, null, true, true);
                break;
            case 3:
                if (!battleLoseFlag)
                {
                    return;
                }
                AddShade(1, 433, 187, 400, 300, callback[2], 1, null, null, null, null, true, false);
                break;
            case 4:
                if (!battleLoseFlag)
                {
                    return;
                }
                AddShade(0, 420, 633, 128, 64, 
                    delegate(int _attr) {
                        callback[0](0);
                    }, 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 5:
                if (!battleLoseFlag)
                {
                    return;
                }
                callback[1](0);
                AddShade(0, 547, 591, 200, 64, 
                    delegate(int _attr) {
                        callback[0](0);
                        SendActivityComplete((int)ActivityList.ACTIVITY_10);
                        battleLoseFlag = false;
                    }, 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shade callback that turns the shade's attribute into the next scenario of extra 12. Example:
    /// scenario 2's shade has attribute 3, so its click runs scenario 3. Scenario 5's attribute 6
    /// is not in extra 12's list, so that click only closes the tip.
    /// </summary>
    private void equipUpgradeStep(int step)
    {
        ProcessExtra(12, step, null, null, null);
    }

    /// <summary>
    /// Clicks the slot that scenario 11 chose.
    /// </summary>
    private void equipTargetClick()
    {
        equipTargetControl.DoClick();
    }

    /// <summary>
    /// Extra 12. Scenario 1 switches to the refine tab, and 2 to 5 are tips chained through
    /// equipUpgradeStep, with ACTIVITY_12 reported when 5 appears. Scenario 11 points at an
    /// equipment slot, and 12 acts only after it.
    /// </summary>
    private void ExtraEquipUpgrade(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 1:
                AddShade(0, 618, 81, 128, 64, 
                    delegate(int _attr) {
                        EquipMainUIHandler.instance.GetComponent<EquipMainUIHandler>().ManualClickRefineTab();
                    }, 1, null, null, null, null, true, false);
                AddTutorialDialog(454, 304, "extra_equip_upgrade_tip_1");
                break;
            case 2:
                AddShade(0, -500, -500, 2280, 1720, equipUpgradeStep, 3, new zone(445, 269, 800, 200), null, null, null, false, false);
                AddTutorialDialog(389, 144, "extra_equip_upgrade_tip_2");
                break;
            case 3:
                AddShade(0, -500, -500, 2280, 1720, equipUpgradeStep, 4, new zone(506, 513, 600, 160), null, null, null, false, false);
                AddTutorialDialog(389, 360, "extra_equip_upgrade_tip_3");
                break;
            case 4:
                AddShade(0, -500, -500, 2280, 1720, equipUpgradeStep, 5, new zone(456, 408, 700, 160), null, null, null, false, false);
                AddTutorialDialog(389, 240, "extra_equip_upgrade_tip_4");
                break;
            case 5:
                AddShade(0, -500, -500, 2280, 1720, equipUpgradeStep, 6, new zone(530, 516, 200, 160), null, null, null, false, false);
                AddTutorialDialog(388, 325, "extra_equip_upgrade_tip_5");
                SendActivityComplete((int)ActivityList.ACTIVITY_12);
                break;
            case 11:
                Dictionary<int, ItemProperty> equipList = GameData.EquipItemList[(int)attr[0]];
                int equipIndex = 0;
                // Takes the first item with level 50 or more, reading keys 1 to Count, so the keys
                // must run from 1 without gaps. Example: {1: level 30, 2: level 55} picks Equip2.
                // With no match equipIndex stays 0, and Equip0 is looked up.
                for (int i = 1; i <= equipList.Count; ++i)
                {
                    if (equipList[i].Level >= 50)
                    {
                        equipIndex = i;
                        break;
                    }
                }

                equipTargetControl = bindTarget[0].Find("Equip" + equipIndex.ToString());
                Vector3 position = (equipTargetControl as dfControl).gameObject.GetPosition();
                AddShade(0, position.x, position.y, 128, 64, 
                    delegate(int _attr) {
                        (equipTargetControl as dfControl).DoClick();
                    }, 1, new zone(-500, -500, 2280, 1720), null, null, null, true, true);
                AddTutorialDialog(597, 273, "extra_equip_upgrade_tip_1");
                equipUpgradeFlag = true;
                break;
            case 12:
                if(equipUpgradeFlag)
                {
                    AddShade(0, 618, 81, 128, 64, callback[0], 1);
                    equipUpgradeFlag = false;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Extra 717: scenario 25 shades a button with callback[0], and 26 and 40 end the extra.
    /// </summary>
    private void ExtraAfterFirstSkillUpgrade(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 25:
                AddShade(0, 782, 34, 90, 90, callback[0], 1, fullScreenShadow, bindTarget[0], null, null, true, false);
                break;
            case 26:
                extraIndex.Remove(717);
                break;
            case 40:
                extraIndex.Remove(717);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets a scroll panel's horizontal position after 0.02 s, so it lands after any reset made in
    /// the same frame.
    /// </summary>
    private IEnumerator delayScroll(dfScrollPanel scroll, float x)
    {
        yield return new WaitForSeconds(0.02f);
        scroll.SetScrollPosition(x, 0);
    }

    /// <summary>
    /// Extra 777, armed by ProcessLevelUp; nearly every scenario depends on levelUpPlayId. Scenario
    /// 2 opens the popup, 1 points at a city building or button, and 27 and 30 point at list
    /// entries. The rest walk the screens of single plays, and many of them end with
    /// extraIndex.Remove(777).
    /// </summary>
    private void ExtraLevelUp(int scenarioID, CallbackFunc[] callback, long[] attr, dfControl[] bindTarget)
    {
        switch (scenarioID)
        {
            case 2:
                // Plays 8, 11, 20 and 26 use the function popup; 101, 102 and 10 use a skill group
                // tagged with level 11, 15 or 19; any other id uses the gameplay popup. Example:
                // level 11 gives 101 and the level-11 group, whose click ends 777.
                if (levelUpPlayId == 8 || levelUpPlayId == 11 || levelUpPlayId == 20 || levelUpPlayId == 26)
                {
                    NewGameplay(levelUpPlayId, true, true);
                }
                else if (levelUpPlayId == 101)
                {
                    NewSkillGroup(new int[3] { 41102, 41202, 41302 }, 11);
                }
                else if (levelUpPlayId == 102)
                {
                    NewSkillGroup(new int[3] { 41103, 41203, 41301 }, 15);
                }
                else if (levelUpPlayId == 10)
                {
                    NewSkillGroup(new int[3] { 41104, 41204, 41304 }, 19);
                }
                else
                {
                    NewGameplay(levelUpPlayId, true, false);
                }
                break;
            case 1:
                // A halo and shade go on a city model chosen by play: 9, 12, 13, 16 and 21 share
                // one model, 8, 10 and 25 another, and 20 and 22 a third. Plays 11 and 26 point at
                // UI buttons instead.
                switch(levelUpPlayId)
                {
                    case 9:
                    case 12:
                    case 13:
                    case 16:
                    case 21:
                        UnityEngine.Object haloResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                        halo = GameObject.Instantiate(haloResource) as GameObject;
                        halo.transform.parent = GameObject.FindWithTag("City").transform;
                        halo.transform.localPosition = new Vector3(16, -7.6f, 18);
                        halo.transform.rotation = Quaternion.Euler(new Vector3(353, -5, 348));
                        halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                        AddShade(1, 808, 300, 400, 450, callback[0], 7, null, null, null, (GameObject.FindWithTag("City").transform.Find("pijingzhanji/pijingzhanji")).gameObject);
                        break;
                    case 8:
                    case 10:
                    case 25:
                        UnityEngine.Object haloResource2 = ResourceManager.Instance.LoadResource("Effect/_UIEffects/Scene_CastleLight");
                        halo = GameObject.Instantiate(haloResource2) as GameObject;
                        halo.transform.parent = GameObject.FindWithTag("City").transform;
                        halo.transform.localPosition = new Vector3(-11.4f, -4, 20);
                        halo.transform.rotation = Quaternion.Euler(new Vector3(7, 293, 5));
                        halo.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                        AddShade(0, 169, 422, 450, 345, callback[0], 3, null, null, null, (GameObject.FindWithTag("City").transform.Find("zhucheng_jianzu 1/zhucheng_richanghuodong/richanghuodong")).gameObject);
                        break;
                    case 11:
                        AddShade(1, 1041, 602, 120, 120, 
                            delegate(int _attr) {
                                extraIndex.Remove(777);
                                MeiriUIHandle.CreateMeiri(bindTarget[0]);
                            }, 1, null, null, null, null, true, false);
                        break;
                    case 20:
                        AddShade(0, 168, 208, 450, 345, callback[0], 4, null, null, null, (GameObject.FindWithTag("City").transform.Find("shangcheng/shangcheng")).gameObject);
                        break;
                    case 22:
                        extraIndex.Remove(777);
                        GameObject.FindWithTag("MainCitySphere").SetLocalRotation(new Vector3(1.819306f, 354.9998f, 18.94167f));
                        AddShade(0, 274, 208, 450, 345, callback[0], 1, null, null, null, (GameObject.FindWithTag("City").transform.Find("shangcheng/shangcheng")).gameObject);
                        break;
                    // Play 26 goes to the lineup until scenario 82's fourth entry sets
                    // manaoSecondRoute; then it points at the button that opens PropListUIHandle.
                    case 26:
                        if (!manaoSecondRoute)
                        {
                            SelectLineup();
                        }
                        else
                        {
                            AddShade(1, 710, 602, 120, 120,
                            delegate(int _attr) {
                                PropListUIHandle.Create();
                            }, 1, null, null, null, null, true, false);
                        }
                        break;
                    default:
                        break;
                }
                break;
            case 27:
                // Per play: scroll position, entry index and shade x. Example: play 12 scrolls to
                // 940 and shades entry 3 at x 539; an unlisted play keeps 0, 0 and 367.
                int targetIndex = 0;
                float scrollPos = 0;
                float shadeX = 367;
                float shadeX2 = 800;
                switch (levelUpPlayId)
                {
                    case 9:
                        scrollPos = 754;
                        targetIndex = 2;
                        break;
                    case 12:
                        scrollPos = 940;
                        targetIndex = 3;
                        shadeX = 539;
                        shadeX2 = 1002;
                        break;
                    case 13:
                        scrollPos = 0;
                        targetIndex = 1;
                        break;
                    case 16:
                        scrollPos = 1310;
                        shadeX = 902;
                        targetIndex = 4;
                        break;
                    case 21:
                        scrollPos = 1310;
                        shadeX = 551;
                        targetIndex = 6;
                        break;
                    default:
                        break;
                }
                // bindTarget[5] must be the scroll panel, and bindTarget must reach targetIndex,
                // which is 6 for play 21.
                StartCoroutine(delayScroll(bindTarget[5].GetComponent<dfScrollPanel>(), scrollPos));
                AddShade(0, shadeX, 4, 363, 702, 
                    delegate(int _attr) {
                        extraIndex.Remove(777);
                        bindTarget[targetIndex].DoClick();
                    }, 4, fullScreenShadow, bindTarget[targetIndex], null, null, true, false);
                break;
            case 30:
                // The list is reset to 0 now. For play 25, delayScroll moves it to 570 0.02 s
                // later, and 777 ends as soon as the shade appears.
                bindTarget[1].GetComponent<dfScrollPanel>().SetScrollPosition(0, 0);
                if (levelUpPlayId == 10)
                {
                    CallbackFunc enMingjiangCallback = delegate(int _attr)
                    {
                        MingjiangUIHandle.CreateMingjiang(null);
                    };
                    AddShade(0, 741, 4, 363, 702, enMingjiangCallback, 4, fullScreenShadow, bindTarget[0], null, null, true, false);
                }
                else if(levelUpPlayId == 8)
                {
                    CallbackFunc baitaCallback = delegate(int _attr)
                    {
                        ResolveAltarUIHandle.Create();
                    };
                    AddShade(0, 367, 4, 363, 702, baitaCallback, 4, fullScreenShadow, bindTarget[2], null, null, true, false);
                }
                else if(levelUpPlayId == 25)
                {
                    AddShade(0, 546, 4, 363, 702, callback[0], 4, fullScreenShadow, bindTarget[4], null, null, true, false);
                    StartCoroutine(delayScroll(bindTarget[1].GetComponent<dfScrollPanel>(), 570));
                    extraIndex.Remove(777);
                }
                break;
            // Keeps callback[1] and bindTarget[0] for scenario 52's delayed shade.
            case 51:
                spiritCB = callback[1];
                spiritBT = bindTarget[0];
                AddShade(0, 107, 148, 363, 354, callback[0], 4, null, null, null, null, true, false);
                (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
                break;
            case 47:
                extraIndex.Remove(777);
                break;
            case 52:
                StartCoroutine(delaySpiritShop());
                break;
            case 53:
                AddShade(0, -500, -500, 2280, 1720, callback[0], 1, new zone(334, 174, 300, 300), null, null, null, false, false);
                AddTutorialDialog(400, 500, "spirit_shop_tutorial_tip");
                break;
            case 55:
                AddShade(0, -500, -500, 2280, 1720, callback[0], 4, new zone(388, 311, 500, 400), null, null, null, false, false);
                AddTutorialDialog(500, 500, "alter_tutorial_tip2");
                break;
            // With a null callback the click only closes the tip; ACTIVITY_11 is reported and 777
            // ends as soon as the tip appears.
            case 56:
                AddShade(0, -500, -500, 2280, 1720, null, 1, new zone(953, -13, 200, 200), null, null, null, false, false);
                AddTutorialDialog(846, 230, "spirit_shop_tutorial_tip2");
                SendActivityComplete((int)ActivityList.ACTIVITY_11);
                extraIndex.Remove(777);
                break;
            case 60:
                AddShade(0, 847, 113, 340, 572, callback[0], 1, null, null, null, null, true, false);
                break;
            case 61:
                AddShade(0, -500, -500, 2280, 1720, callback[1], 1, new zone(334, 174, 300, 300), null, null, null, false, false);
                AddTutorialDialog(400, 500, "mystic_shop_tutorial_tip");
                break;
            case 62:
                AddShade(0, -500, -500, 2280, 1720, null, 1, new zone(911, 268, 200, 150), null, null, null, false, false);
                AddTutorialDialog(873, 451, "mystic_shop_tutorial_tip3");
                extraIndex.Remove(777);
                break;
            case 63:
                AddShade(0, -500, -500, 2280, 1720, null, 1, new zone(911, 268, 200, 150), null, null, null, false, false);
                AddTutorialDialog(873, 451, "mystic_shop_tutorial_tip3");
                extraIndex.Remove(777);
                break;
            case 70:
                AddShade(0, 227, 187, 120, 120, callback[3], 1, null, null, null, null, true, false);
                break;
            case 71:
                extraIndex.Remove(777);
                AddShade(0, 586, 66, 200, 80, callback[0], 1, null, null, null, null, true, false);
                AddTutorialDialog(560, 293, "first_horse_and_book_refine_tip");
                break;
            case 80:
                AddShade(0, 227, 32, 120, 120, callback[3], 1, null, null, null, null, true, false);
                break;
            case 81:
                AddShade(0, 757, 81, 128, 64, callback[1], 1, null, null, null, null, true, false);
                break;
            case 82:
                // Entry counts 1 to 4 pick the tip, and other values do nothing. Example:
                // enterTime 2 gives step 1, a shade whose attribute 3 is passed to callback[0].
                // The fourth entry sets manaoSecondRoute and reloads MainCity.
                long enterTime = attr[0];
                if(enterTime >= 1 && enterTime <= 4)
                {
                    int entryStep = (int)((enterTime - 1) % 4);
                    switch(entryStep)
                    {
                        case 0:
                            AddShade(0, -500, -500, 2280, 1720, callback[0], 2, new zone(819, 114, 300, 300), null, null, null, true, false);
                            AddTutorialDialog(615, 143, "manao_tutorial1");
                            (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(1.03f, 0.12f, 0);
                            break;
                        case 1:
                            AddShade(0, -500, -500, 2280, 1720, callback[0], 3, new zone(723, 531, 200, 140), null, null, null, true, false);
                            AddTutorialDialog(733, 365, "manao_tutorial2");
                            (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.64f, -0.82f, 0);
                            break;
                        case 2:
                            AddShade(0, -500, -500, 2280, 1720, callback[0], 4, new zone(723, 531, 200, 140), null, null, null, true, false);
                            AddTutorialDialog(733, 365, "manao_tutorial3");
                            (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.64f, -0.82f, 0);
                            break;
                        case 3:
                            manaoSecondRoute = true;
                            SceneManager.Instance.LoadScene("MainCity");
                            break;
                        default:
                            break;
                    }
                }
                break;
            case 83:
                AddShade(0, 49, 189, 140, 80, callback[0], 1, null, null, null, null, true, false);
                // Kept for scenario 86, which needs 83 to have run first.
                manaoCallback = callback[2];
                break;
            case 84:
                AddShade(0, 234, 54, 240, 100, callback[1], 1, null, null, null, null, true, false);
                break;
            case 85:
                long formationID = attr[0];
                // Formation ids 1 to 4 map the same way, to formationStep 0 to 3.
                if(formationID >= 1 && formationID <= 4)
                {
                    int formationStep = (int)((formationID - 1) % 4);
                    switch (formationStep)
                    {
                        // Step 0 has no clip zone, so the clip follows the full-screen trigger
                        // rectangle. Steps 1 and 2 pass attributes 3 and 4 to callback[0], and
                        // step 3 points at the top-right button with callback[1].
                        case 0:
                            AddShade(0, -500, -500, 2280, 1720, callback[0], 2, null, null, null, null, false, false);
                            AddTutorialDialog(502, 309, "manao_tutorial4", 0, true);
                            break;
                        case 1:
                            AddShade(0, -500, -500, 2280, 1720, callback[0], 3, new zone(616, 595, 200, 80), null, null, null, true, false);
                            AddTutorialDialog(694, 425, "manao_tutorial5");
                            (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.35f, -0.92f, 0);
                            break;
                        case 2:
                            AddShade(0, -500, -500, 2280, 1720, callback[0], 4, new zone(908, 595, 200, 80), null, null, null, true, false);
                            AddTutorialDialog(941, 425, "manao_tutorial6");
                            (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(1.17f, -0.92f, 0);
                            break;
                        case 3:
                            AddShade(0, 1141, 14, 80, 80, callback[1], 1, null, null, null, null, true, false);
                            break;
                        default:
                            break;
                    }
                }
                break;
            case 86:
                AddShade(0, 528, 54, 240, 100, manaoCallback, 1, null, null, null, null, true, false);
                break;
            case 87:
                // Closing tip with no callback, attribute 0 and no hand; 777 ends as soon as it
                // appears.
                AddShade(0, -500, -500, 2280, 1720, null, 0, null, null, null, null, false, false);
                AddTutorialDialog(938, 304, "manao_tutorial7");
                extraIndex.Remove(777);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Spirit shop button 0.02 s later, with the callback and button from scenario 51; the hand is
    /// moved to z -1.
    /// </summary>
    private IEnumerator delaySpiritShop()
    {
        yield return new WaitForSeconds(0.02f);
        AddShade(1, 1148, 593, 130, 130, spiritCB, 4, null, spiritBT, null, null, true, false);
        (shadePanel.gameObject.transform.Find("Tutorial_Trigger/UI_hand(Clone)")).localPosition = new Vector3(0.14f, -0.16f, -1);
    }
}
