using UnityEngine;

/// <summary>
/// One equipment cell of the equipment lists: icon and name in the item's quality colour, level,
/// a mark when it is worn and one when it is tied to the hero by fate. Tapping the icon opens the
/// item's detail.
/// </summary>
public class EquipInfoSlot : ItemInfoSlotBase
{
    private dfLabel _level;
    private dfControl _equiped;
    private dfControl _involved;
    private bool _clickRegistered;

    public new void FindControls()
    {
        base.FindControls();
        _level = MainPanel.Find("Level") as dfLabel;
        _equiped = MainPanel.Find("Equiped");
        _involved = MainPanel.Find("Involved");
    }

    public void ShowInfo(bool clickable)
    {
        ShowInfo(clickable, false);
    }

    /// <summary>Fills the cell from ItemInfo; clickable hooks the icon once, involved shows the fate mark.</summary>
    public void ShowInfo(bool clickable, bool involved)
    {
        base.ShowInfo();
        SlotNameLabel.SetQualityColor(ItemInfo.Config.quality);
        if (_level != null)
            _level.Text = CommonUtil.Strcat("Lv{0}", ItemInfo.Level);
        if (_equiped != null)
            _equiped.SetVisible(ItemInfo.EquipOrder > 0);
        if (_involved != null)
            _involved.SetVisible(involved);
        if (clickable && !_clickRegistered)
        {
            SlotInfoPic.Click += OnClickInfo;
            _clickRegistered = true;
        }
    }

    void OnClickInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.InitItemInfoUIHandle((int)eEquipInfoEnterType.BaoGuo, ItemInfo.ID, 0);
    }

    void OnDestroy()
    {
        if (_clickRegistered)
        {
            SlotInfoPic.Click -= OnClickInfo;
        }
    }
}
