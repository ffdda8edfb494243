/*
 * Shows the top-up ranking panel. On wake it loads a background, registers OnGetChongRankMsg for
 * the top-list reply, sends the rank-list request and caches its child labels. The reply fills the
 * scroll panel with one row per ranked entry, each with up to three prize icons. It also sets the
 * player's own rank line and both tip labels, and only then wires the previous-ranking button.
 * That button opens one popup, built by showRankPop from the previous list in lastMsg, which
 * OnClickCloseBtn tears down. The handlers registered here are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;


public class ChongZRankUIHandle : MonoBehaviour {
    dfLabel curRank;
    dfScrollPanel rankPanel;
    dfButton LastRankBtn;
    Dictionary<string, object> rankMsg;
    /// <summary>
    /// Previous ranking taken from the last reply; it stays null until a reply with response_type 0
    /// arrives, and the popup reads it.
    /// </summary>
    Dictionary<string, object> lastMsg;
    dfButton closeBtn;
    dfLabel noData;
    dfLabel _lblTip;
    dfLabel _lblTipUp;
    /// <summary>
    /// The popup that is open, or null; showRankPop refuses to build a second one while this is
    /// set.
    /// </summary>
    dfControl RankPop;
    static Dictionary<string, int> my;
    static Dictionary<string, int> mz;

    private dfControl RootPanel { get; set; }
    private dfControl selfControl { get; set; }

    /// <summary>
    /// Awake, and with it the rank request, can run inside AddComponent, before RootPanel and
    /// selfControl are assigned, so Awake must not rely on either of them.
    /// </summary>
    public static void Create(dfPanel contentPanel, dfControl rootPanel) {
        dfControl ctl = contentPanel.AddPrefabConcentric("UIPanel/HuoDong/ChongZRank/ChongZRankPanel");
        ChongZRankUIHandle handle = ctl.gameObject.AddComponent<ChongZRankUIHandle>();
        handle.RootPanel = rootPanel;
        handle.selfControl = ctl;
    }

    void Awake() {
        dfTextureSprite sp = GameObjectExtensions.FindCtl(gameObject,"BKG") as dfTextureSprite;
        sp.SetTexture("Bkg/Texture/HuoDong/ChongRankBKG");
        // The reply handler is registered before the request is sent, so a quick reply still finds
        // a handler.
        MsgHandler.RegistRequestFun((int)eMsgRequestType.eRequestTopList, OnGetChongRankMsg);
        eMsgEventID id = eMsgEventID.MsgEventID_GetRankList;
        Dictionary<string, object> tmpDict = new Dictionary<string, object>();
        tmpDict.Add("flag", 0);
        Network.SendCommonMsg(id, tmpDict);
        // These lookups must find the named children in the prefab; a missing child makes
        // GetComponent run on null and throw.
        this.curRank = this.gameObject.transform.Find("CurRank").GetComponent<dfLabel>();
        this.rankPanel = this.gameObject.transform.Find("RankPanel").GetComponent<dfScrollPanel>();
        this.LastRankBtn = this.gameObject.transform.Find("LastRankBtn").GetComponent<dfButton>();
        this.noData = this.gameObject.transform.Find("NoData").GetComponent<dfLabel>();
        _lblTip = this.gameObject.transform.Find("Tip").GetComponent<dfLabel>();
        _lblTipUp = this.gameObject.transform.Find("Tip_up").GetComponent<dfLabel>();
    }

    void Start () {

    }
	
	void Update () {
	
	}

    public void updateRankPanel(Dictionary<string, object> msg) {

    }

    public void OnGetChongRankMsg(Dictionary<string, object> msg) {
        // The _HotDot callback runs on every reply, error replies included, because it comes
        // before the response_type check.
        if (HuoDongListUI._HotDot != null) {
            HuoDongListUI._HotDot();
        }
        int response_type = msg["response_type"].ToInt();
        if (response_type != 0) { return; }
        this.rankMsg = (Dictionary<string, object>)msg["top_list"];
        string golds = msg["owner_gold"].ToString();
        // Amounts longer than five digits lose their last four digits and gain the 万 suffix, e.g.
        // "123456" becomes "12万", while "99999" is shown unchanged.
        string goldStr = golds.Length > 5 ? golds.Substring(0, golds.Length - 4) + "万" : golds;
        this.lastMsg = (Dictionary<string, object>)msg["last_top_list"];
        long id = GameData.roleProperty.ID;
        int? rank = null;
        // noData is hidden only for a non-empty list; an empty list leaves it as the prefab set
        // it.
        if (this.rankMsg.Count > 0)
        {
            this.noData.IsVisible = false;
        }
        foreach (KeyValuePair<string, object> kv in this.rankMsg) {
            dfControl rankRow = this.rankPanel.AddPrefab("UIPanel/HuoDong/ChongZRank/ChongZSLot");
            Dictionary<string, object> info = kv.Value as Dictionary<string, object>;
            dfLabel nameLb = rankRow.transform.Find("RankNum/Name").GetComponent<dfLabel>();
            dfLabel rankLb = rankRow.transform.Find("RankNum/Num").GetComponent<dfLabel>();
            dfLabel countLb = rankRow.transform.Find("YuanBao/Count").GetComponent<dfLabel>();
            dfSprite icon1 = rankRow.transform.Find("Prizes/Prize1").GetComponent<dfSprite>();
            dfSprite icon2 = rankRow.transform.Find("Prizes/Prize2").GetComponent<dfSprite>();
            dfSprite icon3 = rankRow.transform.Find("Prizes/Prize3").GetComponent<dfSprite>();
            // The player's rank is the key of the entry whose id matches the role ID; if no entry
            // matches, rank stays null and the unranked text is used.
            if (id == info["id"].ToLong()) {
                rank = kv.Key.ToInt();
            }
            rankLb.Text = kv.Key;
            nameLb.Text = info["name"].ToString();
            // gold_count is cast directly, so it must arrive as a string, and it is shortened the
            // same way as owner_gold.
            var goldCount = (string)info["gold_count"];
            countLb.Text = goldCount.Length > 5 ? goldCount.Substring(0, goldCount.Length - 4) + "万" : goldCount;

            // The prizes sit one level down, under a second prize_list key inside the entry's
            // prize_list.
            Dictionary<string, object> prizelist = (Dictionary<string, object>)info["prize_list"];
            prizelist=(Dictionary<string,object>)prizelist["prize_list"];
            foreach (KeyValuePair<string, object> prizeEntry in prizelist) {
                Dictionary<string, object> tmpPrize = (Dictionary<string, object>)prizeEntry.Value;
                dfSprite iconShow = null;
                // Only prize keys "1", "2" and "3" map to the three icon slots; any other key
                // leaves iconShow null and is skipped.
                switch (prizeEntry.Key) {
                    case "1":{
                            iconShow = icon1;
                            break;
                        }
                    case "2":{
                            iconShow = icon2;
                            break;
                        }
                    case "3":{
                            iconShow = icon3;
                            break;
                        }
                    default:
                        break;
                }
                if (iconShow != null) {
                    int type = tmpPrize["object_type"].ToInt();
                    int attachType = tmpPrize["attach_type"].ToInt();
                    int numCount = tmpPrize["attach_count"].ToInt();
                    int numLevel = tmpPrize["attach_level"].ToInt();
                    CommonUtil.SetIcon(iconShow, type, attachType);
                    // The prize dictionary is stored in Tag so that ShowItemInfo can read it back
                    // when the icon is clicked.
                    iconShow.Tag = tmpPrize;
                    iconShow.Click +=ShowItemInfo;
                    iconShow.transform.Find("Count").GetComponent<dfLabel>().Text = "" + numCount;
                }
            }
        }
        if (rank !=null) {
            this.curRank.Text = string.Format(StrDict.GetStr("chongzrank_rank"),
                goldStr,rank);
        } else {
            this.curRank.Text = string.Format(StrDict.GetStr("chongzrank_unrank"), goldStr);
        }
         // With end_date present, the tip shows its month, day, hour and minute; otherwise the
         // plain tip text is used.
         if (msg.ContainsKey("end_date"))
         {
             var date = msg["end_date"] as Dictionary<string, object>;
             _lblTip.SetText(string.Format(StrDict.GetStr("chongzrank_tip_2"),date["month"].ToInt(),date["day"].ToInt(),date["hour"].ToInt(),date["min"].ToInt()));
         }
         else
         {
             _lblTip.SetText(StrDict.GetStr("chongzrank_tip"));
         }
         if (msg.ContainsKey("list_limit"))
         {
             _lblTipUp.SetText(string.Format(StrDict.GetStr("chongzrank_uplimittip_2"), msg["list_limit"].ToDouble()));
         }
         else
         {
             _lblTipUp.SetText(StrDict.GetStr("chongzrank_uplimittip"));
         }
         // The button is wired only here, after lastMsg has been filled, so the popup never opens
         // before a reply has arrived.
         this.LastRankBtn.Click += OnClickLastRank;
    }

    /// <summary>
    /// Undoes the button subscription and the registration made in Awake.
    /// </summary>
    public void OnDestroy() {
        this.LastRankBtn.Click -= OnClickLastRank;
        MsgHandler.UnRegistRequestFun((int)eMsgRequestType.eRequestTopList, OnGetChongRankMsg);
    }

    public void OnClickLastRank(dfControl control, dfMouseEventArgs mouseEvent) {
        // The popup is parented to this panel's own control and filled from lastMsg.
        showRankPop(gameObject.GetComponent<dfControl>(), this.lastMsg);
    }

    public void ShowItemInfo(dfControl control, dfMouseEventArgs mouseEvent) {
        // Tag holds the prize dictionary set while the rows were built; only object_type and
        // attach_type are passed to ShowInfo.
        Dictionary<string, object> info = (Dictionary<string, object>)control.Tag;
        int type = info["object_type"].ToInt();
        int attachType = info["attach_type"].ToInt();
        int numCount = info["attach_count"].ToInt();
        int numLevel = info["attach_level"].ToInt();
        CommonUtil.ShowInfo(type, attachType);
    }
    public void showRankPop(dfControl parentPanel, Dictionary<string, object> msg)
    {
        // A second click while the popup is open does nothing.
        if (this.RankPop != null) { return; }
        this.RankPop = parentPanel.AddPrefab("UIPanel/HuoDong/ChongZRank/RankPop");
        this.closeBtn = RankPop.transform.FindChild("Close").GetComponent<dfButton>();
        this.closeBtn.Click += this.OnClickCloseBtn;
        dfScrollPanel curPanel = this.RankPop.transform.Find("ScrollPanel").GetComponent<dfScrollPanel>();
        foreach (KeyValuePair<string, object> kv in msg)
        {
            dfPanel slot = curPanel.AddPrefab("UIPanel/HuoDong/ChongZRank/RankSlot").gameObject.GetComponent<dfPanel>();
            Dictionary<string, object> info = kv.Value as Dictionary<string, object>;
            dfLabel nameLb = slot.transform.Find("Name").GetComponent<dfLabel>();
            dfSprite iconSp = slot.transform.Find("Icon").GetComponent<dfSprite>();
            dfLabel orderLb = slot.transform.Find("NumLabel").GetComponent<dfLabel>();
            dfSprite orderSp = slot.transform.Find("NumPic").GetComponent<dfSprite>();
            dfLabel cntNum = slot.transform.Find("YuanBao/Count").GetComponent<dfLabel>();
            // Ranks 1–3 get a place background and a "z-" sprite named after the key, e.g. key "2"
            // uses "z-2" with the label hidden. Higher ranks use the normal background and a
            // formatted number label instead.
            if (kv.Key.ToInt() <= 3)
            {
                switch (kv.Key)
                {
                    case "1":
                        {
                            slot.BackgroundSprite = "first_place_panel";
                            break;
                        }
                    case "2":
                        {
                            slot.BackgroundSprite = "second_place_panel";
                            break;
                        }
                    case "3":
                        {
                            slot.BackgroundSprite = "third_place_panel";
                            break;
                        }
                    default:
                        {
                            slot.BackgroundSprite = "normal_panel";
                            break;
                        }
                }
                orderLb.IsVisible = false;
                orderSp.SpriteName = "z-" + kv.Key;
            }
            else
            {
                slot.BackgroundSprite = "normal_panel";
                orderSp.IsVisible = false;
                orderLb.Text = string.Format(StrDict.GetStr("ranknum"), kv.Key);
            }
            nameLb.Text = info["name"].ToString();
            // The row icon uses object type 4 together with the entry's show_type.
            CommonUtil.SetIcon(iconSp, 4, info["show_type"].ToInt());
            var tmpNum = ((string)info["gold_count"]);
            // Same shortening as the main list: "1500000" becomes "150万".
            cntNum.Text = tmpNum.Length > 5 ? tmpNum.Substring(0, tmpNum.Length - 4) + "万" : tmpNum;
        }
    }

    /// <summary>
    /// Removes the close handler, destroys the popup at once and clears RankPop, so showRankPop can
    /// build a new one later.
    /// </summary>
    public void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent) {
        if (this.closeBtn != null)
        {
            this.closeBtn.Click -= OnClickCloseBtn;
        }
        if (this.RankPop != null)
        {
            GameObject.DestroyImmediate(this.RankPop.gameObject);
            this.RankPop = null;
        }
    }
}
