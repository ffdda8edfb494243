/*
 * Shows the growth-fund reward tiers as a scrolling list and lets the player claim each tier's
 * gold. The tier list is loaded once into a static cache through JiJinConfigList. Each row's state
 * comes from bits of GrowupFoundationRecord: bit 0 marks the fund as bought, and bit i+1 marks
 * tier i as claimed. A claim click checks these bits and the player level, remembers the row index
 * and sends a request. The registered response handler then shows the prize, hides claimed buttons
 * and calls the red-dot refreshers of the fund page and the activity list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One reward tier: the player level it needs and the gold it grants.
/// </summary>
public struct JiJin
{
    public int gold;
    public int level;

    /// <summary>
    /// Takes the level first and the gold second, the reverse of the order the fields are declared
    /// in.
    /// </summary>
    public JiJin(int l, int g)
    {
        this.level = l;
        this.gold = g;
    }
}
    
public class ChengZhangJiJinDetailUI : MonoBehaviour
{
    const string _takenBkgSprName = "wancheng";

    /// <summary>
    /// Shared by every instance; the getter fills it on first read and keeps reusing it while it is
    /// non-null.
    /// </summary>
    static List<JiJin> _jijinConfig;
    public static List<JiJin> JiJinConfigList
    {
        get
        {
            if (_jijinConfig == null)
            {
                _jijinConfig = DataInterface.JGrowFund.GetFundConfig();
            }
            return _jijinConfig;
        }
    }

    public dfControl RootPanel
    { 
        get; 
        set; 
    }
    dfButton _closeButton;
    dfScrollPanel _scrollPanel;
    List<dfSprite> _sprItemList = new List<dfSprite>();
    List<dfLabel> _goldTip;
    List<dfRichTextLabel> _getGoldTip;
    List<dfButton> _getGoldButton = new List<dfButton>();
    List<dfControl> _gotTipList = new List<dfControl>();
    int _currentGetIndex;
    void Start()
    {
        _closeButton = transform.Find("Panel/Close").GetComponent<dfButton>();
        _closeButton.Click += clickCloseEventHandler;

        _scrollPanel = transform.Find("Panel/Scroll").GetComponent<dfScrollPanel>();

        AddGoldItem();

        MsgHandler.RegistRequestFun(eMsgRequestType.eReqReward_GrowFundGet, RecvGetBuyChengZhangJiJin);
      
    }

    void AddGoldItem()
    {
        // Reading JiJinConfigList in the loop condition fills _jijinConfig before the body indexes
        // the field directly.
        for (int i = 0; i < JiJinConfigList.Count; i++)
        {
            dfSprite sprItem = _scrollPanel.AddPrefab("UIPanel/HuoDong/ChengZhangJiJin/GetItem") as dfSprite;
            _sprItemList.Add(sprItem);
            dfLabel goldTip = (dfLabel)(sprItem.gameObject).FindCtl("Gold");
            goldTip.SetText(_jijinConfig[i].gold);
            dfLabel lv = (dfLabel)sprItem.gameObject.FindCtl("Level");
            lv.SetText( _jijinConfig[i].level);
            dfButton getButton = sprItem.Find("Button") as dfButton;
            _getGoldButton.Add(getButton);
            // The row index is kept in Tag so the one shared click handler can tell which tier was
            // pressed.
            getButton.Tag = i;
            getButton.Click += clickGetEventHandler;
            dfSprite takenTip = (dfSprite)sprItem.gameObject.FindCtl("Taken");
            takenTip.SetVisible(false);
            _gotTipList.Add(takenTip);
            // A row stays grey until the fund is bought and the player reaches the tier's level; a
            // level-30 player stays grey on a tier that needs level 40.
            if (!CheckIsGet(0) //未购买状态
                || GameData.PlayerLevel<_jijinConfig[i].level)//等级不足
            {
                getButton.IsGray = true;
            }
            else
            {
                
                // Rows that are already claimed get the taken background and lose the button. Open
                // rows get an attention effect instead.
                if (CheckIsGet(i + 1)) //已领取
                {
                    getButton.IsVisible = false;
                    takenTip.SetVisible(true) ;
                    dfSprite spr = sprItem as dfSprite;
                    spr.SetSpriteName(_takenBkgSprName);
                }
                else //未领取
                { 
                    getButton.AddPrefabConcentric("_UIEffectAnim/UIEffectLingqu");
                }
            }
            
        }
    }
    void clickGetEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The checks run in order: fund not bought, level too low, tier already claimed. Each one
        // shows its own hint and sends nothing.
        if (!CheckIsGet(0))
        {
            CommonUtil.DisplayHint(StrDict.GetStr("chengzhangjijin_tip2"));
            return;
        }
        int index = (int)control.Tag;
        JiJin jijin = _jijinConfig[index];
        if (GameData.PlayerLevel < jijin.level)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("not_enough_level"));
            return;
        }
        if (CheckIsGet(index + 1))//已领
        {
            CommonUtil.DisplayHint(StrDict.GetStr("chengzhangjijin_tip1"));
            return;
        }
        // The response handler reads only response_type, so it uses this stored index to know
        // which tier's gold to show.
        _currentGetIndex = index;

        Dictionary<string, object> data = new Dictionary<string, object>
        {
            {"level",jijin.level}
        };
        Network.SendCommonMsg(eMsgEventID.Event_Packet_GrowFundGet, data);
        // Shows the waiting indicator; RecvGetBuyChengZhangJiJin stops it when the answer arrives.
        WaitUIHandle.Start(20, "wait_server_tip_default");
    }
    void RecvGetBuyChengZhangJiJin(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        int response_type = (Convert.ToInt32(msg["response_type"]));
        // Only response_type 0 counts as success; any other value just closes the wait indicator.
        if (response_type == 0)
        {            
            JiJin jijin = _jijinConfig[_currentGetIndex];

            List<PrizeTable> prizes = new List<PrizeTable>();
            // Builds a single prize entry that carries the claimed tier's gold.
            prizes.Add(new PrizeTable(11, 1, jijin.gold, 1));
            CommonUtil.DisplayPrize(this.gameObject,prizes);
            RefreshButtonStatus();
            ChengZhangJiJinUI._HotDot();
			HuoDongListUI._HotDot();
        }
    }
    void RefreshButtonStatus()
    {
        // This only switches rows whose claim bit is already set in the record. It never
        // re-enables a button.
        for (int i = 0; i < _getGoldButton.Count; i++)
        {
            if (CheckIsGet(i + 1)) //已领取
            {
                dfSpriteExtensions.SetSpriteName(_sprItemList[i], _takenBkgSprName);
                _getGoldButton[i].IsVisible = false;
                _gotTipList[i].IsVisible = true;
            }
        }
    }
    /// <summary>
    /// For example, record 5 (binary 101) means bought, tier 0 unclaimed and tier 1 claimed. C#
    /// masks the shift count to five bits, so index 32 would test bit 0 again.
    /// </summary>
    public static bool CheckIsGet(int index)
    {
        int flag = GameData.roleProperty.GrowupFoundationRecord;
        return ((flag & (1 << (index))) != 0);
    }
    void clickCloseEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        GameObject.Destroy(gameObject);
    }

    void OnDestroy()
    {
        UnRegister();
    }
    void UnRegister()
    {       
        // Detaches the handlers that Start and AddGoldItem attached, including the message-table
        // registration.
        _closeButton.Click -= clickCloseEventHandler;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eReqReward_GrowFundGet, RecvGetBuyChengZhangJiJin);
        for (int i = 0; i < _getGoldButton.Count; i++)
        {
            _getGoldButton[i].Click -= clickGetEventHandler;
        }
    }
    /// <summary>
    /// 解析等级和金币配置表格
    /// </summary>
    /// <returns></returns>
    static void GetJiJinConfig()
    {
        // Skips the header line. Each later line gives the level in column 0 and the gold in
        // column 1, and is appended to _jijinConfig in file order. A line with fewer than two
        // fields, or with a non-number, throws.
        Stream s = ResourceManager.LoadCsv("chengzhangjijin",false);
        StreamReader sr = new StreamReader(s);
        string line;
        string[] strs;
        line = sr.ReadLine();
        if (line != null)
        {
            line = sr.ReadLine();
            while (line != null)
            {
                strs = line.Split(',');
                int level = Convert.ToInt32(strs[0]);
                int gold = Convert.ToInt32(strs[1]);
                JiJin jijin = new JiJin(level,gold);
                _jijinConfig.Add(jijin);
                line = sr.ReadLine();
            }
        }
        sr.Close();
        s.Close();
    }

    public static bool IsAllGot()
    {
        // True only when every tier's claim bit is set; for an empty tier list it returns true.
        // The purchase bit is not checked.
        for (int i = 0; i < JiJinConfigList.Count; i++)
        {
            if (!CheckIsGet(i + 1))
            {
                return false;
            }
        }
        return true;
    }


    public static void Create(dfControl rootPanel)
    {
        // The detail panel is added under rootPanel. Unity calls Start later, so RootPanel is
        // already set when the rows are built.
        dfControl detailPanel = rootPanel.AddPrefabConcentric("UIPanel/HuoDong/ChengZhangJiJin/JiJinDetailPanel");
        ChengZhangJiJinDetailUI ui = detailPanel.AddComponent<ChengZhangJiJinDetailUI>();
        ui.RootPanel = rootPanel;
    }
}
