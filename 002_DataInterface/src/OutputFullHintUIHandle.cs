/*
 * Pops up a notice that a hero, prop or equipment store is full. Create loads the prefab into the
 * last active GUI manager and sets Type before Unity calls Start. Start uses Type (1 hero, 2 prop,
 * 3 equip) to choose the text keys and stores it in the right button's Tag. The left button opens
 * the resolve altar, the right one opens the matching list, and clicking the shadow closes the
 * popup. Each path destroys the popup, and OnDestroy unhooks all three handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OutputFullHintUIHandle : MonoBehaviour
{
    public dfControl MainPanel;
    public dfControl GrayBackground;
    public dfButton LeftBtn;
    public dfButton RightBtn;
    public dfLabel Desc;
    public int Type;                    //1-hero 2-prop 3-equip
    private static readonly Dictionary<int, string> descDic = new Dictionary<int, string>()
    {
        {1,"cortege_is_max_count"},
        {3,"equip_is_max_count"},
        {2,"prop_is_max_count"}
    };

    private static readonly Dictionary<int, string> BtnStrDic = new Dictionary<int, string>()
    {
         {1,"jmp_cortege"},
         {3,"jmp_equip"},
         {2,"jmp_prop"}
    };

    //type:1-hero 2-prop 3-equip
    public static void Create(int _type)
    {
        GameObject go = ResourceManager.Instance.LoadResource("UIPanel/CommonPanel/package_full_hint") as GameObject;
        // If the prefab is missing, the method logs and returns without adding any popup.
        if (go == null)
        {
            Debug.Log("OutputFullHintUIHandle go is NULL !!!");
            return;
        }

        // The popup is added to the most recently listed active GUI manager.
        dfGUIManager guiMgr = dfGUIManager.ActiveManagers.LastOrDefault();
        dfControl root = guiMgr.AddPrefab(go);
        OutputFullHintUIHandle script = root.gameObject.AddComponent<OutputFullHintUIHandle>();
        script.MainPanel = root;
        script.Type = _type;
    }


    void Start()
    {
        Desc = MainPanel.Find("Desc") as dfLabel;
        LeftBtn = MainPanel.Find("LeftButton") as dfButton;
        RightBtn = MainPanel.Find("RightButton") as dfButton;
        GrayBackground = MainPanel.Find("shadow");

        // Type must be 1, 2 or 3. Any other value has no entry in either dictionary and throws
        // here.
        Desc.Text = StrDict.GetStr(descDic[Type]);
        RightBtn.Text = StrDict.GetStr(BtnStrDic[Type]);
        RightBtn.Tag = Type;

        LeftBtn.Click += OnGoLianhun;
        GrayBackground.Click += OnClose;
        RightBtn.Click += OnGoList;
    }

    //左按钮
    void OnGoLianhun(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ResolveAltarUIHandle.Create(false);
        Destroy(this.gameObject);
    }

    //右按钮
    void OnGoList(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Tag holds the Type stored in Start, so this branch opens the list that matches the full
        // store.
        switch ((int)control.Tag)
        {
            case 1:
                HeroListUIHandle.Create(null);
                break;
            case 3:
                EquipListUIHandle.Create(null);
                break;
            case 2:
                PropListUIHandle.Create();
                break;
        }
        Destroy(this.gameObject);
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        this.LeftBtn.Click -= this.OnGoLianhun;
        this.GrayBackground.Click -= this.OnClose;
        this.RightBtn.Click -= this.OnGoList;
    }

}
