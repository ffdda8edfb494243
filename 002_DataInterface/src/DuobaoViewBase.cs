/*
 * Drives a Unity screen of dfControl widgets. On it the player picks a debris item of one
 * sub-type, views three opponents to rob it from, composes full sets and buys protection time.
 * Start finds the controls, requests activity data, builds the debris slot list and calls Refresh.
 * Refresh either shows the compose state or asks the server for opponents. Every server reply
 * arrives through a handler that Start registers with MsgHandler and OnDestroy removes. Robbing
 * runs through RecvRobDebrisResult, RecvRobFinishedResult and a static fight-end callback. Static
 * fields carry the selection, scroll position and sub-type from one view instance to the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

public class DuobaoViewBase : MonoBehaviour {
	#region member
	/// <summary>
	/// Static instance; OnClose destroys its game object and sets it back to null.
	/// </summary>
	public static DuobaoViewBase viewBase;

	public GameObject BaseView;
	public GameObject Bkg3d;
	/// <summary>
	/// Lightmaps that SetBackMainLightMap writes back into LightmapSettings when this view is
	/// destroyed while needSetBackLightMap is still true.
	/// </summary>
	public LightmapData[] MainLightMapData;

	protected dfControl RootPanel;
	protected dfControl BasicPanel;
	protected dfControl MainPanel;
	protected dfButton RefreshBtn;
	protected dfButton BackBtn;
	protected dfButton ReportBtn;
	protected dfButton ProtectBtn;
	protected dfControl ProtectPanel;
	protected dfLabel ProtectTime;
	public dfControl SelectPanel;
	protected dfLabel HaveCountLabel;
	protected dfButton CheckInfoButton;
	protected dfButton ComposeButton;
	protected dfSprite SelectedPicSprite;
	protected dfLabel SelectNameLabel;
	protected dfSprite BtnEffect;
	protected dfPanel BeSelectedPanel;
	protected dfPanel SelectBGPanel;

	protected dfButton ToRight;
	protected dfButton ToLeft;

	public dfScrollPanel TalismanListScrollPanel;
	public dfControl EnemyInfoPanel;
	protected dfControl EnemyInfo;


	protected dfControl InfoPanel1;
	protected dfControl InfoPanel2;
	protected dfControl InfoPanel3;
	protected dfControl InfoPanel4;
	protected dfControl InfoPanel5;
	/// <summary>
	/// Maps the keys 1 to 5 to the bkg1 to bkg5 panels that show level, name and rate at an
	/// opponent display position; SetAllVisibleFalse and RandomShowAOppent index it with those
	/// keys.
	/// </summary>
	protected Dictionary<int, dfControl> infoPanelDic;

	/// <summary>
	/// Slots for the debris of the current sub-type, keyed by typeId; InitTalismanList rebuilds it,
	/// and Refresh indexes it with the selected typeId, so the selection must belong to this
	/// sub-type.
	/// </summary>
	protected Dictionary<int, DuobaoTalismanSlot> SlotsDic;

	//锁定加载主场景的lightmap，因为参数设置是就地修改的方式
	protected bool needSetBackLightMap = true;

	protected DebrisProperty selectedDebris;
	/// <summary>
	/// The first assignment only stores the value. A later assignment with a different typeId
	/// stores it and calls Refresh, which sends a server request. An assignment with the same
	/// typeId is ignored even when it is a different object. Refresh writes the backing field
	/// directly, so it does not call itself again.
	/// </summary>
	protected DebrisProperty SelectedDebris {
		get { return selectedDebris; }
		set { 
			if (selectedDebris == null) {
				selectedDebris=value;
			}else if (selectedDebris.typeId != value.typeId) {
				selectedDebris = value;
				Refresh();
			}
		}
	}
	protected int subType;
	/// <summary>
	/// Also copies a changed value into the static currentSubType, so ReplayEndCallBack can still
	/// choose which view to rebuild after this instance is gone.
	/// </summary>
	public int SubType {
		get { return subType; }
		set { 
			if (subType != value) {
				subType = value;
				currentSubType = value;
			}

		}
	}

	protected Dictionary<int ,GameObject> OpponentsRole;
	protected Dictionary<int, GameObject> OpponentsNpc;
	/// <summary>
	/// Three display positions for the current opponents: two drawn from RandomPart1 and one from
	/// RandomPart2. Entry n is the position of OpponentsDataList[n], and each value must be a key
	/// of infoPanelDic, OpponentsRole and OpponentsNpc.
	/// </summary>
	protected List<int> CanUseOpponentsIndex;
	protected List<int> RandomPart1;
	protected List<int> RandomPart2;
	protected Dictionary<int, GameObject> AllGoList;//5 handing ,5 pig, for show
	protected Dictionary<int, GameObject> CanUseGoList;//3个 index 根据canUseOpponentsIndex来决定具体是那几个；
	/// <summary>
	/// Maps the tag of a shown model (its position, plus 5 for a type 4 role) back to the
	/// opponent's index in OpponentsDataList; the click and mouse handlers read it.
	/// </summary>
	protected Dictionary<int, int> CanUseIndexTag;
	/// <summary>
	/// Relative positions for the five info panels, keyed 1 to 5; FindControls reads all five keys,
	/// so it must already be filled.
	/// </summary>
	protected Dictionary<int, Vector3> LvNamePanelDic;
	protected Dictionary<int, Vector3> PopInfoPositionDic;

	protected DuobaoEnemyInfoPanelBase EnemyInfoPanelObject;
	#endregion

	#region UI method
	protected void Start () {
		FindControls();
		MainFrameUIHandle.Create(MainPanel.gameObject,2);

		// The reply arrives at RecvActivityData, which fills the report list, protection time and
		// unread dot.
		SendForActivityData();
		// During the guide on sub-type GuideSpecialType, the guide item is preselected, but only
		// if the player holds at least one piece of it; InitTalismanList then picks it through
		// LastSelcetTypeId.
		if (IsGuide&&SubType==GuideSpecialType) {
			int typeid = 0;
			int count = GameData.GetDebrisCountByType(17,GuideSpecialItem,ref typeid);
			if (count >0) {
				LastSelcetTypeId = GuideSpecialItem;
			}else {
				Debug.LogError(CommonUtil.Strcat(StrDict.GetStr("duobao_error1"),GuideSpecialItem));
			}
		}

		// Must run before Refresh: Refresh reads SelectedDebris and SlotsDic, so this sub-type
		// needs at least one debris for the first selection to exist.
		InitTalismanList(SubType);

		SelectPanel.IsVisible = false;
		RefreshBtn.IsVisible = false;
		Refresh();
		// The saved scroll position is applied only after a short wait, on the main panel's
		// coroutine runner.
		MainPanel.StartCoroutine(WaitForSetLastScrollPositionX(0.1F));
		//添加点击脚本处理模型大小 和 退出 动作。
		MainPanel.gameObject.AddComponent<DuobaoEventHandler3d>();

		this.BackBtn.Click += this.OnClose;
		CheckInfoButton.Click += OnCheckInfo;
		SelectedPicSprite.Click += OnCheckInfo;
		ComposeButton.Click += OnCompose;
		ProtectBtn.Click += OnProtect;
		RefreshBtn.Click += OnRefresh;
		ReportBtn.Click += OnReport;
		UseGold.Click += OnProtectUseGold;
		UseToken.Click += OnProtectUseToken;
		ProtectCloseBtn.Click += OnProtectClose;
		ToRight.Click += ToDuoBaoHorse;
		ToLeft.Click += ToDuoBaoBook;


		// Each handler registered here is removed again in OnDestroy.
		MsgHandler.RegistRequestFun(eMsgRequestType.DuobaoDebrisListRequest, RecvEnemyList);
		MsgHandler.RegistRequestFun(eMsgRequestType.DuobaoDebrisComposeRequest, RecvDebrisCompose);
		MsgHandler.RegistRequestFun(eMsgRequestType.DuobaoGetActivityDataRequest,RecvActivityData);
		MsgHandler.RegistRequestFun(eMsgRequestType.DuobaoAddProtectTimeRequest,RecvAddProtectTime);
		MsgHandler.RegistRequestFun(eMsgRequestType.DuobaoRobDebrisTenRequest,RecvRobDebrisTenResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.DuobaoRobFinishedRequest,RecvRobFinishedResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.DuobaoRobDebrisRequest,RecvRobDebrisResult);

	}

	/// <summary>
	/// Restores the list scroll position saved in the static LastScrollPositionX after waitTime
	/// seconds. Zero means nothing was saved. The static is reset after use, so the position is
	/// applied only once.
	/// </summary>
	IEnumerator WaitForSetLastScrollPositionX(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		if (DuobaoViewBase.LastScrollPositionX!=0) {
			TalismanListScrollPanel.ScrollPosition = new Vector2(DuobaoViewBase.LastScrollPositionX,TalismanListScrollPanel.ScrollPosition.y);
			DuobaoViewBase.LastScrollPositionX = 0;
		}
	}

	private void SendForActivityData(){
		Dictionary<string,object> req=new Dictionary<string, object>();
		req.Add("flag","1");
		Network.SendCommonMsg(eMsgEventID.eMsg_DuobaoGetActivityData, req);
	}

	public long ProtectTimeData;
	protected long ProtectEndTimeStamp;
	public  int ReportUnReadcount;
	protected List<DuobaoReportProperty> ReportDataList;
	/// <summary>
	/// ProtectTimeData is the protection time left, as given by the server. The end moment is fixed
	/// against server time, e.g. now 1000 plus 300 left gives 1300. Zero hides the panel and stops
	/// the countdown in Update.
	/// </summary>
	private void ShowRightBarInfo(){
		if (ProtectTimeData == 0) {
			ProtectPanel.IsVisible = false;
			ProtectEndTimeStamp = 0;
		}else {
			ProtectPanel.IsVisible = true;
			ProtectEndTimeStamp = TimeUtil.GetServerStandardTimeStamp() + ProtectTimeData;
		}
	}
	/// <summary>
	/// Counts the protection time down each frame. With the end at 1300 and the server time at
	/// 1250, the label shows 50 converted to time text. At or past the end the panel is hidden,
	/// which stops further updates.
	/// </summary>
	protected void Update() {
		if (ProtectEndTimeStamp!=0 && ProtectPanel.IsVisible ) {
			long leftTime = ProtectEndTimeStamp - TimeUtil.GetServerStandardTimeStamp();
			if (leftTime <= 0) {
				ProtectPanel.IsVisible = false;
			}else {
				ProtectTime.Text = TimeUtil.CovertSecondsToTimeStr(leftTime);
			}
		}
	}

	/// <summary>
	/// Resolves every widget by name under BaseView's root_panel. It then places the five info
	/// panels from LvNamePanelDic and sets the protection item icon. Start calls it before anything
	/// touches a control.
	/// </summary>
	private void FindControls() {
		RootPanel= BaseView.FindCtl("root_panel");
		MainPanel = RootPanel.Find("MainPanel");
		BasicPanel = RootPanel.Find("DuoBaoBasicPanel");

		RefreshBtn = MainPanel.Find("RefreshButton") as dfButton;
		BackBtn = MainPanel.Find("BackBtn") as dfButton;
		ReportBtn = MainPanel.Find("ReportBtn") as dfButton;
		ToRight = RootPanel.gameObject.FindCtl("ToRight") as dfButton;
		ToLeft = RootPanel.gameObject.FindCtl("ToLeft") as dfButton;

		ProtectBtn = MainPanel.Find("ProtectBtn") as dfButton;
		ProtectPanel = MainPanel.Find("ProtectTimePic");
		ProtectTime = MainPanel.Find("ProtectTime") as dfLabel;
		SelectPanel = MainPanel.Find("SelectPanel");
		HaveCountLabel = MainPanel.Find("HaveCountLabel") as dfLabel;
		CheckInfoButton = MainPanel.Find("CheckInfoButton") as dfButton;
		ComposeButton = MainPanel.Find("ComposeButton") as dfButton;
		SelectedPicSprite = MainPanel.Find("SelectedPicSprite") as dfSprite;
		SelectNameLabel = MainPanel.Find("SelectNameLabel") as dfLabel;
		BtnEffect = MainPanel.Find("UI_btn_splash") as dfSprite;
		SelectBGPanel = MainPanel.Find("SelectBgPanel") as dfPanel;
		BeSelectedPanel = MainPanel.Find("BeSelectedPanel") as dfPanel;

		AddProtectTime = MainPanel.Find("add_protect_time");
		ProtectItemSprite = AddProtectTime.Find("item") as dfSprite;
		GoldPanel = AddProtectTime.Find("gold_button");
		TokenPanel = AddProtectTime.Find("token_button");
		UseGold = GoldPanel.Find("use_gold") as dfButton;
		UseToken = TokenPanel.Find("use_token") as dfButton;
		TokenLeftCount = TokenPanel.Find("left_count") as dfLabel;
		ProtectCloseBtn = AddProtectTime.Find("close_2") as dfButton;

		TalismanListScrollPanel = MainPanel.Find("TalismanListScrollPanel") as dfScrollPanel;
		EnemyInfoPanel = MainPanel.Find("EnemyInfoPanel");
		EnemyInfo = EnemyInfoPanel.Find("enemy_info");

		InfoPanel1 = BasicPanel.Find("bkg1");
		InfoPanel2 = BasicPanel.Find("bkg2");
		InfoPanel3 = BasicPanel.Find("bkg3");
		InfoPanel4 = BasicPanel.Find("bkg4");
		InfoPanel5 = BasicPanel.Find("bkg5");
		infoPanelDic = new Dictionary<int, dfControl>() 
		{ 
			{1, InfoPanel1 }, 
			{2, InfoPanel2 }, 
			{3, InfoPanel3 }, 
			{4, InfoPanel4}, 
			{5, InfoPanel5}
		};
		// Keys 1 to 5 must exist in both dictionaries, or the indexer throws.
		for (int i = 1; i <= 5; ++i) {
			infoPanelDic[i].RelativePosition = LvNamePanelDic[i];
		}

		CommonUtil.SetIcon(ProtectItemSprite,5,ProtectItemTypeId,false);
	}

	protected  dfSprite ProtectItemSprite;
	protected dfControl AddProtectTime;
	protected dfControl GoldPanel;
	protected dfControl TokenPanel;
	protected dfButton UseGold;
	protected dfButton UseToken;
	protected dfLabel TokenLeftCount;
	protected dfButton ProtectCloseBtn;
	/// <summary>
	/// Offers the token button with the remaining count when the player holds at least one
	/// ProtectItemTypeId item; otherwise it offers only the gold button.
	/// </summary>
	protected  void ShowProtectPanel(){
		AddProtectTime.IsVisible = true;
		int protectToken = GameData.GetItemCountByType(ProtectItemTypeId);
		if (protectToken >0 ) {
			TokenPanel.IsVisible = true;
			GoldPanel.IsVisible = false;
			TokenLeftCount.Text = CommonUtil.Strcat(StrDict.GetStr("left_count"),protectToken);
		}else {
			TokenPanel.IsVisible = false;
			GoldPanel.IsVisible = true;
		}
	}
	
	/// <summary>
	/// Mirrors Start: it removes the click handlers and every MsgHandler registration, so replies
	/// do not reach a destroyed view.
	/// </summary>
	protected void OnDestroy() {
		this.BackBtn.Click -= this.OnClose;

		this.CheckInfoButton.Click -= OnCheckInfo;
		this.SelectedPicSprite.Click -= OnCheckInfo;
		this.ComposeButton.Click -= OnCompose;
		this.ProtectBtn.Click -= OnProtect;
		this.RefreshBtn.Click -= OnRefresh;
		this.ReportBtn.Click -= OnReport;
		this.UseGold.Click -= OnProtectUseGold;
		this.UseToken.Click -= OnProtectUseToken;
		this.ProtectCloseBtn.Click -= OnProtectClose;

		// Cleared by ToDuoBaoHorse and ToDuoBaoBook when this view is replaced by the other view.
		if (needSetBackLightMap) {
			SetBackMainLightMap();//退出该页面时切换成主lightmap
		}

		MsgHandler.UnRegistRequestFun(eMsgRequestType.DuobaoDebrisListRequest, RecvEnemyList);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.DuobaoDebrisComposeRequest, RecvDebrisCompose);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.DuobaoGetActivityDataRequest,RecvActivityData);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.DuobaoAddProtectTimeRequest,RecvAddProtectTime);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.DuobaoRobDebrisTenRequest,RecvRobDebrisTenResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.DuobaoRobDebrisRequest,RecvRobDebrisResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.DuobaoRobFinishedRequest,RecvRobFinishedResult);
		FightPower.SetInPVP(false);
	}

	private void SetBackMainLightMap () {
		// Puts back the main scene lightmaps and turns fog off.
		LightmapSettings.lightmaps = MainLightMapData;
		RenderSettings.fog = false;
	}
	
	#endregion 
	/// <summary>
	/// Comparison for List.Sort that puts higher rarity first; rarity 5 sorts before rarity 3, and
	/// equal rarities compare as 0.
	/// </summary>
	private int CSortDebris(DebrisProperty arg0, DebrisProperty arg1) {
		long arg0Rarity = arg0.rarity;
		long arg1Rarity = arg1.rarity;
		if(arg0Rarity > arg1Rarity)
		{
			return -1;
		}
		else if(arg0Rarity < arg1Rarity)
		{
			return 1;
		}
		return 0;
	}

	static readonly Dictionary<int,bool> specialItems = new Dictionary<int, bool>{
		{3061016,true},//天地鼎
		{3062011,true},//敕魔印
		{3063006,true},//轩辕剑
		{3071013,true},//天地鼎
		{3072009,true},//敕魔印
		{3073009,true},//轩辕剑
	};

	static readonly int GuideSpecialItem = 3073004;
	static readonly int GuideSpecialType = 7;
	static readonly int ProtectItemTypeId =1090011;//道宝保护图标typeid
	/// <summary>
	/// Moves each entry whose typeId is flagged true in specialItems and that lies past the front
	/// block to position count, then grows that block. For example, [A, B*, C*] becomes [B*, A, C*]
	/// at i = 1 and then [B*, C*, A] at i = 2. RemoveAt followed by Insert at a lower index leaves
	/// the entries after i where the loop expects them.
	/// </summary>
	private void SpecialItemFirst(List<DebrisProperty> tdebrisList){
		int count = 0;
		for (int i = 0; i < tdebrisList.Count; i++) {
			if (specialItems.ContainsKey(tdebrisList[i].typeId)&&specialItems[tdebrisList[i].typeId]) {
				if (i > count) {
					DebrisProperty temp = tdebrisList[i];
					tdebrisList.RemoveAt(i);
					tdebrisList.Insert(count,temp);
					count++;
				}
			}
		}
	}

	//碎片够了 要 置顶
	private void CanCollectedItemFirst(List<DebrisProperty> tdebrisList){
		// Same front-moving pass as SpecialItemFirst, but for entries with collected equal to 1.
		int count = 0;
		for (int i = 0; i < tdebrisList.Count; i++) {
			if (tdebrisList[i].collected == 1) {
				if (i > count) {
					DebrisProperty temp = tdebrisList[i];
					tdebrisList.RemoveAt(i);
					tdebrisList.Insert(count,temp);
					count++;
				}
			}
		}
	}
	/// <summary>
	/// Rebuilds the slot list for one sub-type from GameData.itemDebrisList. Order is by rarity,
	/// then special items moved forward, then collected items; the last pass wins, so collected
	/// entries end up ahead of special ones. Only debris whose item config subType matches gets a
	/// slot.
	/// </summary>
	public void InitTalismanList (int subType)
	{
		GameData.InsertSpecialItemDebris();
		List<DebrisProperty> tdebrisList = new List<DebrisProperty>();
		if (GameData.itemDebrisList != null) {
			foreach (DebrisProperty debris in GameData.itemDebrisList.Values) {
				tdebrisList.Add(debris);
			}
			tdebrisList.Sort(CSortDebris);
			SpecialItemFirst(tdebrisList);
			CanCollectedItemFirst(tdebrisList);//碎片够了 要 置顶
		}
		bool NotSelect=false;
		if (TalismanListScrollPanel != null) {
			CommonUtil.RmoveAllControl (TalismanListScrollPanel);
			SlotsDic = new Dictionary<int, DuobaoTalismanSlot> ();
			for(int i=0; i<tdebrisList.Count;i++) {
				// With no saved selection, the first matching debris is selected. With a saved
				// LastSelcetTypeId, only the matching typeId is selected, and the saved id is then
				// reset to 0. A saved id that never matches leaves the selection unchanged.
				if(ItemProperty.GetItemConfig(tdebrisList[i].typeId).subType == subType){
					DebrisProperty info =tdebrisList[i];
					SlotsDic.Add(info.typeId,DuobaoTalismanSlot.Create(TalismanListScrollPanel,info));
					if(!NotSelect && LastSelcetTypeId==0){
						Debug.Log("-----------------" + info.typeId);
						// Going through the SelectedDebris setter may call Refresh when the typeId
						// differs from an earlier selection.
						SelectedDebris=info;
						SlotsDic[info.typeId].EffectSpriteActive=true;;
						NotSelect=true;
					}
					if (LastSelcetTypeId!=0) {
						if (LastSelcetTypeId==info.typeId) {
							SelectedDebris=info;
							SlotsDic[info.typeId].EffectSpriteActive=true;;
							NotSelect=true;
							LastSelcetTypeId=0;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Lights only the chosen slot's effect sprite and turns off all the others, then sets
	/// SelectedDebris; a new typeId triggers Refresh through the setter.
	/// </summary>
	public void OnSlotSelect(DebrisProperty debrisInfo){
		int currentTypeId = debrisInfo.typeId;
		if (SlotsDic != null&&SlotsDic.ContainsKey(currentTypeId)) {
			foreach (DuobaoTalismanSlot slot in SlotsDic.Values) {
				if (slot.DebrisInfo.typeId != currentTypeId) {
					slot.EffectSpriteActive=false;
				}
			}
			SlotsDic[currentTypeId].EffectSpriteActive=true;
		}

		SelectedDebris = debrisInfo;
	}

	/// <summary>
	/// After a compose, the list is rebuilt only when the selected debris is gone or has no pieces
	/// left; the view is refreshed in every case.
	/// </summary>
	public void AfterCompose(int typeId){
		if (SelectedDebris ==null || SelectedDebris.count<=0) {
			InitTalismanList(SubType);
		}
		Refresh();
	}
	protected void DestroyAslot(int typeId){
		if (SlotsDic != null&&SlotsDic.ContainsKey(typeId)) {
			Destroy(SlotsDic[typeId].gameObject);
		}
	}
	/// <summary>
	/// With a pending level-up, the level-up display is created through ResourceManager with
	/// Refresh as its completion callback; otherwise Refresh runs at once.
	/// </summary>
	public void PlayerLevelUp () 
	{
		if (GameData.IsLevelUp)
		{
			CallBackVoid levelUpAft = new CallBackVoid(Refresh);
			ResourceManager.Instance.AccessStaticMethod("PlayerLevelUp","Create",MainPanel,levelUpAft);
		}
		else {
			Refresh();
			return;
		}
	}
	#region event handler

	/// <summary>
	/// Does nothing when SubType is already 6. Otherwise it replaces this view with DuobaoHorseView
	/// and keeps the current _inFightScene. The lightmap flag is cleared so this view's OnDestroy
	/// does not restore the main lightmaps.
	/// </summary>
	protected void ToDuoBaoHorse(dfControl control, dfMouseEventArgs mouseEvent){
		if (SubType == 6) {
			return;
		}else {
			ViewController.DestroyView();
			needSetBackLightMap = false;
			DuobaoHorseView.Create(_inFightScene,false);
		}
	}
	/// <summary>
	/// Same as ToDuoBaoHorse, but for SubType 7 and DuobaoBookView.
	/// </summary>
	protected void ToDuoBaoBook(dfControl control, dfMouseEventArgs mouseEvent){
		if (SubType == 7) {
			return;
		}else {
			ViewController.DestroyView();
			needSetBackLightMap = false;
			DuobaoBookView.Create(_inFightScene,false);
		}
	}



	
	//无新手引导时 3 是random part1 中的内容
	protected void OnModelClick (dfControl control = null, dfMouseEventArgs mouseEvent = null,int tag =3) {
		// The tag maps through CanUseIndexTag to an index in OpponentsDataList. The enemy info
		// panel is created once and reused, then shown for that opponent and the selected debris.
		int currentIndex = CanUseIndexTag[tag];
		if (EnemyInfoPanelObject == null) {
			EnemyInfoPanelObject = DuobaoEnemyInfoPanelBase.Create(EnemyInfoPanel,EnemyInfo,MainPanel);
		}
		EnemyInfoPanelObject.ChangeOpponent(selectedDebris.typeId,OpponentsDataList[currentIndex]);
		EnemyInfoPanel.IsVisible = true;
		Tutorial.GetInstance().ProcessTutorial(31,null,null,EnemyInfoPanelObject.EnemyInfoPanel.Find("qiangx1"));
	}
	/// <summary>
	/// Sets the rim shader value back to 3 on the clicked model. When the model has no Renderer on
	/// its root, a fixed child path is used instead. MouseDownHandle sets 0, so the pair gives
	/// press feedback.
	/// </summary>
	protected void MouseUpHandle(dfControl control, dfMouseEventArgs mouseEvent,int tag){
		int currentIndex = CanUseIndexTag[tag];
		if (CanUseGoList[currentIndex].GetComponent<Renderer>() != null) {
			CanUseGoList[currentIndex].GetComponent<Renderer>().material.SetFloat("_RimPower", 3f);
		}else {
			CanUseGoList[currentIndex].FindGo("npcship/pijingzhanji/pijingzhanji").GetComponent<Renderer>().material.SetFloat("_RimPower", 3f);
		}
	}
	protected void MouseDownHandle(dfControl control, dfMouseEventArgs mouseEvent,int tag){
		int currentIndex = CanUseIndexTag[tag];
		if (CanUseGoList[currentIndex].GetComponent<Renderer>() != null) {
			CanUseGoList[currentIndex].GetComponent<Renderer>().material.SetFloat("_RimPower", 0f);
		}else {
			CanUseGoList[currentIndex].FindGo("npcship/pijingzhanji/pijingzhanji").GetComponent<Renderer>().material.SetFloat("_RimPower", 0f);
		}
	}
	public static int currentSubType;
	public static bool _inFightScene = false; 
	
	public static int LastSelcetTypeId = 0;
	public static float LastScrollPositionX = 0;
	/// <summary>
	/// Clears the saved selection and scroll position, so the next opening starts fresh. If a fight
	/// scene led here, it loads MainCity; otherwise it destroys the view held in viewBase.
	/// </summary>
	protected void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
	{
		LastSelcetTypeId = 0;
		LastScrollPositionX=0;
		if (_inFightScene) {
			SceneManager.Instance.LoadScene("MainCity");
		}else {
			Destroy(viewBase.gameObject);
			viewBase = null;
			ViewController.DestroyView();
		}
	}

	public void OnCompose (dfControl control = null, dfMouseEventArgs mouseEvent= null) 
	{
		// At tutorial state 27, the compose button only reports state 28 with the same id as
		// GuideSpecialItem and sends no compose request.
		if(Tutorial.GetInstance().GetStateIndex()==27)//合成身份魔印的引导
		{
			Tutorial.GetInstance().SendStateComplete(28,3073004," ");
			return;
		}
		if (SelectedDebris.collected ==0 ) {
			CommonUtil.DisplayHint(StrDict.GetStr("no_enough_debris"));
			return;
		}

		// The compose reply arrives at RecvDebrisCompose, which stops this wait UI.
		WaitUIHandle.Start(20,"wait_server_tip_default");
		Dictionary<string,object> compose=new Dictionary<string, object>();
		compose.Add("object_type",17);
		compose.Add("type_id",SelectedDebris.typeId);
		Network.SendCommonMsg(eMsgEventID.eMsg_DuobaoDebrisCompose, compose);
	}

	protected void OnCheckInfo (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		if (SelectedDebris != null) {
			CommonUtil.InitItemInfoUIHandle(1,0,selectedDebris.typeId,false);
		}	
	}

	protected void OnProtect (dfControl control, dfMouseEventArgs mouseEvent) 
	{	
		ShowProtectPanel();
	}

	/// <summary>
	/// Opens the report panel only when RecvActivityData has filled at least one report.
	/// </summary>
	protected void OnReport (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		if (ReportDataList == null || ReportDataList.Count ==0) {
			CommonUtil.DisplayHint(StrDict.GetStr("no_find_report"));
		}else {
			DuobaoReportPanel.Create(MainPanel,ReportDataList);
		}
	}
	protected void OnProtectUseGold (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		SendAddProtectTimeMsg(1);
	}
	protected void OnProtectUseToken (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		SendAddProtectTimeMsg(2);
	}
	/// <summary>
	/// flag 1 pays with gold and flag 2 with the protection token, as set by the two button
	/// handlers. The reply arrives at RecvAddProtectTime.
	/// </summary>
	protected void SendAddProtectTimeMsg(int flag){
		WaitUIHandle.Start(20,"wait_server_tip_default");
		Dictionary<string,object> req=new Dictionary<string, object>();
		req.Add("flag",flag);
		Network.SendCommonMsg(eMsgEventID.eMsg_DuobaoAddProtectTime, req);
	}
	protected void OnProtectClose (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		AddProtectTime.IsVisible = false;
	}
	protected void OnRefresh (dfControl control, dfMouseEventArgs mouseEvent) 
	{
		Refresh();
	}

	#endregion
	/// <summary>
	/// Reloads the selected debris from GameData when its count is 0 or no longer matches. Writing
	/// the field directly skips the setter, which would call Refresh again. A debris with collected
	/// equal to 1 shows the compose state, hides all opponents and sends no request. Otherwise its
	/// slot is refreshed and the opponent list is requested for RecvEnemyList.
	/// </summary>
	public void Refresh () {
		if (SelectedDebris.count == 0 || SelectedDebris.count != GameData.itemDebrisList[SelectedDebris.typeId].count) {
			selectedDebris = GameData.itemDebrisList[SelectedDebris.typeId];
		}
		if (SelectedDebris.collected == 1) {
			ShowSelectedInfo();
			SetAllActiveFalse();
			SetAllVisibleFalse();
			return;
		}else {
			SlotsDic[SelectedDebris.typeId].Refresh();
		}
		WaitUIHandle.Start(20,"wait_server_tip_default");
		Dictionary<string,object> request=new Dictionary<string, object>();
		request.Add("event_id",(int)eMsgEventID.eMsg_DuobaoDebrisList);
		request.Add("debris_type_id",SelectedDebris.typeId);
		Network.SendCommonMsg(eMsgEventID.eMsg_DuobaoDebrisList, request);
	}

	/// <summary>
	/// Fills the selection panel with icon, quality-coloured name and a "count/composeCount" label,
	/// such as 3/5. A collected debris also lights the button effect and opens DuobaoBeComposed;
	/// otherwise any open DuobaoBeComposed is destroyed.
	/// </summary>
	protected void ShowSelectedInfo () {
		BtnEffect.IsVisible = false;
		if (SelectedDebris != null) {
			CommonUtil.SetIcon(SelectedPicSprite,5,SelectedDebris.typeId,false);
			SelectNameLabel.Text = CommonUtil.GetObjectName(5,SelectedDebris.typeId);
			int debrisQuality = CommonUtil.GetQuality(5,SelectedDebris.typeId);
			SelectNameLabel.SetQualityColor(debrisQuality);
			HaveCountLabel.Text = CommonUtil.Strcat("{0}/{1}",SelectedDebris.count,SelectedDebris.composeCount);
			
			if (SelectedDebris.collected == 1) {
				BtnEffect.IsVisible = true;
				DuobaoBeComposed.Create(RootPanel,SelectedDebris);
			}else {
				SelectBGPanel.IsVisible = false;
				if (DuobaoBeComposed.instance != null) {
					Destroy(DuobaoBeComposed.instance.gameObject);
					DuobaoBeComposed.instance = null;
				}
			}
			RefreshBtn.IsVisible = true;
			SelectPanel.IsVisible = true;
		}
	}
	/// <summary>
	/// Produces three distinct positions: two from RandomPart1, then one from RandomPart2.
	/// </summary>
	private void RandomGameObjectsIndex () {
		CanUseOpponentsIndex = new List<int>();
		RandomGo(RandomPart1,2,CanUseOpponentsIndex);
		RandomGo(RandomPart2,1,CanUseOpponentsIndex);
	}

	public bool IsGuide =false;
	/// <summary>
	/// Appends count values from RandomPart that are not yet in canUseOpponents, and returns
	/// without adding anything when count exceeds the list size. While IsGuide is set, the first of
	/// a two-value draw always takes RandomPart[2] and clears IsGuide, so the guide happens on one
	/// draw only. Duplicates are drawn again at random until a new value comes up.
	/// </summary>
	private void RandomGo (List<int> RandomPart,int count,List<int> canUseOpponents) {
		if (count > RandomPart.Count) {
			Debug.LogError("count is out limit");
			return ;
		}	
		for (int i = 0; i<count ; i++)
		{
			int index;
			if (i == 0 && count == 2 && IsGuide) {
				index = 2;
				IsGuide = false;
			}else {
				index = CommonUtil.IntRandom(0, RandomPart.Count);
			}

			int randomItem = RandomPart[index];

			while (canUseOpponents.Contains(randomItem))
			{
				index = CommonUtil.IntRandom(0, RandomPart.Count);
				randomItem = RandomPart[index];
			}
			canUseOpponents.Add(randomItem);
		}
	}

	/// <summary>
	/// Needs at least three entries in OpponentsDataList: entry i is shown at position
	/// CanUseOpponentsIndex[i]. All models and panels are hidden first, and both lookup maps are
	/// rebuilt.
	/// </summary>
	protected void RandomShowOppents() {
		RandomGameObjectsIndex();
		SetAllActiveFalse();
		SetAllVisibleFalse();
		CanUseIndexTag = new Dictionary<int,int>();
		CanUseGoList = new Dictionary<int, GameObject>();
		for (int i = 0; i<3 ; i++)
		{
			RandomShowAOppent(i,OpponentsDataList[i].Type);
		}
	}
	protected void SetAllVisibleFalse()
	{
		for (int i = 1;i<=5 ; i++) {
			infoPanelDic[i].IsVisible = false;
		}
	}
	protected void SetAllActiveFalse() {
		foreach (GameObject go in OpponentsRole.Values) {
			go.SetActive(false);
		}
		foreach (GameObject go in OpponentsNpc.Values) {
			go.SetActive(false);
		}

	}
	/// <summary>
	/// Type 4 opponents use the role objects and any other type uses the NPC objects. The model's
	/// tag in AllGoList is its position for an NPC and the position plus 5 for a role. For example,
	/// position 3 with type 4 gives tag 8.
	/// </summary>
	protected void RandomShowAOppent (int Numth,int type) {
		Dictionary<int ,GameObject> operatorGo = OpponentsNpc;
		if (type == 4) {
			operatorGo = OpponentsRole;
		}
		int index = CanUseOpponentsIndex[Numth];
		infoPanelDic[index].IsVisible = true;
		string lvAndName = CommonUtil.Strcat("Lv.{0} {1}",OpponentsDataList[Numth].Level,OpponentsDataList[Numth].Name);
		dfLabel lvNameLabel = infoPanelDic[index].Find("lvname") as dfLabel;
		lvNameLabel.Text = lvAndName;
		// Fixed text colour for the level and name label: 230, 214, 201, opaque.
		lvNameLabel.Color=new Color32(230,214,201,255);
		dfLabel rateLabel = infoPanelDic[index].Find("rateLabel") as dfLabel;
		rateLabel.Text = DuobaoEnemyInfoPanelBase.RateToStr(OpponentsDataList[Numth].rate);
		rateLabel.Color = DuobaoEnemyInfoPanelBase.RateToColor(OpponentsDataList[Numth].rate);		
		operatorGo[index].SetActive(true);
		int tagIndex = type != 4 ? index : index +5 ;
		CanUseGoList.Add(Numth,AllGoList[tagIndex]);
		CanUseIndexTag.Add(tagIndex,Numth);
	}
	
	protected List<DuobaoEnemyProperty> OpponentsDataList;


	/// <summary>
	/// A response_type of 0 means success. The enemies are keyed "1" to "n" and become
	/// OpponentsDataList entries in that order, with enemyIndex set to the 1-based key. The
	/// selection panel and three random opponents are then shown.
	/// </summary>
	protected void RecvEnemyList(Dictionary<string, object> msg)
	{
		Debug.Log("RecvEnemyList");

		WaitUIHandle.Stop(false);
		int response_type = int.Parse(msg["response_type"] as string);
		if (response_type == 0)
		{
			OpponentsDataList = new List<DuobaoEnemyProperty>();
			var enemy_list = msg["enemy_list"] as Dictionary<string ,object>;
			for (int i = 1 ; i <= enemy_list.Count ; i++) {
				DuobaoEnemyProperty duobaoInfo = new DuobaoEnemyProperty();

				var enemy = enemy_list[i.ToString()] as Dictionary<string ,object>;
				duobaoInfo.CortegeTypeId1 = enemy["cortege_1"].ToInt();
				duobaoInfo.CortegeTypeId2 = enemy["cortege_2"].ToInt();
				duobaoInfo.CortegeTypeId3 = enemy["cortege_3"].ToInt();
				duobaoInfo.FightCapacity = enemy["fight_capacity"].ToInt();
				duobaoInfo.Name = enemy["name"].ToString();
				duobaoInfo.Level = enemy["level"].ToInt();

				duobaoInfo.id = enemy["id"].ToLong();
				duobaoInfo.Type = enemy["enemy_type"].ToInt();

				duobaoInfo.rate = enemy["rate"].ToInt();
				duobaoInfo.enemyIndex = i;
				OpponentsDataList.Add(duobaoInfo);
			}

			ShowSelectedInfo();
			RandomShowOppents();
		}
		Tutorial.GetInstance().ProcessExtra(777, 0);
	}

	static Dictionary<string ,object> _fightResultMsg;
	/// <summary>
	/// Runs once when the rob fight ends: it clears the callback and marks _inFightScene, so
	/// closing the view later loads MainCity. It then shows the result with the message stored by
	/// RecvRobFinishedResult and releases it.
	/// </summary>
	static void FightEndCallBack(int result , int fightID , int totalDamage , string skillSeries ,  FightController controller)	// 战斗结束的回调，result战斗结果，0失败，1胜利
	{
		Debug.Log("FightEndCallBack");
		FightHandle.endCallback = null;
		_inFightScene = true;
		FightEndUIHandle.Create(_fightResultMsg);
		_fightResultMsg = null;
	}

	//播放阵法的回调函数
	static void ReplayEndCallBack(int result , int fightID , int totalDamage , string skillSeries ,  FightController controller)	// 战斗结束的回调，result战斗结果，0失败，1胜利
	{
		Debug.Log("FightEndCallBack");
		FightHandle.endCallback = null;
		_inFightScene = true;//播放改战报返回回夺宝界面
		// The static currentSubType picks the view to rebuild, since the instance that set it may
		// be destroyed by now.
		if (currentSubType == 6) {
			DuobaoHorseView.Create(true,false);
		}else {
			DuobaoBookView.Create(true,false);
		}
	}

	public Dictionary<string ,object> FightData;

	/// <summary>
	/// First reply of a rob. The outcome is computed on the client from the fight data. The fight
	/// id and win flag are then reported for LastEnemyIndex, and FightData is kept for
	/// RecvRobFinishedResult.
	/// </summary>
	public void RecvRobDebrisResult(Dictionary<string ,object> msg){
		int response_type = int.Parse(msg["response_type"] as string);
		if (response_type == 0) {
			FightData = msg["fight_data"] as Dictionary<string,object>;
			long fightId = FightData["fight_id"].ToLong();
			bool isWin=(FightHandle.CalculateFightResult(FightData,string.Empty)==FightResult.Win)?true:false;
			Dictionary<string ,object> req=new Dictionary<string, object>();
			req.Add("enemy_index",LastEnemyIndex);
			req.Add("fight_id",fightId);
			req.Add("is_win",isWin);
			Network.SendCommonMsg(eMsgEventID.eMsg_DuobaoRobFinished, req);
		}
	}
	/// <summary>
	/// One-shot handler that unregisters itself. On success it routes the replay's end to
	/// ReplayEndCallBack.
	/// </summary>
	public static void RecvReplayResult(Dictionary<string ,object> msg){
		MsgHandler.UnRegistRequestFun(eMsgRequestType.ReplayPVPFightRequest, RecvReplayResult);
		int response_type = int.Parse(msg["response_type"] as string);
		if (response_type == 0) {
			FightHandle.endCallback = ReplayEndCallBack;
		}
	}
	public int LastEnemyIndex;
	/// <summary>
	/// Second reply of a rob, which needs FightData from RecvRobDebrisResult. The message is tagged
	/// with FightType 9, or 5 when SubType is 6, plus object_type 17, then stored for
	/// FightEndCallBack. The fight then starts from FightData marked as attacking, and FightData is
	/// cleared.
	/// </summary>
	public void RecvRobFinishedResult(Dictionary<string ,object> msg){
		int response_type = int.Parse(msg["response_type"] as string);
		if (response_type == 0) {
			int viewType = 9;
			if (SubType == 6) {
				viewType = 5;
			}
			msg.Add("FightType",viewType.ToString());
			msg.Add("object_type",((int)17).ToString());
			_fightResultMsg = msg;
			FightHandle.endCallback = FightEndCallBack;

			FightData.Add("is_attacking",true.ToString());
			FightHandle.GetFightData(FightData);
			FightData = null;
		}
	}

	protected void RecvRobDebrisTenResult(Dictionary<string,object> msg)
	{
		Debug.Log("RecvRobDebrisTenResult Duobao");
		
		WaitUIHandle.Stop(false);
		int response_type = int.Parse(msg["response_type"] as string);
		if (response_type == 0)
		{
			List<DuobaoLianzhanProperty> LianzhanList = new List<DuobaoLianzhanProperty>();
			var result_list = msg["result_list"] as Dictionary<string ,object>;
			var prize_list = msg["prize_list"] as Dictionary<string ,object>;
			// Results are keyed "1" to "n"; every entry is tagged with the currently selected
			// debris type.
			for (int i = 1 ; i <= result_list.Count ; i++) {
				var result = result_list[i.ToString()] as Dictionary<string ,object>;
				DuobaoLianzhanProperty lianzhanInfo = new DuobaoLianzhanProperty();
				lianzhanInfo.Index = i;
				lianzhanInfo.IsGet = result["is_get"].ToBool();
				lianzhanInfo.Silver = result["silver"].ToInt();
				lianzhanInfo.Exp = result["exp"].ToInt();
				lianzhanInfo.DebrisTypeId = SelectedDebris.typeId;
				LianzhanList.Add(lianzhanInfo);
			}
			DuobaoLianZhanPanel.Create(MainPanel,LianzhanList,prize_list);
		}
		
		QuestUIHandle.PopComplete();
	}

	#region comments

	/// <summary>
	/// The compose reply first closes any open DuobaoBeComposed. The compose panel opens only on
	/// success with object_type 17.
	/// </summary>
	protected void RecvDebrisCompose(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(false);
		if (DuobaoBeComposed.instance != null) {
			DuobaoBeComposed.instance.Close();
		}
		int response_type = int.Parse(msg["response_type"] as string);
		int object_type = int.Parse(msg["object_type"] as string);
		int type_id = int.Parse(msg["type_id"] as string);
		if (response_type == 0 && object_type == 17) {
			DuobaoComposePanelBase.Create(MainPanel,type_id);
		}
	}
	/// <summary>
	/// Shows the red dot on the report button while any report is unread.
	/// </summary>
	public void HotDot(){
		if (ReportUnReadcount>0) {
			CommonUtil.HotDotTip(ReportBtn,new Vector2(95,0),1).SetVisible(true);
		}else {
			CommonUtil.HotDotTip(ReportBtn,new Vector2(95,0),1).SetVisible(false);
		}
	}

	/// <summary>
	/// Reports are keyed "1" to "n" in the fight_report map. The unread dot and the quest pop are
	/// updated even when response_type is not 0.
	/// </summary>
	private void RecvActivityData(Dictionary<string ,object> msg){
		Debug.Log("RecvActivityData Duobao");
		
		int response_type = int.Parse(msg["response_type"] as string);
		if (response_type == 0)
		{
			
			ReportUnReadcount = msg["unread_count"].ToInt();
			ProtectTimeData = msg["left_protect_time"].ToLong();

			var fightReport = msg["fight_report"] as Dictionary<string ,object>;
			ReportDataList = new List<DuobaoReportProperty>();

			for (int i = 1 ; i <= fightReport.Count ; i++) {
				DuobaoReportProperty reportInfo = new DuobaoReportProperty();
				var report = fightReport[i.ToString()] as Dictionary<string ,object>;
				reportInfo.DebrisTypeId = report["debris_type_id"].ToInt();
				reportInfo.IsWin = report["is_win"].ToBool();
				reportInfo.IsRob = report["is_rob"].ToBool();
				reportInfo.Level = report["level"].ToInt();
				reportInfo.Name = report["name"].ToString();
				reportInfo.ReplayId = report["replay_id"].ToLong();
				reportInfo.Time = report["time"].ToInt();
				reportInfo.ShowType = report["show_type"].ToInt();

				ReportDataList.Add(reportInfo);
			} 
			ShowRightBarInfo();
		}
		HotDot();
		QuestUIHandle.PopComplete();
	}

	/// <summary>
	/// On success, the purchase panel closes, a hint is shown and the countdown restarts from the
	/// new remaining protection time.
	/// </summary>
	private void RecvAddProtectTime(Dictionary<string ,object> msg){
		Debug.Log("RecvAddProtectTime ");
		WaitUIHandle.Stop(false);		
		int response_type = int.Parse(msg["response_type"] as string);
		if (response_type == 0)
		{
			AddProtectTime.IsVisible = false;
			CommonUtil.DisplayHint(StrDict.GetStr("protect_time_tip_5"));
			ProtectTimeData = msg["left_protect_time"].ToLong();
			ShowRightBarInfo();
		}
	}


	#endregion
}
