/*
 * Shows the VIP special-offer page: a horizontal row of one button per VIP level from the config
 * in GameData.ServiceData[1], and a detail area for the selected level with its original and sale
 * price in gold, its first reward item and a buy button. Start looks up every control, builds the
 * level buttons, selects the player's own level through showVipContent, and starts two coroutines:
 * one ticks the activity countdown each second and one scrolls the row to that level.
 * showVipContent is the single place that sets _selectVIPLevel and _currentSalePrice, which the
 * buy handler and the server reply then read. A purchase sends buy_level to the server, and the
 * reply handler displays that level's rewards and re-evaluates the button from the bought-levels
 * bit flag.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Text;
using UnityEngine;

public class VIPTeHuiUI : MonoBehaviour {

    private dfScrollPanel _vipScrollPanel;
    private Dictionary<string, object> _vipConfig;
    private int _vipLevel;
    /// <summary>
    /// Level buttons in level order, so index i holds the button for level i; showVipContent
    /// indexes this list by level.
    /// </summary>
    private List<dfControl> _vipButtonList = new List<dfControl>();
    private dfLabel _salePriceLabel;
    private dfLabel _originalPrizeLabel;
    private dfButton _buyButton;
    private dfButton _leftButton;
    private dfButton _rightButton;
    private dfLabel _vipTip;
    private dfLabel _countDownLabel;
    private dfSprite _vipItem;
    private dfLabel _vipItemCount;
    private dfSprite _gotTip;
    /// <summary>
    /// Button currently drawn as selected, restored to its normal look when another level is
    /// chosen; null until the first showVipContent call.
    /// </summary>
    private dfControl _lastChooseVipButton;
    private dfLabel _vipTitle;
    /// <summary>
    /// Object type and type ID of the selected level's first reward item, passed to
    /// CommonUtil.ShowInfo when the item icon is clicked.
    /// </summary>
    private int _itemTypeID;
    private int _itemObjectType;
    /// <summary>
    /// Level whose offer is on screen. It may be above the player's own level, which is why buying
    /// checks it against VipLevel.
    /// </summary>
    private int _selectVIPLevel;
    private int _endTimeStamp = 0;
    private int _currentSalePrice;
    /// <summary>
    /// Pixels that one arrow click scrolls the row; also used to compute the initial scroll offset.
    /// </summary>
    private int _vipWidth = 150;
    /// <summary>
    /// Seconds left until the activity closes. It is computed once in Start and then decremented on
    /// each one-second tick of UpdateCountDown, so it is not re-synced with server time.
    /// </summary>
    private int _countDown;

    /// <summary>
    /// Set by Create before Start runs; the reward display in RecvGetBuySpecialVipBag is attached
    /// to its game object.
    /// </summary>
    public dfControl RootPanel { get; set; }

    void Start() {
        _vipScrollPanel = transform.Find("SelectVIP/Scroll").GetComponent<dfScrollPanel>();

        _vipTitle = transform.Find("VIPContent/Content/Title/Label").GetComponent<dfLabel>();
        _salePriceLabel = transform.Find("VIPContent/Content/Bkg/SalePrice/Price").GetComponent<dfLabel>();
        _originalPrizeLabel = transform.Find("VIPContent/Content/Bkg/OriginalPrice/Price").GetComponent<dfLabel>();

        _countDownLabel = transform.Find("VIPContent/Content/Bkg/VIPTip/CountDown").GetComponent<dfLabel>();
        // The close time stamp minus the server time gives the seconds left; a result of zero or
        // below hides the countdown label on the first tick.
        _endTimeStamp = (int)HuoDongListUI.GetHuoDongCloseTimeStamp(HuoDongType.VIPTeHui);
        _countDown = (int)(_endTimeStamp - TimeUtil.GetServerStandardTimeStamp());
        StartCoroutine("UpdateCountDown");

        _vipTip = transform.Find("VIPContent/Content/Bkg/VIPTip").GetComponent<dfLabel>();
        _buyButton = transform.Find("VIPContent/Content/Buy").GetComponent<dfButton>();
        _buyButton.Click += clickBuyEventHandler;
        _gotTip = transform.Find("VIPContent/Content/GotTip").GetComponent<dfSprite>();
        _vipItem = transform.Find("VIPContent/Content/Item").GetComponent<dfSprite>();
        _vipItem.Click += clickVipItem;
        _vipItemCount = transform.Find("VIPContent/Content/Item/Count").GetComponent<dfLabel>();

        _rightButton = transform.Find("SelectVIP/Right").GetComponent<dfButton>();
        _rightButton.Click += clickScrollButton;
        // Tags hold the scroll direction: +1 moves right by one button width and -1 moves left.
        // clickScrollButton multiplies the tag by _vipWidth.
        _rightButton.Tag = 1;
        _leftButton = transform.Find("SelectVIP/Left").GetComponent<dfButton>();
        _leftButton.Click += clickScrollButton;
        _leftButton.Tag = -1;

        _vipLevel = GameData.roleProperty.VipLevel;
        _vipConfig = GameData.ServiceData[1] as Dictionary<string, object>;
        Dictionary<string, object> currentVipConfig = _vipConfig[_vipLevel.ToString()] as Dictionary<string, object>;
        // Adds one button per config entry, tagged with its index. The loop relies on the config
        // keys being "0" to Count-1, because showVipContent looks entries up by index.ToString().
        for (int i = 0; i <= _vipConfig.Count - 1; i++) {
            dfControl control = _vipScrollPanel.AddPrefab("UIPanel/HuoDong/VIPTeHui/VIPButton");
            _vipButtonList.Add(control);
            control.Click += clickVipEventHandler;
            control.Tag = i;

            // Each digit of the level is a sprite named after that digit. Level 12 gives sprites
            // "1" and "2" side by side at x 60 and 77, while a single digit such as 7 sits at x 63
            // with the second sprite hidden.
            string levelText = i.ToString();
            dfButton number1 = control.Find("Level1") as dfButton;
            number1.BackgroundSprite = levelText[0].ToString();
            dfButton number2 = control.Find("Level2") as dfButton;
            if (levelText.Length > 1) {
                number2.IsVisible = true;
                number2.BackgroundSprite = levelText[1].ToString();
                number1.RelativePosition = new Vector3(60f, 42f, 0f);
                number2.RelativePosition = new Vector3(77f, 42f, 0f);
            } else {
                number2.IsVisible = false;
                number1.RelativePosition = new Vector3(63f, 42f, 1f);
            }
        }

        // Selects the player's own level first, so the detail area and buy button reflect it
        // before any click.
        showVipContent(_vipLevel);
        StartCoroutine("ScrollToPosition");

        // Handler for the purchase reply; UnRegister removes it when the component is destroyed.
        MsgHandler.RegistRequestFun(eMsgRequestType.Type_Vip_Prize_Num, RecvGetBuySpecialVipBag);
    }

    /// <summary>
    /// Splits the remaining seconds into days, hours, minutes and seconds, then picks the shortest
    /// format whose leading unit is non-zero. 90061 seconds gives 1 day, 1 hour, 1 minute and 1
    /// second with hz_countdown1, while 75 seconds gives 1 minute 15 seconds with hz_countdown3.
    /// The loop runs for the component's lifetime and hides the label once the count reaches zero.
    /// </summary>
    private IEnumerator UpdateCountDown() {
        while (true) {
            int leftCountDown = _countDown;
            if (leftCountDown > 0) {
                int day = leftCountDown / (24 * 3600);
                leftCountDown -= day * (24 * 3600);

                int hour = leftCountDown / 3600;
                leftCountDown -= hour * 3600;

                int minute = leftCountDown / 60;
                leftCountDown -= minute * 60;
                int second = leftCountDown;

                StringBuilder strBuilder = new StringBuilder();
                string formatStr = string.Empty;
                if (minute <= 0 && hour <= 0 && day <= 0) {
                    formatStr = strBuilder.AppendFormat(StrDict.GetStr("hz_countdown4"), second).ToString();
                } else if (hour <= 0 && day <= 0) {
                    formatStr = strBuilder.AppendFormat(StrDict.GetStr("hz_countdown3"), minute, second).ToString();
                } else if (day <= 0) {
                    formatStr = strBuilder.AppendFormat(StrDict.GetStr("hz_countdown2"), hour, minute, second).ToString();
                } else {
                    formatStr = strBuilder.AppendFormat(StrDict.GetStr("hz_countdown1"), day, hour, minute, second).ToString();
                }
                _countDownLabel.Text = formatStr;
                _countDown--;
            } else {
                _countDownLabel.IsVisible = false;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Sets the scroll offset once, after the end of the frame, rather than inside Start where the
    /// buttons are added. Level 5 scrolls to (5-2)*150 = 450 pixels, leaving two buttons to its
    /// left; levels 0 to 2 clamp to 0.
    /// </summary>
    private IEnumerator ScrollToPosition() {
        yield return new WaitForEndOfFrame();

        _vipScrollPanel.ScrollPosition = new Vector2(Mathf.Max(0, (_vipLevel - 2) * _vipWidth), 0f); ;
    }

    /// <summary>
    /// Bit n of SpecialVipBagFlag marks level n's offer as already bought, so a flag of 5 (binary
    /// 101) means levels 0 and 2 are bought. The flag is read fresh from GameData on each call.
    /// </summary>
    private bool IsGetVipPrize(int index) {
        int specialVipBagFlag = GameData.roleProperty.SpecialVipBagFlag;
        return (specialVipBagFlag & (1 << index)) != 0;
    }

    /// <summary>
    /// Checks three states in order. A level above the player's gets a grey buy button, a bought
    /// level hides the button and shows the got tip, and any other level gets an active button.
    /// </summary>
    private void RefreshButtonStatus() {
        if (GameData.roleProperty.VipLevel < _selectVIPLevel) {
            _buyButton.IsVisible = true;
            _buyButton.IsGray = true;
            _gotTip.IsVisible = false;
        } else if (IsGetVipPrize(_selectVIPLevel)) {
            _buyButton.IsVisible = false;
            _gotTip.IsVisible = true;
        } else {
            _buyButton.IsVisible = true;
            _buyButton.IsGray = false;
            _gotTip.IsVisible = false;
        }
    }

    /// <summary>
    /// Shows a hint and stops when the level is already bought or is above the player's level. It
    /// opens the recharge prompt when gold is below the sale price; otherwise it sends the purchase
    /// and shows a wait overlay that RecvGetBuySpecialVipBag stops.
    /// </summary>
    private void clickBuyEventHandler(dfControl control, dfMouseEventArgs mouseEvent) {
        if (IsGetVipPrize(_selectVIPLevel)) {
            CommonUtil.DisplayHint(StrDict.GetStr("viptehui_tip3"));
            return;
        }

        if (GameData.roleProperty.VipLevel < _selectVIPLevel) {
            CommonUtil.DisplayHint(StrDict.GetStr("viptehui_tip5"));
            return;
        }

        if (GameData.roleProperty.GoldCoin < _currentSalePrice) {
            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
        } else {
            Dictionary<string, object> dict = new Dictionary<string, object> {
                {"buy_level", _selectVIPLevel}
            };

            Network.SendCommonMsg(eMsgEventID.MsgEventId_BuySpecialVip, dict);
            WaitUIHandle.Start(20, "wait_server_tip_default");
        }
    }

    private void clickScrollButton(dfControl control, dfMouseEventArgs mouseEvent) {
        int direction = (int)control.Tag;
        // Moves the offset by one button width per click in the tagged direction; no clamping is
        // done here.
        _vipScrollPanel.ScrollPosition += new Vector2(direction * _vipWidth, 0f);
    }

    private void clickVipItem(dfControl control, dfMouseEventArgs mouseEvent) {
        CommonUtil.ShowInfo(_itemObjectType, _itemTypeID);
    }

    /// <summary>
    /// Moves the highlight from the previous button to this one: an enlarged frame sprite, a
    /// visible effect, and the button disabled while selected. It then records the level in
    /// _selectVIPLevel, fills the title, tip, prices and first reward item from the level's config
    /// entry, and refreshes the buy button.
    /// </summary>
    private void showVipContent(int vipIndex) {
        // chage the bg
        if (_lastChooseVipButton != null) {
            _lastChooseVipButton.Enable();
            dfSprite bgSprite = _lastChooseVipButton.Find("ButtonSprite") as dfSprite;
            if (bgSprite != null) {
                bgSprite.SpriteName = "vip_frame";
                bgSprite.Size = new Vector2(104f, 102f);
            }

            dfSprite effectSprite = _lastChooseVipButton.Find("ButtonEffect") as dfSprite;
            if (effectSprite != null) {
                effectSprite.IsVisible = false;
            }
        }

        dfControl vipButton = _vipButtonList[vipIndex];
        if (vipButton != null) {
            vipButton.Disable();
            _lastChooseVipButton = vipButton;
            dfSprite sprite = vipButton.Find("ButtonSprite") as dfSprite;
            if (sprite != null) {
                sprite.SpriteName = "vip_frame_2";
                sprite.Size = new Vector2(132f, 126f);
            }

            dfSprite effectSprite = vipButton.Find("ButtonEffect") as dfSprite;
            if (effectSprite != null) {
                effectSprite.IsVisible = true;
            }
        }

        _selectVIPLevel = vipIndex;
        _vipTip.Text = new StringBuilder().AppendFormat(StrDict.GetStr("viptehui_tip1"), vipIndex).ToString();

        // In the level's config entry, key 25 is shown as the original price and key 24 is the
        // sale price used for both the label and the gold check. Key 26 holds the reward items
        // keyed "1", "2" and so on, and only item "1" is shown here.
        Dictionary<string, object> currentVipConfig = _vipConfig[vipIndex.ToString()] as Dictionary<string, object>;
        _originalPrizeLabel.Text = currentVipConfig[25.ToString()] + StrDict.GetStr("gold");
        _currentSalePrice = Convert.ToInt32(currentVipConfig[24.ToString()]);
        _salePriceLabel.Text = _currentSalePrice + StrDict.GetStr("gold");

        String strVipIndex = vipIndex.ToString();
        _vipTitle.Text = new StringBuilder().AppendFormat(StrDict.GetStr("viptehui_tip4"), vipIndex).ToString();
        Dictionary<string, object> itemsList = currentVipConfig[26.ToString()] as Dictionary<string, object>;
        Dictionary<string, object> itemInfo = itemsList["1"] as Dictionary<string, object>;
        _vipItemCount.Text = itemInfo["attach_count"].ToString();
        _itemObjectType = Convert.ToInt32(itemInfo["object_type"]);
        _itemTypeID = Convert.ToInt32(itemInfo["attach_type"]);
        CommonUtil.SetIcon(_vipItem, _itemObjectType, _itemTypeID);

        RefreshButtonStatus();
    }

    /// <summary>
    /// Stops the wait overlay on every reply. Only response type 0 displays rewards: each entry of
    /// the selected level's key-26 list, read as "1" up to Count, becomes a PrizeTable. The level
    /// used is the one selected when the reply arrives.
    /// </summary>
    private void RecvGetBuySpecialVipBag(Dictionary<string, object> msg) {
        WaitUIHandle.Stop();

        int responseType = Convert.ToInt32(msg["response_type"]);
        if (responseType == 0) {
            Dictionary<string, object> vipConfig = _vipConfig[_selectVIPLevel.ToString()] as Dictionary<string, object>;
            Dictionary<string, object> prizeList = vipConfig[26.ToString()] as Dictionary<string, object>;
            List<PrizeTable> prize = new List<PrizeTable>();
            for (int i = 1; i <= prizeList.Count; i++) {
                Dictionary<string, object> prizeConfig = prizeList[i.ToString()] as Dictionary<string, object>;
                PrizeTable prizeTable = new PrizeTable();
                prizeTable.objectType = Convert.ToInt32(prizeConfig["object_type"]);
                prizeTable.attachType = Convert.ToInt32(prizeConfig["attach_type"]);
                prizeTable.attachCount = Convert.ToInt32(prizeConfig["attach_count"]);
                prize.Add(prizeTable);
            }

            CommonUtil.DisplayPrize(RootPanel.gameObject, prize, String.Empty);
            // RefreshButtonStatus reads the bought flag from GameData again, so the button can
            // switch to the got tip.
            RefreshButtonStatus();
        }
    }

    private void clickVipEventHandler(dfControl control, dfMouseEventArgs mouseEvent) {
        // The tag set in Start is the level index.
        int vipIndex = (int)control.Tag;
        showVipContent(vipIndex);
    }

    void OnDestroy() {
        UnRegister();
    }

    /// <summary>
    /// Detaches every click handler attached in Start and the purchase reply handler, so no
    /// callback reaches this component after destruction.
    /// </summary>
    private void UnRegister() {
        for (int i = 0; i < _vipButtonList.Count; i++) {
            _vipButtonList[i].Click -= clickVipEventHandler;
        }

        _buyButton.Click -= clickBuyEventHandler;
        _rightButton.Click -= clickScrollButton;
        _leftButton.Click -= clickScrollButton;
        _vipItem.Click -= clickVipItem;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.Type_Vip_Prize_Num, RecvGetBuySpecialVipBag);
    }


    /// <summary>
    /// Instantiates the page prefab centred in contentPanel and attaches this component. Unity runs
    /// Start later, after RootPanel has been set here.
    /// </summary>
    public static void Create(dfPanel contentPanel, dfControl rootPanel) {
        dfControl vipTeHui = contentPanel.AddPrefabConcentric("UIPanel/HuoDong/VIPTeHui/VIPTeHui");
        VIPTeHuiUI entity = vipTeHui.AddComponent<VIPTeHuiUI>();
        entity.RootPanel = rootPanel;
    }
}
