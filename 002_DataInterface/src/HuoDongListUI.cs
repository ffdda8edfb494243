/*
 * Builds the activity list window: a scroll panel with one button per activity that is currently
 * open, and a content panel that shows the selected activity's page. Start walks HuoDongTypeList,
 * filters it through IsHuoDongOpen plus extra checks, creates a button for each entry that passes,
 * and records each button in _huodongControlDict. HotDot then sets the red-dot marker on those
 * buttons. showByType clears the content panel, moves the highlight and builds one page. The
 * static _HotDot hook exposes HotDot to other code while a window exists, and OnDestroy resets it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HuoDongListUI : MonoBehaviour
{
    /// <summary>
    /// Per-activity display data: index 0 is the sprite name for the button icon and index 1 is the
    /// text passed to the name label. Start reads both indexes with no key check, so every type in
    /// HuoDongTypeList needs an entry here.
    /// </summary>
    private Dictionary<HuoDongType, List<string>> _huodongDict = new Dictionary<HuoDongType, List<string>>{
        {HuoDongType.VIP_GIFT, new List<string>() { "page_vip", "huodong_page_vip"}},
        {HuoDongType.TOUZI_JIJIN, new List<string>() { "page_vip", "huodong_page_jijin"}},
        {HuoDongType.HUOGUO_ZHAOJIANG, new List<string>() { "page_vip", "huodong_page_zhaojiang"}},
        {HuoDongType.PK_REWARD, new List<string>() { "page_vip", "huodong_page_malachuancai"}},
        {HuoDongType.CHONGZHI_LEIJI, new List<string>(){ "page_vip", "huodong_page_leiji"}},
        {HuoDongType.XIAOFEI_LEIJI, new List<string>(){ "page_vip", "huodong_page_xiaofei"}},
        {HuoDongType.CHONGZHI_HAOLI, new List<string>() { "page_vip", "huodong_page_shouchong"}},
        {HuoDongType.JIYIN_YUEKA, new List<string>() { "page_vip", "huodong_page_yueka"}},
        {HuoDongType.QIANDAO, new List<string>(){"page_vip", "huodong_page_qiandao"}},
        {HuoDongType.SHENJI_LIBAO, new List<string>() { "page_vip", "huodong_page_dengji"}},
        {HuoDongType.DUIHUAN_LIBAO, new List<string>(){ "page_vip", "huodong_page_duihuan"}},
        {HuoDongType.ROULETTE, new List<string>(){ "page_vip", "huodong_page_roulette"}},
        {HuoDongType.FORTUNE_WHEEL, new List<string>(){"page_vip", "huodong_page_fortune_wheel"}},
        {HuoDongType.LOGIN_GIFT, new List<string>(){"page_vip", "huodong_page_denglujiangli"}},
        {HuoDongType.BUSSINESSMAN_GIFT, new List<string>(){"page_businessman", "huodong_page_business"}},//其实这个神秘商贾不是活动，每次商贾出现算一次打开，这只是个接口
        {HuoDongType.MID_AUTUMN, new List<string>(){"page_vip", "huodong_page_midautumn"}},           //中秋节活动，碎月摸索
        {HuoDongType.GROUP_BUYING, new List<string>() { "page_vip", "huodong_page_groupbuying"}},           //团购
        {HuoDongType.LOGIN_REWARD, new List<string>() { "page_treasure_hunt", "huodong_page_treasurehunt"}},           //寻宝
        {HuoDongType.WELLCOME_FAN, new List<string>() { "page_vip", "huodong_page_dailycharge"}},           //回归粉丝礼包
        {HuoDongType.TURNTABLE, new List<string>() { "page_vip", "huodong_page_fanbei_top"}},           //创世战翻倍
        {HuoDongType.LANSHAN, new List<string>() { "page_vip", "huodong_page_fanbei_scdb"}},           //蓝杉翻倍
        {HuoDongType.ZILONGZIYUN, new List<string>() { "page_vip", "huodong_page_fanbei_zlzy"}},           //紫龙紫云翻倍
        {HuoDongType.CHONGZHI_RANK , new List<string>() { "page_vip", "huodong_page_chongzrank"}},          //##充值排行榜
        {HuoDongType.CHONGZHI_DOUBLE , new List<string>() { "page_vip", "huodong_page_chongdouble"}},          //##充值翻倍
    };

    /// <summary>
    /// Fixes the order of the buttons in the scroll panel and the set of activities that Start and
    /// HasHuoDongOpen consider. The first entry that passes Start's filters becomes the default
    /// page when no firstShow is given.
    /// </summary>
    public static List<HuoDongType> HuoDongTypeList = new List<HuoDongType>(){
        HuoDongType.SHENJI_LIBAO,
		HuoDongType.QIANDAO,
		HuoDongType.TOUZI_JIJIN,
        HuoDongType.PK_REWARD,
        HuoDongType.TURNTABLE,
        HuoDongType.LANSHAN,
        HuoDongType.ZILONGZIYUN,
        HuoDongType.HUOGUO_ZHAOJIANG,
        HuoDongType.VIP_GIFT,
        HuoDongType.CHONGZHI_LEIJI,
        HuoDongType.XIAOFEI_LEIJI,
        HuoDongType.DUIHUAN_LIBAO,
        HuoDongType.ROULETTE,
        HuoDongType.FORTUNE_WHEEL,
		HuoDongType.LOGIN_GIFT,
        HuoDongType.BUSSINESSMAN_GIFT,
        HuoDongType.MID_AUTUMN,
        HuoDongType.LOGIN_REWARD,
        HuoDongType.GROUP_BUYING,
        HuoDongType.WELLCOME_FAN,
		HuoDongType.CHONGZHI_DOUBLE,
        HuoDongType.CHONGZHI_RANK,
    };
    private static readonly Dictionary<HuoDongType, int> _openLevels = new Dictionary<HuoDongType, int>
    {
        { HuoDongType.HUOGUO_ZHAOJIANG, 12 }
    };

    /// <summary>
    /// Buttons whose Click handler was attached in Start, kept so that UnRegister can detach
    /// exactly those handlers.
    /// </summary>
    private List<dfButton> _huodongButton = new List<dfButton>();
	/// <summary>
	/// Holds only the activities that got a button, so ContainsKey here means "shown in the list".
	/// HotDot and showByType rely on it to skip hidden activities.
	/// </summary>
	private Dictionary<HuoDongType, dfControl> _huodongControlDict = new Dictionary<HuoDongType, dfControl>();
	
	private dfScrollPanel _itemScrollPanel;
	private dfPanel _contentPanel;
	private dfButton _closeButton;

	/// <summary>
	/// Button currently drawn with the selected sprite; showByType resets it to the normal sprite
	/// before highlighting the next one.
	/// </summary>
	private dfControl _lastChooseButton;
    private dfButton _jiJinBtn;
    /// <summary>
    /// Parent control passed to Create, handed on to most sub-page Create calls alongside the
    /// content panel.
    /// </summary>
    public dfControl RootPanel { get; set; }

    /// <summary>
    /// 附加红点的逻辑处理回调函数,一般是执行HotDot
    /// </summary>
    public static CallBackVoid _HotDot
    {
        // Never returns null: with no callback stored it falls back to a logging stub, so callers
        // can invoke it without a null check.
        get
        {
            if (_HotDotCallBack != null)
            {
                return _HotDotCallBack;
            }
            else
            {
                return HotDotCallBackDefault;
            }
        }

        // Start stores this window's HotDot here and OnDestroy stores null, which brings the
        // fallback back into effect.
        set
        {
            _HotDotCallBack = value;
        }
    }

    /// <summary>
    /// Fallback used when no list window is alive; it only prints a message.
    /// </summary>
    private static void HotDotCallBackDefault()
    {
        Print.P("############ HuodongListUI _HotDot is null");
    }

    private static CallBackVoid _HotDotCallBack = null;

	/// <summary>
	/// Runs after Create has set RootPanel and _firstShow, because Unity calls Start later than the
	/// AddComponent call that returns control to Create.
	/// </summary>
	void Start()
	{
        Transform itemScrollT = transform.Find("Bkg/ItemButtonPanel/ItemButtonScroll");
        _itemScrollPanel = itemScrollT.GetComponent<dfScrollPanel>();

		Transform contentT = transform.Find("Bkg/ContentPanel");
		_contentPanel = contentT.GetComponent<dfPanel>();
        // Visits activities in HuoDongTypeList order, so the buttons appear in that order.
        for (int i = 0; i < HuoDongTypeList.Count; ++i)
        {
            if (!IsHuoDongOpen(HuoDongTypeList[i]))
                continue;
            //寻龙探宝进度额外筛选一次
			if (HuoDongTypeList[i] == HuoDongType.TOUZI_JIJIN)
			{
				// The investment-fund button is hidden once ChengZhangJiJinDetailUI.IsAllGot
				// reports true, even while the activity itself is open.
				if(ChengZhangJiJinDetailUI.IsAllGot())
					continue;
			}
            //等级礼包进度额外筛选一次
            if (HuoDongTypeList[i] == HuoDongType.SHENJI_LIBAO)
            {
                // The level-gift button appears only while UpLevelGiftUIHandle reports a gift that
                // can still be claimed.
                if (!UpLevelGiftUIHandle.HasAvailableGift())
                    continue;
            }
            // Keeps a caller-chosen page if one was given; otherwise the first activity that
            // passed every filter becomes the page shown on open.
            if (_firstShow == HuoDongType.Empty)
                _firstShow = HuoDongTypeList[i];

            // Dictionary.Add throws on a repeated key, so HuoDongTypeList must not list a type
            // twice.
            var itemButton = _itemScrollPanel.AddPrefab("UIPanel/HuoDong/ItemButton");
            _huodongControlDict.Add(HuoDongTypeList[i], itemButton); 
            var button = itemButton as dfButton;
            // The type is boxed into Tag so that the shared click handler can tell which button
            // raised the event.
            button.Tag = HuoDongTypeList[i];
            button.Click += clickEventHandler;
            _huodongButton.Add(button);

            var nameLabel = button.gameObject.FindCtl("Name") as dfLabel;
            nameLabel.SetText(_huodongDict[HuoDongTypeList[i]][1]);

            var iconLabel = button.gameObject.FindCtl("Icon") as dfSprite;
            iconLabel.SpriteName = _huodongDict[HuoDongTypeList[i]][0];

        }
        // HotDot runs after all buttons exist, because it only marks activities that are keys in
        // _huodongControlDict.
        HotDot();
        // Publishes this instance's HotDot so other screens can refresh the red dots while the
        // window is open.
        _HotDot = HotDot;
		// If no activity passed the filters and Create gave no type, _firstShow is still Empty:
		// the content panel is cleared and no page is built.
		showByType(_firstShow);

        Transform closeT = transform.Find("Bkg/Close");
        _closeButton = closeT.GetComponent<dfButton>();
		_closeButton.Click += closeButton;

        // Two tutorial callbacks switch the content to the level-gift page and to the sign-in
        // page; the argument they receive is ignored.
        Tutorial.GetInstance().ProcessTutorial(Tutorial.TutorialStep.Huodong, new Tutorial.CallbackFunc[] {
            new Tutorial.CallbackFunc(
            (int _attr) =>
                {
                    showByType(HuoDongType.SHENJI_LIBAO);
                }
            ), new Tutorial.CallbackFunc(
            (int _attr) =>
                {
                    showByType(HuoDongType.QIANDAO);
                }
            )}, null, null);
	}

    /// <summary>
    /// 红点通知
    /// </summary>
    public void HotDot()
    {
        //成长基金红点
        bool jijinHot = false;
        // Returns before any marker is updated when the fund configuration is absent, so in that
        // case no activity's red dot is refreshed.
        if (MainUIHandle.jijinConfig == null)
            return;
        // Each config entry i is tied to bit i+1 of the claim record; bit 0 is checked for every
        // entry. Example: record 0b011 and levels [10, 20, 30]. Entry 0 finds bit 1 set and moves
        // on. Entry 1 finds bit 2 clear, so at level 20 or higher the dot is lit.
        for (int i = 0; i < MainUIHandle.jijinConfig.Count; i++)
        {
            if (CheckIsGet(0) && !CheckIsGet(i + 1))
            {
                if (GameData.PlayerLevel >= MainUIHandle.jijinConfig[i].level)
                {
                    jijinHot = true;
                    break;
                }
            }
        }
        // The marker is updated only when the fund button exists, because Start can hide it after
        // everything has been claimed.
        if (_huodongControlDict.ContainsKey(HuoDongType.TOUZI_JIJIN))
        {
            if (jijinHot)
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.TOUZI_JIJIN], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.TOUZI_JIJIN], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }

        //翻倍活动
        if (IsHuoDongOpen(HuoDongType.PK_REWARD) && _huodongControlDict.ContainsKey(HuoDongType.PK_REWARD))
        {
            // PK_REWARD, TURNTABLE, LANSHAN and ZILONGZIYUN all use the page built by
            // MaLaChuanCaiUI, which is asked for the state of each type in turn.
            if (MaLaChuanCaiUI.GetHotDotState(HuoDongType.PK_REWARD))
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.PK_REWARD], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.PK_REWARD], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        // Each remaining block follows the same pattern: skip unless the activity is open and has
        // a button, then show or hide the marker that HotDotTip returns for that button.
        if (IsHuoDongOpen(HuoDongType.TURNTABLE) && _huodongControlDict.ContainsKey(HuoDongType.TURNTABLE))
        {
            if (MaLaChuanCaiUI.GetHotDotState(HuoDongType.TURNTABLE))
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.TURNTABLE], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.TURNTABLE], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        if (IsHuoDongOpen(HuoDongType.LANSHAN) && _huodongControlDict.ContainsKey(HuoDongType.LANSHAN))
        {
            if (MaLaChuanCaiUI.GetHotDotState(HuoDongType.LANSHAN))
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.LANSHAN], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.LANSHAN], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        if (IsHuoDongOpen(HuoDongType.ZILONGZIYUN) && _huodongControlDict.ContainsKey(HuoDongType.ZILONGZIYUN))
        {
            if (MaLaChuanCaiUI.GetHotDotState(HuoDongType.ZILONGZIYUN))
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.ZILONGZIYUN], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.ZILONGZIYUN], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }

        if (IsHuoDongOpen(HuoDongType.HUOGUO_ZHAOJIANG) && _huodongControlDict.ContainsKey(HuoDongType.HUOGUO_ZHAOJIANG))
        {
            // The recruit dot is lit once the free-use countdown has reached zero or gone below
            // it.
            if (ZhenYingZhaoJiangUIHandle.GetFreeLeftTime() <= 0)
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.HUOGUO_ZHAOJIANG], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.HUOGUO_ZHAOJIANG], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        //签到
        if (IsHuoDongOpen(HuoDongType.QIANDAO) && _huodongControlDict.ContainsKey(HuoDongType.QIANDAO))
        {
            if (MainUIHandle.GetQianDaoState())
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.QIANDAO], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.QIANDAO], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        //等级礼包红点
        if (IsHuoDongOpen(HuoDongType.SHENJI_LIBAO) && _huodongControlDict.ContainsKey(HuoDongType.SHENJI_LIBAO))
        {
            if (MainUIHandle.GetDengJiLiBaoState())
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.SHENJI_LIBAO], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.SHENJI_LIBAO], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        //充值累计
        if(IsHuoDongOpen(HuoDongType.CHONGZHI_LEIJI) && _huodongControlDict.ContainsKey(HuoDongType.CHONGZHI_LEIJI))
        {
            if (ChongZhiLeiJiUI.GetChongZLJState())
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.CHONGZHI_LEIJI], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.CHONGZHI_LEIJI], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }

        //消费累计
        if (IsHuoDongOpen(HuoDongType.XIAOFEI_LEIJI) && _huodongControlDict.ContainsKey(HuoDongType.XIAOFEI_LEIJI))
        {
            if (XiaoFeiLJUI.GetXiaoFeiLJState())
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.XIAOFEI_LEIJI], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.XIAOFEI_LEIJI], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }

        //兑换
        if (IsHuoDongOpen(HuoDongType.DUIHUAN_LIBAO) && _huodongControlDict.ContainsKey(HuoDongType.DUIHUAN_LIBAO))
        {
            if (ExchangeUIHandle.GetHotDotState())
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.DUIHUAN_LIBAO], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.DUIHUAN_LIBAO], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }

        //幸运转盘
        if (IsHuoDongOpen(HuoDongType.ROULETTE) && _huodongControlDict.ContainsKey(HuoDongType.ROULETTE))
        {
            if (Roulette.RouletteAvailable())
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.ROULETTE], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.ROULETTE], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }

        if (IsHuoDongOpen(HuoDongType.FORTUNE_WHEEL) && _huodongControlDict.ContainsKey(HuoDongType.FORTUNE_WHEEL))
        {
			// The lucky-wheel dot is lit only when this role property equals exactly 2.
			if(GameData.roleProperty.XylpHotDot == 2){
				CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.FORTUNE_WHEEL], new Vector2(0f, 0f), 1, false).SetVisible(true);
            }else{
				CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.FORTUNE_WHEEL], new Vector2(0f, 0f), 1, false).SetVisible(false);
            }
        }
        //登录礼包
        if (IsHuoDongOpen(HuoDongType.LOGIN_GIFT) && _huodongControlDict.ContainsKey(HuoDongType.LOGIN_GIFT))
        {
            if (LoginPrizeUI.GetHotDotState())
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.LOGIN_GIFT], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.LOGIN_GIFT], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        if (IsHuoDongOpen(HuoDongType.BUSSINESSMAN_GIFT) && _huodongControlDict.ContainsKey(HuoDongType.BUSSINESSMAN_GIFT))
        {
            if (MysteriousBuisnessmanGoTO.OpenState())
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.BUSSINESSMAN_GIFT], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.BUSSINESSMAN_GIFT], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        if (IsHuoDongOpen(HuoDongType.MID_AUTUMN) && _huodongControlDict.ContainsKey(HuoDongType.MID_AUTUMN))
        {
            // This test is inverted compared with its neighbours: the dot shows while the flag is
            // still zero.
            if (GameData.roleProperty.QiXiFlag == 0)
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.MID_AUTUMN], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.MID_AUTUMN], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }
        if (IsHuoDongOpen(HuoDongType.LOGIN_REWARD) && _huodongControlDict.ContainsKey(HuoDongType.LOGIN_REWARD))
        {
            // Any nonzero flag lights the treasure-hunt dot.
            if (GameData.roleProperty.QmxbFlag != 0)
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.LOGIN_REWARD], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.LOGIN_REWARD], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }

        if (IsHuoDongOpen(HuoDongType.CHONGZHI_RANK) && _huodongControlDict.ContainsKey(HuoDongType.CHONGZHI_RANK))
        {
            // Any nonzero rank flag lights the recharge-ranking dot.
            if (GameData.roleProperty.ChongZhiRankFlag != 0)
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.CHONGZHI_RANK], new Vector2(0f, 0f), 1, false).SetVisible(true);
            else
                CommonUtil.HotDotTip(_huodongControlDict[HuoDongType.CHONGZHI_RANK], new Vector2(0f, 0f), 1, false).SetVisible(false);
        }


    }

    /// <summary>
    /// Tests one bit of the growth-fund claim bitmask. For example, index 2 with record 0b101 gives
    /// 0b101 &amp; 0b100, which is nonzero, so the result is true.
    /// </summary>
    private bool CheckIsGet(int index)
    {
        int takenRecord = GameData.roleProperty.GrowupFoundationRecord;
        return (takenRecord & (1 << index)) != 0;
    }

    /// <summary>
    /// 获取活动开启时间戳
    /// </summary>
    public static long GetHuoDongBeginTimeStamp(HuoDongType hdType)
    {
        // Both timestamp getters return 0 for an unconfigured type, the same value IsHuoDongOpen
        // treats as "no time window" when Begin and Close are both 0.
        if (GameData.HuoDongConfig.ContainsKey(hdType))
            return GameData.HuoDongConfig[hdType].Begin;

        return 0;
    }

    /// <summary>
    /// 获取活动结束时间戳
    /// </summary>
    public static long GetHuoDongCloseTimeStamp(HuoDongType hdType)
    {
        if (GameData.HuoDongConfig.ContainsKey(hdType))
            return GameData.HuoDongConfig[hdType].Close;

        return 0;
    }

	/// <summary>
	/// 活动是否开放
	/// </summary>
	/// <param name="hdType"></param>
    /// <param name="judgeTimeStamp">判断开启的时间戳，默认是-1，默认则使用服务器时间戳。以后如果有活动只开按时同步（比如：双旦、圣诞）的区分，那么这个判断时间要用客户端时间戳去做判断且与服务器计算（如果是跨天的问题单个客户端必须增加服务器时间戳容错）</param>
    /// <returns></returns>
	public static bool IsHuoDongOpen(HuoDongType hdType, long judgeTimeStamp = -1)
	{
        // The mysterious-trader flag overrides every check below, including a missing config
        // entry.
        if (hdType == HuoDongType.BUSSINESSMAN_GIFT && GameData.roleProperty.MysticalTraderFlag != 0)
            return true;

		// Any activity with no server config is treated as closed.
		if (!GameData.HuoDongConfig.ContainsKey(hdType))
			return false;

        // The roulette has an extra limit: it is available only within seven days of the role's
        // creation day.
        if (hdType == HuoDongType.ROULETTE)
        {
            // Integer division followed by multiplication truncates the local creation time to a
            // multiple of 86400, the start of that day. Example: a role created at 15:00 on day D
            // counts from 00:00 on D and loses the roulette once more than 604800 seconds have
            // passed after that moment.
            long createTimeStamp = TimeUtil.GetLocalTime(GameData.roleProperty.CreateTime) / 24 / 3600 * 24 * 3600;
            long nowTimeStamp = TimeUtil.GetLocalTime(TimeUtil.GetServerStandardTimeStamp());
            if (nowTimeStamp - createTimeStamp > 7 * 24 * 3600)
            {
                return false;
            }
        }

		// The checks below run in order and the first one that fails returns false: the open flag,
		// the platform, the time window, the player level and the VIP level. An empty platform
		// dictionary means no platform restriction.
		var data = GameData.HuoDongConfig[hdType];
		
		// 是否开放
		if (!data.IsOpen)
			return false;
		
		// 平台
        if (data.PlatformTypeDict.Count > 0 && !data.PlatformTypeDict.ContainsKey((PlatformType)ThirdPartyAPI.platformFlag))
			return false;
		
		// 时间
		if (judgeTimeStamp < 0)
			judgeTimeStamp = TimeUtil.GetServerStandardTimeStamp();

		// A negative judgeTimeStamp, including the default -1, was replaced with the server time
		// just above.
		var beginTimeStamp = data.Begin;
		var closeTimeStamp = data.Close;
		
		// Begin and Close both 0 means there is no time limit. Once either one is nonzero, both
		// bounds apply inclusively as stored.
		if (beginTimeStamp != 0 || closeTimeStamp != 0)
		{
			if (judgeTimeStamp < beginTimeStamp || judgeTimeStamp > closeTimeStamp)
				return false;
		}
		
		// 等级
		var minLevel = data.MinLevel;
		var maxLevel = data.MaxLevel;
		
		// Level bounds are inclusive: a player exactly at MinLevel or MaxLevel passes.
		if (GameData.PlayerLevel < minLevel || GameData.PlayerLevel > maxLevel)
			return false;
		
		// VIP
		var minVip = data.MinVip;
		var maxVip = data.MaxVip;
		
		// VIP bounds are inclusive in the same way.
		if (GameData.roleProperty.VipLevel < minVip || GameData.roleProperty.VipLevel > maxVip)
			return false;
		
		return true;
	}

	private void closeButton(dfControl control, dfMouseEventArgs mouseEvent)
	{
        // Destroying the window's GameObject triggers OnDestroy, which detaches the handlers and
        // resets the static hook.
        Destroy(gameObject);
	}

	private void clickEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Reads back the type that Start boxed into the button's Tag.
		HuoDongType def = (HuoDongType)control.Tag;

		showByType(def);
	}

    /// <summary>
    /// Set by Create before Start runs; Empty means Start picks the first activity it shows.
    /// </summary>
    private HuoDongType _firstShow = HuoDongType.Empty;

	private void showByType(HuoDongType def)
	{
        // The previous page is removed first, so only one activity page is in the content panel at
        // any time.
        _contentPanel.RemoveAllControl();

		// The highlight moves only when the type has a button. A type without one, such as a
		// tutorial target that was filtered out, still gets its page, but the old highlight stays.
		if (_huodongControlDict.ContainsKey(def))
		{
			dfControl go = _huodongControlDict[def];
			if (_lastChooseButton != null)
			{
				(_lastChooseButton as dfButton).SetBackgroundSprite("page_btn");
			}
			_lastChooseButton = go;
			(_lastChooseButton as dfButton).SetBackgroundSprite("page_btn_2");
		}

		// Types with no case here, Empty among them, leave the content panel empty after the clear
		// above.
		switch (def)
		{
            case HuoDongType.VIP_GIFT:
                VIPTeHuiUI.Create(_contentPanel,RootPanel);
                break;

			case HuoDongType.TOUZI_JIJIN:
				{
					ChengZhangJiJinUI.Create (_contentPanel,RootPanel);
				}
				break;
            case HuoDongType.PK_REWARD:
                {
                    MaLaChuanCaiUI.Create(_contentPanel,RootPanel, HuoDongType.PK_REWARD);
                }
                break;
            case HuoDongType.TURNTABLE:
                {
                    MaLaChuanCaiUI.Create(_contentPanel, RootPanel, HuoDongType.TURNTABLE);
                }
                break;
            case HuoDongType.LANSHAN:
                {
                    MaLaChuanCaiUI.Create(_contentPanel, RootPanel, HuoDongType.LANSHAN);
                }
                break;
            case HuoDongType.ZILONGZIYUN:
                {
                    MaLaChuanCaiUI.Create(_contentPanel, RootPanel, HuoDongType.ZILONGZIYUN);
                }
                break;
            case HuoDongType.HUOGUO_ZHAOJIANG:  //火锅招将
				{
                    // Unlike most pages, this one receives GameObjects: the content panel's object
                    // and the window's own object instead of RootPanel.
                    ZhenYingZhaoJiangUIHandle.Create(_contentPanel.gameObject,gameObject);
				}
				break;
            case HuoDongType.CHONGZHI_LEIJI:    //充值累积
				{
					ChongZhiLeiJiUI.Create (_contentPanel,RootPanel);
				}
				break;
            case HuoDongType.XIAOFEI_LEIJI:     //消费累计
				{
					XiaoFeiLJUI.Create (_contentPanel,RootPanel);
				}
				break;
            case HuoDongType.CHONGZHI_RANK: //##充值排行榜
                {
                    ChongZRankUIHandle.Create(_contentPanel, RootPanel);
                }
                break;
            case HuoDongType.CHONGZHI_DOUBLE://##充值翻倍
                {
                    ChongDoubleUIHandle.Create(_contentPanel, RootPanel);
                }
                break;

            case HuoDongType.QIANDAO:         //每日签到
                {
                    // The sign-in page receives only the content panel's GameObject together with
                    // the constant 1.
                    CheckUIHandle.Create(_contentPanel.gameObject,1);
                }
                break;
            case HuoDongType.SHENJI_LIBAO:        //等级礼包
                {
                    UpLevelGiftUIHandle.Create(_contentPanel);
                }
                break;
            case HuoDongType.DUIHUAN_LIBAO: //兑换
                {
                    ExchangeUIHandle.Create(_contentPanel);
                }
                break;
            case HuoDongType.ROULETTE://幸运转盘
                {
                    Roulette.Create(_contentPanel);
                }
                break;
			case HuoDongType.FORTUNE_WHEEL://幸运转盘
				{
					FortuneWheelUIHandle.create(_contentPanel);
				}
                break;
            case HuoDongType.LOGIN_GIFT:
                LoginPrizeUI.Create(_contentPanel, RootPanel);
                break;
            case HuoDongType.LOGIN_REWARD:
                TreasureHuntUIHandle.Create(_contentPanel);
                break;
            case HuoDongType.BUSSINESSMAN_GIFT:
                {
                    MysteriousBusinessmanUIHandle.Create(_contentPanel);
                }
                break;
            case HuoDongType.MID_AUTUMN:
                MidAutumnUIHandle.Create(_contentPanel);
                break;
            case HuoDongType.GROUP_BUYING:
                GroupBuying.Create(_contentPanel);
                break;
            case HuoDongType.WELLCOME_FAN:
                DailyCharge.Create(_contentPanel);
                break;
		}
	}

    private void OnDestroy()
    {
        // Handlers are detached before the static hook is cleared. After that, _HotDot calls fall
        // back to the logging stub.
        UnRegister();
        _HotDot = null;
    }

	private void UnRegister()
	{
		// Detaches only the buttons recorded in Start, the same set that received the handler.
		for (int i = 0; i < _huodongButton.Count; ++i)
			_huodongButton[i].Click -= clickEventHandler;
		
		// _closeButton is assigned in Start, so this line relies on Start having run before the
		// object is destroyed.
		_closeButton.Click -= closeButton;
	}

    /// <summary>
    /// Answers whether the list would have anything to show, without creating any UI. It uses the
    /// same open check as Start and hides the fund after everything has been claimed. It does not
    /// apply Start's level-gift availability filter.
    /// </summary>
    public static bool HasHuoDongOpen()
    {
        bool isShow = false;

        // The loop always visits every entry; isShow only ever goes from false to true.
        for (int i = 0; i < HuoDongTypeList.Count; ++i)
        {
            if (!IsHuoDongOpen(HuoDongTypeList[i]))
                continue;
            //寻龙探宝进度额外筛选一次
            if (HuoDongTypeList[i] == HuoDongType.TOUZI_JIJIN)
            {
                if (!ChengZhangJiJinDetailUI.IsAllGot())
                    isShow = true;
            }
            else
            {
                isShow = true;
            }
        }

        return isShow;
    }
    /// <summary>
    /// 获取活动开始的时间
    /// </summary>
    /// <param name="huodongType"></param>
    /// <returns></returns>
    public static string GetOpenTime(HuoDongType huodongType)
    {
         // Indexes the config directly, so the type must be present in GameData.HuoDongConfig.
         HuoDongLimitData _HuoDongLimitData = GameData.HuoDongConfig[huodongType];   
         DateTime beginDateTime = TimeUtil.ToDateTime(_HuoDongLimitData.Begin, false);
         DateTime endDateTime = TimeUtil.ToDateTime(_HuoDongLimitData.Close, false);
        // Passes the month, day, hour and minute of the begin time, then of the close time, to
        // Strcat together with the localized template.
        string timStr = CommonUtil.Strcat(StrDict.GetStr("huodong_open_time"), beginDateTime.Month, beginDateTime.Day, beginDateTime.Hour, beginDateTime.Minute, 
                                      endDateTime.Month, endDateTime.Day, endDateTime.Hour, endDateTime.Minute);
        return timStr;
    }

    /// <summary>
    /// 普通创建方法
    /// </summary>
    /// <param name="root"></param>
    public static void Create(dfControl root, HuoDongType firstShow = HuoDongType.Empty)
    {
        // Adds the window prefab under root and attaches this component to it. The component's
        // Start runs later and builds the buttons.
        var panel = root.AddPrefabConcentric("UIPanel/HuoDong/HuoDong");
        var ui = panel.gameObject.AddComponent<HuoDongListUI>();
        ui.RootPanel = root;
        // Set here because Start reads it. Leaving the default Empty lets Start choose the first
        // activity it shows.
        ui._firstShow = firstShow;
    }
}
