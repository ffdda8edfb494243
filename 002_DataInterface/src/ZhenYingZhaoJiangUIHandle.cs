/*
 * Drives a recruiting event panel from request to refresh. The public static Create stores weak
 * references to two root objects and sends a show request. When the server replies,
 * RequestReceiver builds the panel prefab, attaches this component and hands the reply to
 * UpdateUI. UpdateUI parses config, prize tiers, preview data and player state, redraws labels and
 * restarts a one-second countdown. Button clicks go through CtlClickHandler to SendMsg, which
 * shows the wait indicator and sends a network message. Recruit and take-prize replies come back
 * to RequestReceiver, which refreshes the live Instance and the prize detail panel if it is open.
 */
using UnityEngine;
using System.Collections.Generic;
using ZhenYingZhaoJiangPrizeUI = ZhenYingZhaoJiangPrizeUIHandle;

public class ZhenYingZhaoJiangUIHandle : MonoBehaviour
{
    public int _score;
    /// <summary>
    /// Points still needed for the tier after the highest recorded order: grade score minus _score,
    /// or 0 when no such tier exists in _scoreGrade.
    /// </summary>
    public int _diffScore;
    /// <summary>
    /// Prize order mapped to the score needed for that tier; rebuilt whenever a reply carries a
    /// "prize" section.
    /// </summary>
    public Dictionary<int, int> _scoreGrade = new Dictionary<int, int>();
    /// <summary>
    /// Prize order mapped to the first prize of that tier, filled alongside _scoreGrade.
    /// </summary>
    public Dictionary<int, PrizeTable> _prizeList = new Dictionary<int, PrizeTable>();
    /// <summary>
    /// True only when _diffScore is exactly zero; it hides the difference label.
    /// </summary>
    public bool _canTakeAll;
    /// <summary>
    /// Filled once by Init; OnDestroy walks it to detach the click handler.
    /// </summary>
    readonly Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();
    /// <summary>
    /// Number of picks in a rush recruit before the free-pick adjustment made in CtlClickHandler.
    /// </summary>
    private const int _rushTimes = 10;

    /// <summary>
    /// Each value is stored in its control's Tag so one shared click handler can tell the buttons
    /// apart.
    /// </summary>
    private enum eCtlTags
    {
        Preview,
        Tip,
        Recruit,
        FreeRecruit,
        RushRecruit,
        Prize,
        Take,
        Detail,
    }

    /// <summary>
    /// Set on the first Init call, so lookups and Click subscriptions run once although UpdateUI
    /// calls Init on every reply.
    /// </summary>
    private bool _ctlInited;
    private dfLabel _lblLeftTime,_lblGold,_lblCost,_lblRushDiscount,_lblChanceDesc,_lblLeftChance,_lblMaxChance,_lblFreeTime;
    private dfLabel _lblScore,_lblPrizeDesc,_lblDiffScore,_lblPrizeName,_lblPrizeCount;
    private dfSprite _sprDynasty,_sprFirstPay,_sprPrize,_sprPrizeStamp;
    private dfControl _btnRecruit,_btnFreeRecruit,_btnTake;
    private dfTextureSprite _txsBkg;
    private Vector2 _prizeDescPos,_diffScorePos;
    /// <summary>
    /// Dynasty value mapped to its sprite name; UpdateUI replaces any value missing here with
    /// (epochStatus)0 before the lookup.
    /// </summary>
    private static readonly Dictionary<epochStatus, string> _dynastySprNames = new Dictionary<epochStatus, string>(){
        {epochStatus.HunDun, "dynasty_hunda"},
        {epochStatus.ChunQiu, "dynasty_chunqiu"},
        {epochStatus.QinHan, "dynasty_qinhan"},
        {epochStatus.SanGuo, "dynasty_sanguo"},
        {epochStatus.SuiTang, "dynasty_suitang"},
        {epochStatus.SongYuan, "dynasty_songyuan"},
        {epochStatus.MingQing, "dynasty_mingqing"},
        {epochStatus.ZhangLiang, "dynasty_zhangliang"},
        {epochStatus.YueFei, "dynasty_yuefei"},
        {epochStatus.SunWu, "dynasty_sunwu"},
        {epochStatus.LvBu, "dynasty_lvbu"},
        {epochStatus.QinShiHuang, "dynasty_qinshihuang"},
    };

    /// <summary>
    /// Preview lists per dynasty, rebuilt when a reply has a "cortege" section and passed to the
    /// preview panel.
    /// </summary>
    private Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>> _previewData = new Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>>();

    static readonly string _leftTimeFormat;
    static readonly string _freeTimeFormat;
    /// <summary>
    /// Runs once before first use of the type, so StrDict must already be able to serve these keys
    /// by then.
    /// </summary>
    static ZhenYingZhaoJiangUIHandle()
    {
        _leftTimeFormat = StrDict.GetStr("zyzj_lefttime_format");
        _freeTimeFormat = StrDict.GetStr("zyzj_freetime_format");
    }

    /// <summary>
    /// Both in seconds; RefreshLeftTime shows and then decrements them once per second.
    /// </summary>
    private long _leftTime, _freeTime;

    private epochStatus _dynasty;
    private bool _chanceLimitFlag;
    private int _costPerPick, _chancePerDay;
    /// <summary>
    /// Used as a percentage of the single-pick cost; 100 or more hides the discount label, which
    /// shows the value divided by 10 (80 displays as 8).
    /// </summary>
    private double _batchDiscount;
    private long _freeWaitTime;
    private int _chance;
    private int _cortegeTypeId;
    /// <summary>
    /// A count of zero or less shows the first-pay sprite.
    /// </summary>
    private int _payCount;

    private long _pickTime;

    /// <summary>
    /// Prize order mapped to its taken flag, rebuilt on every UpdateUI from "take_prize".
    /// </summary>
    public Dictionary<int, bool> _prizeStatusList = new Dictionary<int, bool>();
    /// <summary>
    /// Largest order read from any prize section; the order of the last tier.
    /// </summary>
    private int _maxOrder;
    private int _topOrder;
    private int _nextOrder;
    /// <summary>
    /// Tier shown in the prize area, and the one used by the Prize and Take clicks.
    /// </summary>
    private int _topCanTakeOrder;
    private bool _hasTaken;
    private bool _canTake;

    private void Awake()
    {
        
    }

    // Use this for initialization
    void Start()
    {
        // Only recruit and take-prize replies are registered here; the show reply handler is
        // registered by SendMsg just before its request.
        MsgHandler.RegistRequestFun(eMsgRequestType.EMRT_ZhenYingZhaoJiang_Recruit, RequestReceiver);
        MsgHandler.RegistRequestFun(eMsgRequestType.EMRT_ZhenYingZhaoJiang_TakePrize, RequestReceiver);
    }

    /// <summary>
    /// Looks up controls by path under this object and wires the clickable ones to CtlClickHandler;
    /// UpdateUI depends on these fields being set.
    /// </summary>
    void Init()
    {
        if(_ctlInited) return;
        _ctlInited = true;

        var ctlNames = new Dictionary<eCtlTags, string>{
            {eCtlTags.Preview,"TopRight/Preview"},
            {eCtlTags.Tip,"TopRight/Tip"},
            {eCtlTags.Recruit,"Bottom/Left/Recruit/Pay"},
            {eCtlTags.FreeRecruit,"Bottom/Left/Recruit/Free"},
            {eCtlTags.RushRecruit,"Bottom/Left/Recruit/Rush"},
            {eCtlTags.Prize,"Bottom/Right/Prize/Icon"},
            {eCtlTags.Take,"Bottom/Right/Prize/Take"},
            {eCtlTags.Detail,"Bottom/Right/Detail"},
        };

        var rootGo = gameObject;
        foreach (var kvp in ctlNames)
        {
            var tag = kvp.Key;
            // Tagging before subscribing lets CtlClickHandler cast Tag back to eCtlTags.
            var ctl = rootGo.FindCtl(kvp.Value);
            ctl.Tag = tag;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(tag, ctl);
        }
        _btnRecruit = _clickCtls[eCtlTags.Recruit];
        _btnFreeRecruit = _clickCtls[eCtlTags.FreeRecruit];
        _btnTake = _clickCtls[eCtlTags.Take];
        _txsBkg = rootGo.FindCtl("Bottom/Bkg") as dfTextureSprite;
        _txsBkg.SetTexture(LouLanUIHandle.LoadTexture("Bkg/Texture/HuoDong/huodong_zhaojiang"));

        _sprDynasty = rootGo.FindCtl("TopLeft/Dynasty") as dfSprite;
        _sprFirstPay = rootGo.FindCtl("Bottom/Left/FirstPay") as dfSprite;

        _sprPrize = _clickCtls[eCtlTags.Prize] as dfSprite;
        _sprPrizeStamp = rootGo.FindCtl("Bottom/Right/Prize/Stamp") as dfSprite;
        _lblPrizeName = rootGo.FindCtl("Bottom/Right/Prize/Name") as dfLabel;
        _lblPrizeCount = rootGo.FindCtl("Bottom/Right/Prize/Count/Value") as dfLabel;

        _lblLeftTime = rootGo.FindCtl("TopLeft/LeftTimeDesc/Value") as dfLabel;
        _lblGold = rootGo.FindCtl("TopLeft/GoldDesc/Value") as dfLabel;
        _lblCost = rootGo.FindCtl("Bottom/Left/Recruit/Pay/Cost") as dfLabel;
        _lblRushDiscount = rootGo.FindCtl("Bottom/Left/Recruit/Rush/Discount") as dfLabel;
        _lblChanceDesc = rootGo.FindCtl("Bottom/Left/LeftChanceDesc") as dfLabel;
        _lblLeftChance = rootGo.FindCtl("Bottom/Left/LeftChanceDesc/Value") as dfLabel;
        _lblMaxChance = rootGo.FindCtl("Bottom/Left/LeftChanceDesc/Max") as dfLabel;
        _lblFreeTime = rootGo.FindCtl("Bottom/Left/FreeTime") as dfLabel;

        _lblScore = rootGo.FindCtl("Bottom/Right/Score") as dfLabel;
        _lblPrizeDesc = rootGo.FindCtl("Bottom/Right/Prize/Desc") as dfLabel;
        _lblDiffScore = rootGo.FindCtl("Bottom/Right/DiffScore") as dfLabel;

        // Start positions of the two labels, captured once from the prefab.
        _prizeDescPos = _lblPrizeDesc.GetRelativePosition();
        _diffScorePos = _lblDiffScore.GetRelativePosition();
    }

    /// <summary>
    /// Routes a click by the control's tag; gold and chance checks here run before SendMsg's own
    /// chance check.
    /// </summary>
    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler",tag);

        switch (tag)
        {
            case eCtlTags.Preview:
                RecruitPreviewUIHandle.Create(RootGo2, _previewData, 2);
                break;

            case eCtlTags.Tip:
                // The rule text differs depending on whether daily chances are limited.
                var desc = _chanceLimitFlag ? "zyzj_desc_content_1" : "zyzj_desc_content_2";
                ActivityRuleUIHandle.Create(RootGo2, "zyzj_desc_title", desc);
                break;

            case eCtlTags.Recruit:
                // Gold is checked only while the free wait is still running; once _freeTime is
                // zero or less the pick is treated as free and the request goes out without a gold
                // check.
                if (_freeTime > 0 && GameData.roleProperty.GoldCoin < _costPerPick)
                {
                    MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
                    break;
                }
                SendMsg(eMsgEventID.EME_ZhenYingZhaoJiang, 0);
                break;

            case eCtlTags.FreeRecruit:
                SendMsg(eMsgEventID.EME_ZhenYingZhaoJiang, 0);
                break;

            case eCtlTags.RushRecruit:
                var times = _rushTimes;
                // When a free pick is available (_freeTime <= 0) one fewer pick is counted for the
                // chance check and cost, so 10 becomes 9.
                if (_freeTime <= 0) times--;
                if(_chanceLimitFlag && _chance < times)
                {
                    CommonUtil.DisplayHint("zyzj_lack_chance");
                    break;
                }
                // Rounding happens per pick before multiplying: discount 85 and cost 99 give
                // ceil(84.15) = 85 per pick, so 850 for 10 picks or 765 for 9.
                var totalCost = (int)System.Math.Ceiling(_batchDiscount / 100 * _costPerPick);
                totalCost *= times;
                if (GameData.roleProperty.GoldCoin < totalCost)
                {
                    MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
                    break;
                }
                // A zero cost needs no confirmation, so the rush request is sent at once.
                if (totalCost <= 0)
                {
                    SendMsg(eMsgEventID.EME_ZhenYingZhaoJiang, 0, true);
                    break;
                }
                MessageBoxUIHandle.ShowMessageBox("zyzj_rush_tip", "", "sure", "cancel", 2, 2, totalCost);
                // The rush request is sent only if the player confirms the message box.
                MessageBoxUIHandle.ClickOK += () => {
                    SendMsg(eMsgEventID.EME_ZhenYingZhaoJiang, 0, true);
                };
                break;

            case eCtlTags.Prize:
                // _topCanTakeOrder is set by UpdateUI to an order in _prizeList, so the lookup
                // relies on a prior UpdateUI.
                var table = _prizeList[_topCanTakeOrder];
                CommonUtil.ShowInfo(table.objectType, table.attachType);
                break;

            case eCtlTags.Take:
                // The button is greyed by UpdateUI when no tier can be taken, so a grey click
                // sends nothing.
                if (!_btnTake.GetGray())
                {
                    SendMsg(eMsgEventID.EME_ZhenYingZhaoJiang_TakePrize, _topCanTakeOrder);
                }
                break;

            case eCtlTags.Detail:
                ZhenYingZhaoJiangPrizeUI.Create(RootGo2);
                break;
        }
    }
    
    /// <summary>
    /// Static weak references let static methods reach the roots and panel without keeping those
    /// objects alive.
    /// </summary>
    private static System.WeakReference _rootGo;
    private static System.WeakReference _rootGo2;
    public static GameObject RootGo { get { return _rootGo.ToOrigin(default(GameObject)); } }
    public static GameObject RootGo2 { get { return _rootGo2.ToOrigin(default(GameObject)); } }
    static System.WeakReference _wrInstance;
    public static ZhenYingZhaoJiangUIHandle Instance { get { return _wrInstance.ToOrigin(default(ZhenYingZhaoJiangUIHandle)); } }

    /// <summary>
    /// Reached from RequestReceiver on the show reply; relies on RootGo having been set by the
    /// public Create.
    /// </summary>
    private static void Create(Dictionary<string, object> msg)
    {
        var go = RootGo.GetdfControl().AddPrefabConcentric("UIPanel/HuoDong/ZhenYingZhaoJiang/ZhenYingZhaoJiang");
        _wrInstance = new System.WeakReference(go.AddComponent<ZhenYingZhaoJiangUIHandle>());
        Instance.UpdateUI(msg, eMsgRequestType.EMRT_ZhenYingZhaoJiang);
    }

    /// <summary>
    /// Stores the roots and requests data only; the panel itself is built after the server answers.
    /// </summary>
    public static void Create(GameObject rootGo, GameObject rootGo2)
    {
        _rootGo = new System.WeakReference(rootGo);
        _rootGo2 = new System.WeakReference(rootGo2);
        SendMsg(eMsgEventID.EME_ZhenYingZhaoJiang_Show);
    }

    /// <summary>
    /// Clears the instance and first root and removes every handler this class may have registered,
    /// plus its click subscriptions.
    /// </summary>
    void OnDestroy()
    {
        _wrInstance = null;
        _rootGo = null;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.EMRT_ZhenYingZhaoJiang, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.EMRT_ZhenYingZhaoJiang_Recruit, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.EMRT_ZhenYingZhaoJiang_TakePrize, RequestReceiver);

        foreach (var ctl in _clickCtls.Values) ctl.Click -= CtlClickHandler;
    }

    void Clear()
    {
        GameObjectExtensions.Destroy(gameObject, false);
    }

    /// <summary>
    /// Called every second by InvokeRepeating. Each label shows the current value and then
    /// decrements it. A negative event time is clamped to 0 and the timer stops. Free time 1 shows
    /// 1 and becomes 0; on the next tick hasFreeTime is true, which swaps the paid button for the
    /// free one and hides the free-time label.
    /// </summary>
    void RefreshLeftTime()
    {
        if (_leftTime < 0)
        {
            _leftTime = 0;
            CancelInvoke("RefreshLeftTime");
        }
        _lblLeftTime.SetText(TimeUtil.FormatSpanInSecs(_leftTime--, _leftTimeFormat));
        var hasFreeTime = _freeTime <= 0;
        _btnFreeRecruit.SetVisible(hasFreeTime);
        _btnRecruit.SetVisible(!hasFreeTime);
        _lblFreeTime.SetVisible(!hasFreeTime);
        if (!hasFreeTime)
        {
            _lblFreeTime.SetText(TimeUtil.FormatSpanInSecs(_freeTime--, _freeTimeFormat));
        }        
    }

    /// <summary>
    /// Applies a server reply. The config, prize and cortege sections are optional and keep earlier
    /// values when absent; "data" is always read. reqType selects the extra result display.
    /// </summary>
    void UpdateUI(Dictionary<string, object> msg, eMsgRequestType reqType = eMsgRequestType.EMRT_ZhenYingZhaoJiang)
    {
        Init();

        PrizeTable prizeTable = null;
        var plusData = msg["plus_data"].ToMsg();
        if (plusData.ContainsKey("config"))
        {
            var cfgData = plusData["config"].ToMsg();
            _dynasty = (epochStatus)cfgData["dynasty"].ToInt();
            _batchDiscount = cfgData["batch_discount"].ToDouble();
            _chancePerDay = cfgData["chance_per_day"].ToInt();
            _costPerPick = cfgData["cost_per_pick"].ToInt();
            _freeWaitTime = cfgData["free_wait_time"].ToLong();
            _chanceLimitFlag = true;
            if (cfgData.ContainsKey("chance_limit_flag")) _chanceLimitFlag = cfgData["chance_limit_flag"].ToBool();
            // Unknown dynasty values fall back to (epochStatus)0 so the sprite lookup on the next
            // line uses a known key.
            if (!_dynastySprNames.ContainsKey(_dynasty)) _dynasty = (epochStatus)0;
            _sprDynasty.SetSpriteName(_dynastySprNames[_dynasty]);
        }
        if (plusData.ContainsKey("prize"))
        {
            _scoreGrade.Clear();
            _prizeList.Clear();
            // 奖励档次的顺序是按照达成积分顺序排列的
            var prizeData = plusData["prize"].ToMsg();
            // Each tier gives its order and score; only the prize under key "1" of its prize_list
            // is kept.
            foreach (var orderData in prizeData)
            {
                var orderIt = orderData.Value.ToMsg();
                var order = orderIt["order"].ToInt();
                var score = orderIt["score"].ToInt();
                var plistIt = ((Dictionary<string, object>)orderIt["prize_list"].ToMsg())["1"];
                orderIt = plistIt.ToMsg();

                var objType = orderIt["object_type"].ToInt();
                var attachType = orderIt["attach_type"].ToInt();
                var attachCount = orderIt["attach_count"].ToInt();
                var attachLevel = orderIt["attach_level"].ToInt();
                prizeTable = new PrizeTable(objType, attachType, attachCount, attachLevel);

                _scoreGrade[order] = score;
                _prizeList[order] = prizeTable;

                if (_maxOrder < order) _maxOrder = order;
            }
        }

        if (plusData.ContainsKey("cortege"))
        {
            var cortegeTypes = new List<int>();
            var cortege = plusData["cortege"].ToMsg();
            foreach (var kvp in cortege)
            {
                cortegeTypes.Add(kvp.Value.ToInt());
            }
            _previewData.Clear();
            _previewData = DataInterface.JRecruitPreview.MakePreviewData(cortegeTypes);
        }

        var data = plusData["data"].ToMsg();
        _score = data["score"].ToInt();
        // Remaining chances come from the role property, not from this reply.
        _chance = GameData.roleProperty.ZyzjChance;
        _cortegeTypeId = data["cortege"].ToInt();
        _payCount = data["pay_count"].ToInt();

        _sprFirstPay.SetVisible(_payCount <= 0);

        // Recruit replies show results: flag 1 shows the single cortege in "data", any other flag
        // shows the rush list from "cortege_list".
        if (reqType == eMsgRequestType.EMRT_ZhenYingZhaoJiang_Recruit)
        {
            HuoDongListUI._HotDot();
            if (plusData["flag"].ToInt() == 1)
            {
                // 单抽
                RecruitShowUIHandle.CreateFromOther(new List<int>(){_cortegeTypeId});
            }
            else
            {
                var cortegeInfo = plusData["cortege_list"].ToMsg();
                ZhenYingZhaoJiangRushShow.Create(RootGo2, cortegeInfo);
            }
        }
        else if (reqType == eMsgRequestType.EMRT_ZhenYingZhaoJiang_TakePrize)
        {
            // The tier's order comes from the top level of the reply, not from plus_data.
            var order = msg["order"].ToInt();
            prizeTable = _prizeList[order];
            CommonUtil.DisplayPrize(RootGo2, new List<PrizeTable>() { prizeTable }, "getprice");
        }

        var closeTimeStamp = HuoDongListUI.GetHuoDongCloseTimeStamp(HuoDongType.ZYZJ);
        var nowTimeStamp = TimeUtil.GetServerStandardTimeStamp();
        // Seconds until the event closes, from the event list's close time and server time.
        _leftTime = closeTimeStamp - nowTimeStamp;

        _pickTime = data["pick_time"].ToLong();
        // Example: wait 600, picked 200 seconds ago, gives 400 seconds left; zero or less means a
        // free pick is available.
        _freeTime = _freeWaitTime - (nowTimeStamp - _pickTime);
        // Cancelling first stops repeated UpdateUI calls from stacking countdown timers.
        CancelInvoke("RefreshLeftTime");
        InvokeRepeating("RefreshLeftTime", 0, 1);

        // The highest order present in take_prize, whatever its flag, becomes _topOrder.
        _topOrder = 0;
        _prizeStatusList.Clear();
        var takePrizeList = data["take_prize"].ToMsg(); // 拿奖记录
        foreach (var kvp in takePrizeList)
        {
            var order = kvp.Key.ToInt();
            var statusFlag = kvp.Value.ToBool();
            _prizeStatusList[order] = statusFlag;
            if(_topOrder < order) _topOrder = order;
        }

        // Example: take_prize holds orders 1 and 2, so the next order is 3 and the difference is
        // the tier-3 score minus _score.
        _nextOrder = _topOrder + 1;
        _diffScore = 0;
        if (_scoreGrade.ContainsKey(_nextOrder))
        {
            _diffScore = _scoreGrade[_nextOrder] - _score;
        }

        _lblGold.SetText(GameData.roleProperty.GoldCoin);
        _lblCost.SetText(_costPerPick);
        _lblRushDiscount.SetText(string.Format(StrDict.GetStr("zyzj_streak_discount_tip"), _batchDiscount / 10.0));
        _lblRushDiscount.SetVisible(_batchDiscount < 100);
        _lblChanceDesc.SetVisible(_chanceLimitFlag);
        _lblLeftChance.SetText(_chance);
        _lblMaxChance.SetText(string.Format("/{0}", _chancePerDay));
        _lblScore.SetText(_score);
        
        _canTakeAll = 0 == _diffScore;
        _lblDiffScore.SetVisible(!_canTakeAll);
        _lblDiffScore.SetText(_diffScore);

        //可以领取的最小档次奖励
        _topCanTakeOrder = _maxOrder + 1;
        // After the loop, _topCanTakeOrder is the smallest order recorded with a false flag, and
        // isAllTake stays true only if every tier is recorded as taken.
        var isAllTake = true;
        foreach (var order in _prizeList.Keys)
        {
            if (!_prizeStatusList.ContainsKey(order) || !_prizeStatusList[order]) isAllTake = false;
            if (_prizeStatusList.ContainsKey(order) && !_prizeStatusList[order] && _topCanTakeOrder > order)
            {
                _topCanTakeOrder = order;
            }
        }
        // Tiers 1 to 3 with {1:true, 2:false} give order 2, takeable. With only {1:true}, order
        // stays 4, not takeable, and falls back to _nextOrder 2. With all true it becomes 3.
        _canTake = _topCanTakeOrder <= _maxOrder;
        if (!_canTake && !isAllTake) _topCanTakeOrder = _nextOrder;
        _topCanTakeOrder = isAllTake ? _maxOrder : _topCanTakeOrder;
        // A taken tier shows the stamp; this happens in the all-taken case, where order is
        // _maxOrder.
        _hasTaken = _prizeStatusList.ContainsKey(_topCanTakeOrder) && _prizeStatusList[_topCanTakeOrder];
        _lblPrizeDesc.SetText(_canTake ? "zyzj_prize_desc" : isAllTake ? "zyzj_prize_desc_3" : "zyzj_prize_desc_2");
        
        // The tier picked above fills the icon, name and count, and the Take button is greyed when
        // nothing can be taken.
        prizeTable = _prizeList[_topCanTakeOrder];
        CommonUtil.SetIcon(_sprPrize, prizeTable.objectType, prizeTable.attachType, false);
        _lblPrizeName.SetText(CommonUtil.GetObjectName(prizeTable.objectType, prizeTable.attachType));
        _lblPrizeCount.SetText(prizeTable.attachCount);
        _sprPrizeStamp.SetVisible(_hasTaken);
        _btnTake.SetGray(!_canTake);
    }

    /// <summary>
    /// Static so it can build the panel before any instance exists. It always stops the wait
    /// indicator, but ignores replies whose response type is not EMRT_Common.
    /// </summary>
    static void RequestReceiver(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        Print.P("ZhenYingZhaoJiang RequestReceiver", msg);
        var reqType = (eMsgRequestType)msg["request_type"].ToInt();
        var errorCode = (eMsgResponseType)msg["response_type"].ToInt();
        if (errorCode != eMsgResponseType.EMRT_Common) return;

        switch (reqType)
        {
            case eMsgRequestType.EMRT_ZhenYingZhaoJiang:
                // Unregistering makes the show handler fire once per open; SendMsg registers it
                // again on the next show.
                MsgHandler.UnRegistRequestFun(eMsgRequestType.EMRT_ZhenYingZhaoJiang, RequestReceiver);
                Create(msg);
                break;

            case eMsgRequestType.EMRT_ZhenYingZhaoJiang_Recruit:
            case eMsgRequestType.EMRT_ZhenYingZhaoJiang_TakePrize:
                // Assumes the panel exists, as it does once the show reply has created it.
                Instance.UpdateUI(msg, reqType);
                if(ZhenYingZhaoJiangPrizeUI.Instance != null)
                {
                    ZhenYingZhaoJiangPrizeUI.Instance.UpdateUI();
                }
                break;
        }
    }

    /// <summary>
    /// Builds the arguments for the event and sends them. The recruit branch reads Instance, so it
    /// is only valid while the panel exists. Events without arguments send nothing.
    /// </summary>
    public static void SendMsg(eMsgEventID eventId, 
        int order = 0, bool isRush = false)
    {
        Dictionary<string, object> args = null;
        switch (eventId)
        {
            case eMsgEventID.EME_ZhenYingZhaoJiang_Show:
                MsgHandler.RegistRequestFun(eMsgRequestType.EMRT_ZhenYingZhaoJiang, RequestReceiver);
                args = new Dictionary<string, object>
                {
                    {"flag", 1}
                };
                break;

            case eMsgEventID.EME_ZhenYingZhaoJiang:
                // Blocks the request when chances are limited and none remain.
                if(Instance._chanceLimitFlag && 0 >= Instance._chance)
                {
                    CommonUtil.DisplayHint("zyzj_lack_chance");
                    return;
                }
                args = new Dictionary<string, object>
                {
                    {"flag", isRush ? 2 : 1}
                };
                break;

            case eMsgEventID.EME_ZhenYingZhaoJiang_TakePrize:
                args = new Dictionary<string, object>
                {
                    {"order", order}
                };
                break;
        }

        if (null != args)
        {
            // The wait indicator started here is stopped by RequestReceiver.
            WaitUIHandle.Start();
            Network.SendCommonMsg(eventId, args);
        }
    }

    /// <summary>
    /// Computes the free-pick wait with the formula UpdateUI uses, but from ServiceData entry 10
    /// and the role's stored pick time, so it works without the panel; zero or less means a free
    /// pick is available.
    /// </summary>
    public static long GetFreeLeftTime()
    {
        var cfgData = GameData.ServiceData[10].ToMsg();
        var freeWaitTime = cfgData["free_wait_time"].ToLong();
        var lastPickTime = GameData.roleProperty.ZyzjFreePickTime;
        var nowTimeStamp = TimeUtil.GetServerStandardTimeStamp();
        var leftTime = freeWaitTime - (nowTimeStamp - lastPickTime);
        return leftTime;
    }
}
