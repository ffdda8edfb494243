/*
 * Opens the collection panel in two steps, through the static members and then an instance. Create
 * stores the parent control and the initial-tab flag, registers ReceiveCreateResult for the enter
 * reply, sends the request and starts the wait indicator. ReceiveCreateResult adds the panel
 * prefab, attaches a Tujian holding the reply and stops the indicator. Start then finds the child
 * controls, hooks the close button and tab strip, builds the hero page and picks a tab.
 * TujianChanged shows one of three pages, and OnDestroy unhooks both events.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class Tujian:MonoBehaviour
{
	dfTextureSprite TextureBack;
	dfTextureSprite TextureBook;
	dfButton CloseBtn;
	dfControl TuJianCortege;
	dfControl TuJianEquipment;
	dfControl TuJianCombine;

	dfTabstrip Tabstrip;
	dfTabContainer TabContainer;

	public Dictionary<string,System.Object> msg;
	/// <summary>
	/// Values match the tab strip indices that TujianChanged switches on: 0 hero page, 1 combine
	/// page, 2 equipment page.
	/// </summary>
	private enum TuJianTab
	{
		hero = 0, // 0 : Hero, combine, equipment
		zuhe,
		zhungbei,
	}

	private readonly string[] epochToSprite = {
		"wuchaodai",
		"chunqiu",
		"qinhan",
		"sanguo",
		"suitang",
		"songyuan",
		"mingqing"
	};
	
	private readonly string[] qualityToSprite = {string.Empty, "wuhero", "sihero", "sanhero"};

	/// <summary>
	/// Static so Create can store the parent before the reply arrives, and ReceiveCreateResult adds
	/// the panel under it.
	/// </summary>
	public static dfControl root = null;
	/// <summary>
	/// Set by Create and read later in the Start of the instance built from the reply.
	/// </summary>
	static bool initWithCombine = false;

	void OnDestroy()
	{
		UnInitEvent();
	}

	void Start () 
	{
		InitPanel();
		InitEvent();
		InitTuJianHero();
		Tabstrip.SelectedIndex = (int)TuJianTab.hero;
		// TujianChanged reads the strip's current index, so calling it directly after moving to
		// index 1 shows the combine page and creates its handler here.
		if(initWithCombine)
		{
			Tabstrip.SelectedIndex =(int)TuJianTab.zuhe;
            TujianChanged(null, 0);
		}
	}

	//page setting
	public void TujianChanged(System.Object obj = null, int value = 0)
	{
		// Cases 1 and 2 create their page handler only while its static instance is null, so later
		// visits to that tab reuse it; both handlers get msg, the enter reply.
		switch(Tabstrip.SelectedIndex)
		{
		case 0:
			dfControlExtension.SetVisible(TuJianCortege, true);
			dfControlExtension.SetVisible(TuJianEquipment, false);
			dfControlExtension.SetVisible(TuJianCombine, false);
			break;
		case 1:
			dfControlExtension.SetVisible(TuJianCortege, false);
			dfControlExtension.SetVisible(TuJianEquipment, false);
			dfControlExtension.SetVisible(TuJianCombine, true);
			if(TuJianCombineUIHandle.instance == null)
			{
				TuJianCombineUIHandle.Create(this.TuJianCombine,msg);
			}
			break;
		case 2:
			dfControlExtension.SetVisible(TuJianCortege, false);
			dfControlExtension.SetVisible(TuJianEquipment, true);
			dfControlExtension.SetVisible(TuJianCombine, false);
			if(TuJianEquipmentUIHandle.instance == null)
			{
				TuJianEquipmentUIHandle.Create(this.TuJianEquipment,msg);
			}
			break;
		default:
			break;
		}
	}

	public void InitPanel()
	{
		TextureBack = gameObject.transform.Find("TextureBack").gameObject.GetComponent<dfTextureSprite>();
		TextureBook = gameObject.transform.Find("TextureBook").gameObject.GetComponent<dfTextureSprite>();
		CloseBtn = gameObject.transform.Find("TuJianCloseBtn").gameObject.GetComponent<dfButton>();
		Tabstrip = gameObject.transform.Find("Tabstrip").gameObject.GetComponent<dfTabstrip>();
		TuJianCortege = gameObject.transform.Find("TuJianCortege").gameObject.GetComponent<dfControl>();
		TuJianEquipment = gameObject.transform.Find("TuJianEquipment").gameObject.GetComponent<dfControl>();
		TuJianCombine = gameObject.transform.Find("TuJianCombine").gameObject.GetComponent<dfControl>();

		TextureBack.Texture = ResourceManager.Instance.LoadResource("Bkg/Texture/hero_list_back") as Texture;
		TextureBook.Texture = ResourceManager.Instance.LoadResource("Bkg/Texture/book_new") as Texture;

	}
	
	public void InitEvent()
	{
		CloseBtn.Click += TuJianClose;
		Tabstrip.SelectedIndexChanged += TujianChanged;
	}

	public void UnInitEvent()
	{
		CloseBtn.Click -= TuJianClose;
		Tabstrip.SelectedIndexChanged -= TujianChanged;
	}

	//closebtn click
	public void TuJianClose(dfControl control, dfMouseEventArgs mouseEvent)
	{
			Destroy(this.gameObject);
	}

	public void InitTuJianHero()
	{
		TuJianHeroUIHandle.Create(this.TuJianCortege, msg);
	}


	public static void Create(dfControl  r, bool initCombine=false)
	{
		root = r;
		Debug.Log("Begin TuJian");	
		initWithCombine = initCombine;
		MsgHandler.RegistRequestFun(eMsgRequestType.eRT_Tujian_Enter,ReceiveCreateResult);
		
		Dictionary<string, System.Object> data = new Dictionary<string, object>();
		data["flag"] = 0;
		Network.SendCommonMsg(eMsgEventID.eEModuleID_Tujian,data);
		WaitUIHandle.Start(20);
	}
	
	public static void ReceiveCreateResult(Dictionary<string,System.Object> msg)
	{
		// Unregistering first means a later reply of this type adds no second panel.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eRT_Tujian_Enter,ReceiveCreateResult);
		
		var uiRoot = root.AddPrefabWithPosition("UIPanel/TujianUI/TuJianBasic",new Vector3(0,0,0));
		var tujian = uiRoot.gameObject.AddComponent<Tujian>();
		// msg is set right after AddComponent, before Unity calls Start on the new component, so
		// Start and the page handlers it creates can read it.
		tujian.msg = msg;
		WaitUIHandle.Stop();
	}
}
