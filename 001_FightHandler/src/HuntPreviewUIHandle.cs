/*
 * Builds a prize preview window from a dictionary of prize entries. The static Create loads the
 * panel prefab and stores the data. Start then finds the close button and scroll panel and calls
 * Refresh, which adds one HuntPreviewSlot row for each distinct object_type and attach_type pair.
 * Each slot finds its own sprite and label in Init, fills them through the shared common proxy,
 * and opens an info view when its icon is clicked. Handlers subscribed at setup are removed in
 * OnDestroy, and the window also clears the static Instance there.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;

class HuntPreviewSlot : MonoBehaviour
{
    public dfSprite IconSprite;
    public dfLabel NameLabel;
    public dfSprite DebrisIcon;

    public dfControl MainPanel;

    public Dictionary<string, object> prize;
    public int objectType;
    public int attachType;
    /// <summary>
    /// Called once per prize from HuntPreviewUIHandle.Refresh. Init runs directly here, so the row
    /// is filled at once rather than waiting for Start.
    /// </summary>
    public static void Create(dfControl rootPanel, dfControl scp, Dictionary<string, object> prize)
    {
        dfControl mainPanel = scp.AddPrefab("UIPanel/Family/Common/oneFamilystagePanel");
        HuntPreviewSlot com = mainPanel.gameObject.AddComponent<HuntPreviewSlot>();
        com.MainPanel = mainPanel;
        com.prize = prize;
        com.Init();
    }
    public void Init()
    {
        FindControls();
        IconSprite.Click += OnQuery;
        objectType = prize["object_type"].ToInt();
        attachType = prize["attach_type"].ToInt();
        GameScriptProxy.Instance.commonProxy.SetIcon(IconSprite, objectType, attachType, false);       
        NameLabel.Text = GameScriptProxy.Instance.commonProxy.GetObjectName(objectType, attachType);
        // For any other type the debris marker keeps whatever visibility the prefab gives it.
        if (objectType == 17 || objectType == 10)
        {
            DebrisIcon.IsVisible = true;
        }
    }
    void OnDestroy()
    {
        IconSprite.Click -= OnQuery;
    }
    void OnQuery(dfControl control, dfMouseEventArgs mouseEvent)
    {
        GameScriptProxy.Instance.commonProxy.ShowInfo(objectType, attachType);
    }

    public void FindControls()
    {
        IconSprite = MainPanel.Find("IconSprite") as dfSprite;
        NameLabel = MainPanel.Find("IconName") as dfLabel;
        DebrisIcon = MainPanel.Find("DebrisIcon") as dfSprite;
    }
}

public class HuntPreviewUIHandle : MonoBehaviour
{
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfButton CloseButton;

    public dfScrollPanel ScrollPanel;

    public JArray curPrizeList;

    public static HuntPreviewUIHandle Instance;

    public Dictionary<string, object> previewData;

    /// <summary>
    /// previewData is assigned after AddComponent, which is early enough because Unity runs Start
    /// later, not inside the AddComponent call.
    /// </summary>
    public static void Create(Dictionary<string, object> msg)
    {
        dfControl mainPanel = GameScriptProxy.Instance.commonProxy.GetDfControl("UIPanel/Family/Boss/familypreview");
        HuntPreviewUIHandle com = mainPanel.gameObject.AddComponent<HuntPreviewUIHandle>();
        com.MainPanel = mainPanel;
        com.previewData = msg;
        Instance = com;
    }
    public void Start()
    {
        FindControls();
        CloseButton.Click += OnClose;
        Refresh();
    }

    void OnDestroy()
    {
        CloseButton.Click -= OnClose;
        Instance = null;
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(gameObject);
    }

    public void Refresh()
    {
        List<string> preview_list = new List<string>();
        ScrollPanel.RelativePosition = new Vector2(-11, 5);
        ScrollPanel.FlowPadding.left = 60;
        // The key is the object_type text followed directly by the attach_type text. A prize whose
        // key was already added in this pass is skipped, so a repeated prize shows only one row.
        // The key list is local, so each call starts with no keys.
        foreach (var item in previewData)
        {
            Dictionary<string,object> Base = item.Value as Dictionary<string,object>;
            if (!preview_list.Contains(Base["object_type"].ToString()+Base["attach_type"].ToString()))
            {
                HuntPreviewSlot.Create(RootPanel, ScrollPanel, item.Value as Dictionary<string,object>);
                preview_list.Add(Base["object_type"].ToString() + Base["attach_type"].ToString());
            }
            
        }
    }

    public void FindControls()
    {
        CloseButton = MainPanel.Find("CloseButton") as dfButton;
        ScrollPanel = MainPanel.Find("ScrollPanel") as dfScrollPanel; 
    }
}
