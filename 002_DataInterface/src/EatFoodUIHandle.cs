/*
 * Runs a timed eating mini-game screen driven by server replies. The static Create sends a data
 * request, and its reply makes a view and hands the reply to Init on a new instance; Start then
 * moves the reply handler to ReceiveFeedMsg, builds three seated character models and the info
 * panel. FeedRefresh greys or enables the start button from the server time of day, two daily
 * windows and the windows already used. A round counts taps against a countdown while timers
 * animate the other diners, then sends the tap count with the same event id. That reply shows the
 * result panel and refreshes; the static CallBack runs on destroy only after such a reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EatFoodUIHandle : MonoBehaviour {
	/// <summary>
	/// The "result_data" part of the latest reply; Init sets it before Start reads it, and
	/// ReceiveFeedMsg replaces it.
	/// </summary>
	private Dictionary<string, object> FeedData;
	/// <summary>
	/// Models keyed by seat number taken from the swapped feed_partners keys; later code indexes
	/// seats 1, 2 and 3 directly, and only seat 2 takes part in the pause and resume cycle.
	/// </summary>
	private Dictionary<int, HeroModel> partnerModels;
	/// <summary>
	/// Reused lookup table: first the info panel paths, then overwritten with round panel paths by
	/// InitBeginEat.
	/// </summary>
	private Dictionary<string, string> dfNameDic;
	private Dictionary<string, dfControl> dfControlDic;
	/// <summary>
	/// Controls of the current round panel, rebuilt each time InitBeginEat makes a new panel.
	/// </summary>
	private Dictionary<string, dfControl> dfControlDic2;
	/// <summary>
	/// A key "1" or "2" in this map marks that window as already used today.
	/// </summary>
	private Dictionary<string, object> feedList;
	/// <summary>
	/// Three effects, one per seat; index 1 is the centre one, toggled with seat 2's pause state.
	/// </summary>
	private List<GameObject> feedEffect;
	/// <summary>
	/// Dish objects hidden during a round, kept so CloseEatingFood and ZouRen can show them again;
	/// created only on a round's first tap.
	/// </summary>
	private List<GameObject> meatList;
	/// <summary>
	/// Round length in seconds, shown at the start of the countdown and compared against countTime.
	/// </summary>
	private int TotalTime = 10;
	private GameObject EatThemView;
	private GameObject EatBaoZiBasicPanel;
	private dfControl EndEattingPanel;
	private string PlayerName;
	private string GusetName1;
	private string GusetName2;
	/// <summary>
	/// Taps in the current round; 0 means no round has started, and its final value is sent as
	/// feed_count.
	/// </summary>
	private int FoodNumber;
	private int countTime;
	/// <summary>
	/// Window bounds are seconds since midnight, compared against server time modulo 86400.
	/// </summary>
	private long beginTime1;
	private long beginTime2;
	private long endTime1;
	private long endTime2;
	/// <summary>
	/// Seconds left until the next window opens, counted down once per second by WaitEat.
	/// </summary>
	private long wait_seconds;
	/// <summary>
	/// Set to 1 on every tap and lowered every 0.5 s; reaching -1 means about a second passed
	/// without a tap.
	/// </summary>
	private int eating_wait_second;
	private bool isEatingPause;
	/// <summary>
	/// Index of the next object to hide on each of the two other plates.
	/// </summary>
	private int otherFoodNumber;
	/// <summary>
	/// Set once a feed result arrives, so OnDestroy runs the callback only after a round was
	/// reported.
	/// </summary>
	private bool isEat;
	private GameObject eatFbx;
	/// <summary>
	/// Static so the callback given to Create survives until the instance made later is destroyed.
	/// </summary>
	private static CallBackVoid CallBack;


	/// <summary>
	/// The instance is only made later in ReceiveMsg, when the data reply comes back.
	/// </summary>
	public static void Create(CallBackVoid callback = null) {
		WaitUIHandle.Start (10, "wait_server_tip_default");
		SendMsg ();
		CallBack = callback;
	}

	// 发消息拿数据去初始化UI
	public static void SendMsg(){
		Dictionary<string, object> data;
		// A count of -1 separates this data request from the result effectSmoke sends with the
		// same event id and the real tap count.
		data = new Dictionary<string, object> {
			{"feed_count", -1}
		};
		// ReceiveMsg handles this reply type only until Start swaps in ReceiveFeedMsg.
		MsgHandler.RegistRequestFun (eMsgRequestType.eMRT_FEED_EAT, ReceiveMsg);
		Network.SendCommonMsg (eMsgEventID.eMsgBandGold, data);
	}

	public static void ReceiveMsg(Dictionary<string, object> Msg) {
		Print.P (Msg);
		Create (Msg);
	}

	public static void Create(Dictionary<string, object> Msg){
		GameObject EatThemPanel = ViewController.CreateView ("chibaozi/eat_them_view");
		// The component is attached by name with "Init" and Msg, so FeedData is meant to be set
		// before Start runs InitEatFood, which reads it.
		ResourceManager.Instance.LoadScript (EatThemPanel, "EatFoodUIHandle", "Init", Msg);
	}

	// 吃肉请求返回回执
	public void ReceiveFeedMsg(Dictionary<string, object> Msg) {
		// FeedData must be replaced first: afterEffect reads the new strength, and FeedRefresh
		// reads the new feed_list so the used window now shows as completed.
		FeedData = Msg ["result_data"] as Dictionary<string, object>;
		Print.P (Msg);
		WaitUIHandle.Stop (false);
		afterEffect ();
		isEat = true;
		FeedRefresh ();
		EventInformer.ForceRefresh ();
		GetChuanCai.GetNewChuanCai (Msg);
		GetChuanCai.ShowNewChuanCai ();
	}

	public void Init(Dictionary<string, object> Msg){
		FeedData = Msg ["result_data"] as Dictionary<string, object>;
	}

	//吃包子界面未进入吃包子阶段的时候

	private void Start () {
		isEat = false;
		partnerModels = new Dictionary<int, HeroModel>();
		// Unregistering ReceiveMsg stops later replies of this type from making another view; they
		// go to this instance instead.
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMRT_FEED_EAT, ReceiveMsg);
		MsgHandler.RegistRequestFun (eMsgRequestType.eMRT_FEED_EAT, ReceiveFeedMsg);
		WaitUIHandle.Stop (false);
		InitEatFood ();
	}

	public void CloseEatFood(dfControl control, dfMouseEventArgs mouseEvent){
		GameObject.Destroy (gameObject);
		ViewController.DestroyView ();
	}

	public void CloseEatingFood(dfControl control, dfMouseEventArgs mouseEvent){
		// Only a started round has a meatList and running tap timers to undo; with no taps only
		// the round panel is removed.
		if (FoodNumber > 0) {
			foreach(GameObject meat in meatList){
				meat.SetActive(true);
			}
			meatList.Clear();
			foreach (GameObject effect in feedEffect) {
				effect.SetActive(false);
			}
			// Seat 2 leaves the eating pose with the trigger matching its paused or active state,
			// as stopEffect does.
			if(isEatingPause){
				partnerModels [2].SetAnimatorTrigger (HashIDs.Instance.intoEat2Trigger);
			}else{
				partnerModels [2].SetAnimatorTrigger (HashIDs.Instance.intoEat1Trigger);
			}
			partnerModels [1].SetAnimatorTrigger (HashIDs.Instance.intoEat1Trigger);
			partnerModels [3].SetAnimatorTrigger (HashIDs.Instance.intoEat1Trigger);
			CancelInvoke ("EatingWaitSecond");
			CancelInvoke ("EatOther");
		}
		FoodNumber = 0;
		// The countdown is cancelled in both cases.
		CancelInvoke ("CountTime");
		GameObject.Destroy (EatBaoZiBasicPanel.gameObject);
		dfControlDic ["EatBaoZiInfoPanel"].SetVisible (true);
	}

	public void BeginEatFood(dfControl control, dfMouseEventArgs mouseEvent){
		// Time of day in seconds, e.g. a server time of 90061 gives 90061 % 86400 = 3661.
		long seconds = TimeUtil.GetServerTime () % 86400;
		// Window 1 is tested before window 2; a used window only shows a hint, and any time
		// outside both windows, including after endTime2, gives the not-yet hint.
		if (seconds >= beginTime1 && seconds <= endTime1 && feedList.ContainsKey ("1")) {
			CommonUtil.DisplayHint ("First Time Used");
		} else if (seconds >= beginTime1 && seconds <= endTime1 && !feedList.ContainsKey ("1")) {
			InitBeginEat ();
		} else if (seconds >= beginTime2 && seconds <= endTime2 && feedList.ContainsKey ("2")) {
			CommonUtil.DisplayHint ("Second Time Used");
		} else if (seconds >= beginTime2 && seconds <= endTime2 && !feedList.ContainsKey ("2")) {
			InitBeginEat ();
		} else {
			CommonUtil.DisplayHint ("eat baozi time not coming");
		}
	}

	private void OnDestroy(){
		// 吃包子后会调用回调函数这里可以设置ui上的元素变红
		if (isEat && CallBack != null) {
			CallBack();
		}
		CallBack = null;
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eMRT_FEED_EAT, ReceiveFeedMsg);
	}

	void InitEatFood(){
		Dictionary<string, object> feedPartners = FeedData ["feed_partners"] as Dictionary<string, object>;
		// Server entries "1" and "2" are swapped in place, so the server's first partner ends up
		// in seat 2, the centre seat whose name becomes PlayerName.
		object switchTwo = feedPartners ["1"];
		feedPartners ["1"] = feedPartners ["2"];
		feedPartners ["2"] = switchTwo;

		foreach(KeyValuePair<string, object> feedPartner in feedPartners){
			Dictionary<string, object> feedPartnerInfo = feedPartner.Value as Dictionary<string, object>;
			CortegeConfig CortegeConfigInfo = CortegeProperty.GetCortegeConfig (feedPartnerInfo ["cortege"].ToInt());
			// A resource of 1001 picks the InitMale setup and any other value InitFeMale; they
			// differ in how the held item is removed and where the utensils sit.
			if (CortegeConfigInfo.resource == 1001) {
				InitMale (int.Parse(feedPartner.Key), feedPartnerInfo ["cortege"].ToInt());
			} else {
				InitFeMale (int.Parse(feedPartner.Key), feedPartnerInfo ["cortege"].ToInt());
			}
		}

		feedEffect = new List<GameObject> ();
		// Effects sit at x = -1.1, 0 and 1.1, matching seats 1 to 3, and stay hidden until a round
		// starts.
		for (int i = 0; i < 3; i++) {
			GameObject feedEffectInfo = Instantiate (ResourceManager.Instance.LoadResource ("chibaozi/Scene_Eat")) as GameObject;
			feedEffectInfo.SetLocalPosition (new Vector3 (1.1f * (i - 1), 0f, -1.5f));
			gameObject.AddChild (feedEffectInfo);
			feedEffectInfo.SetActive (false);
			feedEffect.Add (feedEffectInfo);
		}

		// The background object holds the plates whose child objects are hidden as food is eaten.
		eatFbx = gameObject.transform.Find ("chibaoziBackGround").gameObject;
		EatThemView = Instantiate (ResourceManager.Instance.LoadResource ("UIPanel/EatThemPrefab/EatThemView")) as GameObject;
		gameObject.AddChild (EatThemView);
		dfNameDic = new Dictionary<string, string>() {
			{"StrenthValue", "EatBaoZiInfoPanel/HuoDeTiLiNumberLabel"},
			{"CloseBtn", "EatBaoZiInfoPanel/EBZInfoCloseBtn"},
			{"ChampionValue", "EatBaoZiInfoPanel/ZuiGaoHitsLabel"},
			{"ChampionName", "EatBaoZiInfoPanel/ZuiGaoNameLabel"},
			{"YouAreFirst", "EatBaoZiInfoPanel/YouAreFirst"},
			{"eat_so_much", "EatBaoZiInfoPanel/eat_so_much"},
			{"eated_left", "EatBaoZiInfoPanel/eated_left"},
			{"eated_right", "EatBaoZiInfoPanel/eated_right"},
			{"WanFan", "EatBaoZiInfoPanel/WanFanShiJianTimeInfo"},
			{"WuFan", "EatBaoZiInfoPanel/WuFanShiJianTimeInfo"},
			{"FeedBtn", "EatBaoZiInfoPanel/EBZKaiChiBtn"},
			{"PlayerName", "EatBaoZiInfoPanel/name_two"},
			{"GuestName1", "EatBaoZiInfoPanel/name_three"},
			{"GuestName2", "EatBaoZiInfoPanel/name_one"},
			{"Completed", "EatBaoZiInfoPanel/YiWanChengPic"},
			{"EatBaoZiInfoPanel", "EatBaoZiInfoPanel"}
		};

		dfControlDic = new Dictionary<string, dfControl> ();
		foreach(KeyValuePair<string, string> dfName in dfNameDic){
			// Each path must exist under the view, as the result of Find is used without a check.
			dfControl dfInfo = EatThemView.transform.Find (dfName.Value).gameObject.GetComponent<dfControl> ();
			dfControlDic.Add (dfName.Key, dfInfo);
		}
		dfControlDic ["CloseBtn"].Click += CloseEatFood;
		dfControlDic ["FeedBtn"].Click += BeginEatFood;
		// The button starts grey; FeedRefresh then sets its real state from the time windows.
		dfControlDic ["FeedBtn"].IsGray = true;
		dfControlDic["Completed"].SetVisible(false);
		// Seat 1 names label name_three, seat 2 name_two, seat 3 name_one, matching the models'
		// left, centre and right positions.
		Dictionary<string, object> feedPartnersOne = feedPartners ["1"] as Dictionary<string, object>;
		GusetName1 = feedPartnersOne["name"].ToString();
		(dfControlDic["GuestName1"] as dfLabel).Text = GusetName1;

		Dictionary<string, object> feedPartnersTwo = feedPartners ["2"] as Dictionary<string, object>;
		PlayerName = feedPartnersTwo["name"].ToString();
		(dfControlDic["PlayerName"] as dfLabel).Text = PlayerName;

		Dictionary<string, object> feedPartnersThree = feedPartners ["3"] as Dictionary<string, object>;
		GusetName2 = feedPartnersThree["name"].ToString();
		(dfControlDic["GuestName2"] as dfLabel).Text = GusetName2;

		Dictionary<string, object> feedTime = FeedData ["feed_time"] as Dictionary<string, object>;
		Dictionary<string, object> feedTimeInfo1 = feedTime ["1"] as Dictionary<string, object>;
		Dictionary<string, object> feedTimeInfo2 = feedTime ["2"] as Dictionary<string, object>;
		// The WuFan label shows window 1 and WanFan window 2, each as begin-end formatted from
		// seconds of day.
		beginTime1 = feedTimeInfo1 ["begin_seconds"].ToLong ();
		endTime1 = feedTimeInfo1 ["end_seconds"].ToLong ();
		beginTime2 = feedTimeInfo2 ["begin_seconds"].ToLong ();
		endTime2 = feedTimeInfo2 ["end_seconds"].ToLong ();
		(dfControlDic["WuFan"] as dfLabel).Text = string.Format ("{0}-{1}", TimeUtil.CovertSecondsToTime (beginTime1), TimeUtil.CovertSecondsToTime (endTime1));
		(dfControlDic["WanFan"] as dfLabel).Text = string.Format ("{0}-{1}", TimeUtil.CovertSecondsToTime (beginTime2), TimeUtil.CovertSecondsToTime (endTime2));
		FeedRefresh ();
	}

	/// <summary>
	/// Sets strength, button and completed marker, and champion labels from FeedData; runs once at
	/// start and again after each result.
	/// </summary>
	void FeedRefresh(){
		(dfControlDic["StrenthValue"] as dfLabel).Text = FeedData ["strength"].ToString ();
		long currentServerTime = TimeUtil.GetServerTime ();
		long seconds = currentServerTime % 86400;
		Dictionary<string, object> feedData = FeedData ["feed_data"] as Dictionary<string, object>;
		feedList = feedData ["feed_list"] as Dictionary<string, object>;
		// Seven cases in time order: before window 1 or between windows the button is grey and
		// WaitEat counts down to the next begin, e.g. seconds 41000 and beginTime1 41400 give
		// wait_seconds 400; inside a window it is enabled unless used; after endTime2 it stays
		// grey. BeginEatFood repeats the window checks on click.
		if (seconds < beginTime1) {
			dfControlDic ["FeedBtn"].IsGray = true;
			dfControlDic ["Completed"].SetVisible (false);
			wait_seconds = beginTime1 - seconds;
			InvokeRepeating ("WaitEat", 1.0f, 1.0f);
		} else if (seconds >= beginTime1 && seconds <= endTime1 && feedList.ContainsKey ("1")) {
			dfControlDic ["FeedBtn"].IsGray = true;
			dfControlDic ["Completed"].SetVisible (true);
		} else if (seconds >= beginTime1 && seconds <= endTime1 && !feedList.ContainsKey ("1")) {
			dfControlDic ["FeedBtn"].IsGray = false;
			dfControlDic ["Completed"].SetVisible (false);
		} else if (seconds > endTime1 && seconds < beginTime2) {
			dfControlDic ["FeedBtn"].IsGray = true;
			dfControlDic ["Completed"].SetVisible (false);
			wait_seconds = beginTime2 - seconds;
			InvokeRepeating ("WaitEat", 1.0f, 1.0f);
		} else if (seconds >= beginTime2 && seconds <= endTime2 && feedList.ContainsKey ("2")) {
			dfControlDic ["FeedBtn"].IsGray = true;
			dfControlDic ["Completed"].SetVisible (true);
		} else if (seconds >= beginTime2 && seconds <= endTime2 && !feedList.ContainsKey ("2")) {
			dfControlDic ["FeedBtn"].IsGray = false;
			dfControlDic ["Completed"].SetVisible (false);
		} else if (seconds > endTime2) {
			dfControlDic ["FeedBtn"].IsGray = true;
			dfControlDic ["Completed"].SetVisible (false);
		}
		// With a champion entry its count and name are shown; without one the "you are first"
		// marker shows instead.
		if (FeedData.ContainsKey ("feed_champion")) {
			Dictionary<string, object> feedChampion = FeedData ["feed_champion"] as Dictionary<string, object>;
			(dfControlDic ["ChampionValue"] as dfLabel).Text = feedChampion ["count"].ToString ();
			(dfControlDic ["ChampionName"] as dfLabel).Text = feedChampion ["name"].ToString ();
			dfControlDic ["eat_so_much"].SetVisible (true);
			dfControlDic ["eated_left"].SetVisible (true);
			dfControlDic ["eated_right"].SetVisible (true);
			dfControlDic ["ChampionName"].SetVisible (true);
			dfControlDic ["ChampionValue"].SetVisible (true);
			dfControlDic ["YouAreFirst"].SetVisible (false);
		} else {
			(dfControlDic ["ChampionName"] as dfLabel).Text = "0";
			dfControlDic ["eat_so_much"].SetVisible (false);
			dfControlDic ["eated_left"].SetVisible (false);
			dfControlDic ["eated_right"].SetVisible (false);
			dfControlDic ["ChampionName"].SetVisible (false);
			dfControlDic ["ChampionValue"].SetVisible (false);
			dfControlDic ["YouAreFirst"].SetVisible (true);
		}
	}

	void WaitEat(){
		// Runs each second; the button is enabled one tick after the count reaches 0, e.g. 2 gives
		// 1, then 0, then enabling on the third tick. feedList is not checked here.
		if (wait_seconds < 1) {
			dfControlDic ["FeedBtn"].IsGray = false;
			dfControlDic ["Completed"].SetVisible (false);
			CancelInvoke ("WaitEat");
		} else {
			wait_seconds --;
		}
	}

	/// <summary>
	/// Delays each model's start trigger; seats 1, 2 and 3 use 0.4, 0 and 0.7 s, so the diners do
	/// not move in step.
	/// </summary>
	IEnumerator InitAnimator(HeroModel heroModelInfo, float delay){
		yield return new WaitForSeconds (delay);
		heroModelInfo.SetAnimatorTrigger (HashIDs.Instance.intoEat2Trigger);
	}

	/// <summary>
	/// Places the model at x = 1.1 * (seat - 2), so seat 1 is at -1.1, seat 2 at 0 and seat 3 at
	/// 1.1, turned 175 degrees to face the camera side.
	/// </summary>
	void InitMale(int type, int typeID){
		HeroModel heroModelInfo = HeroModel.CreateByTypeID (typeID);
		gameObject.AddChild (heroModelInfo.gameObject);
		heroModelInfo.SetLocalPosition (new Vector3 (1.1f * (type - 2), 0f, - 0.4f));
		heroModelInfo.SetLocalScale (new Vector3 (1f, 1f, 1f));
		heroModelInfo.SetLocalRotation (new Vector3 (0f, 175f, 0f));
		if (type == 1) {
			StartCoroutine(InitAnimator (heroModelInfo, 0.4f));
		} else if (type == 2) {
			StartCoroutine(InitAnimator (heroModelInfo, 0.0f));
		} else {
			StartCoroutine(InitAnimator (heroModelInfo, 0.7f));
		}

		// Here the held item under Model is destroyed and the two utensil prefabs are parented to
		// the left and right hand bones with fixed offsets.
		Destroy (heroModelInfo.gameObject.transform.Find ("Model/wuqi").gameObject);
		GameObject chaZi = Instantiate (ResourceManager.Instance.LoadResource ("chibaozi/chazi_one")) as GameObject;
		GameObject shaoZi = Instantiate (ResourceManager.Instance.LoadResource ("chibaozi/shaozi_one")) as GameObject;
		heroModelInfo.gameObject.transform.Find ("Model/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand").gameObject.AddChild (chaZi);
		heroModelInfo.gameObject.transform.Find ("Model/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand").gameObject.AddChild (shaoZi);
		chaZi.SetLocalPosition (new Vector3 (-0.08f, 0.01f, -0.11f));
		chaZi.SetLocalRotation (new Vector3 (270f, 0f, 0f));

		shaoZi.transform.localPosition = new Vector3(-0.08481289f, 0.01014752f, 0.1236061f);
		shaoZi.SetLocalRotation (new Vector3(270f, 170f, 0f));
		partnerModels.Add (type, heroModelInfo);
	}

	/// <summary>
	/// Same placement and timing as InitMale, but the held item under the right hand bone is hidden
	/// rather than destroyed, and the utensil offsets differ.
	/// </summary>
	void InitFeMale(int type, int typeID){
		HeroModel heroModelInfo = HeroModel.CreateByTypeID (typeID);
		gameObject.AddChild (heroModelInfo.gameObject);
		heroModelInfo.SetLocalPosition (new Vector3 (1.1f * (type - 2), 0f, - 0.4f));
		heroModelInfo.SetLocalScale (new Vector3 (1f, 1f, 1f));
		heroModelInfo.SetLocalRotation (new Vector3 (0f, 175f, 0f));
		if (type == 1) {
			StartCoroutine(InitAnimator (heroModelInfo, 0.4f));
		} else if (type == 2) {
			StartCoroutine(InitAnimator (heroModelInfo, 0.0f));
		} else {
			StartCoroutine(InitAnimator (heroModelInfo, 0.7f));
		}

		heroModelInfo.gameObject.transform.Find ("Model/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/wuqi").gameObject.SetActive (false);
		GameObject chaZi = Instantiate (ResourceManager.Instance.LoadResource ("chibaozi/chazi_one")) as GameObject;
		GameObject shaoZi = Instantiate (ResourceManager.Instance.LoadResource ("chibaozi/shaozi_one")) as GameObject;
		heroModelInfo.gameObject.transform.Find ("Model/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 L Clavicle/Bip01 L UpperArm/Bip01 L Forearm/Bip01 L Hand").gameObject.AddChild (chaZi);
		heroModelInfo.gameObject.transform.Find ("Model/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand").gameObject.AddChild (shaoZi);

		chaZi.transform.localPosition = new Vector3(-0.06732967f, 0.004337124f, -0.1222751f);
		chaZi.SetLocalRotation (new Vector3(270f, 0f, 0f));

		shaoZi.transform.localPosition = new Vector3(-0.1002314f, 0.003533853f, 0.1258526f);;
		shaoZi.SetLocalRotation (new Vector3(270f, 170f, 0f));
		partnerModels.Add (type, heroModelInfo);
	}

	//吃包子按钮
	void InitBeginEat(){
		// Each round gets a fresh panel, so handlers added below are bound to new controls and do
		// not pile up across rounds.
		dfControlDic ["EatBaoZiInfoPanel"].SetVisible (false);
		EatBaoZiBasicPanel = Instantiate (ResourceManager.Instance.LoadResource ("UIPanel/EatThemPrefab/EatBaoZiBasicPanel")) as GameObject;
		EatThemView.AddChild (EatBaoZiBasicPanel);
		dfNameDic = new Dictionary<string, string>() {
			{"EatButton", "EatBaoZiButton"},
			{"EatNumber", "EatBaoZiNumber"},
			{"EatCloseBtn", "EatBaoZiCloseBtn"},
			{"EatResult", "EatBaoZiResultLabel"},
			{"EatTime", "EatBaoZiDaoJiShiNumber"},
			{"PlayerName", "name_two"},
			{"GuestName1", "name_three"},
			{"GuestName2", "name_one"}
		};
		dfControlDic2 = new Dictionary<string, dfControl>();
		foreach(KeyValuePair<string, string> dfName in dfNameDic){
			dfControl dfInfo = EatBaoZiBasicPanel.transform.Find (dfName.Value).gameObject.GetComponent<dfControl> ();
			dfControlDic2.Add (dfName.Key, dfInfo);
		}
		(dfControlDic2["GuestName1"] as dfLabel).Text = GusetName1;
		(dfControlDic2["PlayerName"] as dfLabel).Text = PlayerName;
		(dfControlDic2["GuestName2"] as dfLabel).Text = GusetName2;
		(dfControlDic2["EatNumber"] as dfLabel).Text = "0";
		(dfControlDic2["EatTime"] as dfLabel).Text = TotalTime.ToString();

		dfControlDic2["EatCloseBtn"].Click += CloseEatingFood;
		// Taps are counted on mouse down rather than click.
		dfControlDic2 ["EatButton"].MouseDown += InitEeatTing;
		dfControlDic2 ["EatCloseBtn"].SetEnable (true);
		dfControlDic2 ["EatButton"].SetVisible (true);
		dfControlDic2 ["EatButton"].SetEnable (true);
		// Resetting the counters makes the next tap the round's first, which starts the timers.
		FoodNumber = 0;
		otherFoodNumber = 0;
		isEatingPause = false;
	}

	//吃完包子界面
	void afterEffect(){
		// Result panel placed at the view origin and brought to the front, showing the strength
		// value from the new reply.
		EndEattingPanel = (Instantiate (ResourceManager.Instance.LoadResource ("UIPanel/EatThemPrefab/EndEattingPanel")) as GameObject).gameObject.GetComponent<dfControl> ();
		EatThemView.AddChild (EndEattingPanel.gameObject);
		EndEattingPanel.SetRelativePosition (new Vector3 (0, 0, 0));
		EndEattingPanel.BringToFront ();
		int TiliNumber = FeedData ["strength"].ToInt ();
		(EndEattingPanel.Find ("TiliValue") as dfLabel).Text = TiliNumber.ToString ();
		EndEattingPanel.Find ("ZourenBtn").Click += ZouRen;
	}

	//完成包子界面
	void ZouRen(dfControl control, dfMouseEventArgs mouseEvent){
		GameObject.Destroy(EndEattingPanel.gameObject);
		// meatList exists only if a round started, hence the guard before showing the dish objects
		// again.
		if (FoodNumber > 0) {
			foreach(GameObject meat in meatList){
				meat.SetActive(true);
			}
			meatList.Clear();
		}
		GameObject.Destroy (EatBaoZiBasicPanel.gameObject);
		dfControlDic ["EatBaoZiInfoPanel"].SetVisible (true);
	}

	//结束吃饭前将所有生育请求对应关闭及弹出成功界面
	void stopEffect(){
		// Ends the tap-driven timers; the close button is disabled so the round can't be closed
		// while the result is pending.
		CancelInvoke ("EatingWaitSecond");
		CancelInvoke ("EatOther");
		dfControlDic2 ["EatCloseBtn"].SetEnable (false);
		foreach (GameObject effect in feedEffect) {
			effect.SetActive (false);
		}
		for (int i = 0; i < 3; i++) {
			// Three buff effects spaced 1.0 apart at x = -1, 0 and 1, left active.
			GameObject feedEffectInfo1 = Instantiate (ResourceManager.Instance.LoadResource ("chibaozi/Scene_Buff")) as GameObject;
			feedEffectInfo1.SetLocalPosition (new Vector3 (1.0f * (i - 1), 0f, 0f));
			gameObject.AddChild (feedEffectInfo1);
		}
		// Models return from the eating pose, with seat 2 using the trigger for its current pause
		// state.
		if (isEatingPause) {
			partnerModels [2].SetAnimatorTrigger (HashIDs.Instance.intoEat2Trigger);
		} else {
			partnerModels [2].SetAnimatorTrigger (HashIDs.Instance.intoEat1Trigger);
		}
		partnerModels [1].SetAnimatorTrigger (HashIDs.Instance.intoEat1Trigger);
		partnerModels [3].SetAnimatorTrigger (HashIDs.Instance.intoEat1Trigger);
		StartCoroutine (effectSmoke ());
	}

	IEnumerator effectSmoke(){
		// After 2 s, smoke appears at x = -0.9, 0.1 and 1.1, then the tap count is sent and a 20 s
		// wait indicator shown; the reply arrives in ReceiveFeedMsg.
		yield return new WaitForSeconds (2);
		for (int i = 0; i < 3; i++) {
			GameObject feedEffectInfo1 = Instantiate (ResourceManager.Instance.LoadResource ("chibaozi/smoke_1")) as GameObject;
			feedEffectInfo1.SetLocalPosition (new Vector3 (1.0f * (i - 1) + 0.1f, 0f, 0f));
			gameObject.AddChild (feedEffectInfo1);
		}
		Dictionary<string, object> Msg;
		Msg = new Dictionary<string, object> {
			{"feed_count", FoodNumber}
		};
		Network.SendCommonMsg (eMsgEventID.eMsgBandGold, Msg);
		WaitUIHandle.Start (20, "wait_server_tip_default");
	}

	//吃包子过程
	void InitEeatTing(dfControl control, dfMouseEventArgs mouseEvent){
		// The first tap starts the round: every model eats, all effects show, the countdown ticks
		// each second, the idle check every 0.5 s and the other diners every 0.25 s.
		if (FoodNumber == 0) {
			foreach (KeyValuePair<int, HeroModel> partnerModel in partnerModels) {
				HeroModel heroModel = partnerModel.Value;
				heroModel.SetAnimatorTrigger (HashIDs.Instance.intoEat3Trigger);
			}
			foreach (GameObject effect in feedEffect) {
				effect.SetActive (true);
			}
			countTime = 0;
			meatList = new List<GameObject> ();
			InvokeRepeating ("CountTime", 1.0f, 1.0f);
			dfControlDic2 ["EatTime"].SetVisible (true);
			InvokeRepeating ("EatingWaitSecond", 0.5f, 0.50f);
			InvokeRepeating ("EatOther", 0.5f, 0.25f);
		}
		// Each tap resets the idle counter; if seat 2 had paused, it resumes, its effect returns
		// and the idle check is restarted, since it cancels itself on pausing.
		eating_wait_second = 1;
		if (isEatingPause) {
			partnerModels [2].SetAnimatorTrigger (HashIDs.Instance.intoEat5Trigger);
			feedEffect [1].SetActive (true);
			isEatingPause = false;
			InvokeRepeating ("EatingWaitSecond", 0.5f, 0.50f);
		}
		FoodNumber ++;
		(dfControlDic2["EatNumber"] as dfLabel).Text = FoodNumber.ToString();
		// Taps 1-41 hide baozi_1..41 on Panzi_three, taps 42-118 hide meat_1..77 on Panzi_one,
		// taps 119-195 meat_1..77 on Panzi_two; e.g. tap 50 hides Panzi_one/meat_9. Beyond 195
		// only a hint shows, though the count still rises.
		if (FoodNumber <= 41) {
			GameObject meatInfo = eatFbx.transform.Find (string.Format("Panzi_three/baozi_{0}", FoodNumber)).gameObject;
			meatInfo.SetActive (false);
			meatList.Add (meatInfo);
		} else if (FoodNumber <= 118) {
			GameObject meatInfo = eatFbx.transform.Find (string.Format("Panzi_one/meat_{0}", FoodNumber - 41)).gameObject;
			meatInfo.SetActive (false);
			meatList.Add (meatInfo);
		} else if (FoodNumber <= 195) {
			GameObject meatInfo = eatFbx.transform.Find (string.Format("Panzi_two/meat_{0}", FoodNumber - 118)).gameObject;
			meatInfo.SetActive (false);
			meatList.Add (meatInfo);
		} else {
			CommonUtil.DisplayHint("Nothing");
		}
	}

	void CountTime(){
		// The label shows 9, 8, ..., 0; first tick comes one second after the first tap, so the
		// round ends about TotalTime seconds later.
		countTime += 1;
		(dfControlDic2["EatTime"] as dfLabel).Text = (TotalTime - countTime).ToString ();
		if(countTime >= TotalTime){
			CancelInvoke ("CountTime");
			dfControlDic2 ["EatButton"].SetVisible (false);
			dfControlDic2 ["EatButton"].SetEnable (false);
			stopEffect ();
		}
	}

	void EatingWaitSecond(){
		eating_wait_second--;
		// Starting from 1, two ticks without a tap reach -1, e.g. tap at 0 s, ticks at 0.5 s and
		// 1.0 s, and seat 2 pauses; a tap in between resets the counter to 1.
		if (eating_wait_second == -1) {
			partnerModels [2].SetAnimatorTrigger (HashIDs.Instance.intoEat4Trigger);
			feedEffect [1].SetActive (false);
			isEatingPause = true;
			CancelInvoke ("EatingWaitSecond");
		}
	}

	void EatOther(){
		// Each tick hides the next object on both other plates, about four per second each, and
		// records them so they are shown again later.
		otherFoodNumber++;
		GameObject meatInfo1 = eatFbx.transform.Find (string.Format("Panzi_2/baozi_{0}", otherFoodNumber)).gameObject;
		meatInfo1.SetActive (false);
		meatList.Add (meatInfo1);

		GameObject meatInfo2 = eatFbx.transform.Find (string.Format("Panzi_3/baozi_{0}", otherFoodNumber)).gameObject;
		meatInfo2.SetActive (false);
		meatList.Add (meatInfo2);
	}
}
