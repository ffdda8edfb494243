/*
 * Builds one 3D variant of the Duobao selection view on top of DuobaoViewBase. Create instantiates
 * the UI prefab, attaches this component, adds the 3D background and stores the result in the
 * shared static viewBase. When Unity later calls Start, it saves the scene lightmaps, applies
 * empty lightmaps and linear fog, and registers ten clickable tent models tagged 1–10. It maps
 * small and big tents by index 1–5 and hands static random ranges and screen-position tables to
 * the base class. Only then does it run base.Start and tutorial step 30.
 */
using System.Collections.Generic;
using UnityEngine;

public class DuobaoHorseView : DuobaoViewBase
{
    public LightmapData[] qiulingLightMap;

    private List<BuildingList> Buttonlist;

    public static DuobaoHorseView Create(bool inFight=false, bool isGuide=false)
    {
        // Static flag shared by every view; it is set before the prefab is created so it is
        // already in place when the component starts.
        DuobaoViewBase._inFightScene = inFight;
        GameObject view = ViewController.CreateView("UIPanel/DuoBaoUI/New/DuoBao_View", null);

        // The static viewBase always points at the most recently created view; a second Create
        // call replaces the previous reference.
        DuobaoViewBase.viewBase = view.AddComponent<DuobaoHorseView>();
        DuobaoViewBase.viewBase.BaseView = view;
        DuobaoViewBase.viewBase.Bkg3d = CommonUtil.CreateGo("3DScenes/duobao_qiuling");
        view.AddChild(DuobaoViewBase.viewBase.Bkg3d);
        DuobaoViewBase.viewBase.SubType = 6;
        DuobaoViewBase.viewBase.IsGuide = isGuide;
        return DuobaoViewBase.viewBase as DuobaoHorseView;
    }

    public void InitLightMap()
    {
        // Both entries are empty LightmapData objects, so assigning this array clears any baked
        // lightmaps. With FogMode.Linear, fog grows from 17.6 to 72.43 units from the camera;
        // fogDensity only affects the exponential modes.
        qiulingLightMap = new LightmapData[2];
        for (int i = 0; i < 2; i++)
        {
            qiulingLightMap[i] = new LightmapData();
        }

        RenderSettings.fog = true;
        RenderSettings.fogDensity = 0f;
        RenderSettings.fogStartDistance = 17.6f;
        RenderSettings.fogEndDistance = 72.43f;
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogColor = new Color32(185, 198, 176, 255);
        LightmapSettings.lightmaps = qiulingLightMap;
    }

    private void Start()
    {
        // The current lightmaps must be captured before InitLightMap overwrites
        // LightmapSettings.lightmaps; reversing the two lines would store the new empty array
        // instead.
        DuobaoViewBase.viewBase.MainLightMapData = LightmapSettings.lightmaps;
        (DuobaoViewBase.viewBase as DuobaoHorseView).InitLightMap();
        Buttonlist = new List<BuildingList>();
        // Tags 1–5 point at the Object01 child of each small tent and tags 6–10 at the big tents
        // themselves; all ten share the same handlers and are told apart only by tag.
        Buttonlist.Add(new BuildingList("zhangpeng_small_1/Object01", 1, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_small_2/Object01", 2, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_small_3/Object01", 3, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_small_4/Object01", 4, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_small_5/Object01", 5, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_big_1", 6, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_big_2", 7, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_big_3", 8, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_big_4", 9, OnModelClick, MouseUpHandle, MouseDownHandle));
        Buttonlist.Add(new BuildingList("zhangpeng_big_5", 10, OnModelClick, MouseUpHandle, MouseDownHandle));
        // FindEffectGos reads Buttonlist, so the list must be filled first; FindGameObjects only
        // needs Bkg3d, which Create sets.
        FindGameObjects();
        FindEffectGos();
        // These are assigned before base.Start so the base class sees the ranges and position
        // tables when it starts.
        RandomPart1 = HorseRandomPart1;
        RandomPart2 = HorseRandomPart2;
        LvNamePanelDic = _lvNamePanelDic;
        PopInfoPositionDic = _popInfoDic;

        base.Start();

        // The first tutorial callback acts as a click on tag 3 and the second triggers compose;
        // RootPanel and ComposeButton are the matching controls.
        Tutorial.GetInstance().ProcessTutorial(30, new Tutorial.CallbackFunc[] { _ => OnModelClick(null, null, 3), _ => OnCompose(null, null) }, null, new dfControl[] { RootPanel, ComposeButton });
    }


    private void FindGameObjects()
    {
        OpponentsNpc = new Dictionary<int, GameObject>();
        for (int i = 1; i <= 5; ++i)
        {
            var go = Bkg3d.FindGo("zhangpeng_small_" + i.ToString());
            OpponentsNpc.Add(i, go);
        }

        // 小人
        OpponentsRole = new Dictionary<int, GameObject>();
        for (int i = 1; i <= 5; ++i)
        {
            var go = Bkg3d.FindGo("zhangpeng_big_" + i.ToString());
            OpponentsRole.Add(i, go);
        }
    }

    private void FindEffectGos()
    {
        AllGoList = new Dictionary<int, GameObject>();
        for (int i = 0; i < Buttonlist.Count; i++)
        {
            // Each entry's Tag is copied onto its ClickHandler and also keys AllGoList, so a
            // duplicate tag would make Add throw.
            GameObject Go = Bkg3d.FindGo(Buttonlist[i].Name).gameObject;
            ClickHandler clickHandler = Go.AddComponent<ClickHandler>();
            if (clickHandler == null)
            {
                clickHandler = Go.AddComponent<ClickHandler>();
            }
            clickHandler.Handler = Buttonlist[i].Handle;
            clickHandler.MouseUpHandler = Buttonlist[i].MouseUpHandle;
            clickHandler.MouseDownHandler = Buttonlist[i].MouseDownHandle;
            clickHandler.Tag = Buttonlist[i].Tag;
            AllGoList.Add(Buttonlist[i].Tag, Go);
        }
    }

    // 初始化随机后台使用的资源随机范围
    private static readonly List<int> HorseRandomPart1 = new List<int> { 1, 2, 3 };
    /// <summary>
    /// Together the two ranges split indices 1–5 into a 1–3 group and a 4–5 group.
    /// </summary>
    private static readonly List<int> HorseRandomPart2 = new List<int> { 4, 5 };
    // NPC名字底版位置
    private static readonly Dictionary<int, Vector3> _lvNamePanelDic = new Dictionary<int, Vector3>()
    {
        { 1, new Vector3(268f, 172f, 0f) },
        { 2, new Vector3(36f, 293f, 0f) },
        { 3, new Vector3(621f, 206f, 0f) },
        { 4, new Vector3(843f, 403f, 0f) },
        { 5, new Vector3(408f, 400f, 0f) },
    };
    // 对对碰弹框位置
    protected Dictionary<int, Vector3> _popInfoDic = new Dictionary<int, Vector3>()
    {
       { 1, new Vector3(34f, 188f, 0f) },
       { 2, new Vector3(233f, 386f, 0f) },
       { 3, new Vector3(425f, 276f, 0f) },
       { 4, new Vector3(695f, 300f, 0f) },
       { 5, new Vector3(622f, 386f, 0f) },
    };
}
