/*
 * Runs the family worship (mobai) window. Create adds the prefab, keeps the component in the
 * static _instance and calls init. init binds the labels, reads the chest and worship JSON configs
 * into the chest and worship rows, and then calls refreshState to paint progress from
 * FamilyInfoData. Worship buttons and claimable chests send requests through Network, and the
 * reply handlers registered in Start update the role's counts and the claimed-chest dictionary
 * before repainting with refreshState. curMoBaiType and curBaoXiangNum carry the clicked row from
 * request to reply. The family home camera animation is paused while the window is open and turned
 * back on in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

public class MobaiUIHandle : MonoBehaviour
{
    /// <summary>
    /// Set by Create, so it refers to the most recently created window.
    /// </summary>
    public static MobaiUIHandle _instance;
    dfControl RootPanel;
    dfControl mobaiPanel;
    dfControl closeButton;
    dfLabel mobaiJinduNum;
    dfLabel mobaiRenshuNum;
    dfSprite jinduTiao;
    /// <summary>
    /// MobaiBtns and HaveMoBaiBtns are filled in the same loop, so the same index gives a worship
    /// button and its already-worshipped marker.
    /// </summary>
    List<dfControl> MobaiBtns = new List<dfControl>();
    List<dfControl> HaveMoBaiBtns = new List<dfControl>();
    List<dfSprite> PrizeBtns = new List<dfSprite>();
    /// <summary>
    /// Rows of the worship config, indexed by button Tag. Each row holds the progress, experience,
    /// contribution and coin cost of one worship type.
    /// </summary>
    JArray construct;
    JArray construct_prize;
    /// <summary>
    /// Prize lists keyed by chest index, starting at 0, as read from construct_prize.
    /// </summary>
    Dictionary<int, List<PrizeTable>> allPrize;
    /// <summary>
    /// Index of the last worship clicked, kept so ReponseConstructMsg can look up that row's
    /// contribution.
    /// </summary>
    int curMoBaiType;
    /// <summary>
    /// Index of the last chest claimed, kept so ReponseGetConstructPrizeMsg knows which chest to
    /// update.
    /// </summary>
    int curBaoXiangNum;

    /// <summary>
    /// Replaced by the chest config's row count in initMobaiData.
    /// </summary>
    int baoxiangCount = 4;
    /// <summary>
    /// Position and size given to the glow effect added on a claimable chest.
    /// </summary>
    Vector3 baoxiangFG_Po = new Vector3(10, 16, 0);
    Vector2 baoxiangFG_WH = new Vector2(70, 58);

    public static void Create(dfControl root)
    {
        // Fields are assigned and init runs here right away, so closeButton is already found when
        // Start subscribes to it.
        dfControl f = root.AddPrefabConcentric("UIPanel/Family/FamilyMobai");
        _instance = f.AddComponent<MobaiUIHandle>();
        _instance.RootPanel = root;
        _instance.mobaiPanel = f;
        _instance.init();
    }

    void Start()
    {
        closeButton.Click += OnCloseClick;

        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestFamilyConstruct, ReponseConstructMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestFamilyconstruct_prize, ReponseGetConstructPrizeMsg);
        // The camera animation is paused for as long as this window exists. OnDestroy turns it
        // back on.
        FamilyHomeUI.Instance.SetCameraAnimation(false);
    }

    void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestFamilyConstruct, ReponseConstructMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestFamilyconstruct_prize, ReponseGetConstructPrizeMsg);
        closeButton.Click -= OnCloseClick;
        foreach (var mobaiBtn in MobaiBtns)
        {
            mobaiBtn.Click -= OnClickMobaiBtn;
        }
        foreach (var prizeBtn in PrizeBtns)
        {
            //领取按钮的处理
            prizeBtn.Click -= OnPrizeClick;
            // Both chest handlers are removed, because each chest holds one of them depending on
            // its state. Removing a handler that was not added does nothing.
            prizeBtn.Click -= OnGetPrizeClick;
        }

        FamilyHomeUI.Instance.SetCameraAnimation(true);
        Debug.Log("调用ShowFamilyInfo");
        // The home screen's family info and tip are refreshed after closing, since worship and
        // claims change the values they show.
        FamilyHomeUI.Instance.ShowFamilyInfo();
        if (FamilyHomeUI.Instance != null)
        {
            FamilyHomeUI.Instance.RefreshTip();
        }
    }

    void init()
    {
        GameObject ui = mobaiPanel.gameObject;
        closeButton = mobaiPanel.Find("close");
        mobaiJinduNum = ui.FindCtl("up_lingqu/mobaijindu/num") as dfLabel;
        mobaiRenshuNum = ui.FindCtl("up_lingqu/mobairenshu/num") as dfLabel;
        jinduTiao = ui.FindCtl("up_lingqu/jindu/jindutiao/fill") as dfSprite;
        // The configs must load before refreshState, which reads construct_prize through
        // changeDangWei and the button lists.
        initMobaiData();

        refreshState();
    }

    void initMobaiData()
    {
        GameObject ui = mobaiPanel.gameObject;
        construct_prize = JSONConfigManager.GetArrayConfigData("clan_construct_prize_config");
        // The number of chests comes from the config rows, so the prefab needs children baoxiang0
        // to baoxiang(n-1).
        baoxiangCount = construct_prize.Count;
        //这是从数据文件中读取每个宝箱包含的物品
        allPrize = new Dictionary<int, List<PrizeTable>>();
        //从数据文件中读取 宝箱奖励的 物品数据
        for (int i = 0; i < baoxiangCount; i++)
        {
            // Chest i is matched to config row i by child name. Its prize list is stored under i,
            // the index that OnPrizeClick later reads from the Tag.
            dfSprite baoxiang = ui.FindCtl("up_lingqu/jindu/baoxiang" + i) as dfSprite;
            JToken part = construct_prize[i];
            JArray prize = part["prize"] as JArray;
            List<PrizeTable> temList = new List<PrizeTable>();
            for (int j = 0; j < prize.Count; j++)
            {
                PrizeTable Tem = new PrizeTable();
                Tem.objectType = (prize[j]["object_type"].ToString()).ToInt();
                Tem.attachType = (prize[j]["attach_type"].ToString()).ToInt();
                Tem.attachCount = (prize[j]["attach_count"].ToString()).ToInt();
                temList.Add(Tem);
            }
            allPrize.Add(i, temList);
            //这个是处理宝箱下面进度数值
            JToken progress = part["construct_progress"];
            //宝箱下的进度数
            dfLabel baoxiangNum = baoxiang.Find("num") as dfLabel;
            baoxiangNum.Text = progress.ToString();
            // The Tags hold the progress threshold here. refreshState then replaces the chest Tag
            // with the chest index, which is what the click handlers use.
            baoxiangNum.Tag = progress.ToString().ToInt();
            baoxiang.Tag = progress.ToString().ToInt();
            // Every chest opens as a prize preview. refreshState switches the claimable ones to
            // the claim handler.
            baoxiang.Click += OnPrizeClick;
            PrizeBtns.Add(baoxiang);
        }

        //初始化膜拜信息
        construct = JSONConfigManager.GetArrayConfigData("clan_construct_config");
        for (int i = 0; i < construct.Count; i++)
        {
            dfControl curMobai = ui.FindCtl("down_mobai/mobai" + i);
            GameObject curMobaiGO = curMobai.gameObject;
            //进度
            Debug.Log("123____" + curMobaiGO.FindCtl("jindu/num"));
            (curMobaiGO.FindCtl("jindu/num") as dfLabel).Text = construct[i]["construct_progress"].ToString();
            //经验
            (curMobaiGO.FindCtl("jingyan/num") as dfLabel).Text = construct[i]["clan_exp"].ToString();
            //公献
            (curMobaiGO.FindCtl("gongxian/num") as dfLabel).Text = construct[i]["personal_contribution"].ToString();
            dfControl button = curMobai.Find("button");
            dfLabel charge = button.Find("charge") as dfLabel;
            dfSprite icon = button.Find("icon") as dfSprite;
            // A row with a nonzero silver_coin is priced in silver, and any other row in gold.
            // OnClickMobaiBtn makes the same choice when it checks funds.
            if (construct[i]["silver_coin"].ToString().ToInt() != 0)
            {
                charge.Text = construct[i]["silver_coin"].ToString();
                icon.SetSpriteName("silver");
            }
            else
            {
                int needGold = construct[i]["gold_coin"].ToString().ToInt();
                charge.Text = construct[i]["gold_coin"].ToString();
                icon.SetSpriteName("gold");
            }

            // Tag holds the config row index. The request sends it as type = index + 1.
            button.Tag = i;
            button.Click += OnClickMobaiBtn;
            MobaiBtns.Add(button);
            HaveMoBaiBtns.Add(curMobai.Find("haveMobai"));
        }
    }

    void refreshState()
    {
        int maxPrizeCount = 0;
        mobaiJinduNum.Text = FamilyInfoData.Instance.OwnerFamilyInfo.ConstructProgress.ToString();
        // Shows how many members have worshipped out of the family's current member count.
        mobaiRenshuNum.Text = FamilyInfoData.Instance.OwnerFamilyInfo.ConstructCount.ToString() + "/" + FamilyInfoData.Instance.OwnerFamilyInfo.InfoBase.CurPersons; ;
        GameObject ui = mobaiPanel.gameObject;

        Debug.Log("奖励领取列表：" + FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic);
        for (int i = 0; i < baoxiangCount; i++)
        {
            dfSprite baoxiang = ui.FindCtl("up_lingqu/jindu/baoxiang" + i) as dfSprite;
            baoxiang.Tag = i;
            dfLabel baoxiangNum = baoxiang.Find("num") as dfLabel;
            baoxiangNum.Color = new Color32(128, 128, 128, 255);
            // ConstructPirzeDic is keyed by chest level, the index plus one. A key with the value
            // false leaves the chest grey and unclaimable, because the else-if below is skipped.
            if (FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic != null && FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic.ContainsKey(i + 1))
            {
                if (FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic[i + 1])
                {
                    // The _received suffix is added only once, so repeated refreshes do not stack
                    // it on the sprite name.
                    Regex receivedPattern = new Regex(@".*_received$");
                    if (!receivedPattern.IsMatch(baoxiang.SpriteName))
                    {
                        baoxiang.SetSpriteName(baoxiang.SpriteName + "_received");
                    }

                    baoxiangNum.Text = StrDict.GetStr("gift_received");
                    baoxiangNum.SetColor(new Color32(68, 156, 34, 255));
                    if (null != baoxiang.Find("BaoXiangFG(Clone)"))//删除已领取奖励的宝箱特效
                    {
                        Destroy(baoxiang.Find("BaoXiangFG(Clone)").gameObject);
                    }
                    // maxPrizeCount ends as the level (index plus one) of the highest chest that
                    // was claimed or is claimable, and 0 if none.
                    maxPrizeCount = i + 1;
                }
            }
            else if (FamilyInfoData.Instance.OwnerFamilyInfo.ConstructProgress >= changeDangWei(i + 1))
            {
                baoxiangNum.Text = StrDict.GetStr("gift_available");
                baoxiangNum.SetColor(new Color32(68, 156, 34, 255));
                // Both handlers are removed before the claim handler is added, so repeated
                // refreshes leave exactly one claim handler on the chest.
                baoxiang.Click -= OnPrizeClick;
                baoxiang.Click -= OnGetPrizeClick;

                baoxiang.Click += OnGetPrizeClick;
                // The glow effect is added only if none exists yet, and claiming removes it again.
                if (null == baoxiang.Find("BaoXiangFG(Clone)"))
                {
                    dfControl fg = baoxiang.AddPrefab("Effect/Family/BaoXiangFG");
                    fg.SetRelativePosition(baoxiangFG_Po);
                    fg.SetSize(baoxiangFG_WH);
                    fg.SetZOrder(0);
                }
                maxPrizeCount = i + 1;
            }
        }

        Debug.Log("膜拜的次数：" + FamilyInfoData.Instance.RoleFamilyDataObject.CanConstructCount);
        if (FamilyInfoData.Instance.RoleFamilyDataObject.CanConstructCount <= 0)
        {
            // With no worships left, every button is hidden and its already-worshipped marker is
            // shown.
            for (int i = 0; i < MobaiBtns.Count; i++)
            {
                HaveMoBaiBtns[i].IsVisible = true;
                MobaiBtns[i].IsVisible = false;
            }
        }

        #region 设置奖杯与宝箱的跳转动画
        // Each chest step fills a quarter of the bar, and the part between the last reached chest
        // and the next one is scaled by progress. For example, thresholds 100, 200, 300, 400 with
        // progress 250 give maxPrizeCount 2 and (250-200)/(300-200)*0.25 + 2*0.25 = 0.625. Once
        // every chest is reached the bar is full and the next threshold is never read.
        jinduTiao.FillAmount = maxPrizeCount >= baoxiangCount ? 1f : (float)((FamilyInfoData.Instance.OwnerFamilyInfo.ConstructProgress.ToFloat() - changeDangWei(maxPrizeCount)) / (changeDangWei(maxPrizeCount + 1) - changeDangWei(maxPrizeCount)) * 0.25 + maxPrizeCount * 0.25);
        #endregion
    }

    /// <summary>
    /// A static check that needs no open window. It returns true if some chest level has no entry
    /// in ConstructPirzeDic and its config threshold has been reached.
    /// </summary>
    public static bool IsLingQu()
    {
        JArray construct_prize = JSONConfigManager.GetArrayConfigData("clan_construct_prize_config");
        int count = construct_prize.Count;
        for (int i = 0; i < count; i++)
        {
            if (FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic != null && FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic.ContainsKey(i + 1))
            { 
                continue;
            }
            if (FamilyInfoData.Instance.OwnerFamilyInfo.ConstructProgress >= (i + 1 > 0 ? (float)construct_prize[i]["construct_progress"] : 0))
            {
                return true;
            }
        }
        return false;
    }

    private float changeDangWei(int level)
    {
       // Gives the progress threshold of a chest level. Level 0 gives 0, and level n reads config
       // row n-1, so it only works once initMobaiData has loaded construct_prize.
       return level > 0 ? (float)construct_prize[level - 1]["construct_progress"] : 0;
    }

    void OnCloseClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        GameObject.Destroy(gameObject);
    }

    void OnPrizeClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The Tag holds the chest index set in refreshState. The level key checked is that index
        // plus one.
        int tagNum = (int)control.Tag;
        if (FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic != null && FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic.ContainsKey(tagNum + 1))
        {
            CommonUtil.DisplayPrize(mobaiPanel.gameObject, allPrize[tagNum], StrDict.GetStr("gift_received"));
        }
        else
        {
            CommonUtil.DisplayPrize(mobaiPanel.gameObject, allPrize[tagNum], StrDict.GetStr("PreviewBonus"));
        }
    }

    void OnGetPrizeClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int tagNum = (int)control.Tag;
        Dictionary<string, object> submitDic = new Dictionary<string, object>();
        // The server gets the chest level, the index plus one. The index is kept in curBaoXiangNum
        // for the reply.
        submitDic.Add("level", (int)control.Tag + 1);
        curBaoXiangNum = (int)control.Tag;
        Debug.Log("领取奖励：");
        Print.P(submitDic);
        // A wait indicator is shown until the reply comes. ReponseGetConstructPrizeMsg stops it on
        // either outcome.
        WaitUIHandle.Start(20, "wait_server_tip_default");
        Network.SendCommonMsg(eMsgEventID.eConstructPirzeHandel, submitDic);
    }

    void OnClickMobaiBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Dictionary<string, object> submitDic = new Dictionary<string, object>();
        int curIndex = (int)control.Tag;
        submitDic.Add("type", curIndex + 1);
        curMoBaiType = curIndex;
        Debug.Log("点击膜拜：");
        Print.P(submitDic);
        // The price and currency come from the same field check used to label the button. The
        // request is sent only when the role holds enough of that currency.
        if (construct[curIndex]["silver_coin"].ToString().ToInt() != 0)
        {
            int needSilver = construct[curIndex]["silver_coin"].ToString().ToInt();
            if (GameData.roleProperty.SilverCoin >= needSilver)
            {
                Network.SendCommonMsg(eMsgEventID.eConstructHandel, submitDic);
            }
            else
            {
                CommonUtil.DisplayHint(StrDict.GetStr("notenoughsilver"));
                // ClickOK is set before the message box is shown, so pressing OK opens the silver
                // purchase flow.
                MessageBoxUIHandle.ClickOK = BuySilverUIHandle.CreateOK;
                MessageBoxUIHandle.ShowMessageBox(StrDict.GetStr("go_to_buy_sliver"), "tip_title", string.Empty, string.Empty, 2, 1, 0, string.Empty);
            }
        }
        else
        {
            int needGold = construct[curIndex]["gold_coin"].ToString().ToInt();
            if (GameData.roleProperty.GoldCoin >= needGold)
            {
                Network.SendCommonMsg(eMsgEventID.eConstructHandel, submitDic);
            }
            else
            {
                MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            }
        }
    }

    public void ReponseConstructMsg(Dictionary<string, object> msg)
    {
        Debug.Log("ReponseConstructMsg");
        int response_type = Convert.ToInt32(msg["response_type"]);
        if (response_type == 0)
        {
            // On success the remaining worship count drops by one and the personal contribution of
            // the clicked row is added locally.
            FamilyInfoData.Instance.RoleFamilyDataObject.CanConstructCount--;
            FamilyInfoData.Instance.RoleFamilyDataObject.TotalContribution += construct[curMoBaiType]["personal_contribution"].ToString().ToInt();
            // Any earlier worship effect is destroyed before a new one is added, so only one plays
            // at a time.
            if (mobaiPanel.Find("UI_Mobai_01(Clone)"))
            {
                Destroy(mobaiPanel.Find("UI_Mobai_01(Clone)").gameObject);
            }
            mobaiPanel.AddPrefab("Effect/Family/UI_Mobai_01");
            refreshState();

        }
        else
        {
            CommonUtil.DisplayHint(StrDict.GetStr("family_mobai_mobaierror"));
        }
    }

    public void ReponseGetConstructPrizeMsg(Dictionary<string, object> msg)
    {
        Debug.Log("ReponseGetConstructPrizeMsg");
        int response_type = Convert.ToInt32(msg["response_type"]);
        if (response_type == 0)
        {
            CommonUtil.DisplayPrize(mobaiPanel.gameObject, allPrize[curBaoXiangNum], StrDict.GetStr("getprice"));
            // The claimed chest goes back to the preview handler, which now shows it as received.
            PrizeBtns[curBaoXiangNum].Click -= OnGetPrizeClick;
            PrizeBtns[curBaoXiangNum].Click += OnPrizeClick;
            // The dictionary is created on the first claim if the role data had none.
            if (FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic == null)
            {
                FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic = new Dictionary<int, bool>();
            }
            if (FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic.ContainsKey(curBaoXiangNum))
            {
                FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic[curBaoXiangNum + 1] = true;
            }
            else
            {
                FamilyInfoData.Instance.RoleFamilyDataObject.ConstructPirzeDic.Add(curBaoXiangNum + 1, true);
            }
            refreshState();
        }
        else
        {
            CommonUtil.DisplayHint(StrDict.GetStr("family_mobai_baoxiangerror"));
        }
        // The wait indicator started in OnGetPrizeClick is stopped after a success or a failure.
        WaitUIHandle.Stop(false);
    }
}
