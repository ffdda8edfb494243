/*
 * Holds two slots side by side in a row panel: Create adds the row prefab to a page, and assigning
 * LeftSlot or RightSlot moves that slot's panel to its column.
 */
using UnityEngine;

//@ a set of 2 slots in a row
public class SlotsContainer : MonoBehaviour
{
    //@ just 2 slots
    ItemInfoSlotBase _leftSlot;
    ItemInfoSlotBase _rightSlot;
    public dfControl MainPanel;

    static readonly float leftPadingLeft = 0;
    /// <summary>
    /// The right slot starts 510 units to the right of the left one; both columns sit at the top of
    /// the row.
    /// </summary>
    static readonly float rightPadingLeft = 510;
    static readonly float leftPadingTop = 0;
    static readonly float rightPadingTop = 0;

    public ItemInfoSlotBase LeftSlot
    {
        get { return _leftSlot; }
        // The value must be non-null with MainPanel set, because the setter positions it at once.
        set
        {
            _leftSlot = value;
            _leftSlot.MainPanel.RelativePosition = new Vector3(leftPadingLeft , leftPadingTop , 0); 
        }
    }
    public ItemInfoSlotBase RightSlot
    {
        get { return _rightSlot; }
        set
        {
            _rightSlot = value;
            _rightSlot.MainPanel.RelativePosition = new Vector3(rightPadingLeft, rightPadingTop, 0); 
        }
    }
    
    public static SlotsContainer Create(dfControl pagePanel)
    {
        var mainPanel = pagePanel.AddPrefabWithPosition("UIPanel/ItemList/Slots/SlotsContainerPanel" , new Vector3(0,0,0));
        var container = mainPanel.gameObject.AddComponent<SlotsContainer>();
        container.MainPanel = mainPanel;
        return container;
    }
}
