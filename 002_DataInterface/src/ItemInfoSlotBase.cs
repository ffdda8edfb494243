/*
 * Base for list slots: AddASlot adds a slot prefab to a container and attaches the slot component
 * chosen by SlotType, and ShowInfo fills the icon and name from ItemInfo.
 */
using UnityEngine;

public class ItemInfoSlotBase : MonoBehaviour
{
    public dfSprite SlotInfoPic;
    public dfLabel SlotNameLabel;
    public dfControl MainPanel;
    public dfControl RootPanel;
    public int page;

    public ItemProperty ItemInfo;

    public enum SlotType
    {
        equip,
        prop
    }
    //@ factory functions
    public static ItemInfoSlotBase AddASlot(dfControl rootPanel, SlotType slotType , dfControl slotContainer , string slotPath ,
        bool isFirst)
    {
        var mainPanel = slotContainer.AddPrefab(slotPath);
        ItemInfoSlotBase result = null;
        if (slotType == SlotType.equip)
        {
            result = mainPanel.gameObject.AddComponent<EquipInfoSlot>();
        }
        else if (slotType == SlotType.prop)
        {
            result = mainPanel.gameObject.AddComponent<PropInfoSlot>();
        }
        else { Debug.LogError("slotType  is invalid! "); return result; }
        // MainPanel is set here because FindControls looks up the child controls under it.
        result.MainPanel = mainPanel;
        result.RootPanel = rootPanel;
        return result;
    }



    //@ show slot info
    public void ShowInfo()
    {
        // Icon and name are looked up with object type 5 and the item's typeID; FindControls runs
        // first so the sprite and label are fetched.
        int type = 5;
        int typeId = ItemInfo.typeID;
        FindControls();
        CommonUtil.SetIcon(SlotInfoPic, type, typeId);
        SlotNameLabel.Text = StrDict.GetObjectName(type, typeId);
    }
    //@ must be called
    public void FindControls()
    {
        SlotInfoPic = (MainPanel.Find("InfoPic")) as dfSprite;
        SlotNameLabel = MainPanel.Find("Name") as dfLabel;
    }
}
