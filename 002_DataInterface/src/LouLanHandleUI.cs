/*
 * Drives the LouLan activity panel: it asks the server for activity data, builds the view once,
 * and refreshes labels, enemy buttons and background from a LouLanData filled from each reply. The
 * public Create checks the player level and sends the info request. RequestReceiver handles each
 * reply type and unregisters its handler after one answer. Info replies go to the private Create,
 * which adds this component to the panel and keeps it in a static weak reference read through
 * Instance. Clicking the arrow runs a coroutine that zooms and fades the top background and then
 * shows the enemies, and an eMIPhpLouLanEnemy request starts a two-step exchange: the fight is
 * computed locally, its outcome is sent back, and the server's award reply is played as a fight
 * followed by a result screen.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// Only one instance is reached through Instance at a time; static fields carry the chosen enemy
/// and the fight result across the network and fight callbacks, so they outlive any one panel.
/// </summary>
public class LouLanUIHandle : MonoBehaviour {

    /// <summary>
    /// Each clickable control stores one of these values in its Tag, so a single handler can
    /// dispatch every click; Enemy1 to Enemy3 must stay consecutive because their index is computed
    /// by subtraction from Enemy1.
    /// </summary>
    private enum eCtlTags
    {
        Close,
        TopList,
        Tip,
        Refresh,
        BuyChance,
        ShowPrize,
        MarchArrow,
        Enemy1,
        Enemy2,
        Enemy3,
        ChangePrize,
    }

    private dfControl _pnlInfo;
    private dfControl _pnlStreak;
    private dfControl _pnlButtom;

    private dfControl _btnEnemy1;
    private dfControl _btnEnemy2;
    private dfControl _btnEnemy3;
    private dfControl _btnTopList;
    private dfControl _btnMarchArrow;
    private dfControl _lblMarchTip;

    private dfButton _btnRefresh; //刷新按钮；
    private dfLabel _lblChance; //挑战次数；
    private dfLabel _lblScore; //积分；
    private dfLabel _lblRank; //排名；
    private dfLabel _lblExtraScore; //额外获得积分；
    private dfLabel _lblNoEnemy; //无对手label
    private dfSprite _sprChangePrize;
    private dfSprite _sprStreakNum1; //连击个位；
    private dfSprite _sprStreakNum2; //连击十位；

    //fogSetting 用于rendersettings；
    private dfTextureSprite _tprBkg1; //bkg1的sprite；
    private dfTextureSprite _tprBkg2; //bkg2的sprite；
    private Material _mtrBkgTop; //上层 enemy背景 对应 material；
    private Material _mtrBkgBottom; //下层 无enemy背景 对应 material；

    /// <summary>
    /// Public and filled by LouLanData.Parse on each full info reply; the buy and change-prize
    /// replies only patch single fields of it.
    /// </summary>
    public LouLanData _louLanData = new LouLanData();

    private dfTweenGroup _twgBkg1;

    private GameObject _viewGo;
    private GameObject _bkgGo1;
    private GameObject _bkgGo2;
    private GameObject _bkgGoTop;

    /// <summary>
    /// Hero objects for the current enemy list; CreateHero destroys and rebuilds them so repeated
    /// ShowEnemy calls do not stack copies.
    /// </summary>
    private List<GameObject> _heroGos = new List<GameObject>();
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    //useful data
    private int _challengeEnemyIndex;
    /// <summary>
    /// Set the first time the arrow is clicked so the march coroutine runs at most once per panel;
    /// UpdateUI also uses it to go straight to the enemy view on later refreshes.
    /// </summary>
    private bool _hasHeroFlag = false;

    //fightMsg 用来处理战报；
    private Dictionary<string, object> _fightData = null; //fightid；

    /// <summary>
    /// With the 1 second duration and 30 frames per second, PlayMarchEffect splits the zoom into
    /// about 30 steps of about 0.033 seconds each.
    /// </summary>
    private double _marchLastTime = 1f; //march过程的持续时间；
    private double _marchFrameRate = 30f; //march的prefab帧速
    private double _bkgTargetScaleTimes = 2f; //背景图target缩放倍数；
    private double _bkgShowEnemyOpacity = 0.2; //背景上下图切换的透明度临界值；

    /// <summary>
    /// Static cache keyed like _BkgResources; every Awake reloads all entries and overwrites
    /// earlier ones.
    /// </summary>
    private static Dictionary<int, Texture> _bkgTextures = new Dictionary<int, Texture>();
    //背景图资源，按index取用；
    private static readonly Dictionary<int, string> _BkgResources = new Dictionary<int, string>
    {
        { 1, "Bkg/View/loulan1"},
        { 2, "Bkg/View/loulan2"},
        { 3, "Bkg/View/loulan3"},
    };

    //挑战次数购买价格
    private static readonly int[] _LouLanChanceCost = { 0, 10, 20, 40, 80, 160 };

    //雾气相关
    //background ui
    private bool _fog = false;
    private Color _fogColor;
    private FogMode _fogMode;
    private float _fogDensity;//Exponential,ExponentialSquared
    private float _fogStartDistance;//Linear
    private float _fogEndDistance;//Linear

    //thisScene 用
    private static bool _mainRenderSettingsFlag = false; //主界面fog状态应急变量，防止返回主界面后主界面显示works
    //mainScene 用
    private static bool _mainFog;
    private static Color _mainFogColor;
    private static FogMode _mainFogMode;
    private static float _mainFogDensity;
    private static float _mainFogStartDistance;
    private static float _mainFogEndDistance;

    //march使用的数据
    private double _bkgTargetOpacity; //背景图版原始图的透明度临界值；
    /// <summary>
    /// Set when the enemy request is sent and read later to fill the name, level and power fields
    /// of the fight-result message.
    /// </summary>
    private static LouLanEnemyInfo _challengeEnemy = null; //挑战的对手
    //用于战报
    private static Dictionary<string, object> _fightResultMsg = null; //战报数据
    //get and set
    private static WeakReference _wrInstance;
    /// <summary>
    /// Read through the weak reference, so the panel object is not kept alive by this static; the
    /// private Create checks it against null to decide whether the view must be built.
    /// </summary>
    public static LouLanUIHandle Instance
    { get { return _wrInstance.ToOrigin(null as LouLanUIHandle); } }

    #region flash
    /// <summary>
    /// Binds every clickable control by its path under this object, tags it with its enum value and
    /// hooks the shared click handler; the dictionary is kept so OnDestroy can unhook the same
    /// controls.
    /// </summary>
    private void Awake()
    {
        var ctlTagDict = new Dictionary<eCtlTags, string>
        {
            { eCtlTags.Close, "Close" },
            { eCtlTags.TopList, "ListBtn" },
            { eCtlTags.Tip, "DesBtn" },
            { eCtlTags.Refresh, "Info/RefreshBtn" },
            { eCtlTags.BuyChance, "Info/AddBtn" },
            { eCtlTags.ShowPrize, "ShowPrize" },
            { eCtlTags.MarchArrow, "Arrow" },
            { eCtlTags.Enemy1, "Touch2" },
            { eCtlTags.Enemy2, "Touch1" },
            { eCtlTags.Enemy3, "Touch3" },
            { eCtlTags.ChangePrize, "ChangePrize/RewardIcon" }
        };
        GameObject me = gameObject;
        // A path that is not found makes FindCtl's result unusable here, so the paths must match
        // the prefab layout.
        foreach (var tagPath in ctlTagDict)
        {
            Debug.Log(tagPath.Value);
            var ctl = me.FindCtl(tagPath.Value);
            // The enum is boxed into Tag and cast back in CtlClickHandler, which relies on every
            // hooked control carrying an eCtlTags value.
            ctl.Tag = (object)tagPath.Key;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(tagPath.Key, ctl);
        }
        _btnRefresh = _clickCtls[eCtlTags.Refresh] as dfButton;
        _btnTopList = _clickCtls[eCtlTags.TopList];

        _btnMarchArrow = _clickCtls[eCtlTags.MarchArrow];

        _btnEnemy1 = _clickCtls[eCtlTags.Enemy1];
        _btnEnemy2 = _clickCtls[eCtlTags.Enemy2];
        _btnEnemy3 = _clickCtls[eCtlTags.Enemy3];

        _sprChangePrize = _clickCtls[eCtlTags.ChangePrize] as dfSprite;
        // The prize icon starts empty until UpdateUI sets it from the parsed prize data.
        _sprChangePrize.SetSpriteNone();

        _pnlInfo = me.FindCtl("Info");
        _pnlStreak = me.FindCtl("LianJi");
        _pnlButtom = me.FindCtl("Buttom");
        _lblChance = me.FindCtl("Info/Times") as dfLabel;
        _lblScore = me.FindCtl("Info/Point") as dfLabel;
        _lblRank = me.FindCtl("Info/PaiMing") as dfLabel;
        _lblExtraScore = me.FindCtl("Buttom/ExternPoint") as dfLabel;
        _lblNoEnemy = me.FindCtl("NoEnemy") as dfLabel;
        _sprStreakNum1 = me.FindCtl("LianJi/Num1") as dfSprite;
        _sprStreakNum2 = me.FindCtl("LianJi/Num2") as dfSprite;

        // Loads every background texture up front so ShowEnemy can swap the bottom material's
        // texture without a load during the march.
        foreach (var texturePaths in _BkgResources)
        {
            _bkgTextures[texturePaths.Key] = LoadTexture(texturePaths.Value);
        }
    }

    /// <summary>
    /// Must run after Awake, because it uses the texture cache; it gives both background materials
    /// texture 1 and hides the two background sprites until a later step shows them.
    /// </summary>
    private void Init(GameObject viewGo, GameObject bkgGo1, GameObject bkgGo2)
    {
        _viewGo = viewGo;
        _bkgGo1 = bkgGo1;
        _bkgGo2 = bkgGo2;
        _tprBkg1 = _bkgGo1.GetdfControl() as dfTextureSprite;
        _tprBkg2 = _bkgGo2.GetdfControl() as dfTextureSprite;
        _tprBkg1.SetVisible(false);
        _tprBkg2.SetVisible(false);
        string texturePath = _BkgResources[1];
        GameObject bkgTop = _viewGo.FindGo("BkgTop");
        GameObject bkgBottom = _viewGo.FindGo("BkgBottom");
        // renderer.material gives a per-object material, so later color and texture changes affect
        // only these two quads.
        _mtrBkgTop = bkgTop.renderer.material;
        _mtrBkgBottom = bkgBottom.renderer.material;
        _mtrBkgTop.SetTexture("_MainTex", _bkgTextures[1]);
        _mtrBkgBottom.SetTexture("_MainTex", _bkgTextures[1]);
        _bkgGoTop = bkgTop;
    }

    /// <summary>
    /// 加载图片；
    /// </summary>
    public static Texture LoadTexture(string resName)
    {
        // Returns null when the loaded resource is not a Texture, because of the as cast.
        var tex = ResourceLoader.Instance.GetResourceInRuntime(resName);
        return tex as Texture;
    }

    #endregion

    #region fog设置
    private void SetRenderSettings()
    {
    }

    private void SaveRenderSettings()
    {
    }

    private void RevertRenderSettings()
    {
    }

    private static void SaveMainRenderSettings()
    {
    }

    private static void RevertMainRenderSettings()
    {
    }

    /// <summary>
    /// 按连击数取雾气设置，超出配置时取最后一项;
    /// </summary>
    /// <returns></returns>
    private KeyValuePair<Color, Vector2> GetFogSettings()
    {
        int index = this._louLanData.Streak;
        if (index + 1 > _FogSettings.Count)
            index = _FogSettings.Count - 1;
        return _FogSettings[index];
    }

    /// <summary>
    /// Each entry pairs a fog color with a two-value vector, one entry per streak level from 0
    /// upward.
    /// </summary>
    private static readonly List<KeyValuePair<Color, Vector2>> _FogSettings = new List<KeyValuePair<Color, Vector2>>
    {
        new KeyValuePair<Color, Vector2>(new Color(134f/255f, 153f/255f, 212f/255f, 1), new Vector2(10, 60)),
        new KeyValuePair<Color, Vector2>(new Color(134f/255f, 153f/255f, 212f/255f, 1), new Vector2(10, 80)),
        new KeyValuePair<Color, Vector2>(new Color(134f/255f, 153f/255f, 212f/255f, 1), new Vector2(20, 80)),
        new KeyValuePair<Color, Vector2>(new Color(134f/255f, 153f/255f, 212f/255f, 1), new Vector2(200, 150)),
        new KeyValuePair<Color, Vector2>(new Color(0f, 0f, 0f, 1), new Vector2(20, 150)),
        new KeyValuePair<Color, Vector2>(new Color(0f, 0f, 0f, 1), new Vector2(10, 70)),
    };
    #endregion

    #region UpdateUI

    /// <summary>
    /// Works in three modes: a buy reply only updates the chance counts, a change-prize reply only
    /// updates the prize icon, and any other reply reparses all data and redraws the panel; a null
    /// message, as passed by Create on the fight-scene path, changes nothing.
    /// </summary>
    private void UpdateUI(Dictionary<string, object> msg, bool isBuyChance = false, bool isChangePrize = false)
    {
        if (msg == null)
            return;

        if (isBuyChance)
        {
            _louLanData.BoughtCount = msg["new_bought_count"].ToInt();
            _louLanData.FightChance = msg["new_fight_chance"].ToInt();
            _lblChance.SetText(string.Format("{0}/{1}", _louLanData.FightChance, _louLanData.MaxFightChance));
            CommonUtil.DisplayHint("loulan_buy_time_succ");
            return;
        }

        if (isChangePrize)
        {
            _louLanData.PrizeIndex = msg["prize_index"].ToInt();
            CommonUtil.SetIcon(_sprChangePrize, 4, _louLanData.PrizeCortege);
            return;
        }

        //非购买
        _louLanData.Parse(msg);
        CommonUtil.SetIcon(_sprChangePrize, 4, _louLanData.PrizeCortege);
        // The enemy buttons are hidden before every full redraw and only shown again by ShowEnemy,
        // so stale enemies from an earlier reply stay hidden until the march or a direct ShowEnemy
        // call.
        _btnEnemy1.SetVisible(false);
        _btnEnemy2.SetVisible(false);
        _btnEnemy3.SetVisible(false);
        _btnRefresh.SetVisible(false); //无论如何都不出现
        _pnlButtom.SetVisible(_louLanData.IsOpen);
        _pnlInfo.SetVisible(_louLanData.IsOpen);
        _pnlStreak.SetVisible(_louLanData.IsOpen);
        _btnMarchArrow.SetVisible(_louLanData.IsOpen);
        if (_louLanData.IsOpen)
        {
            _btnRefresh.SetText(string.Format(StrDict.GetStr("loulan_refresh"), _louLanData.RefreshChance, _louLanData.MaxRefreshChance));
            _btnRefresh.SetGray(_louLanData.RefreshChance <= 0);
            _lblChance.SetText(string.Format("{0}/{1}", _louLanData.FightChance, _louLanData.MaxFightChance));
            _lblScore.SetText(_louLanData.Score);
            _lblRank.SetText(_louLanData.Rank);
            // Splits the streak into two digit sprites: a streak of 27 gives "2" for Num1 and "7"
            // for Num2.
            int offset = 10;
            _sprStreakNum1.SetSpriteName((_louLanData.Streak / offset).ToString());
            _sprStreakNum2.SetSpriteName((_louLanData.Streak % offset).ToString());
            _lblExtraScore.SetText(string.Format(StrDict.GetStr("loulan_point"), _louLanData.StreakScore));
            //背景默认出现情况;

            if (InFightScene || this._hasHeroFlag == true)
                ShowEnemy(false);
        }
        else
        {
            // With the activity closed, the leaderboard view can still be shown; ShowTop selects
            // it, and otherwise only the no-enemy label is set.
            if (_louLanData.ShowTop)
            {
                ShowEnemy(true);
            }
            else
            {
                _lblNoEnemy.SetText("loulan_tip2");
            }
        }
    }
    #endregion

    #region click handler
    /// <summary>
    /// Single click entry for all tagged controls; each case either opens a sub-view, shows a hint,
    /// or sends a request through SendMsg.
    /// </summary>
    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Close: //关闭主界面
                Clear();
                break;
            case eCtlTags.TopList: //所有排名奖励展示
                // A closed activity still opens the prize list when ShowTop is set, but only if
                // the top list has entries.
                if (_louLanData.TopList.Count == 0 || (!_louLanData.IsOpen && !_louLanData.ShowTop))
                {
                    CommonUtil.DisplayHint("loulan_tip7");
                    break;//先判断TopList不为空，不然前端次判断不准确；
                }
                LouLanPrizeUIHandle.Create(this.gameObject, _louLanData.TopList, _louLanData.Score, _louLanData.Rank);
                break;
            case eCtlTags.Tip:
                ActivityRuleUIHandle.Create(this.gameObject, "loulan_desc_title", "loulan_desc_content");
                break;
            case eCtlTags.Refresh:
                // The refresh button's gray state is set from the remaining refresh count in
                // UpdateUI, so a gray button means no refreshes are left and no request is sent.
                if (_btnRefresh.GetGray())
                {
                    CommonUtil.DisplayHint("loulan_refresh_tip");
                    return;
                }
                SendMsg(eMsgEventID.eMIPhpLouLanRefresh);
                break;
            case eCtlTags.BuyChance:
                ShowBuyTip();
                break;
            case eCtlTags.ShowPrize:
                LouLanPrizeUIHandle.Create(this.gameObject);
                break;
            case eCtlTags.MarchArrow: //arrow点击
                if (!this._hasHeroFlag)
                {
                    this._hasHeroFlag = true;
                    StartCoroutine(PlayMarchEffect());
                }
                break;
            case eCtlTags.Enemy1: //enemy点击
            case eCtlTags.Enemy2:
            case eCtlTags.Enemy3:
                // Relies on the enum order, for example Enemy3 minus Enemy1 gives index 2 into the
                // enemy list.
                _challengeEnemyIndex = (int)tag - (int)eCtlTags.Enemy1;
                LouLanEnemyUIHandle.Create(this.gameObject, _louLanData, _challengeEnemyIndex);
                break;
            case eCtlTags.ChangePrize:
                // Players below the data's minimum level only get a hint with that level filled
                // in; others open the prize-change view with the current index and choices.
                if (GameData.PlayerLevel < _louLanData.MinLevel)
                    CommonUtil.DisplayHint(string.Format(StrDict.GetStr("change_prize_tip"), _louLanData.MinLevel));
                else
                    LouLanPrizeChangeUIHandle.Create(gameObject, _louLanData.PrizeIndex, _louLanData.PrizeCortegeDict);
                break;
        }
    }
    #endregion

    /// <summary>
    /// Clearing the weak reference makes Instance null, so the next info reply builds a fresh view;
    /// all five request types are unregistered so no reply reaches this handler after destruction.
    /// </summary>
    void OnDestroy()
    {
        _wrInstance = null;

        FightPower.SetInPVP(false);
        RevertRenderSettings();

        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanInfo, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanBuyChance, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanSetPrize, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanRefresh, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanEnemy, RequestReceiver);

        foreach (var clickCtl in _clickCtls.Values)
        {
            clickCtl.Click -= CtlClickHandler;
        }
    }

    #region clear
    /// <summary>
    /// Any scene other than the main scene counts as a fight scene, which changes how the panel is
    /// closed and how it is created.
    /// </summary>
    private static bool InFightScene { get { return Application.loadedLevelName != GameSceneDef.mainScene; } }

    /// <summary>
    /// From a fight scene the panel leaves through the loading scene with the main scene as its
    /// target; in the main scene it only destroys the view.
    /// </summary>
    private void Clear()
    {
        if (InFightScene)
        {
            Globe.loadName = GameSceneDef.mainScene;
            Application.LoadLevel(GameSceneDef.Loading);
        }
        else
            ViewController.DestroyView();
    }
    #endregion

    #region 购买挑战次数的回调

    /// <summary>
    /// Runs as the confirm action of the buy dialog; it checks the price of the next purchase
    /// against the player's gold before sending: with BoughtCount 2 the order is 3 and the price is
    /// 40.
    /// </summary>
    private void BuyChance()
    {
        int buyOrder = (_louLanData.BoughtCount + 1);
        int chanceCost = _LouLanChanceCost[buyOrder];
        if (chanceCost > GameData.roleProperty.GoldCoin)
        {
            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            return;
        }
        SendMsg(eMsgEventID.eMIPhpLouLanBuyChance, buyOrder);
    }

    #endregion

    #region 显示购买挑战次数的弹窗
    private void ShowBuyTip()
    {
        int boughtCount = _louLanData.BoughtCount;
        // Five purchases is the cap, which also keeps BoughtCount + 1 within the six-entry price
        // table.
        if (boughtCount >= 5)
        {
            //已达购买上限；
            CommonUtil.DisplayHint("loulan_tip4");
            return;
        }

        int buyCost = _LouLanChanceCost[boughtCount + 1];
        // Remaining purchases after the cap check: with 2 bought, 3 are left, and the next costs
        // 40.
        int restCount = 5 - boughtCount;

        string tipStr1 = "loulan_buy1";
        string tipStr2 = string.Format(StrDict.GetStr("loulan_buy2"), restCount);
        MessageBoxUIHandle.ShowCostTip(tipStr1, "tip_title", buyCost, string.Empty, tipStr2);
        // Assigned after the dialog is shown so the OK button runs BuyChance for this panel.
        MessageBoxUIHandle.ClickOK = BuyChance;
    }
    #endregion

    #region march
    /// <summary>
    /// Creates one hero object per enemy in the current data, under the view container passed to
    /// Init.
    /// </summary>
    private void CreateHero()
    {
        foreach (var go in _heroGos)
        {
            go.Destroy(false);
        }
        _heroGos.Clear();
        var enemyInfos = _louLanData.EnemyList;
        for (int i = 0; i < enemyInfos.Count; i++)
        {
            var heroGO = LouLanHeroUIHandle.Create(_viewGo, enemyInfos[i]);
            _heroGos.Add(heroGO);
        }
    }

    /// <summary>
    /// Runs one step per frame interval: each step adds an equal share of the change in opacity and
    /// scale to the top background, so over about 30 steps its scale doubles while it fades toward
    /// _bkgTargetOpacity.
    /// </summary>
    private IEnumerator PlayMarchEffect()
    {
        double curOpacity = _mtrBkgTop.color.a; //原始的
        var curScale = _bkgGoTop.GetLocalScale(); //原始的

        var targetScale = curScale * (float)_bkgTargetScaleTimes; //需移动至的目标的

        var marchDeltaTime = 1f / _marchFrameRate;
        // Ceiling keeps at least one step and covers the whole duration: 1 second at 1/30 second
        // per step gives about 30 steps.
        var stepCount = (int)Math.Ceiling(_marchLastTime / marchDeltaTime);

        var opacityDelta = (_bkgTargetOpacity - curOpacity) / stepCount;
        var scaleDelta = (targetScale - curScale) / stepCount;

        var color = _mtrBkgTop.color;
        for (int i = 0; i < stepCount; i++)
        {
            curOpacity += opacityDelta;
            curScale += scaleDelta;
            color.a = (float)curOpacity;
            _mtrBkgTop.SetColor("_Color", color);
            _bkgGoTop.SetLocalScale(curScale);
            // Stops early once the fade passes the 0.2 threshold instead of waiting out the
            // remaining steps.
            if (curOpacity <= _bkgShowEnemyOpacity)
            {
                break;
            }
            yield return new WaitForSeconds((float)marchDeltaTime);
        }
        //目标值
        color.a = (float)_bkgTargetOpacity;
        _mtrBkgTop.SetColor("_Color", color);
        _bkgGoTop.SetLocalScale(targetScale);
        //目标值完毕，开始显示人物
        ShowEnemy();
    }

    /// <summary>
    /// Places both background sprites at the same position, then in the normal enemy view swaps the
    /// bottom texture to the data's background index, which must be a key of _BkgResources; in the
    /// leaderboard view (showTop true) the refresh button stays hidden and the background is left
    /// as is.
    /// </summary>
    private void ShowEnemy(bool showTop = false)
    {
        this._tprBkg1.SetGoPostion(0, 0, 1);
        this._tprBkg2.SetGoPostion(0, 0, 1);
        _btnRefresh.SetVisible(!showTop);
        if (!showTop)
        {
            int index = _louLanData.Background;
            var texturePath = _BkgResources[index];
            this._mtrBkgBottom.SetTexture("_MainTex", _bkgTextures[_louLanData.Background]); //设置背景图
            SetRenderSettings();//设置fog状态 enemy镜头内执行
        }

        _btnMarchArrow.SetVisible(false);
        // The enemy buttons only become clickable while the activity is open, so the leaderboard
        // view shows the heroes without challenge buttons.
        _btnEnemy1.SetVisible(_louLanData.IsOpen);
        _btnEnemy2.SetVisible(_louLanData.IsOpen);
        _btnEnemy3.SetVisible(_louLanData.IsOpen);

        CreateHero();
    }

    /// <summary>
    /// 这个应该是查看enemy队伍阵型信息的
    /// </summary>
    /// <param name="tag"></param>
    private void ShowEnemyDetail(eCtlTags tag)
    {
        var info = _louLanData.EnemyList[(int)tag - (int)eCtlTags.Enemy1];
    }
    #endregion

    #region msg handler
    private static void OnLouLanActivate()
    {
        Print.E("OnLouLanActivate");
    }

    /// <summary>
    /// Builds the view only when no instance exists: it creates the container and view, adds this
    /// component to the panel, runs Init, marks the PVP state and runs the render-settings save and
    /// restore steps in that order, then redraws with the message on every call.
    /// </summary>
    private static void Create(Dictionary<string, object> msg)
    {
        if (LouLanUIHandle.Instance == null)
        {
            var containerGo = ViewController.CreateView("UIPanel/LouLan/loulan_view");
            var viewGo = "UIPanel/LouLan/LouLanView".Create();
            containerGo.AddChild(viewGo);
            var panelGo = viewGo.FindGo("LouLanPanel");
            var bkgGo1 = viewGo.FindGo("BK");
            var bkgGo2 = viewGo.FindGo("BK2");
            MainFrameUIHandle.Create(panelGo, 2);
            // The component is only held weakly here, so the panel in the scene is its real owner.
            _wrInstance = new WeakReference(panelGo.AddComponent<LouLanUIHandle>());
            LouLanUIHandle.Instance.Init(containerGo, bkgGo1, bkgGo2);
            FightPower.SetInPVP(true);

            Instance.SaveRenderSettings();//rendersettings中自己应有的先save
            if (!InFightScene)//this状态从mainScene中进来的
            {
                SaveMainRenderSettings();//main中应有的save
            }
            RevertMainRenderSettings();
        }
        LouLanUIHandle.Instance.UpdateUI(msg);
        // In a fight scene fog is turned off after every redraw.
        if (InFightScene)
            RenderSettings.fog = false;
    }

    /// <summary>
    /// Shared handler for all LouLan replies; any error code stops the wait indicator and ignores
    /// the body, and each success case unregisters its own request type, so every registration
    /// answers at most one reply.
    /// </summary>
    private static void RequestReceiver(Dictionary<string, object> msg)
    {
        Print.P("LouLan RequestReceiver", msg);

        var request = (eMsgRequestType)msg["request_type"].ToInt();
        var response = (eMsgResponseType)msg["response_type"].ToInt();

        if (response != eMsgResponseType.eMRE_NoErr)
        {
            WaitUIHandle.Stop();
            return;
        }

        switch (request)
        {
            case eMsgRequestType.eMRtLouLanInfo:
                WaitUIHandle.Stop();
                MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanInfo, RequestReceiver);
                Create(msg);
                break;

            // Refresh registers both the info and the refresh handlers; this case only unregisters
            // itself, and the info reply that follows redraws the panel through Create.
            case eMsgRequestType.eMRtLouLanRefresh:
                MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanRefresh, RequestReceiver);
                break;

            case eMsgRequestType.eMRtLouLanBuyChance:
                WaitUIHandle.Stop();
                MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanBuyChance, RequestReceiver);
                Instance.UpdateUI(msg, true);
                break;

            case eMsgRequestType.eMRtLouLanSetPrize:
                WaitUIHandle.Stop();
                MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanSetPrize, RequestReceiver);
                Instance.UpdateUI(msg, false, true);
                CommonUtil.DisplayHint("change_prize_success");
                break;
            // The enemy reply comes in two phases: the first has "fight_data", is scored locally
            // and answered with a second info request, and the second has the awards and is played
            // back as a fight.
            case eMsgRequestType.eMRtLouLanEnemy:
                //点击敌人，触发战斗。
                MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRtLouLanEnemy, RequestReceiver);
                if (msg.ContainsKey("fight_data"))
                {
                    Instance._fightData = msg["fight_data"].ToMsg();
                    var forFightEndMsgTempDic = Instance._fightData;
                    var fightID = forFightEndMsgTempDic["fight_id"].ToLong();//通讯数据传输；
                    var result = FightHandle.CalculateFightResult(forFightEndMsgTempDic, string.Empty);//计算胜负；
                    var isWin = result == FightResult.Win;
                    // The outcome is coded 1 for a win and 2 for anything else; the non-zero value
                    // makes SendMsg take its second-phase branch.
                    var challengeResult = isWin ? 1 : 2;
                    SendMsg(eMsgEventID.eMIPhpLouLanInfo, preChallenge: challengeResult);
                }
                else
                {
                    //跳转至战报界面
                    WaitUIHandle.Stop();
                    // Adds the fields the fight-end screen reads, taken from the enemy saved by
                    // SendMsg and from the award fields of this reply; it needs _challengeEnemy
                    // and _fightData from the first phase.
                    msg.Add("guest_name", _challengeEnemy.Name);
                    msg.Add("guest_level", _challengeEnemy.Level.ToString());
                    msg.Add("guest_total_fight", _challengeEnemy.Power.ToString());
                    msg.Add("Silver", msg["award_silver"]);
                    msg.Add("Score", msg["award_score"]);
                    msg.Add("Exp", "0");
                    msg.Add("FightType", 7.ToString());
                    msg.Add("is_win", msg["host_win"]);
                    _fightResultMsg = msg; //挑出所需字段放于战报界面
                    // The callback must be set before GetFightData starts the fight so the result
                    // screen opens when it ends.
                    FightHandle.endCallback = FightEndCallBack;
                    var value = Instance._fightData;
                    value.Add("is_attacking", true.ToString());
                    FightHandle.GetFightData(value); //播放战斗动画
                }
                break;
        }
    }
    #endregion

    #region 回调 战斗
    /// <summary>
    /// 默认战斗数据中己方队伍为攻击方
    /// </summary>
    private static void FightEndCallBack(int result, int fightID, int totalDamage, string skillSeries, FightController controller)
    {
        FightHandle.endCallback = null;
        FightEndUIHandle.Create(_fightResultMsg, 0);
        _fightResultMsg = null;
    }
    #endregion

    #region send msg接口 net接口
    /// <summary>
    /// Builds the request body for each event and registers the reply handler before sending, so
    /// the reply cannot arrive unhandled; events not listed leave msg null and nothing is sent.
    /// </summary>
    public static void SendMsg(eMsgEventID eventId, int buyOrder = 0, LouLanEnemyInfo enemyInfo = null, int preChallenge = 0, int prizeIndex = 0)
    {
        Dictionary<string, object> msg = null; 
        switch (eventId)
        {
            case eMsgEventID.eMIPhpLouLanInfo:
                {
                    // preChallenge 0 is the plain info request; 1 or 2 is the answer to a locally
                    // computed fight and registers the enemy handler for the server's reply.
                    if (preChallenge == 0)//第一次发送
                    {
                        MsgHandler.RegistRequestFun(eMsgRequestType.eMRtLouLanInfo, RequestReceiver);
                        msg = new Dictionary<string, object>
                    {
                        { "flag", preChallenge },
                        {"fight_id", "0"},
                        {"check_str", "0"}
                    };
                    }
                    else//第二次发送
                    {
                        MsgHandler.RegistRequestFun(eMsgRequestType.eMRtLouLanEnemy, RequestReceiver);
                        msg = new Dictionary<string, object>
                    {
                        { "flag", preChallenge },
                        { "fight_id", (Instance._fightData["fight_id"]) },//沿用计算时的fightid
                        { "check_str", CommonUtil.GetFightResultMsgKey(Instance._fightData, new StringBuilder(preChallenge.ToString())) }
                    };
                    }
                    break;
                }
            case eMsgEventID.eMIPhpLouLanRefresh:
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.eMRtLouLanInfo, RequestReceiver);
                    MsgHandler.RegistRequestFun(eMsgRequestType.eMRtLouLanRefresh, RequestReceiver);
                    msg = new Dictionary<string, object>
                {
                    { "flag", 1 }
                };

                    break;
                }
            case eMsgEventID.eMIPhpLouLanBuyChance:
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.eMRtLouLanBuyChance, RequestReceiver);
                    msg = new Dictionary<string, object>
                {
                    { "buy_order",buyOrder }
                };
                    break;
                }
            case eMsgEventID.eMIPhpLouLanSetPrise:
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.eMRtLouLanSetPrize, RequestReceiver);
                    msg = new Dictionary<string, object>
                {
                    { "prize_index", prizeIndex }
                };
                    break;
                }
            case eMsgEventID.eMIPhpLouLanEnemy: //挑战对手
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.eMRtLouLanEnemy, RequestReceiver);
                    // enemyInfo must be non-null here; it is also kept in _challengeEnemy for
                    // building the fight result later.
                    msg = new Dictionary<string, object>
                {
                    { "enemy_order",enemyInfo.Order },//挑战的对手排名
                    {"enemy_id",enemyInfo.Id },//挑战的对手id；
                    {"enemy_type",enemyInfo.Type }//挑战对手类型，pc还是npc；
                };
                    _challengeEnemy = enemyInfo;
                    break;
                }
            default:
                break;
        }

        if (msg != null)
        {
            // Shows a waiting indicator with a timeout of 20 before the send; the handlers stop it
            // when a reply arrives.
            WaitUIHandle.Start(20, "wait_server_tip_default");
            Network.SendCommonMsg(eventId, msg);
        }
    }

    /// <summary>
    /// Public entry point: players below level 35 only get a hint; in a fight scene the view is
    /// built first with no data, and in every allowed case the info request is sent.
    /// </summary>
    public static void Create()
    {
        if (GameData.PlayerLevel < int.Parse("35"))
        {
            CommonUtil.DisplayHint("not_enough_role_level");
            return;
        }
        if(InFightScene)
            Create(null); 
        SendMsg(eMsgEventID.eMIPhpLouLanInfo);
    }
    #endregion
}
/// <summary>
/// Holds one leaderboard row read from a message dictionary; a missing key throws
/// KeyNotFoundException from the dictionary indexer.
/// </summary>
public class LouLanTopInfo
{
    public long Id;
    public string Name;
    public int ShowType;
    public int Level;
    public int Rank;
    public int Score;

    public LouLanTopInfo(Dictionary<string, object> info)
    {
        Id = info["id"].ToLong();
        Name = info["name"].ToString();
        ShowType = info["show_type"].ToInt();
        Level = info["level"].ToInt();
        Rank = info["rank"].ToInt();
        Score = info["score"].ToInt();
    }
}
