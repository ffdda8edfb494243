#define Use_DelayLight
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RecruitHeroUIHandle : MonoBehaviour
{
    const int _SlotCount = 3;
    const string _LayerGUIShow = "GUI";
    const string _LayerModelHide = "Default";
    const string _LayerModelShow = "UI";
    enum eCtlTags
    {
        Close = 0,
        Tip,
        Preview,
        AutoRecruit,
        Recruit,
        FreeRecruit,
        Slot1,
        Slot2,
        Slot3,
        HeroTouch,
        ClickMask,

        Icon1,
        Icon2,
        Icon3,
    }
    enum eSlotStatus
    {
        Locked = 0,
        RecruitFirst,
        RecruitFirstFocused,
        Recruit,
        RecruitFocused,
        Hero,
        HeroFocused,
    }
    const float _InfoRootWidth = 470f;
    const float _InfoRootWidthFocused = 470f;
    const float _DelayStartShow = 0.3f;
    const float _DelayLight = 0.6f;
    const float _DelayModel = 0.1f;
    const float _DelayInfo = 0.3f;
    const float _DelayBoard1 = 0.4f;
    const float _DelayBoard = 0.8f;
    ChuanCai _chuancaiHuodong;
    LightmapData[] mainCityMap = null;
    Color ambientLight;
    bool _needChuanCai = true;
    int _totalRecruitCount;

    dfGUIManager _guiMgr, _bkgMgr;

    dfControl _sprJiCiBiChou;

    dfControl _sprBenCiBiChou;
    dfSprite _sprJiCi;
    dfControl _pnlShine, _pnlHeroTouch, _pnlClickMask;
    dfButton _btnAutoRecruit, _btnRecruit, _btnFreeRecruit;
    dfControl _sprAutoRecruitCostBkg, _sprRecruitCostBkg;
    dfControl _sprAutoRecruitTotal;
    dfLabel _lblAutoRecruitCost, _lblRecruitCost;
    dfLabel _lblHeroName;
    dfSprite _lblHeroQuality;
    dfSprite _lblHeroInfoBkg;

    HeroModel[] _heroModels = new HeroModel[_SlotCount];
    GameObject[] _heroGos = new GameObject[_SlotCount];
    GameObject[] _infoEffectGos = new GameObject[_SlotCount];
    dfSprite[] _locks = new dfSprite[_SlotCount];
    dfLabel[] _lock1s = new dfLabel[_SlotCount];
    dfSprite[] _lock2s = new dfSprite[_SlotCount];
    dfSprite[] _lockMeshs = new dfSprite[_SlotCount];
    dfSprite[] _sprQualitys = new dfSprite[_SlotCount];

    dfControl[] _pnlInfoRoots = new dfControl[_SlotCount];
    dfSprite[] _sprIcons = new dfSprite[_SlotCount];
    dfLabel[] _lblNames = new dfLabel[_SlotCount];
    dfLabel[] _lblCosts = new dfLabel[_SlotCount];
    dfLabel[] _lblTimes = new dfLabel[_SlotCount];
    dfLabel[] _lblSpirits = new dfLabel[_SlotCount];
    dfLabel[] _lblFrees = new dfLabel[_SlotCount];

    dfSprite[] _pnlBoardSprites = new dfSprite[_SlotCount];
    dfSprite[] _sprQiuXian = new dfSprite[_SlotCount];
    GameObject _viewGo, _bkgGo;

    RecruitSlotInfo[] _slotInfos = new RecruitSlotInfo[_SlotCount];
    List<int> _recruitOrders = new List<int>();
    Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>> _previewData = new Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>>();

    bool _allHaveHero,
            _focusedLocked,
            _focusedHasHero;
    Vector3 _modelCameraPosition = new Vector3(-0.3939995f, 0.0864169f, -7.388916f);
	Vector3 _heroModelPostion = new Vector3(0.63f, -0.59f, -4f);
	Vector3 _heroModelRotation = new Vector3(0f, 105f, 0f);
	Vector3 _heroModelScale = new Vector3(0.65f, 0.65f, 0.65f);
    string _shineEffectPath = "Effect/choujiang/UI_Light";
    Vector3 _shineEffectPosition = new Vector3(-1.423208f, 0.8823271f, -3.187826e-07f);
    Vector3 _shineEffectRotation = new Vector3(0f, 270f, 0f);
    Vector3 _shineEffectScale = new Vector3(2.5f, 2.5f, 2.5f);
    Vector2 _recruitBtnPositionIng = new Vector2(944f, -2);
    Vector2 _recruitBtnPositionEd = new Vector2(956, -2);
    Vector2 _autoRecruitBtnPositionIng = new Vector2(272f, -15);
    Vector2 _autoRecruitBtnPositionEd = new Vector2(224f, -15);
    Dictionary<int, Color32> _heroNameColors1 = new Dictionary<int, Color32>
    {
	    { 1, new Color32(239, 0, 165, 255) },
	    { 2, new Color32(174, 135, 0, 255) },
	    { 3, new Color32(0, 100, 188, 255) },
	    { 4, new Color32(82, 68, 54, 255) }
    };
    Dictionary<int, Color32> _heroNameColors = new Dictionary<int, Color32>
    {
	    { 1, new Color32(221, 0, 160, 255) },
	    { 2, new Color32(253, 223, 96, 255) },
	    { 3, new Color32(110, 196, 255, 255) },
	    { 4, new Color32(155, 176, 142, 255) }
    };

    Dictionary<eSlotStatus, string> _boardSpriteNames = new Dictionary<eSlotStatus, string>{
	    { eSlotStatus.Locked, "board_hero" },
	    { eSlotStatus.RecruitFirst, "board_hero" },
	    { eSlotStatus.RecruitFirstFocused, "board_hero_focused" },
	    { eSlotStatus.Recruit, "board_hero" },
	    { eSlotStatus.RecruitFocused, "board_hero_focused" },
	    { eSlotStatus.Hero, "board_hero" },
	    { eSlotStatus.HeroFocused, "board_hero_focused" }
    };

    Dictionary<eSlotStatus, string> _boardSpriteNames_vip9 = new Dictionary<eSlotStatus, string>{
	    { eSlotStatus.Locked, "board_hero_vip9" },
	    { eSlotStatus.RecruitFirst, "board_hero_vip9" },
	    { eSlotStatus.RecruitFirstFocused, "board_hero_vip9_focus" },
	    { eSlotStatus.Recruit, "board_hero_vip9" },
	    { eSlotStatus.RecruitFocused, "board_hero_vip9_focus" },
	    { eSlotStatus.Hero, "board_hero_vip9" },
	    { eSlotStatus.HeroFocused, "board_hero_vip9_focus" }
    };

    Dictionary<eSlotStatus, Vector2> _boardSpriteSizes = new Dictionary<eSlotStatus, Vector2>{
	    { eSlotStatus.Locked, new Vector2(624f, 166f) },
	    { eSlotStatus.RecruitFirst, new Vector2(624f, 166f) },
	    { eSlotStatus.RecruitFirstFocused, new Vector2(650f, 166f) },
	    { eSlotStatus.Recruit, new Vector2(624f, 166f) },
	    { eSlotStatus.RecruitFocused, new Vector2(650f, 166f) },
	    { eSlotStatus.Hero, new Vector2(624f, 166f) },
	    { eSlotStatus.HeroFocused, new Vector2(650f, 166f) }
    };
    Dictionary<eSlotStatus, Vector3> _InfoRootPositions = new Dictionary<eSlotStatus, Vector3>{
	    { eSlotStatus.Locked, new Vector3(52f, 42f, 0f) },
	    { eSlotStatus.RecruitFirst, new Vector3(52f, 42f, 0f) },
	    { eSlotStatus.RecruitFirstFocused, new Vector3(52f, 42f, 0f) },
	    { eSlotStatus.Recruit, new Vector3(52f, 42f, 0f) },
	    { eSlotStatus.RecruitFocused, new Vector3(52f, 42f, 0f) },
	    { eSlotStatus.Hero, new Vector3(52f, 42f, 0f) },
	    { eSlotStatus.HeroFocused, new Vector3(52f, 42f, 0f) }
    };
    Dictionary<eSlotStatus, Vector3> _QiuXianPositions = new Dictionary<eSlotStatus, Vector3>{
	    { eSlotStatus.Locked, new Vector3(235f, 82f, 0f) },
	    { eSlotStatus.RecruitFirst, new Vector3(235f, 82f, 0f) },
	    { eSlotStatus.RecruitFirstFocused, new Vector3(248, 82f, 0f) },
	    { eSlotStatus.Recruit, new Vector3(235f, 82f, 0f) },
	    { eSlotStatus.RecruitFocused, new Vector3(248f, 82f, 0f) },
	    { eSlotStatus.Hero, new Vector3(235f, 82f, 0f) },
	    { eSlotStatus.HeroFocused, new Vector3(248f, 82f, 0f) }
    };

    string _infoEffectPath = "Effect/choujiang/UI_Choujiang_1";
    Vector3 _infoEffectRotation = new Vector3(0, 0, 0);
    Vector3 _infoEffectScaleFocused = new Vector3(0.95f, 1f, 1f);
    Vector3 _infoEffectScale = new Vector3(0.85f, 0.85f, 1f);
    Dictionary<int, Vector3> _infoEffectFocusPositions = new Dictionary<int, Vector3>
    {
	    { 1, new Vector3(-0.72f, 0.39f, 0f) },
	    { 2, new Vector3(-0.72f, -0.072f, 0f) },
	    { 3, new Vector3(-0.72f, -0.52f, 0f) }
    };
    Dictionary<int, Vector3> _infoEffectPositions = new Dictionary<int, Vector3>
    {
	    { 1, new Vector3(-0.83f, 0.39f, 0f) },
	    { 2, new Vector3(-0.83f, -0.072f, 0f) },
	    { 3, new Vector3(-0.83f, -0.52f, 0f) }
    };

    Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();
    bool _guidFlag = false;

    public int _focusedSlotIndex;
    bool _boardEffectPlaying;
    bool _bigAttackAnimationPlaying;
    int _bigAttackHeroIndex = -1;
    IEnumerator _bigAttackCoroutine;
    static System.WeakReference _wrInstance;
    int turn;

    #region Mono
    void Awake()
    {
        var _ctlSetting = new Dictionary<eCtlTags, string>()
        {
            {eCtlTags.Close,        "Close"},
            {eCtlTags.Tip,          "Tip"},
            {eCtlTags.Preview,     "Preview"},
            
            {eCtlTags.AutoRecruit,  "Bottom/AutoRecruitBtn"},
            {eCtlTags.Recruit,      "Bottom/RecruitBtn"},
            {eCtlTags.FreeRecruit,  "Bottom/FreeRecruitBtn"},
            
            {eCtlTags.Slot1,        "RecruitSlots/Slot1"},
            {eCtlTags.Slot2,        "RecruitSlots/Slot2"},
            {eCtlTags.Slot3,        "RecruitSlots/Slot3"},
            
            {eCtlTags.HeroTouch,    "HeroTouch"},
            {eCtlTags.ClickMask,    "ClickMask"},
        };

        var loader = gameObject;
        foreach (var kv in _ctlSetting)
        {
            var ctl = loader.FindCtl(kv.Value);
            ctl.Tag = kv.Key;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(kv.Key, ctl);
        }

        _pnlHeroTouch = _clickCtls[eCtlTags.HeroTouch];
        _pnlClickMask = _clickCtls[eCtlTags.ClickMask];
        _sprJiCiBiChou = loader.FindCtl("JiCiBiChou");
        _sprJiCi = loader.FindCtl("JiCiBiChou/Num") as dfSprite;
        _sprBenCiBiChou = loader.FindCtl("BenCiBiChou");

        _btnAutoRecruit = _clickCtls[eCtlTags.AutoRecruit] as dfButton;
        _sprAutoRecruitCostBkg = _btnAutoRecruit.gameObject.FindCtl("CostBkg");
        _sprAutoRecruitCostBkg.SetEnable(false);
        _lblAutoRecruitCost = _sprAutoRecruitCostBkg.gameObject.FindCtl("Num") as dfLabel;
        _sprAutoRecruitTotal = _sprAutoRecruitCostBkg.gameObject.FindCtl("Total");

        _btnRecruit = _clickCtls[eCtlTags.Recruit] as dfButton;
        _sprRecruitCostBkg = _btnRecruit.gameObject.FindCtl("CostBkg");
        _sprRecruitCostBkg.SetEnable(false);
        _lblRecruitCost = _sprRecruitCostBkg.gameObject.FindCtl("Num") as dfLabel;

        _btnFreeRecruit = _clickCtls[eCtlTags.FreeRecruit] as dfButton;

        for (var i = 0; i != _SlotCount; ++i)
        {
            var slot = _clickCtls[(eCtlTags)(eCtlTags.Slot1+i)].gameObject;
            _locks[i] = slot.FindCtl("Lock") as dfSprite;
            _lock1s[i] = slot.FindCtl("Lock/Lock1") as dfLabel;
            _lock2s[i] = slot.FindCtl("Lock/Lock2") as dfSprite;
            _pnlInfoRoots[i] = slot.FindCtl("InfoRoot");
            _pnlBoardSprites[i] = slot.FindCtl("Board/Sprite") as dfSprite;
            _sprQiuXian[i] = slot.FindCtl("Board/QiuXian") as dfSprite;
            var info = _pnlInfoRoots[i].gameObject.FindGo("Info");
            _sprQualitys[i] = info.FindCtl("Icon/Quality") as dfSprite;
            _sprIcons[i] = info.FindCtl("Icon") as dfSprite;
            _sprIcons[i].Tag = (eCtlTags.Icon1 + i);
            _sprIcons[i].Click += CtlClickHandler;
            _lblNames[i] = info.FindCtl("Icon/Name") as dfLabel;
            _lblCosts[i] = info.FindCtl("Cost") as dfLabel;
            _lblTimes[i] = info.FindCtl("Time") as dfLabel;
            _lblSpirits[i] = info.FindCtl("Spirit") as dfLabel;
            _lblFrees[i] = info.FindCtl("Free") as dfLabel;
        }

        if (_needChuanCai)
        {
            _chuancaiHuodong = gameObject.AddComponent<ChuanCai>();
            _chuancaiHuodong.Init(gameObject);
        }

		mainCityMap = LightmapSettings.lightmaps;
		LightmapData[] newMap;
		newMap = new LightmapData[1];
		for (var i = 0; i < newMap.Length; ++i)
		{
			newMap[i] = new LightmapData();
			var cityRoleMap = ResourceManager.Instance.LoadResource("Bkg/Texture/JiuGuan/LightmapFar-0") as Texture2D;
			newMap[i].lightmapFar = cityRoleMap;
		}
		LightmapSettings.lightmaps = newMap;
    }

    void Start()
    {
        FightPower.SetInPVP(true);
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_OPEN, RequestReceiver);
    }
    #endregion

    public static void GuideRecruit()
    {
        Instance._guidFlag = true;
        Instance.CtlClickHandler(Instance._btnRecruit, null);
        Instance._guidFlag = false;
    }

    public static void GuideAutoRecruit()
    {
        Instance._guidFlag = true;
        Instance.CtlClickHandler(Instance._btnAutoRecruit, null);
        Instance._guidFlag = false;
    }

    #region 控件事件
    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Close:
                {
                    Clear();
                }
                break;
            case eCtlTags.Tip:
                {
                    ActivityRuleUIHandle.Create(gameObject, "zhaojiang_desc_title", "zhaojiang_desc_content");
                }
                break;
            case eCtlTags.Preview:
                {
                    RecruitPreviewUIHandle.Create(gameObject, _previewData, 1);
                }
                break;
            case eCtlTags.AutoRecruit:
                {
                    if (_allHaveHero)
                    {
                        var price = GetTotalPrice();
                        if (price > GameData.roleProperty.GoldCoin)
                        {
                            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
                            break;
                        }

                        System.Action refreshAction = () =>
                        {
                            _recruitOrders.Clear();
                            foreach (var slotInfo in _slotInfos)
                            {
                                if (slotInfo.IsOpen && slotInfo.HasHero &&
                                ((price <= 0 && slotInfo.CurPrice <= 0) || (price > 0 && slotInfo.CurPrice > 0)))
                                {
                                    _recruitOrders.Add(slotInfo.Order);
                                }
                            }
                            if (!_guidFlag)
                            {
                                SendMsg(eMsgEventID.MSG_EVENT_ZBTN_RECRUIT_COST);
                            }
                        };
                        if (price <= 0)
                        {
                            refreshAction();
                        }
                        else
                        {
                            MessageBoxUIHandle.ShowMessageBox(
                                "jiuguan_auto_take_tip", "", "sure", "cancel",
                                UIStyle: 2, contentStyle: 2, costGold: price);
                            MessageBoxUIHandle.ClickOK += () => { refreshAction(); };
                        }
                    }
                    else
                    {
                        _recruitOrders.Clear();
                        foreach (var slotInfo in _slotInfos)
                        {
                            if (slotInfo.IsOpen && !slotInfo.HasHero)
                            {
                                _recruitOrders.Add(slotInfo.Order);
                            }
                        }

                        if (!_guidFlag)
                        {
                            SendMsg(eMsgEventID.MSG_EVENT_ZBTN_FREE);
                        }
                    }
                }
                break;
            // 招募 或 求贤
            case eCtlTags.Recruit:
            case eCtlTags.FreeRecruit:
                {
                    if (!_focusedLocked)
                    {
                        if (_focusedHasHero)
                        {
                            var slotInfo = _slotInfos[_focusedSlotIndex];
                            if (slotInfo.CurPrice > GameData.roleProperty.GoldCoin)
                            {
                                MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
                                break;
                            }
                            _recruitOrders.Clear();
                            _recruitOrders.Add(slotInfo.Order);
                            if (Tutorial.GetInstance().GetStateIndex() == 14 || Tutorial.GetInstance().GetStateIndex() == 30)
                            {
                                MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, RequestReceiver);
                                MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
                                Tutorial.GetInstance().SendStateComplete(28, 0, string.Empty);
                            }
                            else
                            {
                                if (!_guidFlag)
                                {
                                    SendMsg(eMsgEventID.MSG_EVENT_BTN_RECRUIT, slotInfo.Order);
                                }
                            }
                        }
                        else
                        {
                            var slotInfo = _slotInfos[_focusedSlotIndex];
                            _recruitOrders.Clear();
                            _recruitOrders.Add(slotInfo.Order);
                            if (Tutorial.GetInstance().GetStateIndex() == 13 || Tutorial.GetInstance().GetStateIndex() == 15 ||
                                Tutorial.GetInstance().GetStateIndex() == 29 || Tutorial.GetInstance().GetStateIndex() == 31)
                            {
                                MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
                                Tutorial.GetInstance().SendStateComplete(28, 0, string.Empty);
                            }
                            else
                            {
                                if (!_guidFlag)
                                {
                                    SendMsg(eMsgEventID.MSG_EVENT_BTN_FREE, slotInfo.Order);
                                }
                            }
                        }
                    }
                }
                break;
            case eCtlTags.Slot1:
            case eCtlTags.Slot2:
            case eCtlTags.Slot3:
                {
                    RefreshUI((int)tag - (int)eCtlTags.Slot1);
                }
                break;
            case eCtlTags.Icon1:
            case eCtlTags.Icon2:
            case eCtlTags.Icon3:
                {
                    var index = (int)tag - (int)eCtlTags.Icon1;
                    if (index != _focusedSlotIndex)
                    {
                        RefreshUI(index);
                    }
                    else
                    {
                        ShowHeroInfo();
                    }
                }
                break;
            case eCtlTags.HeroTouch:
                {
                    ShowHeroInfo();
                }
                break;
            case eCtlTags.ClickMask:
                {
                    StopBigAttackAnimationEnd();
                }
                break;
            default:
                break;
        }
    }
    #endregion

    #region UI逻辑
    private void Init(GameObject viewGo, GameObject bkgGo, Dictionary<string, object> msg)
    {
        _viewGo = viewGo;
        var modelCamera = _viewGo.FindGo("Model Camera");
        modelCamera.AddComponent<ModelCameraSetting>();
        _bkgGo = bkgGo.FindGo("RootPanel");
        _pnlShine = _bkgGo.FindCtl("Shine");
        var shineGo = _pnlShine.gameObject;
        _lblHeroInfoBkg = shineGo.FindCtl("Info") as dfSprite;
        _lblHeroQuality = shineGo.FindCtl("Info/Quality") as dfSprite;
        _lblHeroName = shineGo.FindCtl("Info/Name") as dfLabel;

        _guiMgr = gameObject.GetdfControl().GetManager();
        _bkgMgr = _pnlShine.GetManager();

        if (msg.ContainsKey("cortege"))
        {
            var previewList = new List<int>();
            var cortege = msg["cortege"].ToMsg();
            foreach (var v in cortege.Values)
            {
                previewList.Add(v.ToInt());
            }
            _previewData.Clear();
            _previewData = DataInterface.JRecruitPreview.MakePreviewData(previewList);
        }
        if (msg.ContainsKey("config"))
        {
            DataInterface.JCortegeRecruitConfig.SetJson(msg["config"].ToString());
        }
        var data = msg["data"].ToMsg();
        _totalRecruitCount = data["total_pick_count"].ToInt();
        var slots = BuildSlotInfo(msg);
        for (var i = 0; i != slots.Length; ++i)
        {
            _slotInfos[i] = slots[i];
        }
        RefreshUI(0, true, true);

        Tutorial.GetInstance().ProcessTutorial(48,
                new Tutorial.CallbackFunc[] 
                {
                    (_attr) => {
                        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
                        },
                    (_attr) => {
                        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, RequestReceiver);
                        }
                },
                null, new dfControl[] {gameObject.FindCtl("Bottom/RecruitBtn"),gameObject.FindCtl("RecruitSlots/Slot2")});
    }

    eSlotStatus GetSlotStatus(int i)
    {
        var slot = _slotInfos[i];
        if (!slot.IsOpen)
        {
            return eSlotStatus.Locked;
        }
        var focused = i == _focusedSlotIndex;
        if (slot.IsFirst)
        {
            return focused ? eSlotStatus.RecruitFirstFocused : eSlotStatus.RecruitFirst;
        }
        else if (slot.HasHero)
        {
            return focused ? eSlotStatus.HeroFocused : eSlotStatus.Hero;
        }
        return focused ? eSlotStatus.RecruitFocused : eSlotStatus.Recruit;
    }

    void ShowHeroInfo()
    {
        CommonUtil.ShowInfo(eInfoType.CORTEGE, _slotInfos[_focusedSlotIndex].CortegeTypeId);
    }

    public void HideHeros()
    {
        for (var i = 0; i != _SlotCount; ++i)
        {
            if (_heroGos[i] != null)
            {
                _heroGos[i].ChangeLayerRecursively(_LayerModelHide);
            }
        }
    }

    public void ShowUI()
    {
        _guiMgr.gameObject.SetActive(true);
    }

    public void HideUI()
    {
        _guiMgr.gameObject.SetActive(false);
    }

    GameObject CreateHero(int i)
    {
        Print.P("CreateHero", i);
        var slot = _slotInfos[i];
        var typeId = slot.CortegeTypeId;
        var quality = slot.Quality;
        var heroGo = HeroModel.CreateCharByTypeID(typeId, out _heroModels[i]);
        _viewGo.AddChild(heroGo);
        heroGo.SetLocalPosition(_heroModelPostion);
        heroGo.SetLocalRotation(_heroModelRotation);
        heroGo.SetLocalScale(_heroModelScale);
        _heroGos[i] = heroGo;

        var heroEffect = GameObjectExtensions.Create(RecruitShowUIHandle.FootEffectPaths[quality]);
        heroGo.AddChild(heroEffect);
        heroEffect.SetLocalPosition(RecruitShowUIHandle.FootEffectPosition);
        heroEffect.SetLocalRotation(RecruitShowUIHandle.FootEffectRotation);
        heroEffect.SetLocalScale(RecruitShowUIHandle.FootEffectScale);
        return heroGo;
    }

    int GetJiaHeroRemainCount()
    {
        var main_loop = DataInterface.JCortegeRecruitConfig.GetMainLoop();
        var remaining = main_loop - GetTotalRecruitCount() % main_loop;
        return remaining - 1;
    }

    int GetTotalPrice()
    {
        var totalPrice = 0;
        foreach (var slotInfo in _slotInfos)
        {
            if (slotInfo.HasHero)
            {
                if (slotInfo.CurPrice <= 0)
                {
                    totalPrice = 0;
                    break;
                }
                else
                {
                    totalPrice += slotInfo.CurPrice;
                }
            }
        }
        return totalPrice;
    }

    int GetTotalRecruitCount()
    {
        return _totalRecruitCount;
    }

    void RefreshFreeLeftTime()
    {
        var total = 0;
        for (var i = 0; i != _SlotCount; ++i)
        {
            var slot = _slotInfos[i];
            var status = GetSlotStatus(i);
            var hasHero = status == eSlotStatus.Hero || status == eSlotStatus.HeroFocused;
            if (hasHero)
            {
                var leftTime = slot.FreeLeftSecs;
                var cost = slot.CurPrice;
                var free = leftTime <= 0;
                _lblFrees[i].SetVisible(free);
                _lblCosts[i].SetVisible(!free);
                _lblCosts[i].SetText(cost);

                _lblTimes[i].SetVisible(!free);
                _lblTimes[i].SetText(TimeUtil.FormatSpanInSecs(leftTime, "h: m: s"));
                total += cost;

                if (i == _focusedSlotIndex)
                {
                    _lblRecruitCost.SetText(CommonUtil.Strcat("x{0}", cost));
                }
            }
        }
        if (_sprAutoRecruitCostBkg.GetVisible())
        {
            _lblAutoRecruitCost.SetText(CommonUtil.Strcat("x{0}", total));
        }
    }

    public void RefreshUI(int focusedSlotIndex, bool force = false, bool doShowModel = true, bool doShowInfo = true)
    {
        if (!_slotInfos[focusedSlotIndex].IsOpen || (focusedSlotIndex == _focusedSlotIndex && !force))
        {
            return;
        }
        _allHaveHero = false;
        _focusedLocked = false;
        _focusedHasHero = false;
        _focusedSlotIndex = focusedSlotIndex;

        var jiaCount = GetJiaHeroRemainCount();
        if (jiaCount <= 0)
        {
            _sprJiCiBiChou.SetVisible(false);
            _sprBenCiBiChou.SetVisible(true);
        }
        else
        {
            _sprJiCiBiChou.SetVisible(true);
            _sprBenCiBiChou.SetVisible(false);
            _sprJiCi.SetSpriteName(string.Format("num_{0}", jiaCount));
        }

        for (var i = 0; i != _SlotCount; ++i)
        {
            var slot = _slotInfos[i];
            var status = GetSlotStatus(i);
            _pnlBoardSprites[i].SetSize(_boardSpriteSizes[status]);
            if (i == 2)
            {
                _pnlBoardSprites[i].SetSpriteName(_boardSpriteNames_vip9[status]);
            }
            else
            {
                _pnlBoardSprites[i].SetSpriteName(_boardSpriteNames[status]);
            }

            var hasHero = status == eSlotStatus.Hero || status == eSlotStatus.HeroFocused;
            if (_chuancaiHuodong != null)
            {
                _chuancaiHuodong.SetSlotStatus(i, status == eSlotStatus.HeroFocused, slot.CortegeTypeId, slot.FreeLeftSecs);
            }

            if (!_allHaveHero)
            {
                _allHaveHero = hasHero;
            }
            _sprQiuXian[i].IsVisible = false;
            _locks[i].IsVisible = false;
            _lock1s[i].IsVisible = false;
            _lock2s[i].IsVisible = false;

            if (hasHero)
            {
                if (doShowInfo)
                {
                    CommonUtil.SetIcon(_sprIcons[i], eInfoType.CORTEGE, slot.CortegeTypeId);
                    var name = slot.CortegeName;
                    var quality = slot.Quality;
                    _lblNames[i].SetText(name);
                    _lblNames[i].SetQualityColor(quality);
                    _sprQualitys[i].SetSpriteName(RecruitShowUIHandle.QualitySpriteNames[quality]);
                    _lblSpirits[i].SetText(slot.SpiritCount);
                    if (_heroGos[i] == null)
                    {
                        CreateHero(i);
                    }
                    if (status == eSlotStatus.Hero)
                    {
                        _pnlInfoRoots[i].SetSizeX(_boardSpriteSizes[status].x);
                        _heroGos[i].ChangeLayerRecursively(_LayerModelHide);
                    }
                    else
                    {
                        _focusedHasHero = true;
                        _pnlInfoRoots[i].SetSizeX(_InfoRootWidth);

                        _lblHeroName.SetText(name);
                        _lblHeroQuality.SetSpriteName(RecruitShowUIHandle.QualitySpriteNames[quality]);
                        _lblHeroInfoBkg.SetSpriteName(RecruitShowUIHandle.NameBkgSpriteNames[quality]);
                        if (doShowModel)
                        {
                            _heroGos[i].ChangeLayerRecursively(_LayerModelShow);
                        }
                    }
                }
            }
            else
            {
                if (status == eSlotStatus.Locked)
                {
                    _locks[i].IsVisible = true;
                    _focusedLocked = i == _focusedSlotIndex;

                    Color32 c = new Color(_DelayLight, _DelayLight, _DelayLight, 1f);
                    _pnlBoardSprites[i].Color = c;

                    string key = null;
                    int level = 0;
                    if (i == 1)
                    {
                        key = "jiuguan_lock_by_role_level";
                        level = DataInterface.JCortegeRecruitConfig.Get2ndOpenLevel();
                        _lock1s[i].SetText(string.Format(StrDict.GetStr(key), level));
                        _lock1s[i].IsVisible = true;
                    }
                    else if (i == 2)
                    {
                        key = "jiuguan_lock_by_vip_level";
                        level = DataInterface.JCortegeRecruitConfig.Get3rdOpenVipLevel();
                        _lock2s[i].IsVisible = true;
                    }
                }
                else
                {
                    _sprQiuXian[i].IsVisible = true;
                    _sprQiuXian[i].SetRelativePosition(_QiuXianPositions[status]);
                }
            }
            _pnlInfoRoots[i].SetVisible(hasHero);
            _sprQualitys[i].SetVisible(hasHero);
        }

        // 改变一键招募/一键求贤位置和显示价格的背景
        if (_allHaveHero)
        {
            _btnAutoRecruit.SetRelativePosition(_autoRecruitBtnPositionEd);
            _btnAutoRecruit.SetText("jiuguan_yijianzhaomu");
        }
        else
        {
            _btnAutoRecruit.SetRelativePosition(_autoRecruitBtnPositionIng);
            _btnAutoRecruit.SetText("jiuguan_yijianqiuxian");
        }
        _sprAutoRecruitCostBkg.SetVisible(_allHaveHero);

        // 是否显示光影效果
        _pnlShine.SetVisible(_focusedHasHero);
        _pnlHeroTouch.SetVisible(_focusedHasHero);

        // 改变按钮（招募/求贤）置灰状态
        _btnRecruit.SetGray(_focusedLocked);

        // 按钮及价格显示
        if (_focusedHasHero)
        {
            var isFree = _slotInfos[_focusedSlotIndex].CurPrice <= 0;
            _btnFreeRecruit.SetVisible(isFree);
            _btnRecruit.SetVisible(!isFree);

            _lblRecruitCost.SetText(CommonUtil.Strcat("x{0}", _slotInfos[_focusedSlotIndex].CurPrice));

            _btnRecruit.SetText("jiuguan_zhaomu");
            _btnRecruit.SetRelativePosition(_recruitBtnPositionEd);
        }
        else
        {
            _btnFreeRecruit.SetVisible(false);
            _btnRecruit.SetVisible(true);
            _btnRecruit.SetText("jiuguan_qiuxian");
            _btnRecruit.SetRelativePosition(_recruitBtnPositionIng);
        }
        _sprRecruitCostBkg.SetVisible(_focusedHasHero);

        CancelInvoke("RefreshFreeLeftTime");
        InvokeRepeating("RefreshFreeLeftTime", 0, 1);

        Tutorial.GetInstance().ProcessTutorial(50,
                new Tutorial.CallbackFunc[] 
                {
                    (_attr) => {
                        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
                        },
                    (_attr) => {
                        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, RequestReceiver);
                        },
                    (_attr) => { Clear(); }
                },
                null, new dfControl[] { gameObject.FindCtl("Bottom/RecruitBtn"), gameObject.FindCtl("Close") });
    }

    void AddLightEffect(int order, int cortegeTypeId)
    {
        var index = order - 1;
        if (_heroGos[index] == null){
            CreateHero(index);
        }
        var lightEffect = GameObjectExtensions.Create("Effect/choujiang/Scene_Cj_1");
        _heroGos[index].AddChild(lightEffect);
        lightEffect.SetLocalPosition(RecruitShowUIHandle.LightEffectPosition);
        lightEffect.SetLocalRotation(_heroModelRotation);
        lightEffect.SetLocalScale(RecruitShowUIHandle.LightEffectScale * 0.5f / _DelayLight);
        lightEffect.SetLayerRecursively(_LayerModelShow);
    }

    IEnumerator PlayEffectRecruiting(Dictionary<int, KeyValuePair<int, long>> pickList, bool isChuanCai = false)
    {
        _clickCtls[eCtlTags.ClickMask].SetVisible(true);
#if true || Use_DelayLight
        var minRankOrder = 4;
        var cortegeTypeId = 0;
        foreach (var order in pickList.Keys)
        {
            if (minRankOrder > order)
            {
                minRankOrder = order;
                cortegeTypeId = pickList[order].Key;
            }
        }
        if (_heroGos[_focusedSlotIndex] != null)
        {
            _heroGos[_focusedSlotIndex].SetLayerRecursively(_LayerModelHide);
            _pnlShine.SetVisible(false);
            _sprRecruitCostBkg.SetVisible(false);
            _btnRecruit.SetRelativePosition(_recruitBtnPositionIng);
        }
        yield return new WaitForSeconds(_DelayStartShow);

        if (!isChuanCai)
        {
            // 光效
            AddLightEffect(minRankOrder, cortegeTypeId);
            yield return new WaitForSeconds(_DelayLight);
        }
        // 立绘动画
        _bigAttackCoroutine = PlayBigAttackAnimation(minRankOrder);
        StartCoroutine(_bigAttackCoroutine);
        _heroGos[minRankOrder - 1].SetLayerRecursively(_LayerModelShow);

        // 信息条
        _boardEffectPlaying = true;
        foreach (var order in pickList.Keys)
        {
            var scale = _infoEffectScale;
            if (order == minRankOrder)
            {
                scale = _infoEffectScaleFocused;
            }
            if (_infoEffectGos[order - 1] != null)
            {
                _infoEffectGos[order - 1].Destroy();
            }
            var infoGo = GameObjectExtensions.Create(_infoEffectPath);
            _viewGo.AddChild(infoGo);
            if (order == minRankOrder)
            {
                infoGo.SetLocalPosition(_infoEffectFocusPositions[order]);
            }
            else
            {
                infoGo.SetLocalPosition(_infoEffectPositions[order]);
            }

            Debug.Log("1:" + infoGo.GetLocalPosition());

            infoGo.SetLocalRotation(_infoEffectRotation);
            infoGo.SetLocalScale(scale);
            infoGo.SetLayerRecursively(_LayerGUIShow);
            _infoEffectGos[order - 1] = infoGo;
        }
        yield return new WaitForSeconds(_DelayBoard1);
#endif
        RefreshUI(minRankOrder - 1, true);
        yield return new WaitForSeconds(_DelayBoard);
        OnBoardEffectEnd();
    }

    IEnumerator PlayBigAttackAnimation(int focusedOrder)
    {
        _bigAttackAnimationPlaying = true;
        _bigAttackHeroIndex = focusedOrder - 1;
        int typeId = _slotInfos[_bigAttackHeroIndex].CortegeTypeId;
        _heroModels[_bigAttackHeroIndex].PlayAnimation(eHeroAnimationType.HERO_ANI_ATTACK_BIG);
        yield return new WaitForSeconds(RecruitShowUIHandle.GetDelayAnimation(typeId));
        OnBigAttackAnimationEnd();
    }

    void StopBigAttackAnimationEnd()
    {
        if (_bigAttackAnimationPlaying)
        {
            if (_bigAttackCoroutine != null)
            {
                StopCoroutine(_bigAttackCoroutine);
                _bigAttackCoroutine = null;
            }
            OnBigAttackAnimationEnd();
            _heroModels[_bigAttackHeroIndex].StopAnimation();
        }
    }

    void OnBigAttackAnimationEnd()
    {
        _bigAttackAnimationPlaying = false;
        if (!_boardEffectPlaying)
        {
            _pnlClickMask.SetVisible(false);
        }
    }

    void OnBoardEffectEnd()
    {
        _boardEffectPlaying = false;
        if (!_bigAttackAnimationPlaying)
        {
            _pnlClickMask.SetVisible(false);
        }
    }

    IEnumerator PlayEffectRecruiting(Dictionary<int, KeyValuePair<int, long>> pickList)
    {
#if true || Use_DelayLight
        yield return new WaitForSeconds(_DelayStartShow);
        var minRankOrder = 4;
        var cortegeTypeId = 0;
        foreach (var order in pickList.Keys)
        {
            if (minRankOrder > order)
            {
                minRankOrder = order;
                cortegeTypeId = pickList[order].Key;
            }
        }
        if (_heroGos[_focusedSlotIndex] != null)
        {
            _heroGos[_focusedSlotIndex].SetLayerRecursively(_LayerModelHide);
            _pnlShine.SetVisible(false);
            _sprRecruitCostBkg.SetVisible(false);
            _btnRecruit.SetRelativePosition(_recruitBtnPositionIng);
        }
        // 光效
        AddLightEffect(minRankOrder, cortegeTypeId);
        yield return new WaitForSeconds(_DelayLight);

        // 立绘动画
        _heroGos[minRankOrder - 1].SetLayerRecursively(_LayerModelShow);
        yield return new WaitForSeconds(_DelayModel);

        RefreshUI(minRankOrder - 1, true);
        yield return new WaitForSeconds(_DelayStartShow);

        // 信息条
        foreach (var order in pickList.Keys)
        {
            var scale = _infoEffectScale;
            if (order == minRankOrder)
            {
                scale = _infoEffectScaleFocused;
            }
            if (_infoEffectGos[order - 1] != null)
            {
                _infoEffectGos[order - 1].Destroy();
            }
            var infoGo = GameObjectExtensions.Create(_infoEffectPath);
            _viewGo.AddChild(infoGo);
            if (order == minRankOrder)
            {
                infoGo.SetLocalPosition(_infoEffectFocusPositions[order]);
            }
            else
            {
                infoGo.SetLocalPosition(_infoEffectPositions[order]);
            }

            Debug.Log("2:" + infoGo.GetLocalPosition());

            infoGo.SetLocalRotation(_infoEffectRotation);
            infoGo.SetLocalScale(scale);
            infoGo.SetLayerRecursively(_LayerGUIShow);
            _infoEffectGos[order - 1] = infoGo;
        }
#endif
    }
    #endregion

    #region 服务器端
    void UpdateSlotInfoRecruiting(Dictionary<string, object> msg)
    {
        _totalRecruitCount = msg["pick_count"].ToInt();
        Dictionary<string, object> data;
        if (msg.ContainsKey("type_id_list"))
        {
            data = msg["type_id_list"].ToMsg();
        }
        else
        {
            data = new Dictionary<string, object>() { { msg["order"].ToString(), msg } };
        }
        var pickList = new Dictionary<int, KeyValuePair<int, long>>();
        foreach (var order in _recruitOrders)
        {
            var pickInfo = data[order.ToString()].ToMsg();
            var typeId = pickInfo["cortege_type_id"].ToInt();
            var pickTime = pickInfo["pick_time"].ToLong();
            pickList.Add(order, new KeyValuePair<int, long>(typeId, pickTime));
            var slot = _slotInfos[order - 1];
            slot.CortegeTypeId = typeId;
            slot.PickTime = pickTime;
            slot.IsFirst = false;
        }
        StartCoroutine(PlayEffectRecruiting(pickList, false));

        Tutorial.GetInstance().ProcessTutorial(49,
                new Tutorial.CallbackFunc[] 
                {
                    (_attr) => {
                        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
                        },
                    (_attr) => {
                        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, RequestReceiver);
                        },
                    (_attr) => { Clear(); }
                },
                null, new dfControl[] { gameObject.FindCtl("Bottom/RecruitBtn"), gameObject.FindCtl("Close") });
    }

    void UpdateSlotInfoRecruited(Dictionary<string, object> msg)
    {
        var possibleCorteges = new List<int>();
        foreach (var order in _recruitOrders)
        {
            var i = order - 1;
            Print.P("_recruitOrders", order, _slotInfos[i].CortegeTypeId);
            possibleCorteges.Add(_slotInfos[i].CortegeTypeId);
            _slotInfos[i].CortegeTypeId = 0;
            _heroGos[i].Destroy();
            _heroGos[i] = null;
        }
        RecruitShowUIHandle.Create(_bkgGo, _viewGo, possibleCorteges);
        _recruitOrders.Clear();
        _pnlShine.SetVisible(false);
        _pnlHeroTouch.SetVisible(false);

        Tutorial.GetInstance().ProcessTutorial(49,
                new Tutorial.CallbackFunc[] 
                {
                    (_attr) => {
                        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
                        },
                    (_attr) => {
                        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, RequestReceiver);
                        },
                    (_attr) => { Clear(); }
                },
                null, new dfControl[] { gameObject.FindCtl("Bottom/RecruitBtn"), gameObject.FindCtl("Close") });
    }

    void UpdateSlotInfoChuanCai(Dictionary<string, object> msg)
    {
        var order = msg["order"].ToInt();
        var pickTime = msg["pick_time"].ToLong();
        var slotInfo = _slotInfos[order - 1];
        slotInfo.PickTime = pickTime;
        var typeId = slotInfo.CortegeTypeId;
        if (slotInfo.CurPrice > 0)
        {
            var recruitInfo = new Dictionary<int, KeyValuePair<int, long>>();
            recruitInfo.Add(order, new KeyValuePair<int, long>(typeId, pickTime));
            StartCoroutine(PlayEffectRecruiting(recruitInfo, true));
        }
        else
        {
            _recruitOrders.Clear();
            _recruitOrders.Add(order);
            UpdateSlotInfoRecruited(null);
        }
    }
    #endregion

    #region 消息处理
    void OnDestroy()
    {        
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_OPEN, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU_COST, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE_COST, RequestReceiver);

        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
        if (mainCityMap != null)
        {
            LightmapSettings.lightmaps = mainCityMap;
        }
        FightPower.SetInPVP(false);
    }

    void Clear()
    {
        ViewController.DestroyView();
        MainView.ChouJiangTipRefresh();
    }

    public static RecruitSlotInfo[] BuildSlotInfo(Dictionary<string, object> msg)
    {
        if (msg.ContainsKey("config"))
        {
            DataInterface.JCortegeRecruitConfig.SetJson(msg["config"].ToString());
        }
        var slots = new RecruitSlotInfo[_SlotCount];
        var data = msg["data"].ToMsg();
        for (var i = 1; i <= _SlotCount; ++i)
        {
            var slotInfo = data[i.ToString()].ToMsg();
            var slot = new RecruitSlotInfo();
            slots[i - 1] = slot;
            slot.Order = i;
            if (slotInfo.ContainsKey("is_open"))
            {
                slot.IsOpen = slotInfo["is_open"].ToBool();
            }
            if (slotInfo.ContainsKey("is_first"))
            {
                slot.IsFirst = slotInfo["is_first"].ToBool();
            }
            if (slotInfo.ContainsKey("pick_time"))
            {
                slot.PickTime = slotInfo["pick_time"].ToLong();
            }
            if (slotInfo.ContainsKey("cortege_type_id"))
            {
                slot.CortegeTypeId = slotInfo["cortege_type_id"].ToInt();
            }
            if (slotInfo.ContainsKey("main_pick_count"))
            {
                slot.RecruitCount = slotInfo["main_pick_count"].ToInt();
            }
        }
        return slots;
    }

    public static RecruitHeroUIHandle Instance
    {
        get { return _wrInstance.ToOrigin<RecruitHeroUIHandle>(null); }
    }

    public static void Create()
    {
        SendMsg(eMsgEventID.MSG_EVENT_ZBTN_OPEN);
    }

    static void Create(Dictionary<string, object> msg)
    {
        var curView = ViewController.CreateView("UIPanel/JiuGuan/jiuguan_view");
        var bkgGo = GameObjectExtensions.Create("UIPanel/JiuGuan/JiuGuanBkg");
        curView.AddChild(bkgGo);

        var go = GameObjectExtensions.Create("UIPanel/JiuGuan/JiuGuanView");
        curView.AddChild(go);
        var main = go.FindGo("RootPanel/UI");
        MainFrameUIHandle.Create(main, 2);
        _wrInstance = new System.WeakReference(main.AddComponent<RecruitHeroUIHandle>());
        Instance.Init(curView, bkgGo, msg);
    }

    static void RequestReceiver(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        Print.P("Recruit RequestReceiver", msg);
        var type = (eMsgRequestType)msg["request_type"].ToInt();
        var respcode = (eMsgResponseType)msg["response_type"].ToInt();
        if (respcode != eMsgResponseType.eGameServer_response_success)
        {
            return;
        }
        switch (type)
        {
            case eMsgRequestType.MSG_REQUEST_CHUANCAI:
                {
                    MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI, RequestReceiver);
                    Create(msg);
                }
                break;
            case eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE:
                {
                    MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
                    Instance.UpdateSlotInfoRecruiting(msg);
                }
                break;
            case eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE_COST:
                {
                    MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE_COST, RequestReceiver);
                    Instance.UpdateSlotInfoRecruiting(msg);
                    GetChuanCai.GetNewChuanCai(msg);
                }
                break;
            case eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU:
                {
                    MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, RequestReceiver);
                    Instance.UpdateSlotInfoRecruited(msg);
                    GetChuanCai.GetNewChuanCai(msg);
                }
                break;
            case eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU_COST:
                {
                    MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU_COST, RequestReceiver);
                    Instance.UpdateSlotInfoRecruited(msg);
                    GetChuanCai.GetNewChuanCai(msg);
                }
                break;
            case eMsgRequestType.MSG_REQUEST_CHUANCAI_OPEN:
                {
                    Instance.UpdateSlotInfoChuanCai(msg);
                }
                break;
            default:
                break;
        }
    }

    static void SendMsg(eMsgEventID eventId, int order = 0)
    {
        Dictionary<string, object> send_value = null;
        switch (eventId)
        {
            case eMsgEventID.MSG_EVENT_ZBTN_OPEN:
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI, RequestReceiver);
                    send_value = new Dictionary<string, object>() { { "flag", 1 } };
                }
                break;
            case eMsgEventID.MSG_EVENT_BTN_RECRUIT:
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, RequestReceiver);
                    send_value = new Dictionary<string, object>() { { "order", order } };
                }
                break;
            case eMsgEventID.MSG_EVENT_ZBTN_RECRUIT_COST:
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU_COST, RequestReceiver);
                    send_value = new Dictionary<string, object>() { { "flag", 1 } };
                }
                break;
            case eMsgEventID.MSG_EVENT_BTN_FREE:
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, RequestReceiver);
                    send_value = new Dictionary<string, object>() { { "order", order } };
                }
                break;
            case eMsgEventID.MSG_EVENT_ZBTN_FREE:
                {
                    MsgHandler.RegistRequestFun(eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE_COST, RequestReceiver);
                    send_value = new Dictionary<string, object>() { { "flag", 1 } };
                }
                break;
            default:
                break;
        }

        if (send_value != null)
        {
            WaitUIHandle.Start(20);
            Network.SendCommonMsg(eventId, send_value);
        }
    }

    void OnGUI()
    {
    }
    #endregion
}
