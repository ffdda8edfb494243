using UnityEngine;

/// <summary>
/// One cell of the bag's item pages: icon, name in the item's quality colour and the count held.
/// Tapping the icon opens what the item's canUse calls for: the use-item panel, the compose panel of a
/// drawing, the choose-one dialog of a select bag, else the item's info.
/// </summary>
public class PropInfoSlot : ItemInfoSlotBase
{
    private bool _clickRegistered;

    public new void ShowInfo()
    {
        base.ShowInfo();
        SlotNameLabel.SetQualityColor(ItemInfo.Config.quality);
        dfLabel count = MainPanel.Find("Count") as dfLabel;
        if (count != null)
            count.Text = ItemInfo.Count.ToString();
        if (!_clickRegistered)
        {
            SlotInfoPic.Click += OnClickInfo;
            _clickRegistered = true;
        }
    }

    void OnClickInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        switch ((ItemCanUseType)ItemInfo.Config.canUse)
        {
            case ItemCanUseType.normal:
                UseItemUIHandle.Create(ItemInfo.ID);
                break;
            case ItemCanUseType.drawingItem:
                EquipmentComposeUIHandle.Create(RootPanel, ItemInfo.typeID);
                break;
            case ItemCanUseType.selectBag:
                SelectHero.Create(ItemInfo.ID, ItemInfo.typeID);
                break;
            default:
                CommonUtil.ShowInfo((int)ObjectType.item, ItemInfo.typeID);
                break;
        }
    }

    void OnDestroy()
    {
        if (_clickRegistered)
        {
            SlotInfoPic.Click -= OnClickInfo;
        }
    }
}
