/*
 * Shows the cumulative-spending reward activity: one row per spending tier from
 * GameData.ServiceData[9], each with its required amount, its prize icons and a claim button.
 * Create attaches the component and calls Init at once, which sends the activity-info request;
 * Start then reads the player's spent total and claimed-tier bit flag from role data and draws the
 * rows. refreshGetPresButton sets each claim button from the spent total and presBtnStatus. It is
 * called both after drawing and on the info reply, and does nothing until the reply has been
 * stored. Claiming sends the tier number, and a successful reply marks that tier claimed both here
 * and in GameData.XFLJ_ChargeStatusList, which the static GetXiaoFeiLJState reads without any UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class XiaoFeiLJUI : MonoBehaviour {
    Dictionary<string, object> XFLJInfo;
    private int XFShuJu_Time;
    private int XFShuJu_Count;
    private int XFShuJu_Prize;
    /// <summary>
    /// Maps the tier number as a string ("1", "2", ...) to that row's GetPresent container, which
    /// holds the claim button, the claimed marker and the claim effect.
    /// </summary>
    Dictionary<string, dfControl> getPresButtons = new Dictionary<string, dfControl>();
    /// <summary>
    /// Maps the tier number as a string to a boxed bool that is true when that tier's prize has
    /// been claimed.
    /// </summary>
    Dictionary<string, object> presBtnStatus = new Dictionary<string,object>();

    /// <summary>
    /// Last activity-info reply. It stays null until the reply arrives, and refreshGetPresButton
    /// does nothing while it is null.
    /// </summary>
    Dictionary<string, object> xiaoFeiLJMsg;
    dfControl scrollList;
    dfControl RootPanel;
    dfControl xiaoFeiLJPanel;
    int allPageNum;
    /// <summary>
    /// Tier of the last claim click; OnGetxiaoFeiLJPres reads it to know which tier the reply
    /// refers to.
    /// </summary>
    int currentButton;
    /// <summary>
    /// Init runs here, before Start, so the info request has already been sent when the rows are
    /// drawn.
    /// </summary>
    public static void Create(dfPanel contentPanel, dfControl rootPanel) {
        dfControl panel = contentPanel.AddPrefabConcentric("UIPanel/HuoDong/XiaoFeiLJ/XiaoFeiLJView");
        XiaoFeiLJUI entity = panel.AddComponent<XiaoFeiLJUI>();
        entity.RootPanel = rootPanel;
        entity.xiaoFeiLJPanel = panel;
        entity.Init();
    }

    public void Awake() {

    }

    public void Start() {
        XFLJInfo = GameData.ServiceData[9] as Dictionary<string, object>;
        GetXiaoFeiData();
        InitDraw();
    }
    /// <summary>
    /// Role data 180 is the spent total compared against each tier's need_money, and 181 is the
    /// claimed-tier bit flag. The flag is shifted before each bit is read, so tier n takes bit n: a
    /// flag of 6 (binary 110) marks tiers 1 and 2 as claimed and tier 3 onward as not.
    /// Dictionary.Add throws if this runs a second time on the same instance, since keys 1 to 32
    /// would already exist.
    /// </summary>
    public void GetXiaoFeiData() {
        XFShuJu_Time = GameData.roleProperty.roleData[179];
        XFShuJu_Count = GameData.roleProperty.roleData[180];
        XFShuJu_Prize = GameData.roleProperty.roleData[181];
        for (int i = 0; i < 32; i++) {
            XFShuJu_Prize = XFShuJu_Prize >> 1;
            int a = XFShuJu_Prize & 1;
            Debug.Log(XFShuJu_Prize);
            presBtnStatus.Add("" + (i + 1), a == 1 ? true : false);
        }
    }
    /// <summary>
    /// Registers OnGetxiaoFeiLJInfo before sending the request so the reply has a handler;
    /// OnDestroy removes it.
    /// </summary>
    public void Init() {
        MsgHandler.RegistRequestFun(eMsgRequestType.GetXiaoFeiActivityInfo, OnGetxiaoFeiLJInfo);
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("flag", "1");
        Network.SendCommonMsg(eMsgEventID.MsgEventId_GetXiaoFeiActivityInfo, dict);
    }

    /// <summary>
    /// 获取活动信息
    /// </summary>
    /// <param name="msg"></param>
    public void OnGetxiaoFeiLJInfo(Dictionary<string, object> msg) {
        Print.P(msg);
        xiaoFeiLJMsg = msg;
        int result = Convert.ToInt32(msg["response_type"]);
        if (result == (int)eMsgErrorCode.Success) {
            if (msg["is_opened"].ToBool()) {
                dfLabel showInfo = xiaoFeiLJPanel.Find("ZongErLabel") as dfLabel;
                showInfo.Text = string.Format(StrDict.GetStr("XFLJ_danqian"), XFShuJu_Count);
                dfLabel startTimeInfo = xiaoFeiLJPanel.Find("OpenTime") as dfLabel;
                DateTime start_time = CommonUtil.timeStampToDateTime(msg["start_time"].ToString());
                DateTime end_time = CommonUtil.timeStampToDateTime(msg["end_time"].ToString());
                string startTime = string.Format(StrDict.GetStr("XFLJ_time"), start_time);
                string endTime = string.Format(StrDict.GetStr("XFLJ_time"), end_time);
                startTimeInfo.Text = StrDict.GetStr("XFLJ_huodongshijian") + startTime + "—" + endTime;
                refreshGetPresButton(presBtnStatus);
            } else {
                CommonUtil.DisplayHint(StrDict.GetStr("XFLJ_UnOpen"));
            }
        }
    }

    /// <summary>
    /// 绘制活动界面列表
    /// </summary>
    public void InitDraw() {
        scrollList = xiaoFeiLJPanel.Find("ItemList");
        for (int i = 1; i <= XFLJInfo.Count; i++) {
            Dictionary<string, object> tierConfig = (Dictionary<string, object>)XFLJInfo[string.Empty + i];
            dfControl controlH = scrollList.AddPrefab("UIPanel/HuoDong/XiaoFeiLJ/ItemHorizontal");

            //"领取按钮文字说明"
            dfControl ctrLabelController = controlH.Find("Des");
            ctrLabelController.GetComponent<dfLabel>().SetText(string.Format(StrDict.GetStr("XFLJ_chongman"), tierConfig["need_money"]));
            //"领取按钮"
            dfControl ctrTicketButtonController = controlH.Find("GetPresent");
            dfControl presButton = ctrTicketButtonController.Find("button");
            
            presButton.Click += CLickHandleEvent;
            presButton.Tag = i;

            Vector3 positionA = ctrLabelController.GetRelativePosition();
            Vector3 positionB = ctrTicketButtonController.GetRelativePosition();
            ctrLabelController.SetRelativePosition(positionA);
            ctrTicketButtonController.SetRelativePosition(positionB);
            presButton.IsEnabled = false;
            presButton.IsGray = true;
            // Overwrites an existing key so the map keeps exactly one container per tier.
            if (!getPresButtons.ContainsKey("" + i)) {
                getPresButtons.Add("" + i, ctrTicketButtonController);
            } else {
                getPresButtons["" + i] = ctrTicketButtonController;
            }

            dfScrollPanel scrollPanel = controlH.Find("ItemPanel") as dfScrollPanel;
            Dictionary<string, object> prizeInfo = (Dictionary<string, object>)tierConfig["prize_list"];
            for (int j = 1; j <= prizeInfo.Count; j++) {
                dfControl controlA = scrollPanel.AddPrefab("UIPanel/HuoDong/XiaoFeiLJ/XiaoFeiLJItem");
                Dictionary<string, object> prizeConfig = (Dictionary<string, object>)prizeInfo["" + j];
                int objType = prizeConfig["object_type"].ToInt();
                int attackType = prizeConfig["attach_type"].ToInt();
                int attackCount = prizeConfig["attach_count"].ToInt();
                int attackLevel = prizeConfig["attach_level"].ToInt();
                dfLabel countLabel = controlA.Find("Des") as dfLabel;
                dfSprite countBkgSprite = controlA.Find("DesBKG") as dfSprite;
                countLabel.Text = CommonUtil.TrasformSliverCount(attackCount.ToString());
                countBkgSprite.IsVisible = true;
                dfSprite Icon = controlA.Find("Icon") as dfSprite;
                CommonUtil.SetIcon(Icon, objType, attackType);
                // Equipment and HelpSoul prizes also show the suipian overlay sprite.
                if (objType == (int)eObjectType.Object_Type_Equip || objType == (int)eObjectType.Object_Type_HelpSoul) {
                    dfSprite qualitySprite = controlA.Find("suipian") as dfSprite;
                    qualitySprite.IsVisible = true;
                }
                controlA.Tag = prizeConfig;
                controlA.Click += ShowItemInfo;  
            }
            
        }
        refreshGetPresButton(presBtnStatus);
    }

    /// <summary>
    /// 领取，检测状态显示
    /// </summary>
    /// <param name="boolList">检验列表</param>
    public void refreshGetPresButton(Dictionary<string, object> boolList) {
        if (xiaoFeiLJMsg != null) {
            for (int i = 1; i <= XFLJInfo.Count; i++) {
                Dictionary<string, object> tierConfig = (Dictionary<string, object>)XFLJInfo[string.Empty + i];
                dfControl controlA = getPresButtons[string.Empty + i];
                //已充值
                if (XFShuJu_Count >= tierConfig["need_money"].ToInt()) {
                    //领取过
                    if (bool.Parse(presBtnStatus[string.Empty + i].ToString())) {
                        controlA.Find("button").IsVisible = false;
                        controlA.Find("button").IsEnabled = false;
                        controlA.Find("lingqu").IsVisible = true;
                        //领取按钮特效
                        dfControl effect = controlA.Find("UIEffectLingqu(Clone)");
                        if (effect) {
                            effect.IsVisible = false;
                            Destroy(effect.gameObject);
                        }

                    } else {
                        controlA.Find("button").IsVisible = true;
                        controlA.Find("button").IsEnabled = true;
                        controlA.Find("button").IsGray = false;
                        controlA.Find("lingqu").IsVisible = false;
                        dfControl button = (getPresButtons[string.Empty + i].Find("button"));
                        dfControl effect = (getPresButtons[string.Empty + i].Find("UIEffectLingqu(Clone)"));
                        // The null check keeps repeated refreshes from stacking a second effect on
                        // the same button.
                        if (button.IsEnabled == true && effect == null) {
                            effect = getPresButtons[string.Empty + i].AddPrefab("_UIEffectAnim/UIEffectLingqu");
                            effect.SetSize(165f, 83f);
                            effect.SetRelativePosition(52f, 37f);
                            effect.BringToFront();
                        }
                    }
                } else {//未充值
                    controlA.Find("button").IsVisible = true;
                    controlA.Find("button").IsEnabled = false;
                    controlA.Find("lingqu").IsVisible = false;
                }
            }
        }
    }
    /// <summary>
    /// 点击事件
    /// </summary>
    /// <param name="control">控件</param>
    /// <param name="mouseEvent"></param>
    public void CLickHandleEvent(dfControl control, dfMouseEventArgs mouseEvent) {
        MsgHandler.RegistRequestFun(eMsgRequestType.GetXiaoFeiActivityPrize, OnGetxiaoFeiLJPres);
        currentButton = (int)control.Tag;
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", currentButton);
        Network.SendCommonMsg(eMsgEventID.MsgEventId_GetXiaoFeiActivityPrize, dict);
    }

    /// <summary>
    /// Reads back the prize config that InitDraw stored in the tag and opens the item info for its
    /// object type and type ID.
    /// </summary>
    public void ShowItemInfo(dfControl control, dfMouseEventArgs mouseEvent) {
        Dictionary<string, object> content = (Dictionary<string, object>)control.Tag;
        int objType = content["object_type"].ToInt();
        int attackType = content["attach_type"].ToInt();
        int attackCount = content["attach_count"].ToInt();
        int attackLevel = content["attach_level"].ToInt();    
        CommonUtil.ShowInfo(objType, attackType);
    }
   
    /// <summary>
    /// 接受领取返回消息
    /// </summary>
    /// <param name="msg"></param>
    public void OnGetxiaoFeiLJPres(Dictionary<string, object> msg) {
        int result = msg["response_type"].ToInt();
        if (result == (int)eMsgErrorCode.Success) {
            //记录该项是否已经领取 ？上线之后消失
            presBtnStatus[string.Empty + currentButton] = true;
            refreshGetPresButton(presBtnStatus);
            if (GameData.XFLJ_ChargeStatusList.ContainsKey(currentButton.ToString())) {
                GameData.XFLJ_ChargeStatusList[currentButton.ToString()] = true;
            } else {
                GameData.XFLJ_ChargeStatusList.Add(currentButton.ToString(), true);
            }
            HuoDongListUI._HotDot();
            CommonUtil.DisplayPrizeWithWebData(this.gameObject, (Dictionary<string, object>)msg["prize_list"], StrDict.GetStr("getprice"));
        } else {
            CommonUtil.DisplayHint(StrDict.GetStr("XFLJ_UnGetTip"));
        }
    }

	/// <summary>
    /// 静态方法，返回该活动是否有可领取的状态
    /// </summary>
    /// <returns>是否有领取项？true：flase</returns>
    public static bool GetXiaoFeiLJState() {
        Dictionary<string, object> XFLJInfo = GameData.ServiceData[9] as Dictionary<string, object>;
        bool ret = false;
        for (int i = 1; i <= XFLJInfo.Count; i++) {
            Dictionary<string, object> tierConfig = (Dictionary<string, object>)XFLJInfo[string.Empty + i];
            if (GameData.XFLJ_ChargeMoney >= tierConfig["need_money"].ToInt()) {
                if (GameData.XFLJ_ChargeStatusList.ContainsKey(i.ToString()) && Convert.ToBoolean(GameData.XFLJ_ChargeStatusList[i.ToString()])) {
                    ret = false;
                } else {
                    ret = true;
                    break;
                }
            } else {
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// 			请求消费累计活动界面信息，
    /// </summary>
    public static void RequestxiaoFeiLJMsg() {
        MsgHandler.RegistRequestFun(eMsgRequestType.GetXiaoFeiActivityInfo, ReponsexiaoFeiLJMsg);
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("flag", "1");
        Network.SendCommonMsg(eMsgEventID.MsgEventId_GetXiaoFeiActivityInfo, dict);
    }

    /// <summary>
    /// When the activity is open, copies the spent total from role data 180 and rebuilds the
    /// claimed-tier map from role data 181. It uses the same bit mapping as GetXiaoFeiData and
    /// replaces the whole map in GameData.
    /// </summary>
    public static void ReponsexiaoFeiLJMsg(Dictionary<string, object> msg) {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.GetXiaoFeiActivityInfo, ReponsexiaoFeiLJMsg);
        int result = Convert.ToInt32(msg["response_type"]);
        if (result == (int)eMsgErrorCode.Success) {
            if (msg["is_opened"].ToBool()) {
                GameData.XFLJ_ChargeMoney = GameData.roleProperty.roleData[180];
                Dictionary<string, object> XFLJInfo = new Dictionary<string, object>();
                int XFShuJu_Prize = GameData.roleProperty.roleData[181];
                for (int i = 0; i < 32; i++) {
                    XFShuJu_Prize = XFShuJu_Prize >> 1;
                    int a = XFShuJu_Prize & 1;
                    Debug.Log(XFShuJu_Prize);
                    XFLJInfo.Add("" + (i + 1), a == 1 ? true : false);
                }
                GameData.XFLJ_ChargeStatusList = XFLJInfo;
            }
        }
    }

    /// <summary>
    /// Removes both reply handlers this instance registered.
    /// </summary>
    public void OnDestroy() {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.GetXiaoFeiActivityInfo, OnGetxiaoFeiLJInfo);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.GetXiaoFeiActivityPrize, OnGetxiaoFeiLJPres);
    }
   
}
