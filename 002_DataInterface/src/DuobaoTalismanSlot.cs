/*
 * Shows one fragment item as a slot in a scroll panel, with its icon, quality-coloured name and
 * either a count or a can-compose marker. Create instantiates the prefab, attaches this component,
 * assigns MainPanel and DebrisInfo, then calls Init. Init needs both fields set first because it
 * looks up child controls and reads the type id. Refresh reloads the item from
 * GameData.itemDebrisList by type id, and clicking the icon passes the item to the shared view's
 * OnSlotSelect.
 */
using UnityEngine;

public class DuobaoTalismanSlot : MonoBehaviour
{


    private dfControl MainPanel;

    private dfSprite InfoPic;
    private dfSprite EffectSprite;
    private dfSprite CanComposeSprite;
    private dfLabel CountLabel;

    private dfLabel Name;
    public DebrisProperty DebrisInfo;

    public static DuobaoTalismanSlot Create(dfControl ScrollPanel, DebrisProperty Info)
    {
        dfControl newSlot = ScrollPanel.AddPrefab("UIPanel/DuoBaoUI/New/TalismanInfoSlot");
        DuobaoTalismanSlot slot = newSlot.gameObject.AddComponent<DuobaoTalismanSlot>();
        slot.MainPanel = newSlot;
        slot.DebrisInfo = Info;
        slot.Init();
        return slot;
    }

    private void Init()
    {
        FindControls();
        EffectSpriteActive = false;
        CommonUtil.SetIcon(InfoPic,5,DebrisInfo.typeId,false);
        Name.Text = CommonUtil.GetObjectName(5, DebrisInfo.typeId);

        int Quality = CommonUtil.GetQuality(5, DebrisInfo.typeId);
        Name.SetQualityColor(Quality);

        InfoPic.Click += OnClick;
        Refresh();
    }
    
    public void Refresh()
    {
        // Reloads the record when the count is zero or differs from the shared list, so the label
        // text uses current data.
        if (DebrisInfo.count == 0 ||DebrisInfo.count != GameData.itemDebrisList[DebrisInfo.typeId].count)
            DebrisInfo = GameData.itemDebrisList[DebrisInfo.typeId];

        // For example, count 3 with composeCount 10 shows "3/10".
        CountLabel.Text = CommonUtil.Strcat("{0}/{1}",DebrisInfo.count,DebrisInfo.composeCount);
        CanComposeSprite.IsVisible = false;
        CountLabel.IsVisible = true;
        DebrisInfo = GameData.itemDebrisList[DebrisInfo.typeId]; 
        // A collected value of 1 swaps the count label for the can-compose sprite.
        if (DebrisInfo.collected == 1)
        {
            CanComposeSprite.IsVisible = true;
            CountLabel.IsVisible = false;
        }
    }

    void FindControls()
    {
        InfoPic = MainPanel.Find("SelectedPicSprite") as dfSprite;
        Name = MainPanel.Find("SelectNameLabel") as dfLabel;
        EffectSprite = MainPanel.Find("SelectedEffectSprite") as dfSprite;
        CanComposeSprite = MainPanel.Find("CanComposeSprite") as dfSprite;
        CountLabel = MainPanel.Find("CountLabel") as dfLabel;
       
    }


    void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        DuobaoViewBase.viewBase.OnSlotSelect(DebrisInfo);
    }
    void OnDestroy()
    {
        // Detaches the click handler so the icon no longer calls into this destroyed component.
        InfoPic.Click -= OnClick;
    }

    public bool EffectSpriteActive { get { return EffectSprite.IsVisible; } set { EffectSprite.IsVisible = value; } }
}
