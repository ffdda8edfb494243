/*
 * MainView runs the main city scene: Awake builds a table of clickable buildings (a path under
 * City, an integer tag and three mouse callbacks) and sends a recruit-slot request, and Start
 * instantiates the main city UI panel and attaches a ClickHandler to each building from that
 * table. Start also caches the building title materials, spawns two wandering figures and runs the
 * tutorial steps. A click reaches button_handle, which passes only the tag to inner_button_handle,
 * where a switch on the tag opens the matching panel; mouse down and up change that building's rim
 * light through building_go, which uses the same tags as keys. The tavern tip shows either a ready
 * state or a per-second countdown built from the server's reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 建筑列表(名称、标签及鼠标事件处理)
/// </summary>
public class BuildingList
{
	/// <summary>
	/// Path relative to the City child; Start resolves it with Transform.Find and throws if it does
	/// not exist.
	/// </summary>
	public string Name;
	/// <summary>
	/// Identifies the building in three places: ClickHandler.Tag, the building_go key and the
	/// inner_button_handle switch, so it must be unique.
	/// </summary>
	public int Tag;
	/// <summary>
	/// Start copies these three callbacks onto the building's ClickHandler.
	/// </summary>
	public MouseEventBuidlingHandler Handle;
	public MouseEventBuidlingHandler MouseUpHandle;
	public MouseEventBuidlingHandler MouseDownHandle;
	public BuildingList(string Name, int Tag, MouseEventBuidlingHandler Handle, MouseEventBuidlingHandler MouseUp, MouseEventBuidlingHandler MouseDown)
	{
		this.Name = Name;
		this.Tag = Tag;
		this.Handle = Handle;
		this.MouseUpHandle = MouseUp;
		this.MouseDownHandle = MouseDown;
	}
}

public class MainView : MonoBehaviour
{
	/// <summary>
	/// Instance of the MainCityPanel prefab, parented under this object in Start.
	/// </summary>
	GameObject MainCity;	//主城
	/// <summary>
	/// Assigned in Start from the child named "City"; every building Name is resolved under it.
	/// </summary>
	public GameObject City;	//主城
	//-------------------------------------------------
	List<BuildingList> _buttonlist;//建筑列表
	/// <summary>
	/// Maps each building tag to its GameObject so the mouse handlers can reach its renderer.
	/// </summary>
	Dictionary<int, GameObject> building_go;
	//---------------------------------------------------
	private GameObject root_panel;

	/// <summary>
	/// Each material comes from Renderer.material in Start and stays null if its sprite or renderer
	/// is not found; SetTitleVisible uses them without checks.
	/// </summary>
	public Material ShangDianSpriteMaterial
	{
		get;
		set;
	}
	public Material YingXiongSpriteMaterial
	{
		get;
		set;
	}
	public Material RiChangSpriteMaterial
	{
		get;
		set;
	}
	public Material ShiLianSpriteMaterial
	{
		get;
		set;
	}
	public Material QiuXianSpriteMaterial
	{
		get;
		set;
	}
	public Material BingYingSpriteMaterial
	{
		get;
		set;
	}

	private Transform shangdianSprite;
	private Transform yingxiongSprite;
	private Transform richangSprite;
	private Transform shilianSprite;
	private Transform qiuxianSprite;
    private Transform bingyingSprite;

    private TextMesh ChouJiangTxm;
    private Renderer ChouJiangRenderer;
    private GameObject ChouJiangTip;

    /// <summary>
    /// Remaining seconds of the recruit countdown; WaitChouJiang decrements it once per second.
    /// </summary>
    private long wait_seconds;

    /// <summary>
    /// Static so other code can refresh the tip without a MainView reference; Awake sets it and
    /// OnDestroy clears it.
    /// </summary>
    public static CallBackVoid _ChouJiangTipRefresh;

    /// <summary>
    /// Start fills only slots 0 and 1; TutorialFunc stops at the first null slot.
    /// </summary>
    private Wanderer[] wanderers = new Wanderer[4];

    /// <summary>
    /// Does nothing when no MainView has set the callback or after one has been destroyed.
    /// </summary>
    public static void ChouJiangTipRefresh()
    {
        if (_ChouJiangTipRefresh != null)
        {
            _ChouJiangTipRefresh();
        }
    }

	/// <summary>
	/// Setting the tag lets the static SetTitleVisible locate this instance through FindWithTag.
	/// </summary>
	void Awake()
	{
		//将Tag设为本对象的名字，便于通过FindWithTag查找
		gameObject.tag = "MainView";
		// No building uses tag 2; tags 1 and 3 to 8 match the cases in inner_button_handle.
		_buttonlist = new List<BuildingList>();
        _buttonlist.Add(new BuildingList("zhucheng_bingying/bingying", 1, new MouseEventBuidlingHandler(button_handle), new MouseEventBuidlingHandler(MouseUpHandle), new MouseEventBuidlingHandler(MouseDownHandle)));
        _buttonlist.Add(new BuildingList("zhucheng_jianzu 1/zhucheng_richanghuodong/richanghuodong", 3, new MouseEventBuidlingHandler(button_handle), new MouseEventBuidlingHandler(MouseUpHandle), new MouseEventBuidlingHandler(MouseDownHandle)));
        _buttonlist.Add(new BuildingList("shangcheng/shangcheng", 4, new MouseEventBuidlingHandler(button_handle), new MouseEventBuidlingHandler(MouseUpHandle), new MouseEventBuidlingHandler(MouseDownHandle)));
		_buttonlist.Add(new BuildingList("jiuguan/jiuguan", 5, new MouseEventBuidlingHandler(button_handle), new MouseEventBuidlingHandler(MouseUpHandle), new MouseEventBuidlingHandler(MouseDownHandle)));
		_buttonlist.Add(new BuildingList("zhucheng_chengmen/chengmen/chengmen", 6, new MouseEventBuidlingHandler(button_handle), new MouseEventBuidlingHandler(MouseUpHandle), new MouseEventBuidlingHandler(MouseDownHandle)));
		_buttonlist.Add(new BuildingList("pijingzhanji/pijingzhanji", 7, new MouseEventBuidlingHandler(button_handle), new MouseEventBuidlingHandler(MouseUpHandle), new MouseEventBuidlingHandler(MouseDownHandle)));
		_buttonlist.Add(new BuildingList("zhucheng_diaoxiang/zhuchengdiaoxiang", 8, new MouseEventBuidlingHandler(button_handle), new MouseEventBuidlingHandler(MouseUpHandle), new MouseEventBuidlingHandler(MouseDownHandle)));
        // The reply handler writes to ChouJiangTxm and ChouJiangTip, which Start assigns, so it
        // relies on the reply arriving after Start has run.
        SendChouJiangMsg();

        _ChouJiangTipRefresh = new CallBackVoid(SendChouJiangMsg);

        AudioController.PlayDefaultMusic();
    }

    /// <summary>
    /// Start registers this method with ViewController.pushStack and also calls it directly at its
    /// end; it puts the wanderers back to their start and runs the tutorial steps.
    /// </summary>
    private void TutorialFunc()
    {
        for (int i = 0; i < wanderers.Length; ++i)
        {
            if (wanderers[i] == null) break;
            wanderers[i].reset();
        }
        // The first callback sends the tag chosen by the tutorial into inner_button_handle; the
        // second runs this method again.
        Tutorial.CallbackFunc[] callbacks = {
            new Tutorial.CallbackFunc(inner_button_handle),
            delegate(int attr){ TutorialFunc(); }
        };
        dfControl[] controls = { root_panel.GetComponent<dfControl>() };

        // New Role
        Tutorial.GetInstance().ProcessTutorial(1, callbacks, null, controls);
        // Display Extra Quest
        Tutorial.GetInstance().ProcessExtra(777, 1, callbacks, null, controls);

        //踩点3D任务查询
        QuestUIHandle.PopComplete();
    }

	// Use this for initialization
	void Start()
	{
        // Registers this view together with TutorialFunc so the tutorial can be run again for this
        // view.
        ViewController.pushStack(gameObject, TutorialFunc);
        City = gameObject.transform.Find("City").gameObject;
    	UnityEngine.Object mainCityPrefab = ResourceManager.Instance.LoadResource("UIPanel/MainUI/MainCityPanel");
		MainCity = UnityEngine.Object.Instantiate(mainCityPrefab) as GameObject;
		MainCity.transform.parent = gameObject.transform;
        // RootPanel is used as the parent or control for panels opened from inner_button_handle
        // and for the tutorial.
        root_panel = MainCity.transform.Find("RootPanel").gameObject;
        MainUIHandle.Instance = root_panel.AddComponent<MainUIHandle>();
        building_go = new Dictionary<int, GameObject>();
        for (int i = 0; i < _buttonlist.Count; i++)
        {
            // Find returns null for a missing path, and .gameObject on null throws, so every Name
            // in _buttonlist must exist under City.
            GameObject button3d = City.transform.Find(_buttonlist[i].Name).gameObject;
            //开启建筑的collider
            Collider colltion = button3d.GetComponent<Collider>();
            if (colltion != null)
            {
                colltion.enabled = true;
            }
            //添加建筑的事件Handler
            ClickHandler handler = button3d.GetComponent<ClickHandler>();
            // Reuses a ClickHandler that is already on the building and adds one only if none is
            // there.
            if (handler == null)
            {
                handler = button3d.AddComponent<ClickHandler>();
            }
            handler.Handler = _buttonlist[i].Handle;
            handler.MouseUpHandler = _buttonlist[i].MouseUpHandle;
            handler.MouseDownHandler = _buttonlist[i].MouseDownHandle;
            handler.Tag = _buttonlist[i].Tag;
			// Dictionary.Add throws on a duplicate key, so two entries with the same Tag would
			// stop Start here.
			building_go.Add(_buttonlist[i].Tag, button3d);
        }

        // Title lookups below skip a missing sprite or renderer instead of throwing.
        shangdianSprite = transform.Find("City/shangcheng/shangcheng/spriteTitle/spriteTitle");
		if (shangdianSprite != null)
		{
			Renderer sRender = shangdianSprite.GetComponent<Renderer>();
			if (sRender != null)
			{
				ShangDianSpriteMaterial = sRender.material;
			}
		}

		yingxiongSprite = transform.Find("City/zhucheng_diaoxiang/spriteTitle/spriteTitle");
		if (yingxiongSprite != null)
		{
			Renderer sRender = yingxiongSprite.GetComponent<Renderer>();
			if (sRender != null)
			{
				YingXiongSpriteMaterial = sRender.material;
			}
		}

		richangSprite = transform.Find("City/zhucheng_jianzu 1/zhucheng_richanghuodong/spriteTitle/spriteTitle");
		if (richangSprite != null)
		{
			Renderer sRender = richangSprite.GetComponent<Renderer>();
			if (sRender != null)
			{
				RiChangSpriteMaterial = sRender.material;
			}
		}
		shilianSprite = transform.Find("City/pijingzhanji/spriteTitle/spriteTitle");
		if (shilianSprite != null)
		{
			Renderer sRender = shilianSprite.GetComponent<Renderer>();
			if (sRender != null)
			{
				ShiLianSpriteMaterial = sRender.material;
			}
		}
		qiuxianSprite = transform.Find("City/jiuguan/spriteTitle/spriteTitle");
		if (qiuxianSprite != null)
		{
			Renderer sRender = qiuxianSprite.GetComponent<Renderer>();
			if (sRender != null)
			{
				QiuXianSpriteMaterial = sRender.material;
			}
		}
        {
            // Turns on the barracks title; Transform.Find also finds inactive children, so the
            // lookup below does not depend on this.
            Transform t = transform.Find("City/zhucheng_bingying/spriteTitle");
            if( t != null )
            {
                t.gameObject.SetActive(true);
            }
        }
		bingyingSprite = transform.Find("City/zhucheng_bingying/spriteTitle/spriteTitle");
		if (bingyingSprite != null)
		{
			Renderer sRender = bingyingSprite.GetComponent<Renderer>();
			if (sRender != null)
			{
				BingYingSpriteMaterial = sRender.material;
			}
		}

        {
            // This lookup has no null check, so the ChouJiangTip/3DText path must exist; the tip
            // stays hidden until ReceiveChouJiangMsg shows it.
            GameObject tip3d = transform.Find("City/jiuguan/spriteTitle/spriteTitle/ChouJiangTip/3DText").gameObject;

            ChouJiangTxm = tip3d.GetTextMesh();
            ChouJiangRenderer = tip3d.GetComponent<Renderer>();

            ChouJiangTip = transform.Find("City/jiuguan/spriteTitle/spriteTitle/ChouJiangTip").gameObject;
            ChouJiangTip.SetActive(false);
        }

		// Runs only after all five title materials above have been looked up.
		SetTitleVisible();
        ZoumadengUIHandle.Instance.DisplayZoumadengInMain();

        // The two figures get different speeds and fixed seeds (102 and 103).
        GameObject qingqibing_m = CommonUtil.GetGo("zhucheng/qingqibing_m");
        qingqibing_m.transform.parent = gameObject.transform;
        Wanderer w1 = qingqibing_m.AddComponent<Wanderer>();
        w1.idleActionOn = false;
        w1.moveSpeed = 1.3f;
        w1.randomSeed = 102;
        wanderers[0] = w1;

        GameObject qingqibing = CommonUtil.GetGo("zhucheng/qingqibing");
        qingqibing.transform.parent = gameObject.transform;
        Wanderer w2 = qingqibing.AddComponent<Wanderer>();
        w2.idleActionOn = false;
        w2.moveSpeed = 1.2f;
        w2.randomSeed = 103;
        w2.lastComfortZone = 4; // make him to the center
        wanderers[1] = w2;

        TutorialFunc();

        // 主城直接弹出挑战结果
        if (ZhuluBoss.mailFightFlag && ZhuluBoss.bossAttackDamage != 0)
        {
            ZhuluBoss.ShowBossFightPrize();
        }
    }
	/// <summary>
	/// Greys a title when the player is below its level: shop 5, hero statue 13, trial ground 8,
	/// tavern 3, barracks 22. For example, at level 8 the shop, trial and tavern titles show white,
	/// while the statue and barracks titles show grey. RiChangSpriteMaterial is never changed here.
	/// </summary>
	public static void SetTitleVisible()
	{
		GameObject mainViewObj = GameObject.FindWithTag("MainView");
		if (mainViewObj != null)
		{
			MainView mainView = mainViewObj.GetComponent<MainView>();
			if (mainView != null)
			{
				Color grayColor = new Color(0.58f, 0.58f, 0.58f);
				if (GameData.PlayerLevel < 5)
				{
					mainView.ShangDianSpriteMaterial.SetInt("_NeedGray", 1);
					mainView.ShangDianSpriteMaterial.SetColor("_Color", grayColor);
				}
				else
				{
					mainView.ShangDianSpriteMaterial.SetInt("_NeedGray", 0);
					// 255f / 255 is 1, so this is plain white, which undoes the grey tint.
					mainView.ShangDianSpriteMaterial.SetColor("_Color", new Color(255f / 255, 255f / 255, 255f / 255));
				}
				if (GameData.PlayerLevel < 13)
				{
					mainView.YingXiongSpriteMaterial.SetInt("_NeedGray", 1);
					mainView.YingXiongSpriteMaterial.SetColor("_Color", grayColor);
				}
				else
				{
					mainView.YingXiongSpriteMaterial.SetInt("_NeedGray", 0);
					mainView.YingXiongSpriteMaterial.SetColor("_Color", new Color(255f / 255, 255f / 255, 255f / 255));
				}
				if (GameData.PlayerLevel < 8)
				{
					mainView.ShiLianSpriteMaterial.SetInt("_NeedGray", 1);
					mainView.ShiLianSpriteMaterial.SetColor("_Color", grayColor);
				}
				else
				{
					mainView.ShiLianSpriteMaterial.SetInt("_NeedGray", 0);
					mainView.ShiLianSpriteMaterial.SetColor("_Color", new Color(255f / 255, 255f / 255, 255f / 255));
				}
				if (GameData.PlayerLevel < 3)
				{
					mainView.QiuXianSpriteMaterial.SetInt("_NeedGray", 1);
					mainView.QiuXianSpriteMaterial.SetColor("_Color", grayColor);
				}
				else
				{
					mainView.QiuXianSpriteMaterial.SetInt("_NeedGray", 0);
					mainView.QiuXianSpriteMaterial.SetColor("_Color", new Color(255f / 255, 255f / 255, 255f / 255));
				}
				if (GameData.PlayerLevel < 22)
				{
					mainView.BingYingSpriteMaterial.SetInt("_NeedGray", 1);
					mainView.BingYingSpriteMaterial.SetColor("_Color", grayColor);
				}
				else
				{
					mainView.BingYingSpriteMaterial.SetInt("_NeedGray", 0);
					mainView.BingYingSpriteMaterial.SetColor("_Color", new Color(255f / 255, 255f / 255, 255f / 255));
				}
			}
		}
	}

	void Destroy()
	{
		shangdianSprite = null;
	}

    /// <summary>
    /// Clears the static callback so ChouJiangTipRefresh cannot call into a destroyed view.
    /// </summary>
    void OnDestroy()
    {
        _ChouJiangTipRefresh = null;
    }

    /// <summary>
    /// The control and the mouse event are ignored; only the tag selects the action.
    /// </summary>
    public void button_handle(dfControl control, dfMouseEventArgs mouseEvent,int tag)
    {
        inner_button_handle(tag);
    }


    /// <summary>
    /// Registers the reply handler before sending, so the DrawLots reply has somewhere to go.
    /// </summary>
    public void SendChouJiangMsg()
    {
        MsgHandler.RegistRequestFun(eMsgRequestType.DrawLots, ReceiveChouJiangMsg);
        Dictionary<string, object> dict = new Dictionary<string, object> {
            { "flag", (int)1 }
        };
        Network.SendCommonMsg(eMsgEventID.HERO_RECRUIT, dict);
    }

    /// <summary>
    /// Unregisters itself first, so later DrawLots replies are not handled here until
    /// SendChouJiangMsg registers it again.
    /// </summary>
    public void ReceiveChouJiangMsg(System.Collections.Generic.Dictionary<string,object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.DrawLots, ReceiveChouJiangMsg);

        RecruitSlotInfo[] slots = RecruitHeroUIHandle.BuildSlotInfo(msg);

        bool has_open = false;
        bool has_free = false;

        // Starting value for the search for the smallest wait; if no slot holds a hero with a
        // price above zero, this value becomes the countdown.
        long min_wait = 9999999999;

        // A free slot wins over an open empty slot, and the countdown is used only when neither
        // exists. Example: two priced slots that become free in 120 and 300 seconds, and no open
        // slot, give a countdown of 120.
        foreach( var slot in slots )
        {
            if (slot.HasHero && slot.CurPrice == 0)
            {
                has_free = true;
            }
            if (!slot.HasHero && slot.IsOpen)
            {
                has_open = true;
            }
            if (slot.HasHero && slot.CurPrice > 0 && min_wait > slot.FreeLeftSecs)
            {
                min_wait = slot.FreeLeftSecs;
            }
        }

        // Stops any running countdown so a repeated refresh does not start a second timer that
        // would also decrement wait_seconds.
        if (IsInvoking("WaitChouJiang"))
        {
            CancelInvoke("WaitChouJiang");
        }

        if (has_free)
        {
            ChouJiangTxm.SetText(StrDict.GetStr("can_zhaomu"));
            ChouJiangRenderer.material.color = new Color32(0x02,0xff,0x2a,255);
        }
        else if (has_open)
        {
            ChouJiangTxm.SetText(StrDict.GetStr("can_qiuxian"));
            ChouJiangRenderer.material.color = new Color32(0x02, 0xff, 0x2a, 255);
        }
        else
        {
            wait_seconds = min_wait;
            ChouJiangTxm.SetText(TimeUtil.FormatSpanInSecs(wait_seconds, "h:m:s", true));
            ChouJiangRenderer.material.color = new Color32(0xff, 0xcc, 0x00, 255);
            // First tick after one second, then one tick every second.
            InvokeRepeating("WaitChouJiang", 1f, 1f);
        }

        ChouJiangTip.SetActive(true);
    }

    /// <summary>
    /// Shows the ready state only when the count goes below zero. For example, from 2 the ticks
    /// show 1, then 0, and on the third tick the value is -1, so the tip turns green and the timer
    /// stops.
    /// </summary>
    public void WaitChouJiang()
    {
        --wait_seconds;
        if (wait_seconds < 0)
        {
            ChouJiangTxm.SetText(StrDict.GetStr("can_zhaomu"));
            CancelInvoke("WaitChouJiang");
            ChouJiangRenderer.material.color = new Color32(0x02, 0xff, 0x2a, 255);
        }
        else
        {
            ChouJiangTxm.SetText(TimeUtil.FormatSpanInSecs(wait_seconds, "h:m:s", true));
        }
    }

    void inner_button_handle(int tag)
    {
        switch (tag)
        {
            case 1:
                FamilySwitch.Open(root_panel.GetComponent<dfControl>());
                break;
            case 3:
                ActivityListUIHandleBase.OnActivityOpen(1);
                break;
            case 4:
                ShopUnionUIHandle.Create(root_panel);
                break;
            case 5: //酒馆
                RecruitHeroUIHandle.Create();
                break;
            case 6: //城门
                {
                    // Without map data it sends a MAP_OP request and does not open the tollgate
                    // panel here.
                    if( GameData.mapData.MapList == null )
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object> { { "flag", (int)1 } };
                        Network.SendCommonMsg(eMsgEventID.MAP_OP, dict);
                    }
                    else
                    {
                        TollgateUIHandle.Create();
                    }
                }
                break;
            case 7: //演武校场
                ActivityListUIHandleBase.OnActivityOpen(2);
                break;
            case 8: //点将台
                // Same level 13 as the statue title threshold in SetTitleVisible; below it only a
                // hint is shown.
                if (GameData.PlayerLevel < 13)
                {
                    CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("activity_less_level"), 13));
                }
                else
                {
                    HeroRank.Create();
                }
                break;
        }

        // Runs after every tag, including tags with no matching case.
        Tutorial.GetInstance().RemoveHint();
    }

	#region move call back

    /// <summary>
    /// 鼠标抬起时调用此方法，恢复建筑的边缘光
    /// </summary>
    public void MouseUpHandle(dfControl control, dfMouseEventArgs mouseEvent, int tag)
    {
        // control.name requires a non-null control.
        Debug.Log("MouseUpHandle click control: " + control.name);
        // Restores the normal rim power of 3 that MouseDownHandle lowered; building_go has keys
        // only for tags registered in Start.
        building_go[tag].GetComponent<Renderer>().material.SetFloat("_RimPower", 3);
    }

    /// <summary>
    /// 鼠标按下时调用此方法，加强建筑的边缘光
    /// </summary>
    public void MouseDownHandle(dfControl control, dfMouseEventArgs mouseEvent, int tag)
    {
        Debug.Log("MouseDownHandle click control: " + control.name);
        // A lower rim power than the 3 set on mouse up gives the pressed building a stronger rim
        // light.
        building_go[tag].GetComponent<Renderer>().material.SetFloat("_RimPower", 0.5f);
    }
	#endregion
}
