/*
 * Fills one row of the battle-run list from a DuobaoLianzhanProperty. Create adds the slot prefab
 * to the scroll panel, and Init binds its labels and icon.
 */
using UnityEngine;

public class DuobaoLianzhanSlot : MonoBehaviour
{
    public dfControl SequalSlot;
    public dfLabel Times;
    public dfLabel ExpNum;
    public dfLabel SilverNum;
    public dfLabel Name;
    public dfSprite Icon;

    public static void Create(dfControl ScrollPanel, DuobaoLianzhanProperty dlp)
    {
        dfControl go = ScrollPanel.AddPrefab("UIPanel/DuoBaoUI/New/sequal_Slot");
        DuobaoLianzhanSlot slot = go.gameObject.AddComponent<DuobaoLianzhanSlot>();
        slot.SequalSlot = go;
        slot.Init(dlp);
    }

    private void Init(DuobaoLianzhanProperty dlp)
    {
        Times = SequalSlot.Find("times") as dfLabel;
        ExpNum = SequalSlot.Find("exp_num") as dfLabel;
        SilverNum = SequalSlot.Find("silver_num") as dfLabel;
        Name = SequalSlot.Find("name") as dfLabel;
        Icon = SequalSlot.Find("icon") as dfSprite;


        ExpNum.Text = dlp.Exp.ToString();
        SilverNum.Text = CommonUtil.TrasformSliverCount(dlp.Silver.ToString());
        // The debris icon and name (object type 5) are set only when IsGet is true. Otherwise the
        // icon is hidden and the name label keeps its prefab text.
        if(dlp.IsGet)
        {
            Icon.IsVisible = true;
            CommonUtil.SetIcon(Icon, 5, dlp.DebrisTypeId, false);
            Name.Text = CommonUtil.GetObjectName(5, dlp.DebrisTypeId);
        }
        else
        {
            Icon.IsVisible = false;
        }

        Times.Text = CommonUtil.Strcat(StrDict.GetStr("lianzhan_times"), dlp.Index);
    }
}
