/*
 * Runs the hero ranking screen. The static Create builds one UI view with a 3D scene, adds this
 * component, runs Init and requests the ranking from the server. When a "top_list" reply arrives,
 * UpdateData stores it and UpdateUI rebuilds one tappable hero model per show_list slot, each with
 * name and rank labels, plus an extra model when self_order is above 7. Buttons and taps send more
 * requests (top-20 list, news, token shop, fight), and the handlers registered for those replies
 * open sub-panels when response_type is 0. Static flags shared with other screens gate input and
 * scene changes, and OnDestroy unregisters the handlers and resets the flags so Create can run
 * again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class HeroRank : MonoBehaviour {

	private dfControl RootControl;
	private GameObject camera;
	private Camera cameraComponent;
	private dfLabel MyRanking;
	private dfLabel MyFightPoint;
	private dfLabel Price1;
	private dfLabel Price2;
	private dfLabel Price3;
	private dfControl LineupBtn;
	private dfControl ShowNewsBtn;
	private dfControl HonourShopBtn;
	private dfControl CloseBtn;
	private dfControl SkillBtn;
	private dfControl ChangeEnemyBtn;
	private GameObject HeroRankingScene;

	/// <summary>
	/// Position, Y rotation and uniform scale for the extra model UpdateUI places when self_order
	/// is above 7. It uses the same keys as the posDef entries.
	/// </summary>
	private Dictionary<string,float> myPos;
	/// <summary>
	/// Slot layout keyed 1 to 11: "x","y","z" is the world position, "r" the Y-axis rotation in
	/// degrees and "s" the uniform scale. UpdateUI reads posDef[i] for every show_list slot i, so
	/// show_list can hold at most 11 entries.
	/// </summary>
	private Dictionary<int,object> posDef = new Dictionary<int,object>();

	
	/// <summary>
	/// Model and label objects of the shown list, keyed by slot from 1. UpdateUI destroys them and
	/// clears this before each rebuild, so the keys always run 1..Count.
	/// </summary>
	private Dictionary<int,HeroInfo> heros = new Dictionary<int,HeroInfo>();

	private HeroModel myHero;

	/// <summary>
	/// Latest "top_list" payload. UpdateUI, TapHero and DealWithTopFight read "show_list",
	/// "self_order" and "self_fight_capacity" from it.
	/// </summary>
	private Dictionary<string, object> heroRankData;
	private JArray prizeList;

	/// <summary>
	/// Set only when MouseDownHandle passes its overlay check, and cleared on every mouse up. It
	/// lets MouseMoveHandle treat mouse drags like touch drags.
	/// </summary>
	private bool isMouseDown = false;
	private Vector2 touchStartPosition = Vector2.zero;
	private Vector2 screenSize;
	private Camera mainCamera;

	/// <summary>
	/// True while a ranking view exists. Create returns early while it is set, and OnDestroy clears
	/// it.
	/// </summary>
	public static bool showFlag = false;
	/// <summary>
	/// When true, Close loads the "MainCity" scene instead of destroying the view.
	/// </summary>
	public static bool inFightScene = false;
	/// <summary>
	/// Copy of the last self_order, set in UpdateUI and readable from other classes.
	/// </summary>
	public static int MyOrder;
	/// <summary>
	/// Slot last chosen in TapHero. DealWithTopFight looks the opponent up in show_list by this
	/// slot, so a list refreshed in between can point it at a different entry.
	/// </summary>
	private int EnemyIndex;

	/// <summary>
	/// Root object of the live view, used by the static handlers to reach this component. It is
	/// null whenever no view exists.
	/// </summary>
	private static GameObject HeroRankUI = null;
	/// <summary>
	/// Registers the static list handler, builds the view and effect scene, adds the component and
	/// runs Init, then queries the list. Init must come after HeroRankUI and HeroRankingScene are
	/// set, because it looks controls up through HeroRankUI. If a view already exists, the method
	/// returns before QueryShowList, so nothing is requested.
	/// </summary>
	public static void Create()
	{
		if (showFlag) {
			return ;
		}

		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopList, DealWithTopViewList);

		if(!showFlag){
			GameObject baseGo = ViewController.CreateView("UIPanel/HeroRanking/HeroRanking");
			UnityEngine.Object effect = ResourceManager.Instance.LoadResource("UIPanel/HeroRanking/Effect_HeroRanking");
			GameObject rankingScene = Instantiate(effect) as GameObject;
			baseGo.AddChild (rankingScene);
			baseGo.AddComponent<HeroRank>();
			HeroRankUI = baseGo;
			baseGo.GetComponent<HeroRank>().HeroRankingScene = rankingScene;

			showFlag = true;
			// Shortens the fog for the ranking scene; OnDestroy puts it back to 2000.
			RenderSettings.fogEndDistance = 100;
			baseGo.GetComponent<HeroRank>().Init();

		}
		QueryShowList();
	}

	/// <summary>
	/// Fills the layout tables, finds the controls by name under "RootPanel", wires the input
	/// handlers and hands tutorial hooks to Tutorial. It runs synchronously inside Create, so it
	/// runs before Unity calls Start.
	/// </summary>
	private void Init()
	{
		posDef.Add (1,new Dictionary<string,float> {{"x",0},{"y",1.02f},{"z",1.07f},{"r",180},{"s",2}});
		posDef.Add (2,new Dictionary<string,float> {{"x",-1.24f},{"y",0.03f},{"z",-0.37f},{"r",180},{"s",1.5f}});
		posDef.Add (3,new Dictionary<string,float> {{"x",1.35f},{"y",-0.41f},{"z",-0.56f},{"r",180},{"s",1.5f}});
		posDef.Add (4,new Dictionary<string,float> {{"x",-2.41f},{"y",-1.16f},{"z",-3.39f},{"r",160},{"s",1f}});
		posDef.Add (5,new Dictionary<string,float> {{"x",2.26f},{"y",-1.2f},{"z",-3.39f},{"r",200},{"s",1f}});
		posDef.Add (6,new Dictionary<string,float> {{"x",-3.1f},{"y",-1.17f},{"z",-6.4f},{"r",160},{"s",1f}});
		posDef.Add (7,new Dictionary<string,float> {{"x",3.12f},{"y",-1.16f},{"z",-6.28f},{"r",200},{"s",1f}});
		posDef.Add (8,new Dictionary<string,float> {{"x",-3.1f},{"y",-1.17f},{"z",-9.33f},{"r",160},{"s",1f}});
		posDef.Add (9,new Dictionary<string,float> {{"x",3.12f},{"y",-1.16f},{"z",-9.45f},{"r",200},{"s",1f}});
		posDef.Add (10,new Dictionary<string,float> {{"x",-3.79f},{"y",-1.12f},{"z",-12.31f},{"r",140},{"s",1f}});
		posDef.Add (11,new Dictionary<string,float> {{"x",3.97f},{"y",-1.16f},{"z",-12.18f},{"r",220},{"s",1f}});
		myPos = new Dictionary<string,float> {{"x",0},{"y",-1.65f},{"z",-6f},{"r",340},{"s",1}};

		RootControl = HeroRankUI.FindCtl("RootPanel");
		// ClickHeroModel and MouseUpHandle are both attached to MouseUp, so each release ends a
		// drag and also raycasts for a model.
		RootControl.MouseUp += ClickHeroModel;
		MainFrameUIHandle.Create(RootControl.gameObject, 2);
		camera = HeroRankUI.FindChildRecursive("HeroRankingCamera");
		cameraComponent = camera.GetComponent<Camera>();
		MyRanking = RootControl.Find("MyRanking").GetComponent<dfLabel>();
		MyFightPoint = RootControl.Find("MyFightPoint").GetComponent<dfLabel>();
		LineupBtn = RootControl.Find("LineupBtn");
		ShowNewsBtn = RootControl.Find("ShowNewsBtn");
		HonourShopBtn = RootControl.Find("HonourShopBtn");
		SkillBtn = RootControl.Find("SkillBtn");
		CloseBtn = RootControl.Find("CloseBtn");
		ChangeEnemyBtn = RootControl.Find("ChangeEnemyBtn");

		LineupBtn.Click += ClickHandle;
		ShowNewsBtn.Click += ClickHandle;
		HonourShopBtn.Click += ClickHandle;
		SkillBtn.Click += ClickHandle;
		CloseBtn.Click += ClickHandle;
		ChangeEnemyBtn.Click += ClickHandle;
		RootControl.MouseDown += MouseDownHandle;
		RootControl.MouseUp += MouseUpHandle;
		RootControl.MouseMove += MouseMoveHandle;

		// MouseMoveHandle uses screenSize and mainCamera to turn drag pixels into camera movement.
		dfGUIManager uiManager = RootControl.GetManager();
		screenSize = uiManager.GetScreenSize();
		if (mainCamera == null) {
			mainCamera = uiManager.RenderCamera;
		}
		
		// Five slots are allocated but only index 0 is set. It calls TapHero(4), the first slot
		// outside the top three, as if that model had been tapped.
		Tutorial.CallbackFunc[] hero_rank_list = new Tutorial.CallbackFunc[5];
		hero_rank_list[0]= delegate(int _attr) {TapHero(4);};
		
		dfControl[] hero_rank_control_3 = new dfControl[1];
		hero_rank_control_3[0] = HonourShopBtn;

		Tutorial.GetInstance().ProcessExtra(1,1,hero_rank_list,null,null);
		Tutorial.GetInstance().ProcessExtra(2,1,hero_rank_list,null,hero_rank_control_3);

		AudioController.PlayFightingMusic();
	}

	/// <summary>
	/// Registers the instance reply handlers. RefreshTopViewList shares the GetHeroTopList type
	/// with the static DealWithTopViewList that Create registered.
	/// </summary>
	private void Start()
	{
		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopList, RefreshTopViewList);
		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_GetTokenShop, RecvTokenShopData);
		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopTop20List, DealWithTopSend20List);
		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopRelation, DealWithTopRelation);
		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopFight, DealWithTopFight);
		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopFightResult, FightEndMsg.DealWithHeroTopFightResult);
		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopFightVideo, DealWithTopFightVideo);
	}

	/// <summary>
	/// Casts a ray from the ranking camera through the release point. If the first collider hit
	/// carries a HeroModel, its TouchedModel runs, so a model with no collider cannot be tapped.
	/// </summary>
	private void ClickHeroModel(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Ray ray = cameraComponent.ScreenPointToRay(mouseEvent.Position);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit)){
			GameObject go = hit.transform.gameObject;
			HeroModel touchedModel = go.GetComponent<HeroModel>();
			if(touchedModel!=null){
				touchedModel.TouchedModel();
			}
		}
	}

	/// <summary>
	/// Unsubscribes the control events and message handlers, then resets this screen's static flags
	/// and the sub-panels' flags. HeroRankUI becomes null so a later Create builds a fresh view.
	/// </summary>
	void OnDestroy()
	{
		LineupBtn.Click -= ClickHandle;
		ShowNewsBtn.Click -= ClickHandle;
		HonourShopBtn.Click -= ClickHandle;
		SkillBtn.Click -= ClickHandle;
		CloseBtn.Click -= ClickHandle;
		RootControl.MouseDown -= MouseDownHandle;
		RootControl.MouseUp -= MouseUpHandle;
		RootControl.MouseMove -= MouseMoveHandle;

		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopList, DealWithTopViewList);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopList, RefreshTopViewList);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetTokenShop, RecvTokenShopData);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopTop20List, DealWithTopSend20List);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopRelation, DealWithTopRelation);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopFightResult, FightEndMsg.DealWithHeroTopFightResult);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopFightVideo, DealWithTopFightVideo);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopFight, DealWithTopFight);
		showFlag = false;
		RenderSettings.fogEndDistance = 2000;
		HeroRankUI = null;
		HeroRankFight.showFlag = false;
		HeroRankPaiHang.showFlag = false;
		HeroRankNews.showFlag = false;
		TokenShopUIHandle.instance = null;

		FightPower.SetInPVP(false);
	}

	/// <summary>
	/// Scrolls the ranking camera along z while dragging. For example, when screenSize.y equals
	/// pixelHeight, a 50-pixel vertical move gives dir.y = 1 and shifts the camera by one unit.
	/// </summary>
	private void MouseMoveHandle(dfControl control, dfMouseEventArgs args)
	{
		bool eventMatched = args is dfTouchEventArgs || isMouseDown;
		// Drags are ignored while a prize popup or any sub-panel is open, so the panel on top
		// takes the input.
		if (!CommonUtil.IsPrizeHidden() || HeroRankFight.showFlag || HeroRankPaiHang.showFlag || HeroRankNews.showFlag || TokenShopUIHandle.instance != null) {
			return;
		}

		if(eventMatched){
			// Movement within 5 pixels of the press point does not scroll, which keeps taps from
			// nudging the camera.
			if ((args.Position - touchStartPosition).magnitude > 5) {
				Vector2 dir = args.MoveDelta.Scale(-1f, 1f);
				dir.y = screenSize.y * (dir.y / mainCamera.pixelHeight) / 50;
				float near = -4.8f;
				float far = -17.9f;
				// A step that would leave the open range between -17.9 and -4.8 is dropped whole
				// rather than clamped, so the camera can stop short of either end.
				if (camera.transform.position.z - dir.y > far && camera.transform.position.z - dir.y < near) {
					camera.transform.position = new Vector3 (camera.transform.position.x, camera.transform.position.y, camera.transform.position.z - dir.y);
				}
			}
		}
	}

	/// <summary>
	/// Starts a drag only when no overlay is open, recording the press point for the 5-pixel
	/// threshold.
	/// </summary>
	private void MouseDownHandle(dfControl control, dfMouseEventArgs args)
	{
		if (!CommonUtil.IsPrizeHidden() || HeroRankFight.showFlag || HeroRankPaiHang.showFlag || HeroRankNews.showFlag || TokenShopUIHandle.instance != null) {
			return;
		}
		isMouseDown = true;
		touchStartPosition = args.Position;
	}

	private void MouseUpHandle(dfControl control, dfMouseEventArgs args)
	{
		isMouseDown = false;
	}

	/// <summary>
	/// Dispatches on the GameObject name, so a renamed button silently falls into the default case.
	/// </summary>
	private void ClickHandle(dfControl control, dfMouseEventArgs args)
	{
		switch(control.name){
			case "LineupBtn":
				ShowTop20();
				break;
			case "ShowNewsBtn":
				ShowNews();
				break;
			case "HonourShopBtn":
				ShowHonourShop();
				break;
			case "CloseBtn":
				Close();
				break;
			case "ChangeEnemyBtn":
				ChangeEnemy();
				break;
			case "SkillBtn":
				SkillConfigUI.Create(RootControl.gameObject);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Restores the default music. Inside a fight flow it returns to the main city scene; otherwise
	/// it destroys the view.
	/// </summary>
	private void Close()
	{
		AudioController.PlayDefaultMusic();
		if (inFightScene) {
			SceneManager.Instance.LoadScene("MainCity");
			inFightScene = false;
		}else{
			ViewController.DestroyView();
		}
	}

	/// <summary>
	/// Scans the "hero_top_order_prize" config for the first entry whose inclusive
	/// begin_order..end_order range holds order. For order 5 with a range of 4 to 10, that entry's
	/// prize_list is returned; with no match, the result is null.
	/// </summary>
	private JArray GetPrizeData(int order)
	{
		JArray prizeConfig = JSONConfigManager.GetArrayConfigData("hero_top_order_prize");
		for (int i = 0; i < prizeConfig.Count; i++) {
			if(Convert.ToInt32(prizeConfig[i]["begin_order"])<=order && Convert.ToInt32(prizeConfig[i]["end_order"])>=order){
				JArray childList = prizeConfig[i]["prize_list"] as JArray;
				return childList;
			}
		}
		return null;
	}

	/// <summary>
	/// While the tutorial extra step is active and the hero-rank flag is not yet set, taps are
	/// ignored, and taps are also blocked while any overlay is open.
	/// </summary>
	private void TapHero(int i)
	{
		if (Tutorial.GetInstance().GetExtraIndex(1) && !Tutorial.GetInstance().GetHeroRankFlag()) {
			return;
		}


		Debug.Log ("TapHero:" + i);
		if (!CommonUtil.IsPrizeHidden() || HeroRankFight.showFlag || HeroRankPaiHang.showFlag || HeroRankNews.showFlag || TokenShopUIHandle.instance != null) {
			return;
		}
		EnemyIndex = i;
		// The top three slots open the top-20 list; any other slot opens the fight panel with that
		// slot's show_list entry.
		if (i == 1 || i == 2 || i == 3) {
			ShowTop20();
			return ;
		}else{
			Dictionary<string,object> config = heroRankData["show_list"] as Dictionary<string,object>;
			Dictionary<string,object> enemy = config[i.ToString()] as Dictionary<string,object>;
			HeroRankFight.Create(RootControl.gameObject,enemy);
		}
	}

	private void ChangeEnemy()
	{
		QueryShowList();
	}

	/// <summary>
	/// Requests the token shop and shows a wait indicator; RecvTokenShopData stops it and opens the
	/// shop.
	/// </summary>
	private void ShowHonourShop()
	{
		Dictionary<string, object> sendMsg = new Dictionary<string, object> { { "flag", 1 } };
		Network.SendCommonMsg (eMsgEventID.msgEventID_GetTokenShop, sendMsg);
		WaitUIHandle.Start(10,"wait_server_tip_default");
	}

	/// <summary>
	/// Rebuilds the scene from heroRankData: it destroys the previous models and labels, creates
	/// one model per show_list slot keyed "1" to "n", then updates the player's order, fight
	/// capacity and prize panel.
	/// </summary>
	private void UpdateUI()
	{
		Dictionary<string,object> showList = heroRankData["show_list"] as Dictionary<string,object>;

		RenderSettings.ambientLight = new Color(199f/255.0f, 185f/255.0f, 168f/255.0f);
		if (myHero != null) {
			Destroy(myHero.gameObject);
		}

		// Runs over keys 1..Count, which matches how the loop below adds entries.
		for (int i = 1; i <= heros.Count; i++) {
			Destroy(heros[i].order);
			Destroy(heros[i].name);
			Destroy(heros[i].model.gameObject);
		}

		heros.Clear();
		for (int i = 1; i <= showList.Count; i++) {
			Dictionary<string,object> heroData = showList[i.ToString()] as Dictionary<string,object>;
			int showType = Convert.ToInt32(heroData["show_type"]);
			HeroModel hm = HeroModel.CreateByTypeID(showType);
			hm.canTap = true;
			hm.tag = i;
			// Each model keeps its slot in tag, and TapHero is set as the model's touch handler.
			hm.touchedHandle = TapHero;

			Dictionary<string,float> pos = posDef[i] as Dictionary<string,float>;
			hm.gameObject.transform.position = new Vector3(pos["x"],pos["y"],pos["z"]);
			hm.SetLocalScale(new Vector3(pos["s"],pos["s"],pos["s"]));
			hm.gameObject.transform.rotation = Quaternion.Euler(0,pos["r"],0);
			HeroRankingScene.AddChild(hm.gameObject);

			GameObject names = CommonUtil.GetGo("ShadowText");
			hm.gameObject.AddChild(names);

			// The name label sits 1.8 above the model by default. With a "body" mesh it sits at
			// the half-height plus 1.2: extents.y 0.9 gives 2.1, slot 1 adds 0.1 to make 2.2, and
			// the rank label goes 0.3 higher at 2.5.
			float offset = 1.8f;
			float bodyHeight = 0f;

			GameObject body = hm.gameObject.FindChildRecursive("body");
			if(body != null){
				SkinnedMeshRenderer rend = body.GetComponent<SkinnedMeshRenderer>();
				bodyHeight = rend.localBounds.extents.y;
				offset = bodyHeight + 1.2f;
			}
			if (i==1) {
				offset += 0.1f;
			}
			names.transform.localPosition = new Vector3(0,offset,0.4f);
			names.SetLayer("Characters");
			TextWithShadow textNames = names.GetComponent<TextWithShadow>();
			textNames.SetShadowText( heroData["name"].ToString());
			textNames.SetAnchor((int)TextAnchor.MiddleRight);
			// Slots 1 to 3 get slightly larger names, and slots from 8 up get gray names.
			if (i == 1) {
				names.SetLocalScale(new Vector3(1.05f,1.05f,1.05f));
			}else if(i==2){
				names.SetLocalScale(new Vector3(1.05f,1.05f,1.05f));
			}else if(i==3){
				names.SetLocalScale(new Vector3(1.05f,1.05f,1.05f));
			}else if(i>7){
				textNames.SetTextColor(new Color(128.0f/255.0f, 128.0f/255.0f, 128.0f/255.0f));
			}

			GameObject orders = CommonUtil.GetGo("ShadowText");
			hm.gameObject.AddChild(orders);
			offset +=0.3f;
			orders.transform.localPosition = new Vector3(0,offset,0.4f);
			orders.SetLayer("Characters");
			TextWithShadow textOrders = orders.GetComponent<TextWithShadow>();
			textOrders.SetAnchor((int)TextAnchor.MiddleRight);
			// Slots 1 to 3 show fixed title strings in their own colors. Other slots show the
			// heroRank4 string followed by the server order, in green for slots 4 to 7 and gray
			// from 8 up.
			if (i == 1) {
				textOrders.SetShadowText( StrDict.GetStr("heroRank1"));
				textOrders.SetShadowCharacterSize(0.1f);
				textOrders.SetTextColor(new Color(255.0f/255.0f, 0.0f/255.0f, 203.0f/255.0f));
			}else if (i == 2) {
				textOrders.SetShadowText( StrDict.GetStr("heroRank2"));
				textOrders.SetShadowCharacterSize(0.1f);
				textOrders.SetTextColor(new Color(255.0f/255.0f, 236.0f/255.0f, 0.0f/255.0f));
			}else if (i == 3) {
				textOrders.SetShadowText( StrDict.GetStr("heroRank3"));
				textOrders.SetShadowCharacterSize(0.1f);
				textOrders.SetTextColor(new Color(0.0f/255.0f, 120.0f/255.0f, 255.0f/255.0f));
			}else{
				textOrders.SetShadowText(StrDict.GetStr("heroRank4")+heroData["order"]);
				textOrders.SetShadowCharacterSize(0.06f);
				if (i < 8) {
					textOrders.SetTextColor(new Color(38.0f/255.0f, 255.0f/255.0f, 0.0f/255.0f));
				}else{
					textOrders.SetTextColor(new Color(128.0f/255.0f, 128.0f/255.0f, 128.0f/255.0f));
				} 
			}
			HeroInfo info = new HeroInfo();
			info.name = names;
			info.order = orders;
			info.model = hm;
			heros.Add(i,info);
		}

		int myOrder = Convert.ToInt32(heroRankData["self_order"]);
		MyOrder = myOrder;
		// Zero means "not in top", and zero is not above 7, so an unranked result places no extra
		// model.
		if (myOrder > 7) {
			myHero = HeroModel.CreateByTypeID(GameData.GetRoleProperty(26));
			myHero.canTap = false;
			myHero.gameObject.transform.position = new Vector3(myPos["x"],myPos["y"],myPos["z"]);
			myHero.SetLocalScale(new Vector3(myPos["s"],myPos["s"],myPos["s"]));
			myHero.gameObject.transform.rotation = Quaternion.Euler(0,myPos["r"],0);
			HeroRankingScene.AddChild(myHero.gameObject);
		}
		// May be null when no prize range covers myOrder; that value is passed straight on to
		// RankPrizeUIHandle.Create.
		prizeList = GetPrizeData(myOrder);

		if (myOrder == 0) {
			MyRanking.Text = StrDict.GetStr("not_in_top");
		}else{
			MyRanking.Text = myOrder.ToString();
		}
		
		MyFightPoint.Text = heroRankData["self_fight_capacity"].ToString();

		RankPrizeUIHandle.Create(RootControl,prizeList, new Vector3(21,50,0));
	}

	/// <summary>
	/// Stops the wait indicator whatever the response type, and opens the shop panel only when
	/// response_type is 0.
	/// </summary>
	public void RecvTokenShopData(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		int result = Convert.ToInt32(msg["response_type"]);
		if (result == 0) {
			TokenShopUIHandle.Create(RootControl.gameObject, msg);
		}
	}

	private void UpdateData(Dictionary<string, object> data)
	{
		Print.P(data);
		heroRankData = data;
	}

	/// <summary>
	/// Sends the main-view request behind a wait indicator; ChangeEnemy reuses it to fetch a new
	/// show list.
	/// </summary>
	public static void QueryShowList()
	{
		WaitUIHandle.Start(20, "wait_server_tip_default");
		Dictionary<string, object> sendMsg = new Dictionary<string, object> { { "flag", 1 } };
		Network.SendCommonMsg (eMsgEventID.msgEventID_GetHeroTopMainView, sendMsg);
	}

	private void CheckEnemyData(int tag)
	{
		WaitUIHandle.Start(20, "wait_server_tip_default");
	}

	private void ShowNews()
	{
		WaitUIHandle.Start(20, "wait_server_tip_default");
		Dictionary<string, object> sendMsg = new Dictionary<string, object> { { "flag", 1 } };
		Network.SendCommonMsg (eMsgEventID.msgEventID_GetHeroTopRelation, sendMsg);
	}

	private void GetPrice()
	{
		WaitUIHandle.Start(20, "wait_server_tip_default");
		Dictionary<string, object> sendMsg = new Dictionary<string, object> { { "flag", 1 } };
		Network.SendCommonMsg (eMsgEventID.msgEventID_GetHeroTopPrice, sendMsg);
	}

	private void ShowTop20()
	{
		WaitUIHandle.Start(20, "wait_server_tip_default");
		Dictionary<string, object> sendMsg = new Dictionary<string, object> { { "flag", 1 } };
		Network.SendCommonMsg (eMsgEventID.msgEventID_GetHeroTopTop20List, sendMsg);
	}

	/// <summary>
	/// Static handler registered in Create. It updates the view only while one exists. The wait
	/// indicator is stopped and QuestUIHandle.PopComplete is called whatever the response.
	/// </summary>
	public static void DealWithTopViewList(Dictionary<string, object> msg)
	{
		Print.P(msg);
		if( Convert.ToInt32(msg["response_type"]) == 0 ){
			if(showFlag){
				HeroRankUI.GetComponent<HeroRank>().UpdateData(msg["top_list"] as Dictionary<string, object>);
				HeroRankUI.GetComponent<HeroRank>().UpdateUI();
			}
		}
		WaitUIHandle.Stop();
		QuestUIHandle.PopComplete();
	}

	/// <summary>
	/// Instance counterpart registered in Start; it refreshes data and scene when response_type is
	/// 0.
	/// </summary>
	public void RefreshTopViewList(Dictionary<string, object> msg)
	{
		if( Convert.ToInt32(msg["response_type"]) == 0 ){
			UpdateData(msg["top_list"] as Dictionary<string, object>);
			UpdateUI();
		}
		WaitUIHandle.Stop();
	}

	/// <summary>
	/// Opens the top-20 panel only while the ranking view is shown.
	/// </summary>
	private void DealWithTopSend20List( Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		if( Convert.ToInt32(msg["response_type"]) == 0 ){
			if(showFlag){
				HeroRankPaiHang.Create(RootControl.gameObject,msg["top_list"] as Dictionary<string, object>);
			}
		}
	}

	/// <summary>
	/// Create may return early if a view already exists, but inFightScene is set either way.
	/// </summary>
	public static void ShowHeroRankingInFight(bool flag){
		Create();
		inFightScene = flag;
	}

	/// <summary>
	/// Handles the fight reply. On success it computes the result locally, fills
	/// FightEndMsg.heroTopFightResult with opponent details and fight data, and reports the outcome
	/// to the server. On failure it closes the fight panel and asks for the main view again.
	/// </summary>
	private void DealWithTopFight( Dictionary<string, object> msg)
	{
		if( Convert.ToInt32(msg["response_type"]) == 0 ){
			// Unregisters itself after a success, so later replies of this type reach this
			// instance only if it is registered again.
			MsgHandler.UnRegistRequestFun (eMsgRequestType.eMsgRequestType_GetHeroTopFight, DealWithTopFight);
			Dictionary<string,object> config = heroRankData["show_list"] as Dictionary<string,object>;
			// If the list no longer holds the tapped slot, the method logs and returns without
			// reporting a result.
			if (config == null || !config.ContainsKey(EnemyIndex.ToString())) {
				Debug.LogError("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!DealWithTopFight error EnemyIndex:" + EnemyIndex);
				Print.P(config);
				return ;
			}
			Dictionary<string,object> enemy = config[EnemyIndex.ToString()] as Dictionary<string,object>;
			Dictionary<string,object> savedFightData = msg["fight_data"] as Dictionary<string,object>;
			long fightID = savedFightData["fight_id"].ToLong();

			bool isWin = (FightHandle.CalculateFightResult(savedFightData, string.Empty) == NordeRen.Scripts.FightHandler.FightResult.Win);
			FightEndMsg.heroTopFightResult.Clear();
			FightEndMsg.heroTopFightResult.Add("guest_name",enemy["name"]);
			FightEndMsg.heroTopFightResult.Add("guest_level",enemy["level"]);
			FightEndMsg.heroTopFightResult.Add("guest_total_fight",enemy["fight_capacity"]);
			FightEndMsg.heroTopFightResult.Add("fight_data",savedFightData);

			// The "flag" value is computed by CommonUtil.GetFightResultMsgKey from the fight data
			// and the lowercase text "true" or "false".
			Dictionary<string, object> sendMsg = new Dictionary<string, object> { { "des_type",Convert.ToInt32(enemy["type"]) },
																				  { "des_id",enemy["id"].ToLong() },
																				  { "fight_id",fightID },
																				  { "is_win",isWin },
																				  {"flag", CommonUtil.GetFightResultMsgKey (savedFightData, new System.Text.StringBuilder(isWin.ToString().ToLower()))}};
			Network.SendCommonMsg (eMsgEventID.msgEventID_SendHeroTopFightResult, sendMsg);
			// Makes a later Close load the main city scene instead of destroying this view.
			inFightScene = true;
		}else{
			if (HeroRankFight.showFlag) {
				HeroRankFight.Close();
			}
			Dictionary<string, object> sendMsg = new Dictionary<string, object> { { "flag", 1 } };
			Network.SendCommonMsg (eMsgEventID.msgEventID_GetHeroTopMainView, sendMsg);
		}
	}

	private void DealWithTopRelation( Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		if( Convert.ToInt32(msg["response_type"]) == 0 ){
			HeroRankNews.Create(RootControl.gameObject,msg["top_relation"] as Dictionary<string, object>);
		}
	}

	/// <summary>
	/// On success it sets ShowHeroRankingInVideo as FightHandle.endCallback.
	/// </summary>
	private void DealWithTopFightVideo(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		int result = Convert.ToInt32(msg["response_type"]);
		if (result == 0) {
			FightHandle.endCallback = ShowHeroRankingInVideo;
		}
	}

	/// <summary>
	/// Reopens the ranking screen, marking it as inside a fight flow so Close goes back to the main
	/// city; the fight arguments are not used.
	/// </summary>
	private void ShowHeroRankingInVideo(int result, int fightID, int totalDamage, string skillSeries, NordeRen.Scripts.FightHandler.FightController controller){
		Create();
		inFightScene = true;
	}
}
