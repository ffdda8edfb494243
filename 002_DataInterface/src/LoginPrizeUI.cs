/*
 * Builds and refreshes the daily sign-in reward panel shown in the activity list. Static state is
 * shared by the panel instance and by static callers such as the badge check: the prize table from
 * server data, per-day taken flags decoded from a role bit field, and a stored timestamp. Create
 * adds the prefab and registers the reward reply handler, and Start then builds one row per day
 * and sets each row's button. Tapping the enabled button sends a take request, and the reply
 * refreshes the flags and buttons. OnDestroy detaches the click handlers, effects and reply
 * handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 签到有礼活动
public class LoginPrizeUI: MonoBehaviour {
    // 签到累积时间
    private static int loginPrizeRecord;
    /// <summary>
    /// Timestamp from role data slot 59; GetHotDotState treats a value on today's server date as
    /// meaning today's prize is already handled.
    /// </summary>
    private static int loginPrizeTime;

    // 签到列表
    private static Dictionary<string, object> loginPrizeInfo;

    /// <summary>
    /// Taken flag per day, keyed "1" to "32" as strings holding boxed bools and rebuilt by
    /// UpdateLoginPrize; days past 32 get no entry, so the day loops rely on the prize table
    /// holding at most 32 days.
    /// </summary>
    private static Dictionary<string, object> takeStatuList = new Dictionary<string, object>();

    private dfControl RootPanel;

    private dfControl loginPrizePanel;
    private dfControl itemScrollPanel;
    /// <summary>
    /// Every prize icon across all rows, keyed 1, 2, 3 and so on in creation order, so OnDestroy
    /// can walk 1..Count.
    /// </summary>
    private Dictionary<int, dfControl> itemIconList = new Dictionary<int, dfControl>();

    /// <summary>
    /// Take button and taken stamp of each row, keyed by day number starting at 1.
    /// </summary>
    private Dictionary<int, dfControl> takeButtonList = new Dictionary<int, dfControl>();
    private Dictionary<int, dfControl> takedStampList = new Dictionary<int, dfControl>();

    // 开放时间
    private dfLabel OpenTime;

    /// <summary>
    /// Fields are set before Init registers the reply handler; the rows themselves are built later,
    /// when Unity calls Start.
    /// </summary>
    public static void Create(dfPanel contentPanel, dfControl rootPanel){
        dfControl LoginPrizePanel = contentPanel.AddPrefabConcentric("UIPanel/HuoDong/LoginPrize/LoginPrizeUI");

        LoginPrizeUI loginPrizeUI = LoginPrizePanel.AddComponent<LoginPrizeUI>();
        loginPrizeUI.RootPanel = rootPanel;
        loginPrizeUI.loginPrizePanel = LoginPrizePanel;

        loginPrizeUI.Init();
    }

    public void Awake(){
    }

    public void Start(){
        // ShowPrizeList reads loginPrizeInfo before UpdateLoginPrize runs here, so it uses the
        // table left by an earlier static UpdateLoginPrize or GetHotDotState call.
        ShowPrizeList();
        UpdateLoginPrize();
        UpdateTakeButton();
    }

    // 取最大可领取id
    private static int GetMaxIndex(){

        // Returns the first day, counting from 1, whose flag is false, or 0 once every day is
        // taken; for example, flags true, true, false give 3.
        for (int i = 1; i <= loginPrizeInfo.Count; i++) {
            var Dict = loginPrizeInfo["" + i] as Dictionary<string, object>;

            if (Boolean.Parse(takeStatuList["" + i].ToString()) == false) {
                return i;
            }
        }

        return 0;
    }
	
    // 登录有礼的热点状态
    public static bool GetHotDotState(){
        // Reloads the static state first, so callers outside an open panel also see current flags.
        UpdateLoginPrize();

        var i = GetMaxIndex();

        // 服务器当前时间的日期
        var time = TimeUtil.ToDateTime(loginPrizeTime, false);
        var nowTime = TimeUtil.ToDateTime(TimeUtil.GetServerStandardTimeStamp(), false);

        // No badge when every day is taken, or when the stored time has the same year and day of
        // year as server now, so at most one take is offered per server day.
        if (i == 0 || ((time.Year == nowTime.Year) && (time.DayOfYear == nowTime.DayOfYear))) {
            return false;
        }

        return true;
    }

    public static void UpdateLoginPrize(){
        loginPrizeInfo = GameData.ServiceData[13] as Dictionary<string, object>;

        loginPrizeRecord = GameData.roleProperty.roleData[58];

        loginPrizeTime = GameData.roleProperty.roleData[59];

        // Cleared first because Dictionary.Add throws on a key that already exists.
        takeStatuList.Clear();
        // The shift comes before the test, so bit 0 is skipped and day n reads bit n: a record of
        // 6 (binary 110) gives day 1 true, day 2 true and day 3 false.
        for (int i = 0; i < 32; i++) {
            loginPrizeRecord >>= 1;
            var a = loginPrizeRecord & 1;
            takeStatuList.Add("" + (i + 1), a == 1 ? true : false);
        }
    }

    // 消息注册
    public void Init(){
        // The reply arrives through MsgHandler; this registration is undone in OnDestroy.
        MsgHandler.RegistRequestFun(eMsgRequestType.RequestType_TakeLoginReward, OnTakeLoginPrizeResult);
    }

    public void OnTakeLoginPrizeResult(Dictionary<string, object> msg){
        WaitUIHandle.Stop();
        int TypeState = Convert.ToInt32(msg["response_type"]);
        // Prizes are shown only for response_type 0, but the flags and buttons are refreshed after
        // any reply.
        if (TypeState == 0) {
            CommonUtil.DisplayPrizeWithWebData(gameObject, msg["prize_list"] as Dictionary<string, object>, StrDict.GetStr("getprice"));
        }

        UpdateLoginPrize();
        UpdateTakeButton();
    }

    // 显示奖品
    public void ShowPrizeList(){
        itemScrollPanel = loginPrizePanel.Find("ItemList");
        OpenTime = loginPrizePanel.Find("OpenTime") as dfLabel;

        OpenTime.Text = HuoDongListUI.GetOpenTime(HuoDongType.LOGIN_PRIZE);

        // One row per day; each take button carries its day number in Tag, which TakePrize puts
        // into its hint.
        for (int i = 1; i <= loginPrizeInfo.Count; i++) {
            var Dict = loginPrizeInfo["" + i] as Dictionary<string, object>;
            var itemPanel = itemScrollPanel.AddPrefab("UIPanel/HuoDong/LoginPrize/LoginItemList");

            var day = itemPanel.Find("LoginDayDes") as dfLabel;
            var take = itemPanel.Find("TakeButton");
            var taked = itemPanel.Find("TakedStamp");

            take.Tag = i;
            take.Click += TakePrize;

            takeButtonList.Add(i, take);
            takedStampList.Add(i, taked);

            day.Text = CommonUtil.Strcat(StrDict.GetStr("login_day_desc"), i);

            var Panel = itemPanel.Find("ItemPanel") as dfScrollPanel;
            // Items within a day are also keyed "1" to "n".
            for (int j = 1; j <= Dict.Count; j++) {
                var iconAsset = Panel.AddPrefab("UIPanel/HuoDong/LoginPrize/LoginItem");
                var ItemPrize = Dict["" + j] as Dictionary<string, object>;

                var type = ItemPrize["object_type"].ToInt();
                var id = ItemPrize["attach_type"].ToInt();
                var count = ItemPrize["attach_count"].ToInt();
                var lv = ItemPrize["attach_level"].ToInt();

                var desc = iconAsset.Find("Des") as dfLabel;
                var desBKG = iconAsset.Find("DesBKG") as dfSprite;
                var spr = iconAsset.Find("Icon") as dfSprite;

                desc.Text = "" + count;
                desBKG.IsVisible = true;
                CommonUtil.SetIcon(spr, type, id);


                // 如果是卡牌或宝物，显示一个碎片
                if (type == 10 || type == 17) {
                    var segment = iconAsset.Find("suipian") as dfSprite;
                    segment.IsVisible = true;
                }

                iconAsset.Tag = ItemPrize;
                iconAsset.Click += ShowItemInfo;

                itemIconList.Add(itemIconList.Count + 1, iconAsset);
            }
        }
    }

    public void UpdateTakeButton(){
        // 刷新
        for (int i = 1; i <= loginPrizeInfo.Count; i++) {
            var Dict = loginPrizeInfo["" + i] as Dictionary<string, object>;
            var take = takeButtonList[i];
            var taked = takedStampList[i];

            // Taken days show the stamp; untaken days show a grey button, which TakePrize treats
            // as not yet takeable.
            if (Boolean.Parse(takeStatuList["" + i].ToString())) {
                take.IsVisible = false;
                taked.IsVisible = true;
            } else {
                take.IsVisible = true;
                take.IsGray = true;
                taked.IsVisible = false;
            }

            // Any glow effect left from an earlier refresh is removed, so that only the current
            // day keeps one.
            var Babble = take.Find("UIEffectLingqu(Clone)");
            if (Babble) {
                Babble.IsVisible = false;
                GameObject.Destroy(Babble.gameObject);
            }
        }

        // Only the first untaken day is enabled and given the effect, and only when GetHotDotState
        // allows a take today; that call also reloads the flags.
        if (GetHotDotState()) {
            var i = GetMaxIndex();
            takeButtonList[i].IsVisible = true;
            takeButtonList[i].IsGray = false;

            var Babble = takeButtonList[i].Find("UIEffectLingqu(Clone)");
            if (Babble == null) {
                Babble = takeButtonList[i].AddPrefab("_UIEffectAnim/UIEffectLingqu");
                Babble.SetSize(160, 82);
                Babble.SetRelativePosition(-17, -10, 0);
                Babble.BringToFront();
            }
        }

        // Lets the activity list recompute its own badge after the flags change.
        HuoDongListUI._HotDot();
    }

    // 领奖
    public void TakePrize(dfControl control, dfMouseEventArgs mouseEvent){
        // A grey button only shows a hint with that row's day number.
        if (control.IsGray) {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("login_prize_wrongtime"), (int)control.Tag));
        } else {
            var sendData = new Dictionary<string, object>();
            // The request carries only flag 0 and no day number.
            sendData.Add("flag", 0);
            Network.SendCommonMsg(eMsgEventID.player_login_reward_req, sendData);
            // The wait overlay stays until OnTakeLoginPrizeResult stops it.
            WaitUIHandle.Start(20, "wait_server_tip_default");
        }
    }

    public void ShowItemInfo(dfControl control, dfMouseEventArgs mouseEvent){
        // Tag holds the prize entry set in ShowPrizeList; only object_type and attach_type are
        // passed on.
        var data = control.Tag as Dictionary<string, object>;

        int type = data["object_type"].ToInt();
        int id = data["attach_type"].ToInt();
        int count = data["attach_count"].ToInt();
        int lv = data["attach_level"].ToInt();
        CommonUtil.ShowInfo(type, id);
    }

    public void OnDestroy(){
        // Walks the sequential keys of itemIconList to detach each icon's handler.
        for (int i = 1; i <= itemIconList.Count; i++) {
            itemIconList[i].Click -= ShowItemInfo;
        }

        for (int i = 1; i <= loginPrizeInfo.Count; i++) {
            var Babble = takeButtonList[i].Find("UIEffectLingqu(Clone)");
            if (Babble) {
                Babble.IsVisible = false;
                GameObject.Destroy(Babble.gameObject);
            }

            takeButtonList[i].Click -= TakePrize;
        }

        MsgHandler.UnRegistRequestFun(eMsgRequestType.RequestType_TakeLoginReward, OnTakeLoginPrizeResult);
    }
}
