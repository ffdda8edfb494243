/*
 * Builds and runs a month-card panel. A static factory loads the panel prefab under the given
 * parent, or under the last active GUI manager, then attaches this component and calls Init. Init
 * picks the order entry, wires the buttons and a server response handler, and then calls Refresh.
 * Refresh works out how many days are left on the card and draws them as digit sprites. The small
 * variant also decides whether today's reward can be claimed, and Receive sends the claim, whose
 * response refreshes the panel again. Closing destroys the panel and then runs the stored
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MonthCardHandle : MonoBehaviour {
    private dfControl root;
    private dfControl monthCardPanel;
    private dfRichTextLabel timeleft;
    private dfButton buyBtn;
    private dfControl receiveBtn;
    private dfControl pad;
    private dfControl buyDesc;
    private dfControl receiveDesc;
    private dfSprite receiveDescPic;
    /// <summary>
    /// Starting position of the digit pad, captured once in Init so that each Refresh offsets it
    /// from the same base and the shifts never pile up.
    /// </summary>
    private Vector3 numPos;
    private OrderItemProperty orderProperty;

    private System.Action cb = null;
    /// <summary>
    /// Set only by Init(true); makes Refresh also update the claim picture and the state of the
    /// Receive button.
    /// </summary>
    private bool isSmall;
    /// <summary>
    /// Written by Refresh in the small variant and checked by Receive before any request is sent.
    /// </summary>
    private bool receiveAvailable;

    /// <summary>
    /// Shown in the success hint only; it is not sent to the server.
    /// </summary>
    private readonly int monthcardGoldNumber = 100;

    /// <summary>
    /// Opens the full panel, which has a Buy button, and stores the root and callback for later
    /// Detail, Buy and close calls.
    /// </summary>
    public static void Create(dfControl RootPanel = null, System.Action callback = null) 
    {
        dfControl monthCardPanel;
        if (RootPanel == null)
        {
            dfGUIManager newManager = dfGUIManager.ActiveManagers.LastOrDefault();
            GameObject go = ResourceManager.Instance.LoadResource("UIPanel/ChargeUI/MonthCardPanel") as GameObject;
            monthCardPanel = newManager.AddPrefab(go);
        }
        else
            monthCardPanel = RootPanel.AddPrefab("UIPanel/ChargeUI/MonthCardPanel");

        monthCardPanel.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);

        MonthCardHandle script = monthCardPanel.AddComponent<MonthCardHandle>();
		script.monthCardPanel = monthCardPanel;
		script.cb = callback;
        script.root = RootPanel;
        script.Init();
    }

    /// <summary>
    /// Opens the small claim panel, but falls back to the full panel when the card end time is
    /// already in the past. An end time exactly equal to now still gets the small panel.
    /// </summary>
    public static void CreateSmall(dfControl RootPanel = null, System.Action callback = null)
    {
        long curTime = TimeUtil.GetServerStandardTimeStamp();
        long endTime = GameData.roleProperty.MonthCardTime - TimeUtil.GetServerStandardTimeStamp();
        if (endTime < 0)
        {
            Create(RootPanel, callback);
            return;
        }
        dfControl monthCardPanel;
        if (RootPanel == null)
        {
            dfGUIManager newManager = dfGUIManager.ActiveManagers.LastOrDefault();
            GameObject go = ResourceManager.Instance.LoadResource("UIPanel/ChargeUI/MonthCardPanel") as GameObject;
            monthCardPanel = newManager.AddPrefab(go);
        }
        else
            monthCardPanel = RootPanel.AddPrefab("UIPanel/ChargeUI/MonthCardPanel");

        monthCardPanel.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);

        MonthCardHandle script = monthCardPanel.AddComponent<MonthCardHandle>();
        script.monthCardPanel = monthCardPanel;
        script.cb = callback;
        script.root = RootPanel;
        script.Init(true);
    }

    /// <summary>
    /// A new claim day starts at 03:00. Shifting the last claim time back 3 hours, cutting it to
    /// midnight, and adding one day plus 3 hours gives the first 03:00 after that claim. For
    /// example, a claim at 02:00 on day D gives 03:00 on D, and a claim at 10:00 on D gives 03:00
    /// on D+1.
    /// </summary>
    public static bool MonthCardRewardAvailable()
    {
        long curTime = TimeUtil.GetServerStandardTimeStamp();
        long monthCardTimeLeft = GameData.roleProperty.MonthCardTime - curTime;

        if (monthCardTimeLeft > 0)
        {
            long recordTime = GameData.roleProperty.MonthCardRecord;
            System.DateTime recordTimeStamp = TimeUtil.ToDateTime(recordTime);
            recordTimeStamp = recordTimeStamp.AddHours(-3);

            System.DateTime nextDayTimeStamp = new System.DateTime(recordTimeStamp.Year, recordTimeStamp.Month, recordTimeStamp.Day, 0, 0, 0);
            nextDayTimeStamp = nextDayTimeStamp.AddDays(1);
            nextDayTimeStamp = nextDayTimeStamp.AddHours(3);

            System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
            // Converts the boundary back to seconds by subtracting the epoch expressed in the
            // device's local time zone.
            System.DateTime start = localZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long nextDayStamp = (long)(nextDayTimeStamp - start).TotalSeconds;
            // Strictly later than the boundary; an expired card always returns false.
            if (curTime > nextDayStamp)
            {
                return true;
            }

        }
        return false;
    }

    void Refresh()
    {
        long curTime = TimeUtil.GetServerStandardTimeStamp();
        long monthCardTimeLeft = GameData.roleProperty.MonthCardTime - TimeUtil.GetServerStandardTimeStamp();

        if (isSmall)
        {
            dfLabel hintLabel = monthCardPanel.Find("Hint") as dfLabel;
            // An expired card shows zero days and leaves the claim picture and button as they
            // were.
            if (monthCardTimeLeft <= 0)
            {
                monthCardTimeLeft = 0;
            }

            else
            {
                long recordTime = GameData.roleProperty.MonthCardRecord;
                System.DateTime recordTimeStamp = TimeUtil.ToDateTime(recordTime);
                recordTimeStamp = recordTimeStamp.AddHours(-3);

                System.DateTime nextDayTimeStamp = new System.DateTime(recordTimeStamp.Year, recordTimeStamp.Month, recordTimeStamp.Day, 0, 0, 0);
                nextDayTimeStamp = nextDayTimeStamp.AddDays(1);
                nextDayTimeStamp = nextDayTimeStamp.AddHours(3);

                System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
                System.DateTime start = localZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                long nextDayStamp = (long)(nextDayTimeStamp - start).TotalSeconds;

                // Same 03:00 rule as MonthCardRewardAvailable, which decides the picture, its size
                // and whether the button is grayed out.
                if (TimeUtil.GetServerStandardTimeStamp() > nextDayStamp)
                {
                    receiveDescPic.SpriteName = "pic3";
                    receiveDescPic.Size = new Vector2(350f, 130f);
                    receiveAvailable = true;
                    receiveBtn.IsGray = false;

                }
                else
                {
                    receiveDescPic.SpriteName = "pic4";
                    receiveDescPic.Size = new Vector2(290f, 130f);
                    receiveAvailable = false;
                    receiveBtn.IsGray = true;
                }
            }
        }

        else if (monthCardTimeLeft <= 0)
        {
            monthCardTimeLeft = 0;
        }


        // The time left is measured to the 03:00 after the end day rather than to the raw end
        // time, so a partly used last day still counts.
        if (monthCardTimeLeft > 0)
        {
            long nowTime;
            nowTime = GameData.roleProperty.MonthCardTime;
            System.DateTime rechargeTime = TimeUtil.ToDateTime(nowTime);
            rechargeTime = rechargeTime.AddHours(-3);

            System.DateTime dstTime = new System.DateTime(rechargeTime.Year, rechargeTime.Month, rechargeTime.Day, 0, 0, 0);
            dstTime = dstTime.AddDays(1);
            dstTime = dstTime.AddHours(3);

            System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
            System.DateTime start = localZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long now = (long)(dstTime - start).TotalSeconds;
            monthCardTimeLeft = now - curTime;

        }

        // 86400 seconds per day with truncation, so 2.5 days shows as 2.
        int day = (int)(monthCardTimeLeft / 86400);

        int dayCount = 0;
        // Moves the pad left by 18 for two digits or by 35 for one digit; three or more digits
        // keep the base position.
        if (day < 100 && day >= 10)
            pad.RelativePosition = numPos - new Vector3(18f, 0f, 0f);
        else if (day < 10)
            pad.RelativePosition = numPos - new Vector3(35f, 0f, 0f);
        else
            pad.RelativePosition = numPos;


        // A zero count still draws a single "0" in Num1.
        if (day == 0)
        {
            dayCount++;
            (monthCardPanel.Find("Num1") as dfSprite).SpriteName = 0.ToString();
        }

        // Digits fill from the least significant place: 27 sets Num1 to "7" and Num2 to "2".
        while (day > 0)
        {
            dayCount++;
            int digit = day % 10;
            (monthCardPanel.Find("Num" + dayCount.ToString()) as dfSprite).SpriteName = digit.ToString();
            day /= 10;
        }

        // Blanks any unused slots up to Num3, so a shorter number leaves no stale digits.
        while (dayCount < 3)
        {
            dayCount++;
            (monthCardPanel.Find("Num" + dayCount.ToString()) as dfSprite).SpriteName = string.Empty;
        }



    }

    private void Init(bool small = false)
    {
        // 获取购买信息
        Dictionary<string, object> orderInfo = (Dictionary<string, object>)GameData.ServiceData[2];
        // Keeps only entries whose item_type is 2; if several match, the last one wins, and if
        // none match, orderProperty stays null.
        foreach (KeyValuePair<string, object> kv in orderInfo)
        {
            Dictionary<string, object> msg = kv.Value.ToMsg();
            if (msg["item_type"].ToInt() != 2)
                continue;
            orderProperty = new OrderItemProperty();
            orderProperty.ItemId = ((string)kv.Key).ToInt();
            orderProperty.ItemName = msg["item_name"].ToString();
            orderProperty.GoldCount = msg["gold_count"].ToInt();
            orderProperty.PlusCount = msg["plus_count"].ToInt();
            orderProperty.OrderMode = msg["order_mode"].ToInt();
            orderProperty.FirstCharge = msg["first_charge"].ToInt();
            orderProperty.ItemPrice = msg["item_price"].ToDouble();
            orderProperty.ProductId = msg["product_id"].ToString();
            orderProperty.ItemType = msg["item_type"].ToInt();
        }

        // Unregistered in OnDestroy, so responses stop reaching a destroyed panel.
        MsgHandler.RegistRequestFun(eMsgRequestType.eMbMsg_Request_MonthCard, ReceiveTakeMonthCardGold);

        dfControl close = monthCardPanel.Find("Close");
        close.Click += Close;

        buyBtn = monthCardPanel.Find("Buy") as dfButton;
        dfControl detail = monthCardPanel.Find("Detail");
        receiveBtn = monthCardPanel.Find("Receive");
        pad = monthCardPanel.Find("NumPad");

        buyDesc = monthCardPanel.Find("BuyDesc");
        receiveDesc = monthCardPanel.Find("ReceiveDesc");
        receiveDescPic = receiveDesc.Find("ReceiveDescPic") as dfSprite;

        // Must be read before Refresh below moves the pad.
        numPos = pad.RelativePosition;
        // The small panel wires Detail and Receive, while the full panel wires Buy; Close is wired
        // in both.
        if (small)
        {
            detail.Click += Detail;
            receiveBtn.Click += Receive;
            buyDesc.IsVisible = false;
            receiveDesc.IsVisible = true;
            isSmall = true;
        }

        else
        {
            buyBtn.Click += Buy;
            buyDesc.IsVisible = true;
            receiveDesc.IsVisible = false;
        }
        Refresh();

    }

    public void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMbMsg_Request_MonthCard, ReceiveTakeMonthCardGold);
    }

    /// <summary>
    /// Destroys the panel first and then invokes the stored callback, if there is one.
    /// </summary>
    private void close()
    {
        this.gameObject.Destroy();
        if (cb != null) {
            cb();
        }
    }

    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        this.close();
    }

    /// <summary>
    /// Swaps the small panel for the full one, passing along the same root and callback.
    /// </summary>
    public void Detail(dfControl control, dfMouseEventArgs mouseEvent)
    {
        close();
        Create(root, cb);
    }

    /// <summary>
    /// Closing runs the callback before the charge UI opens under the same root.
    /// </summary>
    public void Buy(dfControl control, dfMouseEventArgs mouseEvent)
    {
        close();
        ChargeUIHandle.Create(root);
    }

    /// <summary>
    /// Shows a wait indicator tied to the no-answer event, then asks the server for the month-card
    /// gold with a refresh flag.
    /// </summary>
    public void Receive(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (receiveAvailable)
        {
			WaitUIHandle.Start((int)eMsgEventID.eMbMsg_Client_NotAnswer_TakeMonthCardGold,"wait_server_tip_default");
            Dictionary<string, object> msg = new Dictionary<string, object>
                {
                    { "flag", (int)PropertyRefreshFlag.eRefreshFlag_Kind },
                };

            Network.SendCommonMsg((eMsgEventID)eMsgRequestType.eMsgRequest_TakeMonthCardGold, msg);
        }
        else
        {
            CommonUtil.DisplayHint("monthcard_unavailable");
        }
    }

    /// <summary>
    /// Any response stops the wait indicator. Only a success shows the gold hint and refreshes the
    /// panel from the role data.
    /// </summary>
    public void ReceiveTakeMonthCardGold(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        Debug.Log("ReceiveTakeMonthCardGold");
        int result = msg["response_type"].ToInt();
        if (result == (int)eMsgResponseType.eMbMsg_Response_Success)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("takeMonthcardGoldHint") + monthcardGoldNumber);
            Refresh();
        }
    }
}
