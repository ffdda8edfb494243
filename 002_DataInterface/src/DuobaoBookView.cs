/*
 * Builds the hebian scene view on top of DuobaoViewBase. Create instantiates the UI prefab,
 * attaches this component as the shared static DuobaoViewBase.viewBase, adds the 3D background and
 * sets SubType 7. When Unity later calls Start, it saves the current lightmaps, applies fog and
 * new lightmaps, and registers ten clickable scene objects. It then fills the opponent and
 * click-target tables from Bkg3d, hands the book tables to the base, calls base.Start() and starts
 * the tutorial step. FindEffectGos needs Buttonlist already filled, and both lookups need the
 * Bkg3d set by Create.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuobaoBookView : DuobaoViewBase
{
    /// <summary>
    /// Two default LightmapData entries created by InitLightMap and installed as the global
    /// lightmaps.
    /// </summary>
    public LightmapData[] hebianLightMap;
    /// <summary>
    /// These lists are assigned by reference to RandomPart1/RandomPart2 in Start, so the base works
    /// on these same static instances.
    /// </summary>
    private static readonly List<int> BookRandomPart1 = new List<int> { 1, 2, 3 };
    private static readonly List<int> BookRandomPart2 = new List<int> { 4, 5 };
    /// <summary>
    /// Ten click targets in tag order: tags 1–5 are the chuan_N/chuan children and tags 6–10 the
    /// GameObjectN nodes. FindEffectGos reads indexes 0–9.
    /// </summary>
    private List<BuildingList> Buttonlist;

    private static readonly Dictionary<int, Vector3> _lvNamePanelDic = new Dictionary<int, Vector3> {
            { 1, new Vector3(66, 151, 0)},
            { 2, new Vector3(315, 126, 0)},
            { 3, new Vector3(473, 234, 0)},
            { 4, new Vector3(597, 127, 0)},
            { 5, new Vector3(757, 209, 0)}};
    protected Dictionary<int, Vector3> _popInfoDic = new Dictionary<int, Vector3> {
            { 1, new Vector3(49, 311, 0)},
            { 2, new Vector3(173, 405, 0)},
            { 3, new Vector3(309, 289, 0)},
            { 4, new Vector3(560, 268, 0)},
            { 5, new Vector3(682, 351, 0)}
    };



    /// <summary>
    /// Static state is written before the view object exists, and viewBase is replaced on every
    /// call, so only the latest view is reachable through it.
    /// </summary>
    public static DuobaoBookView Create(bool inFight = false,bool isGuide = false)
    {
        DuobaoViewBase._inFightScene = inFight;

        GameObject go = ViewController.CreateView("UIPanel/DuoBaoUI/New/DuoBao_View", null);
        DuobaoViewBase.viewBase = go.AddComponent<DuobaoBookView>();
        DuobaoViewBase.viewBase.BaseView = go;
        DuobaoViewBase.viewBase.Bkg3d = CommonUtil.CreateGo("3DScenes/duobao_hebian");
        go.AddChild(DuobaoViewBase.viewBase.Bkg3d);
        DuobaoViewBase.viewBase.SubType = 7;
        DuobaoViewBase.viewBase.IsGuide = isGuide;
        return DuobaoViewBase.viewBase as DuobaoBookView;
    }

    public void InitLightMap()
    {
        hebianLightMap = new LightmapData[2];
        for(int i = 0; i < 2;i++)
        {
            hebianLightMap[i] = new LightmapData();
        }
        // Linear fog: clear up to 25.6 units, fully fogged from 99 units, tinted RGB(38, 178,
        // 255).
        RenderSettings.fog = true;
        RenderSettings.fogDensity = 0.01f;
        RenderSettings.fogStartDistance = 25.6f;
        RenderSettings.fogEndDistance = 99f;
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogColor = new Color32(38, 178, 255,255);
        LightmapSettings.lightmaps = hebianLightMap;
    }

    private void Start()
    {
        // Saved before InitLightMap overwrites LightmapSettings.lightmaps, which would otherwise
        // leave no reference to the previous array.
        DuobaoViewBase.viewBase.MainLightMapData = LightmapSettings.lightmaps;
        (DuobaoViewBase.viewBase as DuobaoBookView).InitLightMap();
        Buttonlist = new List<BuildingList>();
        Buttonlist.Add(new BuildingList("hebian/chuan_1/chuan", 1, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("hebian/chuan_2/chuan", 2, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("hebian/chuan_3/chuan", 3, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("hebian/chuan_4/chuan", 4, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("hebian/chuan_5/chuan", 5, OnModelClick, MouseUpHandle, MouseDownHandle));


        Buttonlist.Add(new BuildingList("hebian/GameObject1", 6, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("hebian/GameObject2", 7, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("hebian/GameObject3", 8, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("hebian/GameObject4", 9, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("hebian/GameObject5", 10, OnModelClick, MouseUpHandle, MouseDownHandle));
        // Runs after Buttonlist is filled, because FindEffectGos reads entries 0–9 of it.
        FindGameObjects();
        FindEffectGos();


        RandomPart1 = BookRandomPart1;
        RandomPart2 = BookRandomPart2;
        LvNamePanelDic = _lvNamePanelDic;
        PopInfoPositionDic = _popInfoDic;
        base.Start();

        // Both callbacks ignore their argument. The first acts like a click on tag 3 (chuan_3),
        // the second like pressing compose.
        Tutorial.CallbackFunc[] attrListener = new Tutorial.CallbackFunc[]
        {
            (int _attr) =>{ OnModelClick(null, null, 3); },
            (int _attr) =>{ OnCompose(null, null); }
        };


        // Slot 0 is always the root panel. Slot 1 is looked up only at tutorial state 27 and stays
        // null otherwise.
        dfControl[] arrowAttachPoints = new dfControl[2];
        arrowAttachPoints[0] = RootPanel;
        if (Tutorial.GetInstance().GetStateIndex() == 27)
        {
            arrowAttachPoints[1] = RootPanel.Find("BeSelectedPanel2(Clone)").Find("ComposeButton");
        }

        Tutorial.GetInstance().ProcessTutorial(30,attrListener,null,arrowAttachPoints);
    }

    private void FindGameObjects()
    {
        // Keys 1–5 map to hebian/chuan_1..5, the parents of the click targets tagged 1–5.
        OpponentsNpc = new Dictionary<int, GameObject>();
        for (int i = 1; i <= 5; i++)
        {
            GameObject go = Bkg3d.FindGo("hebian/chuan_" + i);
            OpponentsNpc.Add(i, go);
        }


        // Keys 1–5 map to hebian/GameObject1..5, the same nodes registered with tags 6–10.
        OpponentsRole = new Dictionary<int, GameObject>();
        for (int i = 1; i <= 5; i++)
        {
            string str = i.ToString();
            GameObject go = Bkg3d.FindGo("hebian/GameObject" + str);
            OpponentsRole.Add(i, go);
        }
    }

    private void FindEffectGos()
    {
        AllGoList = new Dictionary<int, GameObject>();
        // The fixed count of 10 matches the entries Start adds. A shorter Buttonlist would throw
        // ArgumentOutOfRangeException.
        for (int i = 0; i < 10; i++)
        {
            GameObject go = Bkg3d.FindGo(Buttonlist[i].Name).gameObject;
            ClickHandler handler = go.AddComponent<ClickHandler>();
            if (handler == null)
                handler = go.AddComponent<ClickHandler>();

            
            // Each handler gets the shared callbacks plus its own tag (1–10), so one set of
            // handlers can tell the targets apart.
            handler.Handler = Buttonlist[i].Handle;
            handler.MouseUpHandler = Buttonlist[i].MouseUpHandle;
            handler.MouseDownHandler = Buttonlist[i].MouseDownHandle;
            handler.Tag = Buttonlist[i].Tag;

            // Tags are unique, so Add never hits a duplicate key.
            AllGoList.Add(Buttonlist[i].Tag, go);
        }
    }
}
