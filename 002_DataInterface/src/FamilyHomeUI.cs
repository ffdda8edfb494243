/*
 * Builds and runs the family home screen, a 3D scene of buildings with a UI overlay. Create loads
 * the view prefab and attaches this component. Start then finds the controls, wires the buttons
 * and mouse events, registers two server reply handlers, and tags each building under the object
 * tagged "Family" with a ModelTouch that carries its BuildingTag. Taps are resolved by raycasting
 * from the model's own camera: a press highlights the hit renderer, and a release restores it and,
 * if the pointer did not drag, opens the panel or sends the request for that building. The labels
 * read FamilyInfoData.Instance.OwnerFamilyInfo, and RefreshTip hangs prompt effects over
 * buildings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

class FamilyHomeUI : MonoBehaviour
{
    /// <summary>
    /// Set by Create and cleared in OnDestroy; FamilyRankUIHandle calls SetCameraAnimation through
    /// it, so it must be live while that panel exists.
    /// </summary>
    public static FamilyHomeUI Instance;
    /// <summary>
    /// Values are stored as ints in ModelTouch.ModelTag and cast back in TouchBuilding;
    /// QiXiongZhengBa has a case there but is absent from buildingTagList, so Start gives it to no
    /// building.
    /// </summary>
    public enum BuildingTag
    {
        Shop = 0,
        Dungeon = 1,
        Warship = 2,
        Hall = 3,
        LimitTimeShop = 4,
        LiangCang = 5,//辽仓
        QiXiongZhengBa = 6,
    };

    /// <summary>
    /// Index-aligned with buildingList: entry i is the tag for the child found at buildingList[i],
    /// so both lists must keep the same length and order.
    /// </summary>
    private List<BuildingTag> buildingTagList = new List<BuildingTag>() 
    { 
        BuildingTag.Shop,
        BuildingTag.Dungeon,
        BuildingTag.Warship,
        BuildingTag.Hall,
        BuildingTag.LimitTimeShop,
        BuildingTag.LiangCang
    };

    /// <summary>
    /// Paths are relative to the Family model's transform; Start calls .gameObject on each Find
    /// result, so a path that does not resolve throws there.
    /// </summary>
    private List<string> buildingList = new List<string>() 
    {
        "shangcheng",
        "FuBen_Building/fuben-piao/fuben",
        "MoBai_Building/mobai",
        "dating",
        "4006/Model/body",
        "PVP_Billboard/pvp-piao/pvp"
    };

    public GameObject modelObject;//3D模型
    private Vector2 startTouchPos;
    /// <summary>
    /// Set by OnMouseMoveRootPanel once the pointer drifts far enough from startTouchPos, which
    /// turns the release into a drag rather than a building tap.
    /// </summary>
    private bool isMoved;

    #region UI控件
    private dfControl RootPanel;
    private dfControl MainPanel;
    private dfButton BackButton;//返回按钮
    private dfButton ChatButton;

    private GameObject HomeView;

    private GameObject MobaoTip;
    private GameObject FubenTip;
    private GameObject ShangDianTip;

    #endregion

    private Camera mainCamera;

    private dfLabel levelLabel;      //等级
    private dfLabel familyNameLabel; //家族名
    private dfLabel contributionLabel; //家族贡献

    private dfSprite familyFlag;  //家族旗帜

    private dfLabel boardContent;

    private dfSprite expSprite;
    private dfLabel expLabel;

    private dfButton rankButton;

    private CameraAnimationCurve animationCurve;

    /// <summary>
    /// Instance is assigned here, before Unity calls Start, and Start depends on HomeView already
    /// being set.
    /// </summary>
    public static void Create()
    {
        GameObject go = ViewController.CreateView("UIPanel/Family/Home/FamilyHomeView");
         
        Instance = go.AddComponent<FamilyHomeUI>();

        Instance.HomeView = go;
    }

    void Start()
    {
        FindControls();

        BackButton.Click += OnBack;
        ChatButton.Click += OnChat;

        RootPanel.MouseDown += OnMouseDownRootPanel;
        RootPanel.MouseUp += OnMouseUpRootPanel;
        RootPanel.MouseMove += OnMouseMoveRootPanel;

        rankButton.Click += ClickRankEventHandler;

        // RecvGetWholeClanData answers the request sent by RequestOpenHall; both handlers are
        // removed again in OnDestroy.
        MsgHandler.RegistRequestFun(eMsgRequestType.eCMRequestAppGetWholeClanData, RecvGetWholeClanData);
        MsgHandler.RegistRequestFun(eMsgRequestType.eCMRequestOpenLevel, RecvFamliyPvPInfo);

        modelObject = GameObject.FindGameObjectWithTag("Family");
        if (modelObject != null)
        {
            // Moves the scene model into the view's hierarchy, so it is destroyed along with the
            // view.
            modelObject.transform.parent = HomeView.transform;

            for(int i = 0; i < buildingList.Count; i++)
            {
                GameObject buildingGo = modelObject.transform.Find(buildingList[i]).gameObject;
                ModelTouch buildingTouch = buildingGo.GetComponent<ModelTouch>();
                if (buildingTouch == null)
                {
                    buildingTouch = buildingGo.AddComponent<ModelTouch>();
                }
                // Example: for i = 1, the child at "FuBen_Building/fuben-piao/fuben" gets ModelTag
                // 1, which TouchBuilding maps to Dungeon.
                buildingTouch.ModelTag = (int)buildingTagList[i];
            }
        }

        ShowFamilyInfo();

        SetCurrentRenderSetting();

        if (modelObject != null)
        {
            // The raycast camera is the model's child named "Camera"; while mainCamera is null,
            // both mouse handlers skip raycasting.
            GameObject cameraObject = modelObject.transform.Find("Camera").gameObject;
            mainCamera = cameraObject != null ? cameraObject.GetComponent<Camera>() : null;
            animationCurve = mainCamera.GetComponent<CameraAnimationCurve>();
        }

        RefreshTip();
        HotDotRefresh();

        //引导
        Tutorial.GetInstance().ProcessExtra(8, 2, null, null);
    }
    /// <summary>
    /// Three independent checks each toggle one prompt effect. The first time a check passes, the
    /// effect is instantiated and parented under the matching FamilyTitle_N child of modelObject;
    /// later passes and fails only change whether it is active.
    /// </summary>
    public void RefreshTip()
    {
        if (MobaiUIHandle.IsLingQu() == true)
        {
            if (MobaoTip == null)
            {
                MobaoTip = (GameObject)GameObject.Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/Auto_Legion_Prompt"));
                modelObject.FindGo("FamilyTitle_3").AddChild(MobaoTip);
                MobaoTip.SetLocalPosition(new Vector3(0, 0.24f, 0));
                MobaoTip.SetLocalScale(new Vector3(0.8f,0.8f,0.8f));
            }
            else
            {
                MobaoTip.SetActive(true);
            }
        }
        else if (MobaoTip != null)
        {
            MobaoTip.SetActive(false);
        }

        // Shown when the boss is dead and the player has not yet taken either the boss prize or
        // the construction reward.
        if (FamilyInfoData.Instance.OwnerFamilyInfo.IsBossDead == true
            && (FamilyInfoData.Instance.RoleFamilyDataObject.IsGetBossPrize == false
            || FamilyInfoData.Instance.RoleFamilyDataObject.IsGetBossConstruction == false))
        {
             if (FubenTip == null)
            {
                FubenTip = (GameObject)GameObject.Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/Auto_Legion_Prompt"));
                modelObject.FindGo("FamilyTitle_0").AddChild(FubenTip);
                FubenTip.SetLocalPosition(new Vector3(0, 0.24f, 0));
                FubenTip.SetLocalScale(new Vector3(0.8f, 0.8f, 0.8f));
            }
             else
             {
                 FubenTip.SetActive(true);
             }
        }
        else if (FubenTip != null)
        {
            FubenTip.SetActive(false);
        }

        // Shown when the limited shop is open and the PlayerPrefs key "<role ID>_LimitShopTime" is
        // missing or differs from TimeUtil.GetNewDay(); this class only reads that key.
        if (FamilyInfoData.Instance.OwnerFamilyInfo.IsLimitedShopOpen == true
            && (PlayerPrefs.HasKey(GameData.roleProperty.ID + "_LimitShopTime") == false
            || PlayerPrefs.GetInt(GameData.roleProperty.ID + "_LimitShopTime") != TimeUtil.GetNewDay()))
        {
            if (ShangDianTip == null)
            {
                ShangDianTip = (GameObject)GameObject.Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/Auto_Legion_Prompt"));
                modelObject.FindGo("FamilyTitle_1").AddChild(ShangDianTip);
                ShangDianTip.SetLocalPosition(new Vector3(0, 0.24f, 0));
                ShangDianTip.SetLocalScale(new Vector3(0.8f, 0.8f, 0.8f));
            }
            else
            {
                ShangDianTip.SetActive(true);
            }
        }
        else if (ShangDianTip != null)
        {
            ShangDianTip.SetActive(false);
        }
    }
    #region Setup Render More Special

    private LightmapData[] currentLightMapData;
    private Color currentFogColor;
    private float currentFogDensity;
    private FogMode currentFogMode;
    private float currentFogEndDistance;
    private float currentFogDistance;
    private Color currentAmbientLight;
    private bool fog = false;

    void SetCurrentRenderSetting()
    {
    }
    void SetBackRenderSetting()
    {
    }

    #endregion

    void OnDestroy()
    {
        BackButton.Click -= OnBack;
        RootPanel.MouseDown -= OnMouseDownRootPanel;
        RootPanel.MouseUp -= OnMouseUpRootPanel;
        rankButton.Click -= ClickRankEventHandler;
        ChatButton.Click -= OnChat;

        FamilySwitch.Clear();

        Instance = null;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.eCMRequestAppGetWholeClanData, RecvGetWholeClanData);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eCMRequestOpenLevel, RecvFamliyPvPInfo);
    }

    //设置镜头旋转动画可用
    public void SetCameraAnimation(bool status)
    {
        // animationCurve stays null when no Family model was found, so the call then does nothing.
        if (animationCurve != null)
        {
            animationCurve.touchEnabled = status;
        }
    }

    #region 刷新UI
    //更新家族信息，在本UI中用到的所有家族信息（玩家所属家族信息）
    public void ShowFamilyInfo()
    {
        //更新家族贡献度
        contributionLabel.Text = GameData.roleProperty.Contribution.ToString();

        //更新其它
        MyFamilyInfo myFamilyInfo = FamilyInfoData.Instance.OwnerFamilyInfo;
        // With no family name, only the contribution label is updated, and every other label keeps
        // its previous text.
        if(myFamilyInfo.InfoBase.Name == null)
        {
            return;
        }
        int FlagID = myFamilyInfo.InfoBase.FlagID;
        // FlagID is zero-based and sprite names are one-based: FlagID 0 gives "family_icon_1".
        familyFlag.SpriteName = new StringBuilder().AppendFormat("family_icon_{0}", FlagID + 1).ToString();
        familyNameLabel.Text = myFamilyInfo.InfoBase.Name;
        // Example: Exp 250 and CurMaxExp 1000 give a fill of 0.25 and the label "25%"; the cast
        // truncates, so 0.999 shows "99%".
        float fexp = (float)myFamilyInfo.Exp / (float)myFamilyInfo.CurMaxExp;
        expSprite.FillAmount = fexp;
        string strExp = ((int)(fexp * 100)).ToString();
        expLabel.Text = CommonUtil.Strcat("{0}%", strExp);
        levelLabel.Text = myFamilyInfo.InfoBase.Level.ToString();
        boardContent.Text = CommonUtil.FilterMsg(myFamilyInfo.Bulletin);
    }
    #endregion

    #region 监听服务器消息
    /// <summary>
    /// Stops the wait indicator shown by RequestOpenHall; only response_type 0 opens the hall
    /// panel, and any other value just closes the indicator.
    /// </summary>
    public void RecvGetWholeClanData(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        int response_type = int.Parse(msg["response_type"] as string);
        if (response_type == 0)
        {
            FamilyHallUI.Create(RootPanel);
        }
    }
    #endregion

    #region EventHandler
    List<Renderer> buildingRenderList = new List<Renderer>();
    /// <summary>
    /// The threshold is a squared distance of 300, about 17.3 pixels: a move of (12,12) gives 288
    /// and still counts as a tap, while (13,12) gives 313 and counts as a drag.
    /// </summary>
    void OnMouseMoveRootPanel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (isMoved == false)
        {
            if ((startTouchPos - mouseEvent.Position).sqrMagnitude >= 300)
            {
                isMoved = true;
            }
        }
    }
    /// <summary>
    /// Every press resets the drag flag; a hit renderer has its _RimPower lowered to 0.5 as a
    /// highlight and is remembered for the release.
    /// </summary>
    void OnMouseDownRootPanel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        isMoved = false;

        if (mainCamera != null)
        {
            startTouchPos = mouseEvent.Position;
            Ray ray = mainCamera.ScreenPointToRay(mouseEvent.Position);
            RaycastHit rayHit;
            if (Physics.Raycast(ray, out rayHit))
            {
                GameObject hitGo = rayHit.transform.gameObject;
                Renderer rend = hitGo.GetComponent<Renderer>();
                if (rend != null)
                {
                    rend.material.SetFloat("_RimPower", 0.5f);
                    buildingRenderList.Add(rend);
                }
            }
        }
    }

    /// <summary>
    /// Every highlighted renderer is restored to 3.0 before the tap is decided, and the list is
    /// cleared at the end so the next press starts empty.
    /// </summary>
    void OnMouseUpRootPanel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        for (int i = 0; i < buildingRenderList.Count; i++)
        {
            buildingRenderList[i].material.SetFloat("_RimPower", 3.0f);
        }

        if (!isMoved && mainCamera != null)
        {
            // Raycasts again at the release point; the ModelTouch is looked up only on the object
            // whose collider was hit.
            Ray ray = mainCamera.ScreenPointToRay(mouseEvent.Position);
            RaycastHit rayHit;
            if (Physics.Raycast(ray, out rayHit))
            {
                GameObject hitGo = rayHit.transform.gameObject;
                ModelTouch modelTouch = hitGo.GetComponent<ModelTouch>();
                if (modelTouch != null)
                {
                    TouchBuilding(modelTouch.ModelTag);
                }
            }
        }
        buildingRenderList.Clear();
    }

    /// <summary>
    /// A tag matching no case falls through the switch and does nothing.
    /// </summary>
    void TouchBuilding(int tag)
    {
        BuildingTag touchedBuilding = (BuildingTag)tag;
        switch (touchedBuilding)
        {
            case BuildingTag.Hall:          //家族宴会厅                 
                RequestOpenHall();
                break;
            case BuildingTag.Dungeon:       //家族副本
                FamilyBossUI.Create();
                break;
            case BuildingTag.Warship:       //家族军舰
                MobaiUIHandle.Create(RootPanel);
                break;
            case BuildingTag.LimitTimeShop: //限时商店
                // The second argument picks the shop kind: 2 for the limited-time shop and 1 for
                // the regular shop.
                FamilyShop.Create(RootPanel, 2);
                break;
            case BuildingTag.Shop:          //家族商店
                FamilyShop.Create(RootPanel, 1);
                break;
            case BuildingTag.LiangCang:          //辽仓
                // The static family ID is set before Create so the PVP panel opens for the
                // player's own family.
                FamilyPVP.myFamilyID = FamilyInfoData.Instance.OwnerFamilyInfo.InfoBase.Id;
                FamilyPVP.Create();
                break;
            case BuildingTag.QiXiongZhengBa:     //七雄争霸
                CommonUtil.DisplayHint(StrDict.GetStr("qixiongzhengba_not_available"));
                break;
        }
    }

    /// <summary>
    /// Shows a wait indicator, then sends eCMGetWholeClanData with flag 1; the reply arrives at
    /// RecvGetWholeClanData, which stops it.
    /// </summary>
    private void RequestOpenHall()
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");

        Dictionary<string, object> dict;
        dict = new Dictionary<string, object>()
        {
            {"flag", 1}
        };
        Network.SendCommonMsg(eMsgEventID.eCMGetWholeClanData, dict);
    }

    public void ClickRankEventHandler(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        FamilyRankUIHandle.Create(RootPanel);
    }

    public void OnBack(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        // Loads the main scene before FamilyInfoData.Clear() runs.
        SceneManager.Instance.LoadScene(GameSceneDef.mainScene);
        FamilyInfoData.Clear();

    }

    public void OnChat(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        ChatUI.Create(RootPanel, 3);
    }
    #endregion
    /// <summary>
    /// The chat badge shows the sum of the unread counts from ChatUI; the same HotDotTip call is
    /// made in both branches, and only the visibility differs.
    /// </summary>
    public void HotDotRefresh()
    {
        int nums = ChatUI.GetUnreadMessage(0) + ChatUI.GetUnreadFamilyMsg();
        if (nums > 0)
        {
           ((dfControl)CommonUtil.HotDotTip(ChatButton, new Vector2(60, 5), nums, true)).SetVisible(true);
        }
        else
        {
            ((dfControl)CommonUtil.HotDotTip(ChatButton, new Vector2(60, 5), nums, true)).SetVisible(false);
        }
        nums = YouJianUIHandle.GetUnreadEmailCount();
    }


    /// <summary>
    /// Must run before Start subscribes to events; every path is relative to RootPanel, and a
    /// failed 'as' cast leaves the field null.
    /// </summary>
    void FindControls()
    {
        RootPanel = HomeView.FindCtl("RootPanel");

        BackButton = RootPanel.Find("BackButton") as dfButton;
        ChatButton = RootPanel.Find("ChatBtn") as dfButton;

        levelLabel = RootPanel.gameObject.FindCtl("FamilyInfo/LevelNum") as dfLabel;
        familyFlag = RootPanel.gameObject.FindCtl("FamilyInfo/Flag") as dfSprite;
        contributionLabel = RootPanel.gameObject.FindCtl("FamilyInfo/Contribution") as dfLabel;
        boardContent = RootPanel.gameObject.FindCtl("FamilyBoard/Content") as dfLabel;
        familyNameLabel = RootPanel.gameObject.FindCtl("FamilyInfo/Name") as dfLabel;
        expSprite = RootPanel.gameObject.FindCtl("FamilyInfo/ExpBar") as dfSprite;
        expLabel = RootPanel.gameObject.FindCtl("FamilyInfo/ExpLabel") as dfLabel;
        rankButton = RootPanel.gameObject.FindCtl("Rank") as dfButton;
    }


    /// <summary>
    /// Replies to eCMRequestOpenLevel. On response_type 0 it wraps the whole message and the
    /// player's JobType in SevenGroupData and opens SevenGroupFight.
    /// </summary>
    public void RecvFamliyPvPInfo(Dictionary<string, object> msg)
    {
        Debug.Log(msg);
        WaitUIHandle.Stop();
        // Convert.ToInt32 accepts either a boxed number or a numeric string here.
        int response_type = Convert.ToInt32(msg["response_type"]);
        if (response_type == 0)
        {
            SevenGroupData data = new SevenGroupData()
            {
                mainMsg = msg,
                JobType = FamilyInfoData.Instance.RoleFamilyDataObject.JobType,
            };

            SevenGroupFight.Create(data);
        }
    }
}
