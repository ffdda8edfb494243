/*
 * Opens the matching detail view for an item type. Create picks from the item config whether to
 * show the equipment view, the drawing info view, or a small popup with icon, name and description
 * over a grey background. The popup's handler lives on the popup panel, hooks its close button in
 * InitControl and unhooks it when destroyed.
 */
using UnityEngine;

internal class ItemBaseUIHandle : MonoBehaviour
{
    public dfControl _itemBaseInfoPanel = null;
    public dfControl _grayBackground = null;
    public dfControl ItemBasicPaopaoPic;
    public dfControl ItemBasicPaopaoDesOneLabel;
    public dfControl ItemBasicPaopaoDesTwoLabel;
    public dfButton CloseBtn;
    

    public void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Each part is destroyed and then cleared, so a second close click does nothing.
        if (_itemBaseInfoPanel)
        {
            Destroy(_itemBaseInfoPanel.gameObject);
            _itemBaseInfoPanel = null;
        }
        if (_grayBackground)
        {
            Destroy(_grayBackground.gameObject);
            _grayBackground = null;
        }
    }

    /// <summary>
    /// Runs when OnClose destroys the panel, because this handler sits on the panel's GameObject.
    /// </summary>
    void OnDestroy() 
    {
        CloseBtn.Click -= OnClose;
    }

    public void InitControl()
    {
        // Controls are found by child name; ShowItemBase calls this before filling them.
        Transform itemInfoItemPanel = gameObject.transform.Find("ItemInfoItemMainPanel");
        ItemBasicPaopaoPic = itemInfoItemPanel.Find("ItemBasicPaopaoPic").gameObject.GetComponent<dfControl>();
        ItemBasicPaopaoDesOneLabel = itemInfoItemPanel.Find("ItemBasicPaopaoDesOneLabel").gameObject.GetComponent<dfControl>();
        ItemBasicPaopaoDesTwoLabel = itemInfoItemPanel.Find("Sprite/ItemBasicPaopaoDesTwoLabel").gameObject.GetComponent<dfControl>();
        CloseBtn = gameObject.transform.Find("ItemBasicPaoPaoCloseBtn").gameObject.GetComponent<dfButton>();
        CloseBtn.Click += OnClose;
    }

    private void ShowItemBase(int objectType, int typeId)
    {
        //@ get all dfControls
        InitControl();

        // The icon is set from the object type and type ID, and the name label colour follows the
        // config's quality value.
        CommonUtil.SetIcon(ItemBasicPaopaoPic as dfSprite, objectType, typeId, false);
        string nameStr = CommonUtil.GetObjectName(objectType, typeId);
        (ItemBasicPaopaoDesOneLabel as dfLabel).Text = nameStr;
        (ItemBasicPaopaoDesOneLabel as dfLabel).SetQualityColor(ItemProperty.GetItemConfig(typeId).quality);
        string desStr = StrDict.GetObjectDesc(objectType, typeId);
        (ItemBasicPaopaoDesTwoLabel as dfLabel).Text = desStr;
    }

    public static void Create(int objectType,int typeId)
    {
        ItemConfig itemConfig = ItemProperty.GetItemConfig(typeId);
        // canUse is checked before mainType, so an item with canUse 2 opens the equipment view for
        // the type returned by GetDrawItemTypeID, whatever its mainType.
        if (itemConfig.canUse == 2)
        {
            
            int drawItemTypeId = CommonUtil.GetDrawItemTypeID(typeId);
            EquipMainUIHandler.Create(null, drawItemTypeId , EquipMainUIHandler.eOpenType.other);
        }
        else if (itemConfig.mainType == 1)//@ 1: props 
        {
            // The panel and the grey background are created separately; both go to the handler so
            // that OnClose can destroy them together.
            dfControl _itemBaseInfoPanel = (dfControl)CommonUtil.GetDfControl("UIPanel/ItemInfo/ItemInfoItemBasicPaopaoPanel");
            var ItemBaseHandle = 
                _itemBaseInfoPanel.gameObject.AddComponent<ItemBaseUIHandle>();
            ItemBaseHandle._grayBackground = (dfControl)CommonUtil.GetDfControl("UIPanel/GreyBackGound");
            ItemBaseHandle._itemBaseInfoPanel = _itemBaseInfoPanel;
            //@ after having init the default values
            ItemBaseHandle.ShowItemBase(objectType, typeId);
        }
        else if (itemConfig.mainType == 2)//@ 2: eqiups
        {
            EquipMainUIHandler.Create(null, typeId, EquipMainUIHandler.eOpenType.other);
        }
        else if (itemConfig.mainType == 3)//drawing item
        {
            // A mainType other than 1, 2 or 3 falls through and opens nothing.
            CommonUtil.InitItemInfoUIHandle(1, 0, typeId);
        }

    }
}
