/*
 * Shared base for item list views. Start fetches the panel's controls and hooks the close button.
 * InitItemData sorts all items and files them by displayed sub type while counting unequipped
 * equipment and props, and helpers reorder those lists. The static itemList holds the open list so
 * closing can clear it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemListUIHandleBase : MonoBehaviour
{
    /// <summary>
    /// Number of slots added per load, both on the first build and on each scroll end.
    /// </summary>
    protected static readonly int _countPerPage = 8;
    protected static readonly int _maxOtherEquipCount = 150;
    protected static readonly int _maxOtherPropCount = 100;

    public CallBackVoid FightBack;
    public dfButton CloseBtn;
    public dfControl RootPanel;
    public dfTabContainer TabContainer;
    public dfTabstrip Tabstrip;
    public dfLabel CountNum;
    public dfLabel NoneTip;
    public GameObject ListView;
    //@ current counts.

    protected int _currentPropCount;
    protected int _currentEquipCount;
    protected int[] _gCurrentCount;
    protected bool[] _gNeedInit;
    protected int _curPage;
    protected SlotsContainer[] _lastSlotContainer;

    /// <summary>
    /// Keys 1 to 14, rebuilt by each InitItemData; each list keeps the GameData.itemListOrder order
    /// produced by SortItem.
    /// </summary>
    protected Dictionary<int, List<ItemProperty>> itemListBySubType = new Dictionary<int, List<ItemProperty>>();

    protected void InitItemData()
    {
        InitItemListBySubType();
        GameData.SortItem();
        _currentPropCount = 0;
        _currentEquipCount = 0;
        for (int i = 0; i < GameData.itemListOrder.Count; i++)
        {
            int equipOrder = GameData.itemListOrder[i].EquipOrder;
            int subType = GameData.itemListOrder[i].Config.subType;
            // Only items with EquipOrder 0 are counted; equipped ones are listed but not counted.
            // Sub types 1 to 8 count as equipment, and all others count as props.
            if (equipOrder == 0)
            {
                if (subType >= 1 && subType <= 8)
                {
                    _currentEquipCount++;
                }
                else
                {
                    _currentPropCount++;
                }
            }
            // Every item's mapped sub type must be one of the keys 1 to 14, or the dictionary
            // lookup throws.
            subType = GetShowSubType(subType);
            itemListBySubType[subType].Add(GameData.itemListOrder[i]);
        }
    }

    protected int GetShowSubType(int subType)
    {
        // Folds several sub types into one display list: 6, 7 and 8 become 6, 10 to 15 become 10,
        // and the rest stay as they are.
        if (subType == 6 || subType == 7 || subType == 8)
        {
            return 6;
        }
        else if (subType == 9)
        {
            return 9;
        }
        else if (subType == 10 || subType == 13 || subType == 11 || subType == 12 || subType == 14 || subType == 15)
        {
            return 10;
        }
        return subType;
    }

    private void InitItemListBySubType()
    {
        itemListBySubType = new Dictionary<int, List<ItemProperty>>();
        for (int i = 1; i <= 14; i++)
        {
            List<ItemProperty> subTypeItems = new List<ItemProperty>();
            itemListBySubType.Add(i, subTypeItems);
        }
    }

    protected void EquipOrderFirst(List<ItemProperty> tlist)
    {
        // Moves items with EquipOrder above zero to the front in their existing order; for example
        // [A0, B2, C0, D1] becomes [B, D, A, C].
        int count = 0;
        for (int i = 0; i < tlist.Count; i++)
        {
            if (tlist[i].EquipOrder > 0)
            {
                if (i != count)
                {
                    ItemProperty item = tlist[i];
                    tlist.RemoveAt(i);
                    tlist.Insert(count, item);
                }
                count++;
            }
        }
    }

    private static int sortProp(ItemProperty itemA, ItemProperty itemB)
    {
        // Orders by config order, lowest first; equal orders compare as 0.
        long baseSortA = itemA.Config.order;
        long baseSortB = itemB.Config.order;
        if (baseSortA < baseSortB)
        {
            return -1;
        }
        else if (baseSortA > baseSortB)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    protected void PropSortAgain(List<ItemProperty> tlist)
    {
        tlist.InsertSort(sortProp);
    }

    // Use this for initialization
	protected void Start ()
	{
	    RootPanel = ListView.FindCtl("root_panel");
        CloseBtn = RootPanel.Find("Close_itemlist_btn") as dfButton;
	    TabContainer = RootPanel.Find("TabContainer") as dfTabContainer;
	    Tabstrip = RootPanel.Find("Tabstrip") as dfTabstrip;
        CountNum = RootPanel.Find("BGNumber") as dfLabel;
        NoneTip = RootPanel.Find("BG_empty_control") as dfLabel;//@ new added 2014.11.26

	    // Controls are found by name under root_panel, so ListView must be set before Start.
	    ListView.transform.Find("BgSprite").gameObject.GetComponent<dfTextureSprite>().Texture =
	        ResourceManager.Instance.LoadResource("Bkg/Texture/cangku") as Texture;

	    CloseBtn.Click += OnClickClose;
	}

    public void OnClickClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Clears the static handle and destroys the view, then calls FightBack once and clears it
        // so it cannot run twice.
        GameObject.Destroy(gameObject);
        itemList = null;
        ViewController.DestroyView();
        if (null != FightBack)
        {
            FightBack();
            FightBack = null;
        }
    }
    protected void OnDestroy()
    {
        CloseBtn.Click -= OnClickClose;
    }

    public static ItemListUIHandleBase itemList;
}
