/*
 * Shows the cumulative top-up reward panel. Create attaches the component and calls Init, which
 * requests the player's top-up info. Start then builds one row per tier from the config in
 * GameData.ServiceData[8], keyed "1" to N. refreshGetPresButton turns the server's charged amount
 * and claimed-status list into button states and effects. Clicking a tier's button sends a claim
 * with the tier index, and a successful reply marks that tier claimed both here and in the
 * GameData cache. The static pair RequestChongZLJMsg / ReponseChongZLJMsg and GetChongZLJState
 * fill and read the same cache without any panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChongZhiLeiJiUI :MonoBehaviour{
    
    private Dictionary<string, object> CZLJInfo;
    /// <summary>
    /// Maps a tier key ("1", "2", …) to that row's GetPresent container, whose children are the
    /// button, the lingqu marker and the effect.
    /// </summary>
    private Dictionary<string, dfControl> getPresButtons = new Dictionary<string, dfControl>();
    /// <summary>
    /// The server's status_list, keyed by tier, whose values are parsed as booleans; true means the
    /// tier was already claimed.
    /// </summary>
    private Dictionary<string , object> presBtnStatus = new Dictionary<string , object>();
    Dictionary<string, object> chongZLJMsg;
    dfControl scrollList;

    private dfControl RootPanel;
    private dfControl chongZLJPanel;
    
    private int allPageNum;
    /// <summary>
    /// Tier index of the last claim sent; the claim reply is applied to whatever index the most
    /// recent click stored here.
    /// </summary>
    private int currentButton;  //当前点击奖励领取按键

    public static void Create(dfPanel contentPanel,dfControl rootPanel){
        dfControl ctl = contentPanel.AddPrefabConcentric("UIPanel/HuoDong/ChongZLJ/ChongZLJView");
        ChongZhiLeiJiUI handler = ctl.AddComponent<ChongZhiLeiJiUI>();
        handler.RootPanel = rootPanel;
        handler.chongZLJPanel = ctl;
        // Init runs right away from Create, so the info request is sent before Start builds the
        // rows.
        handler.Init();
        
    }

    public void Awake(){

    }

    public void Start(){
        // Start runs after Create returns, so the rows are built from the config no matter whether
        // the server reply has arrived yet.
        this.CZLJInfo = GameData.ServiceData[8] as Dictionary<string, object>;
        Print.P(this.CZLJInfo);
        this.InitDraw();
    }

    public void Init(){
        MsgHandler.RegistRequestFun((int)eMsgRequestType.eRequestCZLJInfo, OnGetChongZLJInfo);
        eMsgEventID id = eMsgEventID.MsgEventID_DailyCZInfo;
        Dictionary<string, object> tmpDict = new Dictionary<string, object>();
        tmpDict.Add("flag", "1");
        Network.SendCommonMsg(id, tmpDict);
    }

    public void OnGetChongZLJInfo(Dictionary<string, object> msg){
        Print.P(msg);
        // The whole reply is kept; refreshGetPresButton reads charge_money from it to decide which
        // tiers are reached.
        this.chongZLJMsg = msg;
        int response_type = System.Convert.ToInt32(msg["response_type"]);
        if (response_type == 0){
            if (msg["is_opened"].ToBool()){     //活动是否开启
               presBtnStatus = (Dictionary<string , object>)msg["status_list"];
                dfLabel ChargeLabel = chongZLJPanel.Find("ZongErLabel")as dfLabel;
                ChargeLabel.Text = string.Format(StrDict.GetStr("CZLJ_danqian"),msg["charge_money"].ToString());
                dfLabel openTime = chongZLJPanel.Find("OpenTime") as dfLabel;
                DateTime beginTime =  CommonUtil.timeStampToDateTime(msg["start_time"].ToString());
                DateTime endTime = CommonUtil.timeStampToDateTime(msg["end_time"].ToString());
                String beginTimeStr = string.Format(StrDict.GetStr("CZLJ_time"),beginTime);
                String endTimeStr = string.Format(StrDict.GetStr("CZLJ_time"),endTime);
                openTime.Text =   StrDict.GetStr("CZLJ_huodongshijian") + beginTimeStr+"—"+   endTimeStr;
               
               this.refreshGetPresButton(presBtnStatus);
            }else{
                CommonUtil.DisplayHint( StrDict.GetStr("CZLJ_UnOpen"));
            }
        }
    }

    public void InitDraw(){
        scrollList = chongZLJPanel.Find("ItemList");
        // Tiers are read as consecutive string keys "1" to Count, so a gap in the config keys
        // makes the lookup throw.
        for (int i = 1; i <= this.CZLJInfo.Count; i++){
            Dictionary<string, object> dailyConf = (Dictionary<string, object>)this.CZLJInfo[(string)("" + i)]; // 当前日数据
            dfControl cell = scrollList.AddPrefab("UIPanel/HuoDong/ChongZLJ/ItemHorizontal");
            dfControl desCtl = cell.Find("Des");
            desCtl.GetComponent<dfLabel>().SetText(string.Format(StrDict.GetStr("CZLJ_chongman"),dailyConf["need_money"]));
            dfControl getPresCtl = cell.Find("GetPresent");
            dfControl getBtnCtl = getPresCtl.Find("button");
            getBtnCtl.Click += CLickHandleEvent;
            // The tier index is kept in Tag for CLickHandleEvent, and each button starts disabled
            // and gray until refreshGetPresButton enables it.
            getBtnCtl.Tag = i;
            Vector3 desV3 = desCtl.GetRelativePosition();
            Vector3 getV3 = getPresCtl.GetRelativePosition();
            desCtl.SetRelativePosition(desV3);
            getPresCtl.SetRelativePosition(getV3);
            getBtnCtl.IsEnabled = false;
            getBtnCtl.IsGray = true;
            if (!this.getPresButtons.ContainsKey("" + i)){ this.getPresButtons.Add("" + i, getPresCtl); }else { this.getPresButtons["" + i] = getPresCtl; }
            dfScrollPanel itemPanel = cell.Find("ItemPanel") as dfScrollPanel;
            Dictionary<string, object> prizeDict = (Dictionary<string, object>)dailyConf["prize_list"];
            List<dfControl> itemList2 = new List<dfControl>();
            // Prizes are likewise read by consecutive keys "1" to Count of prize_list.
            for (int j = 1; j <= prizeDict.Count; j++){
                dfControl item = itemPanel.AddPrefab("UIPanel/HuoDong/ChongZLJ/ChongZLJItem");
                Dictionary<string, object> tmpPrize = (Dictionary<string, object>)prizeDict["" + j];
                int type = tmpPrize["object_type"].ToInt();
                int attachType = tmpPrize["attach_type"].ToInt();
                int numCount = tmpPrize["attach_count"].ToInt();
                int numLevel = tmpPrize["attach_level"].ToInt();
                dfLabel numCountLabel = item.Find("Des") as dfLabel;
                dfSprite desBkg = item.Find("DesBKG") as dfSprite;
                numCountLabel.Text = CommonUtil.TrasformSliverCount(numCount.ToString());
                desBkg.IsVisible = true;   //显示角标

                dfSprite itemIcon = item.Find("Icon") as dfSprite;
                CommonUtil.SetIcon(itemIcon, type, attachType);
                if (type == 10 || type == 17){ // 如果是角色碎片或装备碎片
                    dfSprite sprite = item.Find("suipian") as dfSprite;
                    sprite.IsVisible = true;
                }
                // Tag carries the prize dictionary that ShowItemInfo reads on click.
                item.Tag = tmpPrize;
                item.Click += this.ShowItemInfo;
            }

        }
        // Re-applies whatever status is known so far; if no reply has arrived, chongZLJMsg is null
        // and every button stays disabled.
        refreshGetPresButton(presBtnStatus);
    }

    ///<summary>
    /// 刷新所有奖励领取按键状态  
    /// @params  boolList 
    /// </summary>
  public void refreshGetPresButton(Dictionary<string , object> boolList){
        // Pass one enables every tier whose need_money is at most charge_money; e.g. with 300
        // charged and needs of 100 and 500, only tier 1 becomes active.
        if (chongZLJMsg != null){
            for (int i = 1; i <= this.CZLJInfo.Count; i++){
                Dictionary<string , object> tmpConf =(Dictionary<string , object>)CZLJInfo[""+i];
                if (chongZLJMsg["charge_money"].ToFloat() >= tmpConf["need_money"].ToFloat()){
                    dfControl btn = this.getPresButtons["" + i].Find("button");
                    btn.IsEnabled = true;
                    btn.IsVisible = true;
                    btn.IsGray = false;
                }
            }
        }


        // Pass two adds the claim effect to each enabled button that lacks one, found by its clone
        // name so repeated refreshes do not add a second effect.
        for (int i = 1; i <= this.CZLJInfo.Count; i++){
            dfControl btn = this.getPresButtons["" + i].Find("button");
            dfControl effect = this.getPresButtons["" + i].Find("UIEffectLingqu(Clone)");
            if (btn.IsEnabled && effect == null){
                effect = this.getPresButtons["" + i].AddPrefab("_UIEffectAnim/UIEffectLingqu");
                effect.SetSize(165f, 83f);//调整缩放
                effect.SetRelativePosition(52, 37, 0);//调整位置
                effect.BringToFront();
            }
        }

        // Pass three applies the claimed status: a true value hides and disables the button. For
        // every listed key, whatever its value, the lingqu child is shown and any effect is
        // destroyed.
        foreach (KeyValuePair<string, object> kv in boolList){
            if (this.getPresButtons.ContainsKey(kv.Key)){ 
                dfControl tmpPres = this.getPresButtons[kv.Key];
                tmpPres.Find("button").IsVisible = !bool.Parse(kv.Value.ToString());
                tmpPres.Find("button").IsEnabled = !bool.Parse(kv.Value.ToString());
                tmpPres.Find("lingqu").IsVisible = true;

                dfControl effect = tmpPres.Find("UIEffectLingqu(Clone)");
                if (effect != null){
                    effect.IsVisible = false;
                    UnityEngine.Object.Destroy(effect.gameObject);
                }
            }
        }

    }

    ///<summary>
    /// 点击奖励领取按键
    /// </summary>
    public void CLickHandleEvent(dfControl control ,dfMouseEventArgs mouseEvent){
        // The claim-reply handler is registered on each click and stays registered until
        // OnDestroy.
        MsgHandler.RegistRequestFun((int)eMsgRequestType.eRequestGetCZLJPres , OnGetChongZLJPres);
        // Tag holds the tier index set in InitDraw, which is sent as "type".
        currentButton = (int)control.Tag;
       Dictionary<string , object > data = new Dictionary<string , object>();
        data.Add("type", this.currentButton);
        Network.SendCommonMsg(eMsgEventID.MsgEventID_GetCZLJPres , data);
    }

    /// <summary>
    /// 点击道具信息
    /// </summary>
    public void ShowItemInfo(dfControl control, dfMouseEventArgs mouseEvent){
        Dictionary<string, object> info = (Dictionary<string, object>)control.Tag;
        int type = info["object_type"].ToInt();
        int attachType = info["attach_type"].ToInt();
        int numCount = info["attach_count"].ToInt();
        int numLevel = info["attach_level"].ToInt();
        CommonUtil.ShowInfo(type, attachType);
    }

    /// <summary>
    ///  响应领取 奖励
    /// </summary>
    /// <param name="msg"></param>
    public void OnGetChongZLJPres(Dictionary<string , object > msg){
        int responseType = msg["response_type"].ToInt();
        if (responseType == 0){
            // On success the tier is marked claimed locally and in the GameData cache, then
            // buttons are refreshed and the prize display shown.
            presBtnStatus["" + currentButton] = true;
            this.refreshGetPresButton(presBtnStatus);
            if (GameData.CZLJ_ChargeStatusList.ContainsKey(currentButton.ToString())){
                GameData.CZLJ_ChargeStatusList[currentButton.ToString()] = true;
            }else{
                GameData.CZLJ_ChargeStatusList.Add(currentButton.ToString(), true);
            }
            HuoDongListUI._HotDot();
            CommonUtil.DisplayPrizeWithWebData(chongZLJPanel.gameObject, (Dictionary<string ,object>)msg["prize_list"], StrDict.GetStr("getprice"));///显示奖励
        } else {
            CommonUtil.DisplayHint( StrDict.GetStr("CZLJ_UnGetTip") );
        }
    }

    // 判断当前有没有可领取的奖励
    public static bool GetChongZLJState(){
        Dictionary<string, object> tmpDailyConf = GameData.ServiceData[8] as Dictionary<string, object>;
        bool hasGot = false;
        for (int i = 1; i <= tmpDailyConf.Count; i++){
            Dictionary<string , object> tmpConf=tmpDailyConf[i.ToString()]as Dictionary<string , object>;
            if (GameData.CZLJ_ChargeMoney >= tmpConf["need_money"].ToInt()){
                if (GameData.CZLJ_ChargeStatusList.ContainsKey(i.ToString())
                    && System.Convert.ToBoolean(GameData.CZLJ_ChargeStatusList[i.ToString()])){
                    hasGot = false;
                }else{
                    hasGot = true;
                    break;
                }
            }else{
                break;
            }
        }
        return hasGot;
    }

    public static void RequestChongZLJMsg(){
        // Sends the same request as Init, but with a static handler that fills only the GameData
        // cache.
        MsgHandler.RegistRequestFun((int)eMsgRequestType.eRequestCZLJInfo, ReponseChongZLJMsg);
        eMsgEventID id = eMsgEventID.MsgEventID_DailyCZInfo;
        Dictionary<string, object> tmpDict = new Dictionary<string, object>();
        tmpDict.Add("flag", "1");
        Network.SendCommonMsg(id, tmpDict);
    }

    public static void ReponseChongZLJMsg(Dictionary<string, object> msg){
        // The handler unregisters itself on its first reply, so each RequestChongZLJMsg gets one
        // update.
        MsgHandler.UnRegistRequestFun((int)eMsgRequestType.eRequestCZLJInfo, ReponseChongZLJMsg);
        int response_type = System.Convert.ToInt32(msg["response_type"]);

        // The cache changes only when the reply succeeded and the event is open; otherwise the
        // earlier values stay.
        if (response_type == 0 && msg["is_opened"].ToBool()){
            GameData.CZLJ_ChargeMoney = msg["charge_money"].ToFloat();
            GameData.CZLJ_ChargeStatusList = msg["status_list"] as Dictionary<string, object>;
        }
    }

    /// <summary>
    /// Removes both reply handlers this instance registered, the info one from Init and the claim
    /// one from clicks.
    /// </summary>
    public  void OnDestroy(){
        MsgHandler.UnRegistRequestFun((int)eMsgRequestType.eRequestCZLJInfo, OnGetChongZLJInfo);
        MsgHandler.UnRegistRequestFun((int)eMsgRequestType.eRequestGetCZLJPres, OnGetChongZLJPres);
    }

}
