using UnityEngine;

/// <summary>
/// One cell of the bag's item pages: icon, name in the item's quality colour and the count held.
/// Tapping the icon opens the use-item panel.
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
        UseItemUIHandle.Create(ItemInfo.ID);
    }

    void OnDestroy()
    {
        if (_clickRegistered)
        {
            SlotInfoPic.Click -= OnClickInfo;
        }
    }
}
