/*
 * Shows the bulletin panel. Create decides whether to open it, instantiates the prefab, attaches
 * this handler and stores the panel in the static BulletinBasicPanel, which Start then searches
 * for its child controls. Start adds one clickable slot per entry of BulletinDataHandle.List,
 * tagged with its index, and displays the first entry. Clicking a slot shows that bulletin and
 * highlights its slot. When the panel is destroyed, the callback passed to Create is called once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public class BulletinUIHandle : MonoBehaviour
{
    /// <summary>
    /// Set by Create once the tutorial does not block bulletins, even when the player level then
    /// keeps the panel from opening.
    /// </summary>
    public static bool HasInitBulletin = false;

    public dfControl PublicNoticeLeftPanel;
    public dfControl PublicNoticeInfoContentLabel;
    public dfControl PublicNoticeInfoTitleLabel;
    public dfControl PublicNoticeCloseBtn;
    /// <summary>
    /// Assigned by Create after AddComponent. Start can still read it because Start runs after the
    /// rest of Create has finished.
    /// </summary>
    public static dfControl BulletinBasicPanel = null;

    /// <summary>
    /// Slot controls in the same order as BulletinDataHandle.List, so a slot's index equals its
    /// bulletin's index.
    /// </summary>
    private List<dfControl> _bulletinSlotList = new List<dfControl>();

    private Color32 _normalColor = new Color(0.8784314f, 0.69803923f, 0.46666667f, 1f);
    private Color32 _selectColor = new Color(1f, 0.9529412f, 0.74509805f, 1f);
    
    private Vector3 _relativePosition = new Vector3(10, 80, 0);

    private void DisplayOneBulletin(int index)
    { 
        // AutoHeight is turned off to reset the label to its parent's height before the new text
        // is set, then turned back on so the label resizes to that text.
        dfRichTextLabel richLabel = PublicNoticeInfoContentLabel.GetComponent<dfRichTextLabel>();
        richLabel.AutoHeight = false;
        richLabel.SetSizeY(PublicNoticeInfoContentLabel.Parent.GetSize().y);
        richLabel.Text = BulletinDataHandle.List[index].content;
        richLabel.AutoHeight = true;

        dfLabel label = PublicNoticeInfoTitleLabel as dfLabel;
        label.Text = BulletinDataHandle.List[index].title;

        // The loop runs to BulletinDataHandle.Count, so the list must not have grown since Start
        // built the slots. Every slot is reset to the normal sprite and color before the chosen
        // one is highlighted.
        for (int Loop = 0; Loop < BulletinDataHandle.Count; Loop++)
        {
            dfSprite sprite = _bulletinSlotList[Loop].Find("PublicNoticeBackPic") as dfSprite;
            sprite.SpriteName = "page_button_1";
            dfLabel labelSlot = _bulletinSlotList[Loop].Find("PublicNoticeSlotInfo") as dfLabel;
            labelSlot.Color = _normalColor;
        }

        dfSprite spriteSelect = _bulletinSlotList[index].Find("PublicNoticeBackPic") as dfSprite;
        spriteSelect.SpriteName = "page_button_2";
        dfLabel labelSelectSlot = _bulletinSlotList[index].Find("PublicNoticeSlotInfo") as dfLabel;
        labelSelectSlot.Color = _selectColor;
    }

    private void ClickOneSlot(dfControl control, dfMouseEventArgs args)
    {
        // Tag is the bulletin index set in Start.
        int type = (int)control.Tag;
        DisplayOneBulletin(type);
    }

    public void CloseMain(dfControl control, dfMouseEventArgs args)
    {
        Destroy(gameObject);
    }

    void Start()
    {
        PublicNoticeLeftPanel = BulletinBasicPanel.Find("PublicNoticeLeftPanel");
        PublicNoticeInfoContentLabel = BulletinBasicPanel.Find("PublicNoticeInfoContentLabel");
        PublicNoticeInfoTitleLabel = BulletinBasicPanel.Find("PublicNoticeInfoTitleLabel");
        PublicNoticeCloseBtn = BulletinBasicPanel.Find("PublicNoticeCloseBtn");
        PublicNoticeCloseBtn.Click += CloseMain;

        if (BulletinDataHandle.Count > 0)
        { 
            for(int Loop = 0;Loop < BulletinDataHandle.Count;Loop ++)
            { 
                GameObject prefabSlot = ResourceManager.Instance.LoadResource("UIPanel/PublicNoticePrefab/PublicNoticeSlot") as GameObject;
                dfControl dfSlot      = PublicNoticeLeftPanel.AddPrefab(prefabSlot);
                dfLabel infoLabel     = dfSlot.Find("PublicNoticeSlotInfo") as dfLabel;
                infoLabel.Text        = BulletinDataHandle.List[Loop].title;
                dfSlot.Tag            = Loop;
                dfSlot.Click          += ClickOneSlot; 
                _bulletinSlotList.Add(dfSlot);
            }
            DisplayOneBulletin(0);
        }
    }

    void OnDestroy()
    {
        PublicNoticeCloseBtn.Click -= CloseMain;
        for (int Loop = 0; Loop < _bulletinSlotList.Count; Loop++)
        {
            _bulletinSlotList[Loop].Click -= ClickOneSlot;
        }
        _bulletinSlotList.Clear();
        _bulletinSlotList = null;

        // The callback runs when the panel closes and is then cleared, so it fires only once.
        if (_activityFuli != null)
        {
            _activityFuli();
            _activityFuli = null;
        }
    }

    private event FuliHandler _activityFuli = null;
    /// <summary>
    /// Example paths: entering the game with no bulletins calls fuliCallBack at once and returns.
    /// If the tutorial blocks bulletins or the player level is below 6, the method returns without
    /// opening the panel and without calling fuliCallBack.
    /// </summary>
    public static void Create(FuliHandler fuliCallBack, bool isEnterGame)
    {
        if (isEnterGame)
        {
            if (BulletinDataHandle.Count <= 0)
            {
                if (fuliCallBack != null)
                {
                    fuliCallBack();
                }
                return;
            }
        }

        if (Tutorial.GetInstance().GetBlockBullitin())
        {
            return;
        }

        HasInitBulletin = true;

        if (GameData.PlayerLevel < 6)
        {
            return;
        }

        // The panel is added to the root control of the last active GUI manager.
        dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
        dfControl rootCntl = manager.gameObject.GetdfControl();
        dfControl controlPop  = rootCntl.AddPrefabConcentric("UIPanel/PublicNoticePrefab/PublicNoticeMainPanel");
        BulletinUIHandle bulletinHandle = controlPop.AddComponent<BulletinUIHandle>();
        bulletinHandle.InitData(fuliCallBack);
        BulletinBasicPanel = controlPop;
    }

    public void InitData(FuliHandler fuliHandler)
    {
        _activityFuli = fuliHandler;
    }
}
