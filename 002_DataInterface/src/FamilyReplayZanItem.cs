/*
 * Builds one row in a family praise list. The row shows who praised the player, how long ago,
 * their level, combat power, VIP level and head icon, plus a button to praise back. Create returns
 * null and adds nothing when the praising person is not in FamilyInfoData's member dictionary, so
 * callers must handle that. A praise-back click sends a request and registers GetOneMsg, which
 * handles one reply and unregisters. On success HuiZaBack spends one remaining praise-back, marks
 * the record praised and writes it back into PraisedList at the index given at creation.
 */
using System.Collections.Generic;
using UnityEngine;

class FamilyReplayZanItem : MonoBehaviour
{
    /// <summary>
    /// The praise record shown in this row. HuiZaNo is its position in
    /// RoleFamilyDataObject.PraisedList, where HuiZaBack stores the updated record.
    /// </summary>
    private PraisedInfo data;

    private int HuiZaNo;

    private dfControl YiZan;

    private dfButton HuiZanBtn;

    /// <summary>
    /// 创建回赞条目
    /// </summary>
    public static dfControl Create(dfControl root, PraisedInfo data, int i)
    {
        // The row is skipped when the member list is not loaded or lacks this person. InitPanel
        // depends on that lookup succeeding.
        if (FamilyInfoData.Instance.FamilyMemberDic == null
            || !FamilyInfoData.Instance.FamilyMemberDic.ContainsKey(data.PersonId))
        {
            return null;
        }

        dfControl mainControl = root.AddPrefab("UIPanel/Family/Common/replayZanItem");
        FamilyReplayZanItem mainUIHandler = mainControl.gameObject.AddComponent<FamilyReplayZanItem>();

        mainUIHandler.data = data;
        mainUIHandler.HuiZaNo = i;

        mainUIHandler.InitPanel();

        return mainControl;
    }

    /// <summary>
    /// 初始化面板
    /// </summary>
    public void InitPanel()
    {
        var memberInfo = FamilyInfoData.Instance.FamilyMemberDic[data.PersonId];

        var playerName = (this.gameObject.FindCtl("PlayerName") as dfRichTextLabel);
        // Under one day, huizantip is formatted with the name only; otherwise huizantip2 also
        // receives the day count.
        if (TimeUtil.GetDay(data.PraiseTime) < 1)
        {
            playerName.Text = string.Format(StrDict.GetStr("huizantip"), memberInfo.Name);
        }
        else
        {
            playerName.Text = string.Format(StrDict.GetStr("huizantip2"), memberInfo.Name, TimeUtil.GetDay(data.PraiseTime));
        }

        var playerLevel = this.gameObject.FindCtl("PlayerIcon/Sliced Sprite/PlayerLv") as dfLabel;
        playerLevel.Text = memberInfo.Level.ToString();

        var fightValue = this.gameObject.FindCtl("FightValue") as dfLabel;
        fightValue.Text = string.Format("{0}{1}", StrDict.GetStr("zhandouli"), memberInfo.FightPower.ToString());

        var vip1 = this.gameObject.FindCtl("vipvalue1") as dfSprite;
        var vip2 = this.gameObject.FindCtl("vipvalue2") as dfSprite;

        var vipIcon = this.gameObject.FindCtl("vipicon") as dfSprite;

        // VIP level is drawn with digit sprites. A level of 0 or below hides all three, 7 sets
        // vipvalue1 to "7" and hides vipvalue2, and 15 gives "1" and "5".
        if (memberInfo.VipLevel <= 0)
        {
            vipIcon.SetVisible(false);
            vip1.SetVisible(false);
            vip2.SetVisible(false);
        }
        else if (memberInfo.VipLevel < 10)
        {
            vip1.SpriteName = memberInfo.VipLevel.ToString();
            vip2.SetVisible(false);
        }
        else
        {
            vip1.SpriteName = (memberInfo.VipLevel / 10).ToString();
            vip2.SpriteName = (memberInfo.VipLevel % 10).ToString();
        }

        var headIcon = this.gameObject.FindCtl("PlayerIcon") as dfSprite;

        CommonUtil.SetIcon(headIcon, 4, memberInfo.ShowType);

        HuiZanBtn = this.gameObject.FindCtl("Zan") as dfButton;

        HuiZanBtn.Click += HuiZanClick;

        YiZan = this.gameObject.FindCtl("YiZan");
        // Exactly one of the praised mark and the praise-back button is visible.
        if (data.IsPraised)
        {
            YiZan.IsVisible = true;
            HuiZanBtn.IsVisible = false;
        }
        else
        {
            YiZan.IsVisible = false;
            HuiZanBtn.IsVisible = true;
        }
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        HuiZanBtn.Click -= HuiZanClick;
    }

    void HuiZanClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // No request is sent when no praise-backs remain. The count itself drops only in
        // HuiZaBack, after the server confirms.
        if (FamilyInfoData.Instance.RoleFamilyDataObject.CanReplayPraisecount > 0)
        {
            // The handler is registered before sending so it is in place when the reply arrives.
            MsgHandler.RegistRequestFun(eMsgRequestType.MSG_TYPE_CLAN_MEMBER_PRAISED_ACTION, GetOneMsg);

            Dictionary<string, object> msgDic = new Dictionary<string, object>()
            {
                { "target_id", data.PersonId }  
            };

            Network.SendCommonMsg(eMsgEventID.MSG_EVENT_FAMILY_REPLY_HUI_ZAN, msgDic);
        }
        else
        {
            CommonUtil.DisplayHint("hui_zan_full");
        }
    }

    public void GetOneMsg(Dictionary<string, object> msg)
    {
        Print.P(msg);
        // A response_type of 0 means success. The handler is removed after either outcome, so each
        // click handles one reply.
        if (msg["response_type"].ToInt() == 0)
        {
            CommonUtil.DisplayHint(string.Format(StrDict.GetStr("hui_zan_sucess"), 1));
            HuiZaBack();
        }
        else
        {
            CommonUtil.DisplayHint("hui_zan_fail");
        }

        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_TYPE_CLAN_MEMBER_PRAISED_ACTION, GetOneMsg);
    }

    /// <summary>
    /// 回赞成功回调
    /// </summary>
    public void HuiZaBack()
    {
        // The IsPraised guard keeps a repeated success from lowering the count twice.
        if (!data.IsPraised)
        {
            FamilyInfoData.Instance.RoleFamilyDataObject.CanReplayPraisecount--;

            data.IsPraised = true;
            FamilyInfoData.Instance.RoleFamilyDataObject.PraisedList[HuiZaNo] = data;

            YiZan.IsVisible = true;
            HuiZanBtn.IsVisible = false;
        }
    }
}
