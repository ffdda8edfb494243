/*
 * Holds the client's game state in static fields and fills it from server messages, each a nested
 * Dictionary<string, object>. Start registers the Recv handlers with MsgHandler and OnDestroy
 * removes the same set after wiping the data with ClearData. Items are kept in four synced views
 * (itemList, itemListOrder, itemListType, EquipItemList) and corteges in four more (cortegeList,
 * cortegeListOrder, EquipCortegeList, CheerCortegeList), so any add, remove or slot change must
 * touch each relevant view. Many server lists arrive as dictionaries keyed "1".."n" and are read
 * by counting up to Count. Several reads depend on earlier messages: VIP lookups need
 * RecvServerConfig, tollgates need RecvMapList, and PlayerLevel needs RecvCortegeList to have set
 * roleCortege.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;


public class GameData : MonoBehaviour
{
	/// <summary>
	/// Reads straight from roleCortege, which stays null until RecvCortegeList sees a cortege whose
	/// EquipOrder is 1 and is nulled again by ClearData; reading it before then throws
	/// NullReferenceException.
	/// </summary>
	public static int PlayerLevel
	{
		get {
			return roleCortege.Level;
		}
	}
	
	/// <summary>
	/// The cast to float happens before dividing, so CurExp 30 and NextExp 120 give 0.25 instead of
	/// the integer result 0.
	/// </summary>
	public static float ExpRation
	{
		get {
			return (float)roleCortege.CurExp / roleCortege.NextExp;
		}
	}
	
	/// <summary>
	/// Keyed by the int form of each config_list key in RecvServerConfig. Each value is a
	/// Dictionary&lt;string, object&gt;, and the HuoDongLimit entry is never stored here because it
	/// is routed to RecvHuoDongConfig.
	/// </summary>
	private static Dictionary<int,object> _serviceData = new Dictionary<int, object>();
	public static Dictionary<int,object> ServiceData
	{
		get
		{
			return _serviceData;
		}
		set
		{
			_serviceData = value;
		}
	}

	/// <summary>
	/// Filled by RecvHuoDongConfig with one entry per activity type; entries are overwritten on
	/// each config message but never removed, and ClearData does not empty this.
	/// </summary>
	public static Dictionary<HuoDongType, HuoDongLimitData> HuoDongConfig = new Dictionary<HuoDongType, HuoDongLimitData>();
	/// <summary>
	/// Multiplier per activity type taken from common_fanbei_data; like HuoDongConfig it survives
	/// ClearData.
	/// </summary>
	public static Dictionary<HuoDongType, double> CommonFanBeiTimes = new Dictionary<HuoDongType, double>();
	
	/// <summary>
	/// Maps the area_code sent at login to the second argument of TimeUtil.SetTimeValue. Filled
	/// once by InitTimeData, and OnRoleEnterGame indexes it directly, so an area code not listed
	/// here throws KeyNotFoundException on entering the game.
	/// </summary>
	public static Dictionary<int,int> TimeZoneDelta = new Dictionary<int, int>();
	/// <summary>
	/// Replaced with a fresh object by ClearData, filled by InitRoleProperty and then updated field
	/// by field through UpdatePlayerInfo and SetRoleProperty.
	/// </summary>
	public static RoleProperty roleProperty = new RoleProperty();
	/// <summary>
	/// The cortege whose EquipOrder is 1, set by RecvCortegeList; PlayerLevel and ExpRation read
	/// through it.
	/// </summary>
	public static CortegeProperty roleCortege = null;
	public static MapData mapData = new MapData();
	/// <summary>
	/// Role id as a string mapped to a relation type value; SetRelationList replaces the whole
	/// dictionary, and IsFriend and IsBlack look ids up in it.
	/// </summary>
	public static Dictionary<string,object> relationList = new Dictionary<string, object>();
	/// <summary>
	/// Same CortegeProperty objects are held by id here and, in display order, in cortegeListOrder;
	/// RecvCortegeList adds to both and RecvRemoveObject removes from both.
	/// </summary>
	public static Dictionary<long, CortegeProperty> cortegeList = new Dictionary<long, CortegeProperty>();
	public static List<CortegeProperty> cortegeListOrder = new List<CortegeProperty>();
	/// <summary>
	/// Both debris dictionaries are keyed by type id and hold only positive counts, except
	/// zero-count placeholders added by InsertSpecialItemDebris.
	/// </summary>
	public static Dictionary<int, DebrisProperty> cortegeDebrisList = new Dictionary<int, DebrisProperty>();
	public static Dictionary<int, DebrisProperty> itemDebrisList = new Dictionary<int, DebrisProperty>();
	/// <summary>
	/// itemList is the master store by item id; itemListOrder and itemListType hold the same
	/// objects sorted and grouped by type id.
	/// </summary>
	public static Dictionary<long, ItemProperty> itemList = new Dictionary<long, ItemProperty>();
	/// <summary>
	/// Item sub type from the item config mapped to ids of items received after entering the game;
	/// persisted per role by SaveItemNew and reloaded by ReadItemNew.
	/// </summary>
	public static Dictionary<int, List<long>> itemListNew = new Dictionary<int, List<long>> ();
	public static List<ItemProperty> itemListOrder = new List<ItemProperty>();
	public static Dictionary<int, Dictionary<long, ItemProperty>> itemListType = new Dictionary<int, Dictionary<long, ItemProperty>>();
	/// <summary>
	/// skillList is keyed by skill type_id; skillListNew holds type ids whose LearnState became 1
	/// in the latest RecvSkillList.
	/// </summary>
	public static Dictionary<int, SkillProperty> skillList = new Dictionary<int, SkillProperty>();
	public static List<int> skillListNew = new List<int>();
	/// <summary>
	/// Of these chat lists ClearData empties familyChatList, tianXiaList, xiTongList and siLiaoDic;
	/// this class does not fill or clear the others.
	/// </summary>
	public static List<chatData> _tianxiaList = new List<chatData>();
	public static List<chatData> _systemList = new List<chatData>();
	public static List<chatData> _siliaoList = new List<chatData>();
	public static List<chatData> tianXiaList = new List<chatData>();
	public static List<chatData> GmList = new List<chatData>();
	public static List<chatData> xiTongList = new List<chatData>();
	public static List<chatData> familyChatList = new List<chatData>();
	public static Dictionary<long, List<chatData>> siLiaoDic = new Dictionary<long, List<chatData>>();
    /// <summary>
    /// Becomes true on the first OnRoleEnterGame. Until then the Update*Info handlers return early,
    /// new items are not tracked in itemListNew, and the next OnRoleEnterGame repeats the config
    /// loading and scene load.
    /// </summary>
    public static bool HasInsideGame = false;
	/// <summary>
	/// Id of the cortege with EquipOrder 1; UpdateCortegeInfo compares against it to spot the main
	/// cortege leveling up.
	/// </summary>
	public static long RoleCortegeId = 0;
	/// <summary>
	/// Set to true by UpdateCortegeInfo when the main cortege's level attribute changes; this class
	/// never sets it back.
	/// </summary>
	public static bool IsLevelUp = false;
	/// <summary>
	/// Static, so it survives destroying and recreating the component; ClearData leaves it set,
	/// which keeps InitTimeData from running twice and hitting duplicate keys.
	/// </summary>
	public static bool IsInit = false;
	public static float CZLJ_ChargeMoney = 0;//充值累计
	public static Dictionary<string, object> CZLJ_ChargeStatusList = new Dictionary<string, object>();//充值累计列表
	public static int XFLJ_ChargeMoney = 0;//消费累计
	public static Dictionary<string, object> XFLJ_ChargeStatusList = new Dictionary<string, object>();//消费累计列表
	/// <summary>
	/// Item debris type ids that InsertSpecialItemDebris adds as zero-count entries once unlocked;
	/// a true value means the entry is added.
	/// </summary>
	public static readonly Dictionary<int, bool> SpecialItemDebris0 = new Dictionary<int, bool>(){
		{3073007, true}, //隐秘的池水
		{3073008, true},//玉打的图纸
		{3063004, true},//组队精华
		{3063005, true},//组队结晶
	};
	/// <summary>
	/// Second group of special debris ids, unlocked at the level used as its key in
	/// SpecicalItemDebriList.
	/// </summary>
	public static readonly Dictionary<int, bool> SpecialItemDebris15 = new Dictionary<int, bool>(){
		{3073009, true},//玉打的碎片
		{3063006, true},//组队水晶
	};
	/// <summary>
	/// Key is the minimum PlayerLevel for that group. At level 10 only group 0 is added, while at
	/// level 15 or above both groups are.
	/// </summary>
	public static readonly Dictionary<int, Dictionary<int, bool>> SpecicalItemDebriList =
		new Dictionary<int, Dictionary<int, bool>>() { 
			{0, SpecialItemDebris0},
			{15, SpecialItemDebris15}
		};

	/// <summary>
	/// Level mapped to the time value from RecvUpLevelGiftList; rebuilt from scratch on each
	/// message.
	/// </summary>
	public static Dictionary<int, int> _giftData = new Dictionary<int, int>();
	public static Dictionary<int, int> GiftData{
		get{
			return _giftData;
		}
		set{
			_giftData = value;
		}
	}

	/// <summary>
	/// Equip order mapped to the cortege in that slot, with slot 1 being roleCortege.
	/// RecvCortegeList only adds to it, and UpdateCortegeInfo moves corteges between slots.
	/// </summary>
	private static Dictionary<int, CortegeProperty> _equipCortegeList = new Dictionary<int, CortegeProperty>();
	public static Dictionary<int, CortegeProperty> EquipCortegeList{
		get{
			return _equipCortegeList;
		}
		set{
			_equipCortegeList = value;
		}
	}

	/// <summary>
	/// Cheer order mapped to the cortege in that cheer slot; order 0 means not cheering and is
	/// never stored.
	/// </summary>
	private static Dictionary<int, CortegeProperty> _cheerCortegeList = new Dictionary<int, CortegeProperty>();
	public static Dictionary<int, CortegeProperty> CheerCortegeList{
		get{
			return _cheerCortegeList;
		}
		set{
			_cheerCortegeList = value;
		}
	}

	/// <summary>
	/// Outer key is a cortege equip order 0 to 6, inner key is the equip index within that cortege.
	/// The outer keys are created up front so lookups like EquipItemList[cp.EquipOrder] find a slot
	/// dictionary; an equip order above 6 would throw KeyNotFoundException.
	/// </summary>
	private static Dictionary<int, Dictionary<int, ItemProperty>> _equipItemList = new Dictionary<int, Dictionary<int, ItemProperty>> (){
		{0, new Dictionary<int, ItemProperty>()},
		{1, new Dictionary<int, ItemProperty>()},
		{2, new Dictionary<int, ItemProperty>()},
		{3, new Dictionary<int, ItemProperty>()},
		{4, new Dictionary<int, ItemProperty>()},
		{5, new Dictionary<int, ItemProperty>()},
		{6, new Dictionary<int, ItemProperty>()},
	};
	public static Dictionary<int, Dictionary<int, ItemProperty>> EquipItemList{
		get{
			return _equipItemList;
		}
		set{
			_equipItemList = value;
		}
	}

	/// <summary>
	/// Returns the static state to its logged-out form. Most collections are cleared in place, so
	/// outside references to them see them empty, while roleProperty and mapData are replaced with
	/// new objects. HuoDongConfig, CommonFanBeiTimes, TimeZoneDelta, skillListNew and IsInit are
	/// left as they are.
	/// </summary>
	public static void ClearData()
	{
		HasInsideGame = false;
		roleProperty = new RoleProperty();
		roleCortege = null;
		mapData = new MapData();
		relationList.Clear();
		cortegeList.Clear();
		cortegeListOrder.Clear();
		cortegeDebrisList.Clear();

		EquipCortegeList.Clear();
		CheerCortegeList.Clear();

		itemDebrisList.Clear();

		itemList.Clear();
		itemListNew.Clear ();
		itemListOrder.Clear();
		itemListType.Clear();

		// Cleared and then rebuilt with outer keys 0 to 6, matching the initializer, so later slot
		// lookups by equip order keep working after a logout.
		EquipItemList.Clear ();
		for (int i = 0; i <= 6; i++) {
			EquipItemList.Add (i, new Dictionary<int, ItemProperty> ());
		}

		skillList.Clear();

		familyChatList.Clear();
		tianXiaList.Clear();
		xiTongList.Clear();
		siLiaoDic.Clear();
		_serviceData.Clear();
		_giftData.Clear ();
		emailDataList.ClearMail();
	}
	
	public void InitSproofData()
	{
	}
	
	/// <summary>
	/// Loads the static cortege, item and talisman talent configs that GetCortegeConfig and
	/// GetItemConfig read in the Recv handlers, so it must run before any of those messages arrive.
	/// </summary>
	public void InitGameData()
	{
        CortegeProperty.InitCortegeConfig();
        ItemProperty.InitItemConfig();

		TalismanTalentDetailConfig.InitTalismanTalentDetailConfig ();
	}

	/// <summary>
	/// Uses Add, so a second call would throw ArgumentException on a duplicate key; Awake guards it
	/// with IsInit.
	/// </summary>
	public void InitTimeData()
	{
		TimeZoneDelta.Add(86,28800);
		TimeZoneDelta.Add(852,28800);
		TimeZoneDelta.Add(853,28800);
		TimeZoneDelta.Add(886,28800);
		TimeZoneDelta.Add(65,28800);
		TimeZoneDelta.Add(60,28800);
		TimeZoneDelta.Add(63,28800);
		TimeZoneDelta.Add(66,25200);
	}


    /// <summary>
    /// Because IsInit is static, only the first GameData instance in the process runs the config
    /// setup; later instances skip it.
    /// </summary>
    private void Awake()
    {
		if(!IsInit)
		{
			InitGameData();
			InitSproofData();
			InitTimeData();
			IsInit = true;
		}
    }

	/// <summary>
	/// Event handlers are keyed by eMsgEventID and request handlers by eMsgRequestType. Each
	/// registration here has a matching unregistration in OnDestroy, so a new handler must be added
	/// to both. RecvMailList and ReceiptMailList are instance methods bound to this component, and
	/// RecvMailList needs it to start coroutines.
	/// </summary>
	void Start () 
	{
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_RemoveObject, RecvRemoveObject);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_RemoveItem, RecvRemoveItem);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_CortegeList, RecvCortegeList);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_ItemList, RecvItemList);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_DebrisList, RecvDebrisList);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_ReadMail, RecvMailList);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_ReceiptMail, ReceiptMailList);	
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_SelectRelation, SetRelationList);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_PickupMail, InsertMailToClient);	
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_ClientMaxLimited, OutputIsMaxLimited);	
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_GuideFinishDatas, TalkingData.ReceiveAction);	
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_AddFriend, RecvChatInfoFromOthers);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_ChatMessage, RecvChatInfoOfMe);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_SkillList, RecvSkillList);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_FightData, RecvFightData);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_FightPrizeData, RecvFightPrizeData);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_LineupInfo, OnLineupData);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestType_MainCourseComplete, MainCourseComplete);
		MsgHandler.RegistEventFun (eMsgEventID.eMsgEventID_NoticeClanInfoList, RecvClanList);
		MsgHandler.RegistEventFun (eMsgEventID.eMsgEventID_NoticeClanInfo, RecvClanDetailData);
		MsgHandler.RegistEventFun (eMsgEventID.eMsgEventID_NoticeClanMemberList, RecvClanMemberList);
		MsgHandler.RegistEventFun (eMsgEventID.eMsgEventID_NoticeClanApplyList, RecvClanApplicationList);
		MsgHandler.RegistEventFun (eMsgEventID.eMsgEventID_NoticeClanEventList, RecvClanLogList);
		MsgHandler.RegistEventFun (eMsgEventID.eMsgEventID_NoticeClanRoleInfo, RecvClanPlayerData);
		MsgHandler.RegistEventFun (eMsgEventID.eMsgEventID_NoticeClanLosePower, RecvClanBeKicked);
		MsgHandler.RegistRequestFun (eMsgRequestType.eMsgRequestType_ClanGoodsRecord, RecvClanGoodsRecord);

	}

	/// <summary>
	/// Clears the static data before unregistering. Each UnRegist call passes the same method group
	/// as in Start, so the handler is matched and removed.
	/// </summary>
	void OnDestroy()
	{
		ClearData();
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_RemoveObject, RecvRemoveObject);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_RemoveItem, RecvRemoveItem);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_CortegeList, RecvCortegeList);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_ItemList, RecvItemList);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_DebrisList, RecvDebrisList);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_ReadMail, RecvMailList);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_ReceiptMail, ReceiptMailList);	
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_SelectRelation, SetRelationList);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_PickupMail, InsertMailToClient);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_ClientMaxLimited, OutputIsMaxLimited);	
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_GuideFinishDatas, TalkingData.ReceiveAction);	
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_AddFriend, RecvChatInfoFromOthers);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_ChatMessage, RecvChatInfoOfMe);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_SkillList, RecvSkillList);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_FightData, RecvFightData);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_FightPrizeData, RecvFightPrizeData);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_LineupInfo, OnLineupData);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_MainCourseComplete, MainCourseComplete);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_NoticeClanInfoList, RecvClanList);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_NoticeClanInfo, RecvClanDetailData);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_NoticeClanMemberList, RecvClanMemberList);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_NoticeClanApplyList, RecvClanApplicationList);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_NoticeClanEventList, RecvClanLogList);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_NoticeClanRoleInfo, RecvClanPlayerData);
		MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_NoticeClanLosePower, RecvClanBeKicked);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestType_ClanGoodsRecord, RecvClanGoodsRecord);
	}

	/// <summary>
	/// Writes into RoleFamilyDataObject, which RecvClanPlayerData creates; that object must exist
	/// first. The record dictionary is stored as received.
	/// </summary>
	public static void RecvClanGoodsRecord(Dictionary<string,object> msg){
		Dictionary<string,object> shopRecord = msg["clan_shop_goods_record"] as Dictionary<string, object>;
		FamilyInfoData.Instance.RoleFamilyDataObject.shopBuyRecord = shopRecord;
	}

	/// <summary>
	/// The confirmation dialog appears only when FamilyInfoData already has an instance. ClickOK is
	/// set before ShowMessageBox so that pressing OK runs BeKickedOk.
	/// </summary>
	public static void RecvClanBeKicked(Dictionary<string,object> msg){
		string privilegeName = msg["name"].ToString ();
		if (FamilyInfoData.HasInstance ()) {
			MessageBoxUIHandle.ClickOK = BeKickedOk;
			//显示确认框
			MessageBoxUIHandle.ShowMessageBox ("family_be_kicked_desc", "tip_title", string.Empty, string.Empty, 1, 
			                                 1, 0, string.Empty);
		}
	}

	/// <summary>
	/// Loads the main scene first and then drops all clan data.
	/// </summary>
	public static void BeKickedOk(){
		SceneManager.Instance.LoadScene(GameSceneDef.mainScene);
		FamilyInfoData.Clear ();
	}

	/// <summary>
	/// Builds a new RoleFamilyData and replaces the previous one whole, so anything stored on the
	/// old object, such as shopBuyRecord, is lost until the next RecvClanGoodsRecord.
	/// </summary>
	public static void RecvClanPlayerData(Dictionary<string,object> msg){
		RoleFamilyData roleData = new RoleFamilyData ();
		roleData.JobType = msg["rank"].ToInt ();
		roleData.CanReplayPraisecount = msg["praise_back_count"].ToInt ();
		roleData.TotalContribution = msg["total_contribution"].ToInt ();
		roleData.TodayContribution = msg["today_contribution"].ToInt ();
		roleData.CanPraiseOthercount = msg["praise_other_count"].ToInt ();
		roleData.CanConstructCount = msg["construct_count"].ToInt ();
		roleData.IsGetBossPrize = msg["get_boss_prize_flag"].ToBool ();
		roleData.IsGetBossConstruction = msg["get_boss_construction_flag"].ToBool ();
		//construct_prize_record 需要解析下因为中间带","
		string constructPrizeRecord = msg["construct_prize_record"].ToString();
		// Empty pieces are skipped, so "3,5," or "" parse cleanly: "3,5," gives keys 3 and 5. A
		// repeated id would throw in Add.
		string[] tempConstructArray = constructPrizeRecord.Split (',');
		roleData.ConstructPirzeDic = new Dictionary<int, bool> ();
		for (int i = 0; i < tempConstructArray.Length; i++) {
			if(tempConstructArray[i].Length==0){
				continue;
			}
			roleData.ConstructPirzeDic.Add(tempConstructArray[i].ToInt(), true);
		}
		//praise_other_list 需要解析下因为中间带","
		string praiseOtherRecord = msg["praise_other_list"].ToString();
		// Same comma parsing as above, but for role ids read as long.
		string[] tempPraiseArray = praiseOtherRecord.Split (',');
		roleData.PraiseDic = new Dictionary<long, bool> ();
		for (int i = 0; i < tempPraiseArray.Length; i++) {
			if(tempPraiseArray[i].Length==0){
				continue;
			}
			roleData.PraiseDic.Add(tempPraiseArray[i].ToLong(), true);
		}
		Dictionary<string,object> praisedRankList = msg["praised_list"] as Dictionary<string, object>;
		roleData.PraisedList = new List<PraisedInfo> ();
		// praised_list is keyed "1".."Count", and each key in that range must be present or the
		// lookup throws.
		for (int i = 1; i <= praisedRankList.Count; i++) {
			PraisedInfo info = new PraisedInfo();
			Dictionary<string,object> tempInfo = praisedRankList[i.ToString()] as Dictionary<string, object>;
			//"role_id":0,"is_praise_back":false, "time":0 }
			long personID = tempInfo["role_id"].ToLong();
			info.PersonId = personID;
			info.IsPraised = tempInfo["is_praise_back"].ToBool();
			info.PraiseTime = tempInfo["time"].ToLong();
			roleData.PraisedList.Add(info);
		}

		// Starts empty because this message carries no shop record; RecvClanGoodsRecord fills it
		// in later.
		roleData.shopBuyRecord = new Dictionary<string, object> ();

		FamilyInfoData.Instance.RoleFamilyDataObject = roleData;
	}
	
	/// <summary>
	/// Replaces LogList with a new list built in the server's "1".."n" order.
	/// </summary>
	public static void RecvClanLogList(Dictionary<string,object> msg){
		Dictionary<string,object> logList = msg["event_list"] as Dictionary<string, object>;
		FamilyInfoData.Instance.LogList = new List<FamilyLogInfo> ();
		for (int i = 1; i <= logList.Count; i++) {
			Dictionary<string,object> tempResult = logList[i.ToString()] as Dictionary<string, object>;
			FamilyLogInfo logInfoData = new FamilyLogInfo ();
			logInfoData.LogId = tempResult["event_type"].ToInt ();
			logInfoData.LogTime = tempResult["add_time"].ToLong ();
			logInfoData.ParamList = new List<string>();
			//解析字符串 param_list
			string tempStr = tempResult["param_list"].ToString();
			// Pieces equal to "0" are dropped, so "12,0,abc" yields parameters "12" and "abc". An
			// empty param_list yields one empty-string parameter, since only "0" is filtered.
			string[] paramItem = tempStr.Split(',');
			for (int paramIndex=0; paramIndex < paramItem.Length; ++paramIndex)
			{
				if(paramItem[paramIndex].Equals("0"))
				{
					continue;
				}
				logInfoData.ParamList.Add(paramItem[paramIndex]);
			}
			
			FamilyInfoData.Instance.LogList.Add (logInfoData);
		}
	}

	/// <summary>
	/// Replaces the application list with entries read in "1".."n" order.
	/// </summary>
	public static void RecvClanApplicationList(Dictionary<string,object> msg){
		Dictionary<string,object> applicationList = msg["application_list"] as Dictionary<string, object>;
		FamilyInfoData.Instance.ApplycationList = new List<FamilyApplicationInfo> ();
		for (int i = 1; i <= applicationList.Count; i++) {
			Dictionary<string,object> tempResult = applicationList[i.ToString()] as Dictionary<string, object>;
			FamilyApplicationInfo applyInfo = new FamilyApplicationInfo();
			applyInfo.ApplicantId = tempResult["role_id"].ToLong();
			applyInfo.ApplicantName = tempResult["name"].ToString();
			applyInfo.ApplicantFightPower = tempResult["power"].ToInt();
			applyInfo.ApplicantLevel = tempResult["level"].ToInt();
			applyInfo.ApplicantVipLevel = tempResult["vip_level"].ToInt();
			applyInfo.ApplicantShowType = tempResult["show_type"].ToInt();
			FamilyInfoData.Instance.ApplycationList.Add(applyInfo);
		}
	}

	/// <summary>
	/// The member list and the id lookup are rebuilt together so they hold the same objects; a
	/// repeated role_id throws in the dictionary Add.
	/// </summary>
	public static void RecvClanMemberList(Dictionary<string,object> msg){
		Dictionary<string,object> ranksData = msg["member_list"] as Dictionary<string, object>;
		FamilyInfoData.Instance.FamilyMemberList = new List<FamilyMemberInfo> ();
		FamilyInfoData.Instance.FamilyMemberDic = new Dictionary<long, FamilyMemberInfo>();
		for (int i = 1; i <= ranksData.Count; i++) {
			Dictionary<string,object> tempResult = ranksData[i.ToString()] as Dictionary<string, object>;
			FamilyMemberInfo memberInfo = new FamilyMemberInfo();
			memberInfo.Id = tempResult["role_id"].ToLong();
			memberInfo.Name = tempResult["name"].ToString();
			memberInfo.FightPower = tempResult["power"].ToInt();
			memberInfo.Level = tempResult["level"].ToInt();
			memberInfo.VipLevel = tempResult["vip_level"].ToInt();
			memberInfo.ShowType = tempResult["show_type"].ToInt();
			memberInfo.JobType = tempResult["rank"].ToInt();
			memberInfo.AllContribution = tempResult["total_contribution"].ToInt();
			memberInfo.TodayContribution = tempResult["today_contribution"].ToInt();
			memberInfo.OfflineTime = tempResult["offline_time"].ToLong();
			FamilyInfoData.Instance.FamilyMemberList.Add(memberInfo);
			FamilyInfoData.Instance.FamilyMemberDic.Add(memberInfo.Id, memberInfo);
		}
	}

	/// <summary>
	/// Replaces OwnerFamilyInfo with a new object. leader_name is optional here and falls back to
	/// an empty string, while every other key read must be present.
	/// </summary>
	public static void RecvClanDetailData(Dictionary<string,object> msg){
		MyFamilyInfo ownerFamilyInfo = new MyFamilyInfo ();

		ownerFamilyInfo.InfoBase.Id = msg["clan_id"].ToLong();
		ownerFamilyInfo.InfoBase.Name = msg["name"].ToString();
		ownerFamilyInfo.InfoBase.FlagID = msg["icon"].ToInt();
		ownerFamilyInfo.InfoBase.Level = msg["level"].ToInt();
		ownerFamilyInfo.InfoBase.CurPersons = msg["member_count"].ToInt();
		ownerFamilyInfo.InfoBase.MaxPersons = msg["member_max_count"].ToInt();
		if(msg.ContainsKey("leader_name")){
			ownerFamilyInfo.InfoBase.LeadName = msg["leader_name"].ToString();
		}
		else{
			ownerFamilyInfo.InfoBase.LeadName = string.Empty;
		}
		//left_application_count 不是这个值 这个是表明玩家能不能申请这个军团
		ownerFamilyInfo.InfoBase.CountCanApply = 0;
		ownerFamilyInfo.Bulletin = msg["bulletin"].ToString();
		ownerFamilyInfo.CurMaxExp = msg["need_exp"].ToInt();
		ownerFamilyInfo.Exp = msg["cur_exp"].ToInt();
		// Reuses InfoBase.LeadName above, which is empty when leader_name is missing.
		ownerFamilyInfo.LeaderName = ownerFamilyInfo.InfoBase.LeadName;
		ownerFamilyInfo.ConstructProgress = msg["construct_progress"].ToInt();
		ownerFamilyInfo.ConstructCount = msg["construct_count"].ToInt();
		ownerFamilyInfo.IsBossDead = msg["is_boss_dead"].ToBool();
		ownerFamilyInfo.IsLimitedShopOpen = msg["limited_shop_opened"].ToBool ();
		FamilyInfoData.Instance.OwnerFamilyInfo = ownerFamilyInfo;
	}

	/// <summary>
	/// Rebuilds FamilyList in "1".."n" order. Unlike RecvClanDetailData, leader_name must be
	/// present in every entry.
	/// </summary>
	public static void RecvClanList(Dictionary<string,object> msg){
		Dictionary<string,object> clanList = msg["clan_list"] as Dictionary<string, object>;
		FamilyInfoData.Instance.FamilyList = new List<FamilyInfoBase> ();
		foreach (KeyValuePair<string, object> clan in clanList) {
			FamilyInfoData.Instance.FamilyList = new List<FamilyInfoBase> ();
		}
		for (int i = 1; i <= clanList.Count; i++) {
			Dictionary<string,object> tempResult = clanList[i.ToString()] as Dictionary<string, object>;
			FamilyInfoBase info = new FamilyInfoBase();
			info.Id = tempResult["clan_id"].ToLong ();
			info.Name = tempResult["name"].ToString();
			info.FlagID = tempResult["icon"].ToInt();
			info.Level = tempResult["level"].ToInt();
			info.CurPersons = tempResult["member_count"].ToInt();
			info.MaxPersons = tempResult["member_max_count"].ToInt();
			info.CountCanApply = tempResult["left_application_count"].ToInt();
			info.LeadName = tempResult["leader_name"].ToString();
			FamilyInfoData.Instance.FamilyList.Add(info);
		}
	}
	
	/// <summary>
	/// Stops the wait indicator whatever the result. A missing or non-numeric response_type
	/// converts to -1 and counts as failure.
	/// </summary>
	public static void MainCourseComplete(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(false);
		Debug.Log("MainCourseComplete!!!!!!!!");
		string result = msg["response_type"] as string;
		int resultInt = NgConvert.ToInt(result,-1);
		if (resultInt == (int)eResultType.eResult_Succeed)
		{
			QuestUIHandle.MainCourseComplete( msg );
		}
	}

	/// <summary>
	/// Same result check as MainCourseComplete; only on success is max_client_type read and the
	/// hint shown.
	/// </summary>
	public static void OutputIsMaxLimited(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(false);
		string result = msg["response_type"] as string;
		int resultInt = NgConvert.ToInt(result,-1);
		if (resultInt == (int)eResultType.eResult_Succeed)
		{
			int RequestClientType = msg["max_client_type"].ToInt ();
			OutputFullHintUIHandle.Create(RequestClientType);
		}
	}

	/// <summary>
	/// Builds a display-only snapshot of a lineup and hands it to LineupUIHandle. The local
	/// roleProperty and the other locals hide the static fields of the same names, so the player's
	/// own data is not touched.
	/// </summary>
	public static void OnLineupData(Dictionary<string, object> msg){
		WaitUIHandle.Stop(false);
		RoleProperty roleProperty = new RoleProperty ();
		roleProperty.Name = msg["role_data"].ToMsg()["name"].ToString();
		roleProperty.roleData[(int)roleDef.CortegeCount] = msg["role_data"].ToMsg()["cortege_count"].ToInt();	//军团武将数量
		roleProperty.roleData[(int)roleDef.CheerCortegeCount] = msg["role_data"].ToMsg()["cheer_cortege_count"].ToInt();	//参战这个人数量
		roleProperty.roleData[(int)roleDef.TeamFightCapacity] = msg["role_data"].ToMsg()["team_fight_capacity"].ToInt();
		
		
		// Keyed by EquipOrder; because the indexer is used, a later cortege with the same order
		// replaces an earlier one.
		Dictionary<int, CortegeProperty> cortegeList = new Dictionary<int, CortegeProperty>();
		foreach (Dictionary<string, object> ct in msg["cortege_list"].ToMsg().Values){
			CortegeProperty tcp = new CortegeProperty();
			tcp.cortegeData[(int)cortegePropertyDef.TypeID] = ct["type_id"];
			tcp.cortegeData[(int)cortegePropertyDef.Level] = ct["level"];
			tcp.cortegeData[(int)cortegePropertyDef.EquipOrder] = ct["equip_order"];
			tcp.cortegeData[(int)cortegePropertyDef.AwakeLevel] = ct["advance_level"];
			tcp.cortegeData[(int)cortegePropertyDef.HpMax] = ct["max_hp"];
			tcp.cortegeData[(int)cortegePropertyDef.PhysicalAttack] = ct["physical_attack"];
			tcp.cortegeData[(int)cortegePropertyDef.PhysicalDefence] = ct["physical_defence"];
			tcp.cortegeData[(int)cortegePropertyDef.MagicAttack] = ct["magic_attack"];
			tcp.cortegeData[(int)cortegePropertyDef.MagicDefence] = ct["magic_defence"];
			
			tcp.cortegeData[(int)cortegePropertyDef.AbsoluteDamage] = ct["absolute_damage"];
			tcp.cortegeData[(int)cortegePropertyDef.AbsoluteDefence] = ct["absolute_defence"];
			tcp.cortegeData[(int)cortegePropertyDef.Duck] = ct["duck"];
			tcp.cortegeData[(int)cortegePropertyDef.Veracity] = ct["veracity"];
			tcp.cortegeData[(int)cortegePropertyDef.DuckRate] = ct["duck_rate"];
			tcp.cortegeData[(int)cortegePropertyDef.VeracityRate] = ct["veracity_rate"];
			tcp.cortegeData[(int)cortegePropertyDef.CureEffect] = ct["cure_effect"];
			tcp.cortegeData[(int)cortegePropertyDef.CureEffectRate] = ct["cure_effect_rate"];
			tcp.cortegeData[(int)cortegePropertyDef.EruptValue] = ct["erupt_value"];
			tcp.cortegeData[(int)cortegePropertyDef.AgainstEruptValue] = ct["against_erupt_value"];
			tcp.cortegeData[(int)cortegePropertyDef.EruptRate] = ct["erupt_rate"];
			tcp.cortegeData[(int)cortegePropertyDef.AgainstEruptRate] = ct["against_erupt_rate"];
			tcp.cortegeData[(int)cortegePropertyDef.EruptDamage] = ct["erupt_damage"];
			tcp.cortegeData[(int)cortegePropertyDef.EruptTenacity] = ct["erupt_tenacity"];
			
			tcp.cortegeData[(int)cortegePropertyDef.TalentSkillID] = ct["talent_skill_id"];
			tcp.cortegeData[(int)cortegePropertyDef.TalentSkillLevel] = ct["talent_skill_level"];
			tcp.cortegeData[(int)cortegePropertyDef.AwakeSkillID] = ct["awake_skill_id"];
			tcp.cortegeData[(int)cortegePropertyDef.AwakeSkillLevel] = ct["awake_skill_level"];
			tcp.cortegeData[(int)cortegePropertyDef.BigAllSkillID] = ct["big_all_skill_id"];
			tcp.cortegeData[(int)cortegePropertyDef.BigAllSkillLevel] = ct["big_all_skill_level"];
			tcp.cortegeData[(int)cortegePropertyDef.BigAttackSkillID] = ct["big_attack_skill_id"];
			tcp.cortegeData[(int)cortegePropertyDef.BigAttackSkillLevel] = ct["big_attack_skill_level"];
			tcp.cortegeData[(int)cortegePropertyDef.BigDefenceSkillID] = ct["big_defence_skill_id"];
			tcp.cortegeData[(int)cortegePropertyDef.BigDefenceSkillLevel] = ct["big_defence_skill_level"];
			
			cortegeList[tcp.EquipOrder] = tcp;
			
		}
		// Cheer entries carry only type and cheer order, and are keyed by CheerOrder the same way.
		Dictionary<int, CortegeProperty> cheerCortegeList = new Dictionary<int, CortegeProperty>();
		foreach (Dictionary<string, object> ct in msg["cheer_list"].ToMsg().Values){
			CortegeProperty tcp = new CortegeProperty();
			//参战武将就要少几个数据
			tcp.cortegeData[(int)cortegePropertyDef.TypeID] = ct["type_id"];
			tcp.cortegeData[(int)cortegePropertyDef.CheerOrder] = ct["cheer_order"];
			
			cheerCortegeList[tcp.CheerOrder] = tcp;
			
		}
		// Fresh slot table with orders 0 to 6, like _equipItemList; an equip_order outside that
		// range throws at the assignment below.
		Dictionary<int, Dictionary<int, ItemProperty>> equipItemList = new Dictionary<int, Dictionary<int, ItemProperty>> (){
			{0, new Dictionary<int, ItemProperty>()},
			{1, new Dictionary<int, ItemProperty>()},
			{2, new Dictionary<int, ItemProperty>()},
			{3, new Dictionary<int, ItemProperty>()},
			{4, new Dictionary<int, ItemProperty>()},
			{5, new Dictionary<int, ItemProperty>()},
			{6, new Dictionary<int, ItemProperty>()},
		};
		foreach(Dictionary<string, object> et in msg["equip_list"].ToMsg().Values){
			ItemProperty tip = new ItemProperty();
			tip.itemData[(int)itemPropertyDef.TypeID] = et["type_id"];
			tip.itemData[(int)itemPropertyDef.Level] = et["level"];
			tip.itemData[(int)itemPropertyDef.EquipOrder] = et["equip_order"];
			tip.itemData[(int)itemPropertyDef.IntensifyLevel] = et["intensify_level"];	//强化等级
			tip.itemData[(int)itemPropertyDef.InlayStone] = et["inlay_agate"];	//宝石数据
			tip.itemData[(int)itemPropertyDef.PhysicalAttackPlus] = et["physical_attack_plus"];
			tip.itemData[(int)itemPropertyDef.MagicAttackPlus] = et["magic_attack_plus"];
			tip.itemData[(int)itemPropertyDef.PhysicalDefencePlus] = et["physical_defence_plus"];
			tip.itemData[(int)itemPropertyDef.MagicDefencePlus] = et["magic_defence_plus"];
			tip.itemData[(int)itemPropertyDef.MaxHpPlus] = et["max_hp_plus"];
			tip.itemData[(int)itemPropertyDef.DuckPlus] = et["duck_plus"];
			tip.itemData[(int)itemPropertyDef.VeracityPlus] = et["veracity_plus"];
			tip.itemData[(int)itemPropertyDef.CritRatePlus] = et["crit_rate_plus"];
			tip.itemData[(int)itemPropertyDef.DecritRatePlus] = et["decrit_rate_plus"];
			tip.itemData[(int)itemPropertyDef.CritDamagePlus] = et["crit_damage_plus"];
			tip.itemData[(int)itemPropertyDef.DecritDamagePlus] = et["decrit_damage_plus"];
			tip.itemData[(int)itemPropertyDef.HealPlus] = et["heal_plus"];
			tip.itemData[(int)itemPropertyDef.HealRatePlus] = et["heal_rate_plus"];
			tip.itemData[(int)itemPropertyDef.DuckRatePlus] = et["duck_rate_plus"];
			tip.itemData[(int)itemPropertyDef.VeracityRatePlus] = et["veracity_rate_plus"];
			
			tip.itemData[(int)itemPropertyDef.RefinePhysicalAttackPlus] = et["refine_physical_attack_plus"];	//洗炼基础属性
			tip.itemData[(int)itemPropertyDef.RefineMaxHpPlus] = et["refine_max_hp_plus"];
			tip.itemData[(int)itemPropertyDef.RefinePhysicalDefencePlus] = et["refine_physical_defence_plus"];
			tip.itemData[(int)itemPropertyDef.RefineMagicDefencePlus] = et["refine_magic_defence_plus"];
			tip.itemData[(int)itemPropertyDef.RefineVeracityPlus] = et["refine_veracity_plus"];
			tip.itemData[(int)itemPropertyDef.RefineDuckPlus] = et["refine_duck_plus"];
			tip.itemData[(int)itemPropertyDef.RefineFinalDamagePlus] = et["refine_final_damage_plus"];
			tip.itemData[(int)itemPropertyDef.RefineFinalDamageSubtract] = et["refine_final_damage_subtract"];
			tip.itemData[(int)itemPropertyDef.RefineMagicAttackPlus] = et["refine_magic_attack_plus"];
			
			tip.itemData[(int)itemPropertyDef.AllPhysicalAttackPlus] = et["all_physical_attack_plus"];	//基础属性数值
			tip.itemData[(int)itemPropertyDef.AllMagicAttackPlus] = et["all_magic_attack_plus"];
			tip.itemData[(int)itemPropertyDef.AllPhysicalDefencePlus] = et["all_physical_defence_plus"];
			tip.itemData[(int)itemPropertyDef.AllMagicDefencePlus] = et["all_magic_defence_plus"];
			tip.itemData[(int)itemPropertyDef.AllMaxHpPlus] = et["all_max_hp_plus"];
			tip.itemData[(int)itemPropertyDef.AllDuckPlus] = et["all_duck_plus"];
			tip.itemData[(int)itemPropertyDef.AllVeracityPlus] = et["all_veracity_plus"];
			tip.itemData[(int)itemPropertyDef.AllCritRatePlus] = et["all_crit_rate_plus"];
			tip.itemData[(int)itemPropertyDef.AllDecritRatePlus] = et["all_decrit_rate_plus"];
			
			tip.itemData[(int)itemPropertyDef.PhysicalAttackRate] = et["physical_attack_rate"];	//基础属性百分比
			tip.itemData[(int)itemPropertyDef.MaxHpRate] = et["max_hp_rate"];
			tip.itemData[(int)itemPropertyDef.FinalDamagePlusRate] = et["final_damage_plus_rate"];
			tip.itemData[(int)itemPropertyDef.FinalDamageSubtracRate] = et["final_damage_subtrac_rate"];
			tip.itemData[(int)itemPropertyDef.MagicAttackRate] = et["magic_attack_rate"];
			// The inner key comes from the item config's equipIndex, which needs the TypeID set
			// above to resolve the config.
			equipItemList[tip.EquipOrder][tip.Config.equipIndex] = tip;
		}
		LineupUIHandle.Create(roleProperty, cortegeList, cheerCortegeList, equipItemList, false);
	}

	/// <summary>
	/// A negative vipLevel means the player's current level. Needs ServiceData to hold the VIP
	/// table from RecvServerConfig, otherwise it throws KeyNotFoundException. The table is keyed by
	/// level as a string, then by the VipProperty number as a string. A missing level is logged and
	/// gives null, but a missing property key throws.
	/// </summary>
	static object GetVipProperty(VipProperty vp, int vipLevel = -1)
	{
		if(vipLevel < 0)
			vipLevel = roleProperty.VipLevel;
		Dictionary<string, object> dataDic = ServiceData[(int)datafield.VIP] as Dictionary<string, object>;
		if(dataDic.ContainsKey(vipLevel.ToString()))
		{
			Dictionary<string, object> vipDic = dataDic[vipLevel.ToString()] as Dictionary<string, object>;
			return vipDic[((int)vp).ToString()];
		}
		else
		{
			Print.E("GetVipProperty vipLevel error: ", vipLevel);
			return null;
		}
	}

	/// <summary>
	/// Turns the null returned for an unknown level into 0.
	/// </summary>
	public static int GetVipPropertyInt(VipProperty vp, int vipLevel = -1)
	{
		object dataVip = GetVipProperty(vp, vipLevel);
		if(dataVip != null)
		{
			return dataVip.ToInt();
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// For a player already at the top level, the next level is missing from the table, so this
	/// logs an error and returns 0.
	/// </summary>
	public static int GetVipPropertyNextInt(VipProperty vp)
	{
		return GetVipPropertyInt(vp, roleProperty.VipLevel + 1);
	}

	/// <summary>
	/// The old list is cleared first, so a failed response leaves relations empty. On success the
	/// field is replaced by the plus_info dictionary itself.
	/// </summary>
	public static void SetRelationList(Dictionary<string, object> msg)
	{
		relationList.Clear();
		string result = msg["response_type"] as string;
		int resultInt = NgConvert.ToInt(result,-1);
		if (resultInt == (int)eResultType.eResult_Succeed)
		{
			relationList = msg["plus_info"] as Dictionary<string, object>;
		}
	}

	
	/// <summary>
	/// Rebuilds roleData and stringData from the login message. role_property is a set of {type,
	/// value} records; a few types are stored in dedicated long or string fields, and all others go
	/// into roleData as int. Any other top-level key that is not handled by name is stored in
	/// stringData using "as string", so a non-string value is stored as null.
	/// </summary>
	public static void InitRoleProperty(Dictionary<string, object> msg)
	{
		roleProperty.roleData.Clear();
		roleProperty.stringData.Clear();
		foreach (KeyValuePair<string, object> d in msg)
		{
			if (d.Key == "role_property")
			{
				Dictionary<string , object> rolePropertyDic = d.Value as Dictionary<string , object>;
				foreach (Dictionary<string , object> o in rolePropertyDic.Values)
				{
					// The types handled one by one below are read with ToLong or ToString, so they
					// never reach the Convert.ToInt32 path; a value that does reach it and exceeds
					// int range throws OverflowException.
					int type = System.Convert.ToInt32(o["type"]);
					//角色公共属性时特殊化处理，以后可以通过配置文档解决
					if(type == 23)
					{
						roleProperty.QQGroup = o["value"].ToLong();
						continue;
					}
					//月卡时间(int64)
					if(type == 36)
					{
						roleProperty.MonthCardTime = o["value"].ToLong();
						continue;
					}
					//月卡领奖id(int64)
					if(type == 37)
					{
						roleProperty.MonthCardRecord = o["value"].ToLong();
						continue;
					}
					//军团ID
					if(type == 50)
					{
						roleProperty.ClanID = o["value"].ToLong();
						continue;
					}
					//手机号
					if(type == 55)
					{
						roleProperty.Telephone = o["value"].ToString();
						continue;
					}
					//成吨角色ID
					if(type == 67)
					{
						roleProperty.CcbRoleId = o["value"].ToLong();
						continue;
					}
					int value = System.Convert.ToInt32(o["value"]);
					// Add throws ArgumentException if the same type appears twice in
					// role_property.
					roleProperty.roleData.Add(type, value);
				}
			}
			else if (d.Key == "signature")
				roleProperty.Signatrue = d.Value as string;
			else if (d.Key == "role_name")
				roleProperty.Name = d.Value as string;
			else if (d.Key == "role_id")
				roleProperty.ID = System.Convert.ToInt64(d.Value);
			else if(d.Key == "create_time")
				roleProperty.CreateTime = System.Convert.ToInt64(d.Value);
			else
				roleProperty.stringData[d.Key] = d.Value as string;
		}
		ThirdPartyAPI.OnRoleDataEnd(true, false);
	}
	
	/// <summary>
	/// An absent field is logged and reads as 0, so callers cannot tell an absent field from a
	/// stored zero.
	/// </summary>
	public static int GetRoleProperty(int fieldKey)
	{
		if (!roleProperty.roleData.ContainsKey(fieldKey))
		{
			Print.Ef("角色字段值不存在:[fieldKey={0}]", fieldKey);
			return 0;
		}
		int fieldValue = roleProperty.roleData[fieldKey];
		return fieldValue;
	}
	
	/// <summary>
	/// Converts the stored value with Convert.ToUInt32; a negative or non-numeric string throws
	/// FormatException or OverflowException.
	/// </summary>
	public static uint GetIntProperty(string fieldKey)
	{
		if (!roleProperty.stringData.ContainsKey(fieldKey))
		{
			Print.Ef("角色数值字段不存在:[fieldKey={0}]", fieldKey);
			return 0;
		}
		uint fieldValue = System.Convert.ToUInt32(roleProperty.stringData[fieldKey]);
		return fieldValue;
	}
	
	public static string GetStringProperty(string fieldKey)
	{
		if (!roleProperty.stringData.ContainsKey(fieldKey))
		{
			Print.Ef("角色字符字段不存在:[fieldKey={0}]", fieldKey);
			return string.Empty;
		}
		string FieldValue = System.Convert.ToString(roleProperty.stringData[fieldKey]);
		return FieldValue;
	}
	
	/// <summary>
	/// Uses the indexer, so it both creates and overwrites entries.
	/// </summary>
	public static void SetStringProperty(string fieldKey, string fieldValue)
	{
		roleProperty.stringData[fieldKey] = fieldValue;
	}
	
	/// <summary>
	/// Looks the role up by its id as a string. A role that is absent, or whose value is any other
	/// relation type, gives false.
	/// </summary>
	public static bool IsFriend(long roleID)
	{
		string temKey=roleID.ToString();
		if(!relationList.ContainsKey(temKey))
		{
			return false;
		}
		if (System.Convert.ToInt32(relationList[temKey]) == (int)relationTypeDef.RELATION_FRIEND)
			return true;
		return false;
	}

	/// <summary>
	/// Same lookup as IsFriend, but checks for the RELATION_BLACK value.
	/// </summary>
	public static bool IsBlack(long roleID)
	{
		string temKey=roleID.ToString();
		if(!relationList.ContainsKey(temKey))
		{
			return false;
		}
		if (System.Convert.ToInt32(relationList[temKey]) == (int)relationTypeDef.RELATION_BLACK)
			return true;
		return false;
	}

	/// <summary>
	/// 判断VIP礼包是否已经购买,true-已购，false-未购
	/// </summary>
	public static bool VipBagIsBought(int vipLevel)
	{
        // Levels above the VIP31 enum value are reported as bought without reading the mask.
        if (vipLevel > (int)vipBagDef.VIP31)
        {
            return true;
        }
		int vipBag = GameData.GetRoleProperty((int)roleDef.VipBag);
		// VipBag is a bit mask with bit n for VIP level n. With vipBag 5 (binary 101), levels 0
		// and 2 give true and level 1 gives false.
		int vipBagSingle = vipBag & (1 << vipLevel);
		if(vipBagSingle != 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Linear scan over every owned cortege that counts matches on typeID.
	/// </summary>
	public static int GetCortegeCountByType(int typeID)
	{
		int cortegeCount = 0;
		foreach (CortegeProperty p in cortegeList.Values)
		{
			if (p.typeID == typeID)
				cortegeCount ++;
		}
		return cortegeCount;
	}

	/// <summary>
	/// Returns the live inner dictionary, so changes a caller makes alter itemListType; an unknown
	/// type gives null rather than an empty dictionary.
	/// </summary>
	public static Dictionary<long, ItemProperty> GetItemListByType(int typeId)
	{
		if(!itemListType.ContainsKey(typeId)){
			return null;
		}
		Dictionary<long, ItemProperty> typeList = itemListType [typeId];
		return typeList;
	}

	//玩家有几个道具,道具类型
	public static int GetItemCountByType(int typeId)
	{
		if (!itemListType.ContainsKey (typeId)) {
			return 0;
		}
		Dictionary<long, ItemProperty> typeList = itemListType [typeId];
		int typeCount = typeList.Count;
		if (typeCount == 0) {
			return 0;
		}
		foreach(ItemProperty itemP in typeList.Values){
			if(itemP.CanStack){
				return itemP.Count;
			}
			else{
				return typeCount;
			}
		}
		return 0;
	}

	/// <summary>
	/// For stackable types this returns the stack count like GetItemCountByType. For others it
	/// counts only entries with IsInitState 1 and EquipOrder 0; with two such swords and one
	/// equipped sword the result is 2.
	/// </summary>
	public static int GetInitialItemCountByType(int typeId)
	{
		if (!itemListType.ContainsKey (typeId)) {
			return 0;
		}
		Dictionary<long, ItemProperty> typeList = itemListType [typeId];
		int typeCount = typeList.Count;
		if (typeCount == 0) {
			return 0;
		}
		int displayNum = 0;
		foreach(ItemProperty itemP in typeList.Values){
			if(itemP.CanStack){
				return itemP.Count;
			}
			else{
				if(itemP.IsInitState == 1 && itemP.EquipOrder == 0){
					displayNum++;
				}
			}
		}
		return displayNum;
	}

	/// <summary>
	/// Returns 0 when no debris of that type is owned, because owned entries are removed once their
	/// count drops to 0.
	/// </summary>
	public static int GetCortegeDebrisCountByType(int typeId)
	{
		if (cortegeDebrisList.ContainsKey (typeId)) {
			return cortegeDebrisList[typeId].count;
		}
		return 0;
	}

	//玩家有几个碎片
	public static int GetDebrisCountByType(int objectType, int typeId, ref int composeCount)
	{
		if (objectType == (int)targetMask.OBJECT_CORTEGE_DEBRIS) 
		{
			if(cortegeDebrisList.ContainsKey(typeId)) 
			{
				DebrisProperty debrisP = cortegeDebrisList[typeId];
				composeCount = debrisP.composeCount;
				return debrisP.count;
			} 
			else 
			{
				composeCount = CortegeProperty.GetCortegeConfig(typeId).composeCount;
				return 0;
			}
		}
		if (objectType == (int)targetMask.OBJECT_ITEM_DEBRIS) 
		{
			if (itemDebrisList.ContainsKey (typeId)) {
				DebrisProperty debrisP = itemDebrisList [typeId];
				composeCount = debrisP.composeCount;
				return debrisP.count;
			} 
			else 
			{
				composeCount = ItemProperty.GetItemConfig(typeId).composeCount;
				return 0;
			}
		}
		return 0;
	}

	/// <summary>
	/// Unlike GetVipPropertyInt there is no missing-key guard: an unknown level or property throws,
	/// and the value must convert to int.
	/// </summary>
	public static int GetVipCount(int vipLevel, VipProperty vipProperty)
	{
		Dictionary<string, object> dataDic = ServiceData[(int)datafield.VIP] as Dictionary<string, object>;
		Dictionary<string, object> vipDic = dataDic[vipLevel.ToString()] as Dictionary<string, object>;
		int vipNum = System.Convert.ToInt32(vipDic[((int)vipProperty).ToString()]);
		return vipNum;
	}

	/// <summary>
	/// Always refreshes role properties and the server clock. Only on the first entry does it queue
	/// config reading and load a scene: FirstScene when the tutorial state index is 0, otherwise
	/// MainCity. A later call, such as after reconnecting, skips that block because HasInsideGame
	/// is already true.
	/// </summary>
	public static void OnRoleEnterGame(Dictionary<string, object> msg)
    {
		InitRoleProperty(msg);
		
		//initial game scene
		if(!HasInsideGame)
		{
			// These reads are queued in ResourceLoader rather than run here, so the configs are
			// not yet available when this method returns.
			ResourceLoader.Instance.AddToLoadTask( () => CsvConfigManager.readTollgateConfig() );
			ResourceLoader.Instance.AddToLoadTask( () => CsvConfigManager.readCortegeConfig() );
			ResourceLoader.Instance.AddToLoadTask( () => CsvConfigManager.readItemConfig() );
			ResourceLoader.Instance.AddToLoadTask( () => CsvConfigManager.readMapConfig() );
			ResourceLoader.Instance.AddToLoadTask( () => FateInfo.InitAllFateConfig() );
			if(Tutorial.GetInstance().GetStateIndex() == 0)
			{
				SceneManager.Instance.LoadScene("FirstScene");
			}
			else
			{
				SceneManager.Instance.LoadScene("MainCity");
			}
			
			MainUIHandle.FirstInsideGame = true;
		}
        HasInsideGame = true;

		// Requests the system time with flag 1; the clock is also set right away from this
		// message's server_time.
		Dictionary<string , object> stimeDic = new Dictionary<string, object> ();
		stimeDic.Add ("flag", 1);
		Dictionary<string , object> stimeMsg = stimeDic;
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_SystemTime, stimeMsg);
		int serverTime = System.Convert.ToInt32(msg["server_time"]);
		int areaCode = System.Convert.ToInt32(msg["area_code"]);
		// area_code must be a key in TimeZoneDelta or this line throws KeyNotFoundException.
		TimeUtil.SetTimeValue(serverTime, TimeZoneDelta[areaCode]);

		QuestionDataQuery.QueryQuestion();

		Debug.Log("---------enter game------------");
    }

	/// <summary>
	/// Without config_list it returns before clearing, so the previous config stays in use.
	/// Otherwise ServiceData is rebuilt from scratch, with the activity-limit entry sent to
	/// RecvHuoDongConfig, and the dependent service info and charge flag are refreshed afterwards.
	/// </summary>
	public static void RecvServerConfig(Dictionary<string, object> msg)
	{
		if(!msg.ContainsKey("config_list"))
		{
			Print.Pf("unable to find server config:[{0}]", "config_list");
			return;
		}
		ServiceData.Clear();
		Dictionary<string, object> configList = msg["config_list"] as Dictionary<string, object>;
		foreach(KeyValuePair<string, object> kp in configList)
		{
			int key = System.Convert.ToInt32(kp.Key);
			Dictionary<string, object> valueDic = kp.Value as Dictionary<string, object>;
			if(key == (int)datafield.HuoDongLimit)
			{
				RecvHuoDongConfig(valueDic);
			}else{
				ServiceData.Add(key, valueDic);
			}
		}
		ServiceInfo.UpdateServiceInfo();
		ChargeUIHandle.UpdateChargeFlag();
		Debug.Log("---------service data------------");
	}

	public static void RecvHuoDongConfig(Dictionary<string, object> msg)
	{
		// The activity config may arrive wrapped in plus_data and is unwrapped first.
		if(msg.ContainsKey("plus_data"))
		{
			msg = msg["plus_data"].ToMsg();
		}
		// When huodong_limit is absent the method returns here, so chengzhangjijin and
		// common_fanbei_data in the same message are not read either.
		if(!msg.ContainsKey("huodong_limit"))//这个配置是没有限制的，所以无法获取
		{
			return;
		}
		if(msg.ContainsKey("chengzhangjijin"))
		{
			DataInterface.JGrowFund.SetJson(msg["chengzhangjijin"].ToString());
		}
		if(msg.ContainsKey("common_fanbei_data")){
			foreach(KeyValuePair<string, object> item in msg["common_fanbei_data"].ToMsg()){
				HuoDongType type = (HuoDongType)(item.Key.ToInt());
				double rate = item.Value.ToDouble();
				GameData.CommonFanBeiTimes[type] = rate;
			}
		}
		
		Dictionary<string, object> huoDongConfig = msg["huodong_limit"].ToMsg();
		// Each activity type overwrites its previous limits. begin, close, the level range and the
		// VIP range must all be present.
		foreach(KeyValuePair<string, object> kp in huoDongConfig)
		{
			HuoDongType type = (HuoDongType)(kp.Key.ToInt());
			Dictionary<string, object> kpValue = kp.Value.ToMsg();
			bool open = kpValue["open"].ToBool();
			long begin = kpValue["begin"].ToLong();
			long close = kpValue["close"].ToLong();
			int minLevel = kpValue["min_level"].ToInt();
			int maxLevel = kpValue["max_level"].ToInt();
			int minVip = kpValue["min_vip"].ToInt();
			int maxVip = kpValue["max_vip"].ToInt();
			// Only the keys of pf_type are used, as the platforms where the activity is open; with
			// no pf_type the dictionary stays empty.
			Dictionary<PlatformType, bool> openPlatform = new Dictionary<PlatformType, bool>();
			if(kpValue.ContainsKey("pf_type")){
				foreach(KeyValuePair<string, object> kp2 in kpValue["pf_type"].ToMsg()){
					PlatformType pt = (PlatformType)(kp2.Key.ToInt());
					openPlatform.Add(pt, true);
				}
			}
			GameData.HuoDongConfig[type] = new HuoDongLimitData(open, begin, close, 
			                                                     minLevel, maxLevel, minVip, maxVip, openPlatform);
		}
	}
	
	/// <summary>
	/// Dispatches attribute changes by unit_type to the role, cortege or item updater. Any other
	/// unit type is ignored apart from the main refresh.
	/// </summary>
	public static void RecvModifyAttribute(Dictionary<string, object> msg)
	{
		long unitID = System.Convert.ToInt64(msg["id"]);
		int unitType = System.Convert.ToInt32(msg["unit_type"]);
		Dictionary<string, object> attrList = msg["attr_list"] as Dictionary<string, object>;
		if (unitType == (int)targetMask.OBJECT_ROLE)
			UpdatePlayerInfo(unitID, attrList);
		else if (unitType == (int)targetMask.OBJECT_CORTEGE)
			UpdateCortegeInfo(unitID, attrList);
		else if (unitType == (int)targetMask.OBJECT_ITEM)
		{
			UpdateItemInfo(unitID, attrList);
		}
		GameDataEvent.MainRefresh();
	}

	/// <summary>
	/// Cleared before refilling; a level that appears twice in receive_info_list throws in Add.
	/// </summary>
	public static void RecvUpLevelGiftList(Dictionary<string, object> msg)
	{
		GiftData.Clear ();
		Dictionary<string, object> receiveInfos = msg ["receive_info_list"] as Dictionary<string, object>;
		foreach (KeyValuePair<string, object> kpValue in receiveInfos) {
			Dictionary<string, object> kpData = kpValue.Value as Dictionary<string, object>;
			int level = System.Convert.ToInt32 (kpData ["level"]);
			int day = System.Convert.ToInt32 (kpData ["time"]);
			GiftData.Add (level, day);
		}
	}

	/// <summary>
	/// Calls mapData.Init and then adds each map with its stars and prize flags. TollgateList is
	/// left unset here and filled by RecvTollgateList.
	/// </summary>
	public static void RecvMapList(Dictionary<string, object> msg)
	{
		mapData.Init();
		Dictionary<string, object> mapList = msg["map_list"] as Dictionary<string, object>;
		mapData.LastRushTime = msg["last_rush_time"].ToLong();
		mapData.FreeResetCount = msg["free_reset_count"].ToInt();
		mapData.TollgateBuyCount = msg["today_buy_tollgate_count"].ToInt();
		foreach (object o in mapList.Values)
		{
			Dictionary<string, object> mapDetail = o as Dictionary<string, object>;
			MapProperty m = new MapProperty();
			m.MapID = System.Convert.ToInt32(mapDetail["map_id"]);
			m.StarCount = System.Convert.ToInt32(mapDetail["star_count"]);
			m.IsGetLowPrize = mapDetail["is_get_low_prize"].ToBool();
			m.IsGetMidPrize = mapDetail["is_get_mid_prize"].ToBool();
			m.IsGetHighPrize = mapDetail["is_get_high_prize"].ToBool();
			mapData.MapList.Add(m.MapID, m);
		}
	}

	/// <summary>
	/// Must follow RecvMapList, since stages are attached to maps already in MapList; stages of
	/// unknown maps are logged and dropped. The stage is added with Add, so a stage id already
	/// stored for that map throws ArgumentException.
	/// </summary>
	public static void RecvTollgateList(Dictionary<string, object> msg)
	{
		Dictionary<string, object> tollgateList = msg["tollgate_list"] as Dictionary<string, object>;
		foreach (object o in tollgateList.Values)
		{
			Dictionary<string, object> tollgateDetail = o as Dictionary<string, object>;
			TollgateProperty tp = new TollgateProperty();
			tp.MapID = System.Convert.ToInt32(tollgateDetail["map_id"]);
			tp.TollgateID = System.Convert.ToInt32(tollgateDetail["tollgate_id"]);
			tp.FightCount = System.Convert.ToInt32(tollgateDetail["fight_count"]);
			tp.IsPassed = tollgateDetail["is_passed"].ToBool();
			if (mapData.MapList.ContainsKey(tp.MapID))
			{
				if(mapData.MapList[tp.MapID].TollgateList == null)
					mapData.MapList[tp.MapID].TollgateList = new Dictionary<int, TollgateProperty>();
				mapData.MapList[tp.MapID].TollgateList.Add(tp.TollgateID, tp);
			}
			else
			{
				Print.Ef("关卡对应的地图数据不存在:[map_id={0},tollgate_id={1}]", tp.MapID, tp.TollgateID);
			}
		}
	}


	/// <summary>
	/// Updates the map in place if known, otherwise creates it with an empty TollgateList, so later
	/// RecvTollgateData calls for it succeed.
	/// </summary>
	public static void RecvMapData(Dictionary<string, object> msg)
	{
		int mapid = System.Convert.ToInt32(msg["map_id"]);
		if (mapData.MapList.ContainsKey(mapid))
		{
			mapData.MapList[mapid].StarCount = System.Convert.ToInt32(msg["star_count"]);
			mapData.MapList[mapid].IsGetLowPrize = msg["is_get_low_prize"].ToBool();
			mapData.MapList[mapid].IsGetMidPrize = msg["is_get_mid_prize"].ToBool();
			mapData.MapList[mapid].IsGetHighPrize = msg["is_get_high_prize"].ToBool();
		}
		else
		{
			MapProperty m = new MapProperty();
			m.StarCount = System.Convert.ToInt32(msg["star_count"]);
			m.IsGetLowPrize = msg["is_get_low_prize"].ToBool();
			m.IsGetMidPrize = msg["is_get_mid_prize"].ToBool();
			m.IsGetHighPrize = msg["is_get_high_prize"].ToBool();
			m.MapID = mapid;
			m.TollgateList = new Dictionary<int, TollgateProperty>();
			mapData.MapList.Add(mapid, m);
		}
	}

	/// <summary>
	/// Updates the stage in place if it exists, otherwise adds it. The map must already be known,
	/// or the update is only logged.
	/// </summary>
	public static void RecvTollgateData(Dictionary<string, object> msg)
	{
		int mapId = System.Convert.ToInt32(msg["map_id"]);
		int tollgateId = System.Convert.ToInt32(msg["tollgate_id"]);
		
		if (mapData.MapList.ContainsKey(mapId))
		{
			// Maps added by RecvMapList have TollgateList null until one of their stages arrives,
			// so the list is created here for such a map.
			if(mapData.MapList[mapId].TollgateList == null)
				mapData.MapList[mapId].TollgateList = new Dictionary<int, TollgateProperty>();
			Dictionary<int, TollgateProperty> tollgateList = mapData.MapList[mapId].TollgateList;
			if (tollgateList.ContainsKey(tollgateId))
			{
				tollgateList[tollgateId].FightCount = System.Convert.ToInt32(msg["fight_count"]);
				tollgateList[tollgateId].IsPassed = msg["is_passed"].ToBool();
			}
			else
			{
				TollgateProperty m = new TollgateProperty();
				m.FightCount = System.Convert.ToInt32(msg["fight_count"]);
				m.IsPassed = msg["is_passed"].ToBool();
				m.MapID = mapId;
				m.TollgateID = tollgateId;
				tollgateList.Add(tollgateId, m);
			}
		}
		else
		{
			Print.Ef("对应的地图数据不存在，无法更新关卡信息:[map_id={0},tollgate_id={1}]", mapId, tollgateId);
		}
	}
	
	/// <summary>
	/// collected is 1 only when a debris count has reached its composeCount, as set in
	/// RecvDebrisList, so this reports whether any cortege can be composed.
	/// </summary>
	public static bool IsNeedCortegeCube()
	{
		foreach(KeyValuePair<int, DebrisProperty> kp in cortegeDebrisList)
		{
			if(kp.Value.collected == 1)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Merges a batch of corteges by id. A cortege already held is updated in place, so references
	/// to it stay valid, and new ids are appended to both cortegeList and cortegeListOrder. Equip
	/// and cheer slot dictionaries are filled from nonzero orders, and entries are never removed
	/// here. The order list is re-sorted at the end.
	/// </summary>
	public static void RecvCortegeList(Dictionary<string, object> msg)
	{
		Dictionary<string, object> cortegeList = msg["cortege_list"] as Dictionary<string, object>;
		foreach (object o in cortegeList.Values)
		{
			// The id arrives as a string; a non-numeric id throws FormatException.
			long id = long.Parse((o as Dictionary<string, object>)["id"] as string);
			CortegeProperty cp = new CortegeProperty(id);
			if (GameData.cortegeList.ContainsKey(id))
			{
				cp = GameData.cortegeList[id];
			}
			// Each record is {type, value}; type 101 is skipped and every other type is written
			// into cortegeData under that type number.
			Dictionary<string, object> typeCortege = (o as Dictionary<string, object>)["type_cortege_data"] as Dictionary<string, object>;
			foreach(object io in typeCortege.Values)
			{
				Dictionary<string, object> attrD = io as Dictionary<string, object>;
				int type = System.Convert.ToInt32(attrD["type"]);
				if (type == 101)
					continue;
                object value = attrD["value"];
				cp.cortegeData[type] = value;
                if (type == (int)cortegePropertyDef.EquipOrder && MsgValueExtensions.ToInt(value) == 1)
                {
                    RoleCortegeId = id;
                }
				// Order 1 marks the main cortege; any nonzero order also fills that equip slot,
				// replacing whoever held it.
				if(type == (int)cortegePropertyDef.EquipOrder){
					int equipOrder = MsgValueExtensions.ToInt(value);
					if(equipOrder == 1){
						roleCortege = cp;
					}
					if(equipOrder != 0){
						_equipCortegeList[equipOrder] = cp;
					}
				}

				if (type == (int)cortegePropertyDef.CheerOrder && MsgValueExtensions.ToInt (value) != 0) {
					_cheerCortegeList[MsgValueExtensions.ToInt (value)] = cp;
				}
			}
			
			// A repeated id is only logged, because its data has already been written into the
			// existing object above.
			if (GameData.cortegeList.ContainsKey(id))
				UnityEngine.Debug.Log("cortege id is repeat!!!! id=" + id);
			else{
				GameData.cortegeList.Add(id, cp);
				GameData.cortegeListOrder.Add(cp);
			}
			
		}
		SortCortege();
		// roleCortege must have been set by now, in this batch or an earlier one, or this throws.
		// Corteges with equip, cheer and taishou orders all 0 are counted, and at 100 or more the
		// tutorial is moved to its level-16 step.
		if (roleCortege.Level < 16) {
			int count = 0;
			foreach (CortegeProperty p in GameData.cortegeList.Values) {
				if (p.EquipOrder == 0 && p.CheerOrder == 0 && p.TaishouOrder == 0) {
					count ++;
				}
			}
			if (count >= 100) {
				Tutorial.GetInstance ().ProcessLevelUp (16);
				Tutorial.GetInstance ().ProcessExtra (777, 2, null, null, null);
			}
		}
		ThirdPartyAPI.OnRoleDataEnd(false, true);
	}

	/// <summary>
	/// Writes every tracked id followed by a comma, so ids 11 and 42 give "11,42,". The file is per
	/// role id under persistentDataPath and is overwritten each time.
	/// </summary>
	public static void SaveItemNew(){
		StringBuilder stb = new StringBuilder ();
		foreach (KeyValuePair<int,List<long>> kpValue in itemListNew) {
			foreach(long itemId in kpValue.Value){
				stb.Append(string.Format ("{0},", itemId));
			}
		}

		StreamWriter stw = new StreamWriter(Path.Combine(Application.persistentDataPath,string.Format ("{0}ItemNew.txt",roleProperty.ID)));
		stw.Write (stb.ToString ());
		stw.Close();
	}

	/// <summary>
	/// Reads the file written by SaveItemNew; itemList must already be filled, since ids no longer
	/// owned are dropped. Ids are regrouped by the sub type from their current item config.
	/// </summary>
	public static void ReadItemNew(){
		string localPath = Path.Combine(Application.persistentDataPath,string.Format ("{0}ItemNew.txt",roleProperty.ID));
		if (!File.Exists (localPath)) {
			Debug.Log("ItemNew is null");
			return;
		}
		itemListNew.Clear ();
		FileStream fs = new FileStream (localPath, FileMode.Open);
		StreamReader sr = new StreamReader (fs);
		string tempStr = sr.ReadToEnd ();
		string[] strArr = tempStr.Split (',');
		sr.Close ();
		fs.Close ();
		// Stops one short because of the trailing comma: "11,42," splits into "11", "42" and "",
		// and an empty file splits into one empty piece, so nothing is read.
		for (int i = 0; i < strArr.Length - 1; i++) {
			if(itemList.ContainsKey(long.Parse(strArr[i]))){
				if(itemListNew.ContainsKey(ItemProperty.GetItemConfig(itemList[long.Parse(strArr[i])].typeID).subType)){
					itemListNew[ItemProperty.GetItemConfig(itemList[long.Parse(strArr[i])].typeID).subType].Add(long.Parse(strArr[i]));
				}
				else{
					itemListNew.Add(ItemProperty.GetItemConfig(itemList[long.Parse(strArr[i])].typeID).subType, new List<long>(){long.Parse(strArr[i])});
				}
			}
		}

	}

	/// <summary>
	/// Flags an item when its config quality is below 3 or the player owns none of its type.
	/// RecvItemList calls this before adding the new item to itemListType, so for a non-stackable
	/// type the count reflects earlier holdings.
	/// </summary>
	public static bool IsItemNeedTip(int typeId){
		if (ItemProperty.GetItemConfig (typeId).quality < 3) {
			return true;
		}
		if(GameData.GetItemCountByType (typeId) == 0){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Merges a batch of items by id, updating held items in place and skipping attribute type 151.
	/// New ids go into itemList, itemListOrder and itemListType, and into itemListNew only after
	/// entering the game, so the login list is not flagged. Items with a positive EquipOrder are
	/// placed in their equip slot.
	/// </summary>
	public static void RecvItemList(Dictionary<string, object> msg)
	{
		Dictionary<string, object> cortegeList = msg["item_list"] as Dictionary<string, object>;
		foreach (object o in cortegeList.Values)
		{
			long id = long.Parse((o as Dictionary<string, object>)["id"] as string);
			ItemProperty cp = new ItemProperty(id);
			if (GameData.itemList.ContainsKey(id))
			{
				cp = GameData.itemList[id];
			}
			Dictionary<string, object> typeCortege = (o as Dictionary<string, object>)["type_item_data"] as Dictionary<string, object>;
			foreach(object io in typeCortege.Values)
			{
				Dictionary<string, object> attrD = io as Dictionary<string, object>;
				int type = attrD["type"].ToInt();
				if (type == 151)
					continue;
				cp.itemData[type] = attrD["value"];
				
			}
			
			if (GameData.itemList.ContainsKey(id))
				UnityEngine.Debug.Log("item id is repeat!!!! id=" + id);
			else{
				GameData.itemList.Add(id, cp);
				if(GameData.HasInsideGame && IsItemNeedTip(cp.typeID)){
					if(itemListNew.ContainsKey(ItemProperty.GetItemConfig(cp.typeID).subType)){
						itemListNew[ItemProperty.GetItemConfig(cp.typeID).subType].Add(id);
					}
					else{
						itemListNew.Add(ItemProperty.GetItemConfig(cp.typeID).subType, new List<long>(){id});
					}

				}
				GameData.itemListOrder.Add(cp);
				int itemTypeId = cp.typeID;
				if(!itemListType.ContainsKey(itemTypeId)){
					itemListType[itemTypeId] = new Dictionary<long, ItemProperty>();
				}
				Dictionary<long, ItemProperty> typeList = itemListType [itemTypeId];
				typeList.Add (id, cp);
			}
			// Runs for both new and existing items; EquipOrder must be 0 to 6 to match the
			// prebuilt slot table.
			if(cp.EquipOrder > 0){
				EquipItemList[cp.EquipOrder][cp.EquipIndex] = cp;
			}
		}
		// The tracked list is saved only after entering the game, matching when ids are added to
		// itemListNew.
		if(HasInsideGame){
			SaveItemNew();
		}
		SortItem();
		MainUIHandle.MainHotDot ();
	}
	
	/// <summary>
	/// Removes the item from itemList, itemListType and itemListOrder. The type_id in the message
	/// must be a key in itemListType, or the lookup throws. The scan stops at the first matching
	/// id.
	/// </summary>
	public static void RecvRemoveItem(Dictionary<string, object> msg)
	{
		long id = msg["id"].ToLong();
		int typeId = msg["type_id"].ToInt ();
		if (!itemList.ContainsKey(id))
		{
            Print.Ef("no item id=[{0}] in GameData.RecvRemoveItem", id);
			return;
		}
		GameData.itemList.Remove(id);
		GameData.itemListType [typeId].Remove (id);
		int count = GameData.itemListOrder.Count;
		for (int i = 0; i < count; ++i)
		{
			if (GameData.itemListOrder[i].ID == id)
			{	
				GameData.itemListOrder.RemoveAt(i);
				break;
			}
		}

	}
	
	/// <summary>
	/// Only cortege removals are handled, and other obj_type values are ignored. Removing an id
	/// that is not held is a no-op.
	/// </summary>
	public static void RecvRemoveObject(Dictionary<string, object> msg)
	{
		int objnectType= msg["obj_type"].ToInt();
		if (objnectType == (int)targetMask.OBJECT_CORTEGE)
		{
			Dictionary<string, object> cortegeList =  msg["object_list"].ToMsg();
			foreach (Dictionary<string, object> c in cortegeList.Values)
			{
				long id = c["id"].ToLong();
				GameData.cortegeList.Remove(id);
				int count = GameData.cortegeListOrder.Count;
				for (int i = 0; i < count; ++i)
				{
					if (GameData.cortegeListOrder[i].ID == id)
					{	
						GameData.cortegeListOrder.RemoveAt(i);
						break;
					}	
				}
			}
		}
	}
	
	/// <summary>
	/// Counts are absolute totals, not deltas. A count of 0 or below removes the entry, after
	/// zeroing it so any holder of the object sees 0. Otherwise the entry is created from config if
	/// new and its count set. collected is 1 when count reaches composeCount: count 30 with
	/// composeCount 30 gives 1, count 29 gives 0.
	/// </summary>
	public static void RecvDebrisList(Dictionary<string, object> msg)
	{
		
		Dictionary<string, object> debrisList= msg["debris_list"].ToMsg();
		foreach (object o in debrisList.Values)
		{
			Dictionary<string, object> od = o.ToMsg();
			int objectType = od["object_type"].ToInt();
			int typeId = od["type_id"].ToInt();
			int count = od["count"].ToInt();
			DebrisProperty dp = null;
			if (objectType == (int)targetMask.OBJECT_CORTEGE_DEBRIS) 
			{
				if(count <= 0) {
					if (cortegeDebrisList.ContainsKey(typeId)){
						cortegeDebrisList[typeId].count = 0;
						cortegeDebrisList.Remove (typeId);
					}
					continue;
				}
				if(cortegeDebrisList.ContainsKey(typeId))
				{
					dp = cortegeDebrisList[typeId];
				} 
				else 
				{
					dp = new DebrisProperty();
					cortegeDebrisList[typeId] = dp;
					dp.typeId = typeId;
					CortegeConfig cortegeConfig = CortegeProperty.GetCortegeConfig(typeId);
					dp.category = (int)cortegeConfig.category;
					dp.scopeType = CommonUtil.ExchangeScopetype(cortegeConfig.baseDamageScope);
					dp.composeCount = cortegeConfig.composeCount;
					dp.quality = cortegeConfig.quality;
                    dp.rarity = cortegeConfig.rarity;
				}
				dp.count = count;
				dp.collected = (dp.count >= dp.composeCount ? 1 : 0);
				// Only cortege debris changes refresh the hot dots; item debris changes below do
				// not.
				MainUIHandle.MainHotDot();
				if(HeroListUIHandle.HeroHotDot != null){
					HeroListUIHandle.HeroHotDot();
				}
				continue;
			}
			
			if (objectType == (int)targetMask.OBJECT_ITEM_DEBRIS) 
			{
				if(count <= 0) {
					if (itemDebrisList.ContainsKey(typeId)){
						itemDebrisList[typeId].count = 0;
						itemDebrisList[typeId].collected = 0;//在领取碎片界面有关联
						itemDebrisList.Remove (typeId);
					}
					continue;
				}
				if(itemDebrisList.ContainsKey(typeId))
				{
					dp = itemDebrisList[typeId];
				} 
				else 
				{
					dp = new DebrisProperty();
					itemDebrisList[typeId] = dp;
					dp.typeId = typeId;
					ItemConfig ic = ItemProperty.GetItemConfig(typeId);
					dp.category = 0;
					dp.composeCount = ic.composeCount;
					dp.quality = ic.quality;
                    dp.rarity = ic.rarity;
				}
				dp.count = count;
				dp.collected = (dp.count >= dp.composeCount ? 1 : 0);
				continue;
			}
		}
	}

	/// <summary>
	/// plus_data holds mail ids keyed "1".."n". Ids already in the local mail cache are skipped,
	/// and the rest are requested in batches of 5, each batch started as its own coroutine.
	/// </summary>
	public void RecvMailList(Dictionary<string, object> msg)
	{
		emailDataList localEmailInfo = emailDataList.ReadEmail(true);
		HashSet<long> existEmailDic = new HashSet<long>();
		for(int i = 0; i < localEmailInfo.myEmailDataList.Count; i++)
		{
			existEmailDic.Add(localEmailInfo.myEmailDataList[i].emailId);
		}
		Dictionary<string, object> mailsDic = msg["plus_data"] as Dictionary<string, object>;
		// Runs Count/5 + 1 batches. With 12 mails that is batches 0 to 2, covering 1-5, 6-10 and
		// 11-12. With 10 mails the third batch starts at 11 beyond the end and sends nothing, and
		// with 0 mails the single batch sends nothing.
		for(int i = 0; i <= mailsDic.Count / 5; i++)
		{
			StartCoroutine(SendPickupMailRequest(mailsDic, existEmailDic, i));
		}
	}
	
	/// <summary>
	/// Batch n waits n * 0.5 seconds, so requests go out spaced over time rather than all at once.
	/// It then covers keys 5n+1 to 5n+5, capped at the mail count.
	/// </summary>
	public static IEnumerator SendPickupMailRequest(Dictionary<string, object> mailsDic, HashSet<long> existId, int count)
	{
		yield return new WaitForSeconds(count * 0.5f);
		int StartIndex = count * 5 + 1;
		int EndIndex = System.Math.Min(mailsDic.Count, 
		                               StartIndex + 4);
		for(int i = StartIndex; i <= EndIndex; ++i)
		{
			long mailId = mailsDic[i.ToString()].ToLong();
			if(!existId.Contains(mailId)){
				Dictionary<string, object> askMsg = new Dictionary<string, object>
				{
					{"mail_id", mailId},
					{"flag", false}
				};
				Network.SendCommonMsg(eMsgEventID.eMsgEventID_ReadMail, askMsg);	//请求读取邮件邮件				
			}
		}
	}
	
	/// <summary>
	/// Sends a ReceiptMail request for one mail; the reply comes back through ReceiptMailList.
	/// </summary>
	public static void SendReceiptMailRequest(long mailId)
	{
		Dictionary<string, object> askMsg = new Dictionary<string, object>
		{
			{"mail_id", mailId},
			{"flag", false}
		};
		
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_ReceiptMail, askMsg);	//请求查看邮件邮件
	}
	//收取点击OK之后的回调
	public void ReceiptMailList(Dictionary<string, object> msg)
	{
		// Every value in plus_data is a mail id to mark as read in the cached list from
		// ReadEmail(true). The list is then re-read with ReadEmail(false), handed to the mail UI
		// and written back to the cache.
		HashSet<long> existId = new HashSet<long>();
		Dictionary<string, object> mailInfo = msg["plus_data"].ToMsg();
		foreach(KeyValuePair<string, object> kp in mailInfo)
		{
			existId.Add(kp.Value.ToLong());
		}
		emailDataList localEmailInfo = emailDataList.ReadEmail(true);
		for(int i = 0; i < localEmailInfo.myEmailDataList.Count; i++)
		{
			if(existId.Contains(localEmailInfo.myEmailDataList[i].emailId))
			{
				localEmailInfo.myEmailDataList[i].InitIsRead(true);
			}
		}
		localEmailInfo = emailDataList.ReadEmail(false);
		YouJianUIHandle.AllMailList = localEmailInfo.myEmailDataList;
		YouJianUIHandle.FilterAllMailList();
		MainUIHandle.MainHotDot ();
		YouJianUIHandle.WriteMailToCache();
	}
	
	//读取完邮件之后的回调
	public static void InsertMailToClient(Dictionary<string, object> msg)
	{
		Print.P(msg);
		// Parses one mail: attach_list is keyed "1".."n", plus_data with src_id and boss_type is
		// optional, and a missing read_flag counts as unread.
		Dictionary<string, object> mailData = msg["plus_data"] as Dictionary<string, object>;
		
		long emailId = System.Convert.ToInt64(mailData["mail_id"]);
		string mailBody = (string)mailData["mail_body"];
		Dictionary<string, object> attachList = mailData["attach_list"] as Dictionary<string, object>;
		List<emailAttachData> attachDataList = new List<emailAttachData>();
		for(int i = 1; i <= attachList.Count; i++)
		{
			string indexX = i.ToString();
			Dictionary<string, object> anexData = attachList[indexX] as Dictionary<string, object>;
			int object_type = System.Convert.ToInt32(anexData["object_type"]);
			int attach_type = System.Convert.ToInt32(anexData["attach_type"]);
			int attach_level = System.Convert.ToInt32(anexData["attach_level"]);
			int attach_count =  System.Convert.ToInt32(anexData["attach_count"]);
			emailAttachData anex = new emailAttachData(object_type, attach_type, attach_level, attach_count);
			attachDataList.Add(anex);
		}
		string show_icon = System.Convert.ToString(mailData["show_icon"]);
		long recv_time = System.Convert.ToInt64(mailData["recv_time"]);
		long srcId = 0;
		int bossType = 0;
		if(mailData.ContainsKey("plus_data")&& mailData["plus_data"] != null)
		{
			Dictionary<string, object> plusData = mailData["plus_data"] as Dictionary<string, object>;
			if(plusData.ContainsKey("src_id") && plusData["src_id"] != null)
			{
				srcId = System.Convert.ToInt64(plusData["src_id"]);
			}
			if(plusData.ContainsKey("boss_type") && plusData["boss_type"] != null)
			{
				bossType = System.Convert.ToInt32(plusData["boss_type"]);
			}
		}

		bool isRead = false;
		if (mailData.ContainsKey ("read_flag")) {
			isRead = mailData["read_flag"].ToBool();
		}
		emailData newMail = new emailData(emailId, mailBody, attachDataList, null, 
		                                  show_icon, recv_time,srcId,bossType,isRead);
		emailDataList localEmailInfo = emailDataList.ReadEmail(true);
		if(localEmailInfo.myEmailDataList == null)
		{
			localEmailInfo.myEmailDataList = new List<emailData>();
		}
		// A cached mail with the same id is replaced only when its recTime is greater than the
		// incoming one. If no cached mail has that id, the new mail is added at the end.
		int writePos = 0;
		bool isReplaced = false;
		for(; writePos < localEmailInfo.myEmailDataList.Count; writePos++){
			if(localEmailInfo.myEmailDataList[writePos].emailId == newMail.emailId){
				isReplaced = true;
				if(localEmailInfo.myEmailDataList[writePos].recTime > newMail.recTime)
				{
					localEmailInfo.myEmailDataList[writePos] = newMail;
				}
			}
		}
		if(!isReplaced)
		{
			localEmailInfo.myEmailDataList.Add(newMail);
		}

		// Re-reads with false before pushing to the UI and writing the cache, like
		// ReceiptMailList.
		localEmailInfo = emailDataList.ReadEmail(false);
		YouJianUIHandle.AllMailList = localEmailInfo.myEmailDataList;
		YouJianUIHandle.FilterAllMailList();
		//全局红点提示
		MainUIHandle.MainHotDot ();
		YouJianUIHandle.WriteMailToCache();
	}
	
	public static void SortCortege(){
		InsertCortegeItemList( cortegeListOrder);
	}

	public static void SortItem(){
		InsertSortItemList( itemListOrder);
	}

	/// <summary>
	/// Stable insertion sort driven by sortItem. An element shifts right only while the comparer
	/// returns a positive value, so items with equal keys keep their arrival order.
	/// </summary>
	public static void InsertSortItemList(List<ItemProperty> list)
	{
		int i,j;
		if(list.Count <= 1){
			return;
		}
		for(i=1;i<list.Count;i++)
		{
			ItemProperty temp=list[i];
			for(j=i-1;j>=0;j--)
			{	
				if(sortItem(list[j],temp) > 0)
				{
					list[j+1] = list[j];
				}
				else
				{
					break;
				}
			}
			list[j+1]=temp;
		}
	}

	
	/// <summary>
	/// Same insertion sort as InsertSortItemList, driven by sortCortege.
	/// </summary>
	public static void InsertCortegeItemList(List<CortegeProperty> list)
	{
		int i,j;
		if(list.Count <= 1){
			return;
		}
		for(i=1;i<list.Count;i++)
		{
			CortegeProperty temp=list[i];
			for(j=i-1;j>=0;j--)
			{	
				if(sortCortege(list[j],temp) > 0 )
				{
					
					list[j+1]=list[j];
				}
				else
				{
					break;
				}
			}
			list[j+1]=temp;
		}
	}
	
	
	/// <summary>
	/// cmp(a, b) returning true means a belongs after b. With cmp (a, b) =&gt; a &gt; b, the list
	/// [3, 1] becomes [1, 3]; equal elements keep their order.
	/// </summary>
	public static void InsertSortList<T>(List<T> list, System.Func<T, T, bool> cmp)
	{
		int i,j;
		if(list.Count <= 1)
			return;
		for(i=1;i<list.Count;i++)
		{
			T temp=list[i];
			for(j=i-1;j>=0;j--)
			{	
				if(cmp.Invoke(list[j], temp))
				{
					list[j+1] = list[j];
				}
				else
				{
					break;
				}
			}
			list[j+1] = temp;
		}
	}
	
	
	public static void RecvChatInfoFromOthers(Dictionary<string, object> msg)
	{
		ChatUI.GetOneChatMsg(msg);
	}
	//自己发的消息
	public static void RecvChatInfoOfMe(Dictionary<string, object> msg)
	{
		ChatUI.GetOneFeekbackMsg(msg);
	}

	/// <summary>
	/// skillListNew is cleared for each message and gets only type ids whose LearnState changed
	/// from not 1 to 1. Skills seen for the first time are stored but not flagged. The result
	/// overwrites the saved file.
	/// </summary>
	public static void RecvSkillList(Dictionary<string, object> msg)
	{
		Dictionary<string, object> skillList = msg["skill_list"] as Dictionary<string, object>;
		skillListNew.Clear ();
		for (int i = 1; i <= skillList.Count; i++)
		{
			
			Dictionary<string, object> skillJO = skillList[i.ToString()] as Dictionary<string, object>;
			SkillProperty skillP = new SkillProperty();
			skillP.skillData = skillJO;
			if(GameData.skillList.ContainsKey(skillJO["type_id"].ToInt())){
				if(GameData.skillList[skillJO["type_id"].ToInt()].LearnState !=1 && skillP.LearnState == 1){
					skillListNew.Add(skillJO["type_id"].ToInt());
				}
				GameData.skillList.Remove(skillJO["type_id"].ToInt());
			}
			GameData.skillList.Add(skillJO["type_id"].ToInt(), skillP);
		}
		SaveSkillNew ();
	}

	public static bool HasNewSkill(){
		if (skillListNew.Count > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same comma-terminated format as SaveItemNew, in a separate per-role file.
	/// </summary>
	public static void SaveSkillNew(){
		StringBuilder stb = new StringBuilder ();
		for (int i = 0; i < skillListNew.Count; i++) {
			stb.Append(string.Format ("{0},", skillListNew[i]));
		}
		StreamWriter stw = new StreamWriter(Path.Combine(Application.persistentDataPath,string.Format ("{0}SkillNew.txt",roleProperty.ID)));
		stw.Write (stb.ToString ());
		stw.Close();
	}
	
	/// <summary>
	/// Uses the same trailing-comma rule as ReadItemNew; a non-numeric piece throws FormatException
	/// in int.Parse.
	/// </summary>
	public static void ReadSkillNew(){
		string localPath = Path.Combine(Application.persistentDataPath,string.Format ("{0}SkillNew.txt",roleProperty.ID));
		if (!File.Exists (localPath)) {
			Debug.Log("SkillNew is null");
			return;
		}
		FileStream fs = new FileStream (localPath, FileMode.Open);
		StreamReader sr = new StreamReader (fs);
		string tempStr = sr.ReadToEnd ();
		string[] strArr = tempStr.Split (',');
		sr.Close ();
		fs.Close ();
		skillListNew.Clear ();
		for (int i = 0; i < strArr.Length - 1; i++) {
			skillListNew.Add(int.Parse( strArr[i]));
		}
	}

    public static void RecvFightData(Dictionary<string, object> msg)
	{
		Debug.Log("recv fight data");
		FightHandle.GetFightData(msg);
	}

	public static void RecvFightPrizeData(Dictionary<string, object> msg)
	{
		Debug.Log("recv fight prize data");
		FightHandle.SetFightPrize(msg);
	}

	private static void SetRoleProperty(int fieldKey, int fieldValue)
	{
		//判断打斗，判断等级界面
		if (fieldKey == 22 && !JinjieUIHandle.getJinjieActive() && GameObject.FindWithTag("FightController") == null && TollgateUIHandle.isInTollgateUIHandle == false) {
			FightPower.PopFightPowerChange(fieldValue - GameData.roleProperty.TeamFightCapacity,GameData.roleProperty.TeamFightCapacity);
		} else if (fieldKey == 180 || fieldKey == 181) {
			XiaoFeiLJUI.RequestxiaoFeiLJMsg ();
		}
		if(GameData.roleProperty.roleData.ContainsKey(fieldKey))
			GameData.roleProperty.roleData[fieldKey] = fieldValue;
		else
			GameData.roleProperty.roleData.Add(fieldKey, fieldValue);

		GameDataEvent.MainRefresh();
	}
	
	/// <summary>
	/// Ignored until the game has been entered. The same special types as in InitRoleProperty are
	/// kept in long or string fields, except 23. Every other type goes through SetRoleProperty,
	/// which refreshes once per field before the final refresh here.
	/// </summary>
	private static void UpdatePlayerInfo(long unitID, Dictionary<string, object> attrList)
	{
		if (!GameData.HasInsideGame)
			return;
		foreach (object o in attrList.Values)
		{
			Dictionary<string, object> attrD = o as Dictionary<string, object>;
			int attrType = System.Convert.ToInt32(attrD["type"]);
			//角色公共属性时特殊化处理，以后可以通过配置文档解决
			if(attrType == 36)
			{
				roleProperty.MonthCardTime = attrD["value"].ToLong();
				continue;
			}
			else if(attrType == 37)
			{
				roleProperty.MonthCardRecord = attrD["value"].ToLong();
				continue;
			}else if(attrType == 50)
			{
				roleProperty.ClanID = attrD["value"].ToLong();
				continue;
			}else if(attrType == 55)
			{
				roleProperty.Telephone = attrD["value"].ToString();
				continue;
			}else if(attrType == 67)
			{
				roleProperty.CcbRoleId = attrD["value"].ToLong();
				continue;
			}
			int value = System.Convert.ToInt32(attrD["value"]);
			SetRoleProperty(attrType, value);
		}
		GameDataEvent.MainRefresh();
	}
	
	/// <summary>
	/// Ignored until the game has been entered, and for unknown ids. Slot dictionaries are adjusted
	/// before cortegeData is written, because the old equip and cheer orders are read from the
	/// stored data.
	/// </summary>
	private static void UpdateCortegeInfo(long unitID, Dictionary<string, object> attrList)
	{
		if (!GameData.HasInsideGame)
			return;
		if (!cortegeList.ContainsKey(unitID))
		{
			Print.Ef("Cortege property not exist:[id={0}]", unitID);
			return;
		}
		Dictionary<int, object> cp = cortegeList[unitID].cortegeData;
		foreach (object o in attrList.Values)
		{
			Dictionary<string, object> attrD = o as Dictionary<string, object>;
			int attrType = System.Convert.ToInt32(attrD["type"]);
			object value = attrD["value"];
			if (attrType == (int)cortegePropertyDef.EquipOrder)
			{
				int equipOrder = MsgValueExtensions.ToInt(value);
				int equipOrderOld = cortegeList[unitID].EquipOrder;
				// The old slot is freed only if it still points at this cortege, so a cortege that
				// has already moved into that slot is not evicted.
				if(equipOrderOld > 0 && equipOrderOld != equipOrder && _equipCortegeList.ContainsKey(equipOrderOld) && _equipCortegeList[equipOrderOld] == cortegeList[unitID]){
					_equipCortegeList.Remove(equipOrderOld);
				}
				if(equipOrder > 0){
					_equipCortegeList[equipOrder] = cortegeList[unitID];
				}
			}

			if(attrType == (int)cortegePropertyDef.CheerOrder)
			{
				int cheerOrder = MsgValueExtensions.ToInt(value);
				int cheerOrderOld = MsgValueExtensions.ToInt (cp[attrType]);
				// A positive order takes the slot, replacing any holder. Order 0 frees the slot
				// the cortege held before.
				if (cheerOrder > 0) {
					_cheerCortegeList [cheerOrder] = cortegeList [unitID];
				} else if (cheerOrder == 0 && cheerOrderOld > 0) {
					_cheerCortegeList.Remove(cheerOrderOld);
				}
			}

			if (cp.ContainsKey(attrType))
				cp[attrType] = value;
			else
				cp.Add(attrType, value);

			// A change to the main cortege's level raises IsLevelUp and updates the title display.
			if(unitID == RoleCortegeId && attrType == System.Convert.ToInt32(cortegePropertyDef.Level))
			{
				IsLevelUp = true;
				MainView.SetTitleVisible();
			}
		}
		GameDataEvent.MainRefresh();
	}

	/// <summary>
	/// Ignored until the game has been entered, and for unknown ids. Attribute 151 is skipped as in
	/// RecvItemList. The item list is re-sorted after the changes.
	/// </summary>
	private static void UpdateItemInfo(long unitID, Dictionary<string, object> attrList)
	{
		if (!GameData.HasInsideGame)
			return;
		if (!itemList.ContainsKey(unitID))
		{
            Print.Ef("item dose not exist, id=[{0}]. in GameData.RecevItemAttrList", unitID);
			return;
		}
		ItemProperty cp = itemList[unitID];
		foreach (object o in attrList.Values)
		{
			Dictionary<string, object> attrD = o as Dictionary<string, object>;
			int attrType = attrD["type"].ToInt();
			if (attrType == 151)
				continue;
			// For type 155 the item leaves the slot of its current EquipOrder and, if the new
			// value is positive, enters that slot. This must run before itemData is overwritten
			// below, since cp.EquipOrder still returns the old order here.
			if(attrType == 155){
				if(cp.EquipOrder > 0){
					_equipItemList[cp.EquipOrder].Remove(cp.EquipIndex);
				}
				if(attrD["value"].ToInt() > 0){
					_equipItemList[attrD["value"].ToInt()][cp.EquipIndex] = cp;
				}
			}
			cp.itemData[attrType] = attrD["value"];
		}
		SortItem();
	}
	
	
	
	//将卡牌排序
	private static int sortCortege(CortegeProperty arg0,CortegeProperty arg1)
	{
        // The key weights rarity far above level, and a larger key sorts first. Rarity 3 at level
        // 40 gives 3040000, which beats rarity 2 at level 90 at 2090000, as long as level stays
        // under 1000.
        long arg0Rarity = arg0.Config.rarity * 1000000 + arg0.Level * 1000;
        long arg1Rarity = arg1.Config.rarity * 1000000 + arg1.Level * 1000;
        if (arg0Rarity > arg1Rarity)
        {
            return -1;
        }
        else if (arg0Rarity < arg1Rarity)
        {
            return 1;
        }
        return 0;
	}

	private static int sortItem(ItemProperty arg0, ItemProperty arg1)
	{
		// Key is rarity*10000 + level*1000 - quality*10, with larger keys first. Rarity 2, level
		// 5, quality 3 gives 24970. Because a level step is worth 1000, ten levels outweigh one
		// step of rarity.
		long arg0Rarity = arg0.Config.rarity * 10000 + arg0.Level * 1000 - arg0.Config.quality * 10;
		long arg1Rarity = arg1.Config.rarity * 10000 + arg1.Level * 1000 - arg1.Config.quality * 10;
		if (arg0Rarity > arg1Rarity)
		{
			return -1;
		}
		else if (arg0Rarity < arg1Rarity)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// For each group whose level key is at most PlayerLevel, it adds a zero-count entry for listed
	/// debris that is not held yet; entries already present are left alone. PlayerLevel needs
	/// roleCortege to be set. A later RecvDebrisList record with count 0 or below removes such an
	/// entry again.
	/// </summary>
	public static void InsertSpecialItemDebris(){	//等级，是否可开启
		foreach(KeyValuePair<int, Dictionary<int, bool>> kp in SpecicalItemDebriList){
			if(kp.Key <= PlayerLevel){
				Dictionary<int, bool> itemList = kp.Value;
				foreach(KeyValuePair<int, bool> itemKp in itemList){
					if(itemKp.Value && !itemDebrisList.ContainsKey(itemKp.Key)){
						DebrisProperty dp = new DebrisProperty();
						dp.count = 0;
						dp.typeId = itemKp.Key;
						ItemConfig ic = ItemProperty.GetItemConfig(itemKp.Key);
						dp.category = 0;
						dp.composeCount = ic.composeCount;
						dp.quality = ic.quality;
                        dp.rarity = ic.rarity;

						dp.collected = 0;
						GameData.itemDebrisList.Add(itemKp.Key, dp);
					}
				}
			}
		}
	}
}
