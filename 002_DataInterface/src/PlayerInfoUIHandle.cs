/*
 * Drives the player info panel. Create adds the panel prefab under a root object and attaches this
 * component. Awake binds buttons, labels and sprites by name and decides which buttons are
 * visible. Start fills in name, fight capacity, VIP digits and portrait, then starts a
 * once-per-second countdown for strength and energy refills. Clicks dispatch on the enum value
 * stored in each control's Tag. Portrait-change and coupon replies come back through MsgHandler
 * handlers that are added when the matching button is clicked and removed in OnDestroy, which also
 * stops the countdown and clears the static weak references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInfoUIHandle : GallaVanScriptBase
{
	public dfControl btnClose;
	public dfControl btnBulletin;
	public dfControl btnCoupon;
	public dfControl btnShowType;
	public dfControl btnConfig;
	public dfControl btnService;
	public dfControl btnCommunity;
	
	public dfLabel lblRoleName;
	public dfLabel lblRolePower;
	public dfLabel lblNextStrengthTime;
	public dfLabel lblAllStrengthTime;
	public dfLabel lblNextEnergyTime;
	public dfLabel lblAllEnergyTime;

	public dfSprite sprShowType;
	public dfSprite sprVip1;
	public dfSprite sprVip2;
	
	/// <summary>
	/// Each value is written into its control's Tag in Awake and read back in CtlClickHandler;
	/// BlindPhone and Title have no public field and are reached only through this tag.
	/// </summary>
	enum eCtlTags
	{
		Close,
		Bulletin,
		Coupon,
		ShowType,
		Config,
		Service,
		Community,
		BlindPhone,
		Title,
	}
	
	/// <summary>
	/// Holds every control that got a Click handler in Awake, so OnDestroy can detach them all.
	/// </summary>
	private Dictionary<eCtlTags,dfControl> _clickCtls = new Dictionary<eCtlTags,dfControl>();
	
	/// <summary>
	/// Seconds per strength point and per energy point; InitCtls aligns them to the server clock
	/// and RefreshLeftTime counts down one second per call.
	/// </summary>
	private const long _StrengthRenewTime = 360;
	private const long _EnergyRenewTime = 1800;
		
	private long _serverLocalTime;
	private long _offsetTime;
	
	/// <summary>
	/// The All fields hold seconds until the bar is full; the Next fields hold seconds until the
	/// next single point, taken as the remainder of the All value.
	/// </summary>
	private long _strengthAllTime;
	private long _strengthNextTime;
	
	private long _energyAllTime;
	private long _energyNextTime;

	private bool _beforeCommunity = false;
	
	/// <summary>
	/// Set by Create and nulled in OnDestroy; being weak, they do not keep the panel or its root
	/// alive. RootGo and Instance read them back.
	/// </summary>
	private static WeakReference _wrInstance = null;
	private static WeakReference _wrRootGo = null;

	private void Awake() {
		
		// Stored in the base-class map; MsgHandler registration itself happens in CtlClickHandler
		// when the Coupon or ShowType button is clicked.
		_requestReceivers.Add(eMsgRequestType.eCS_ChangeShowType, new MsgHandler.MsgEventHandler(this.RequestReceiver));
		_requestReceivers.Add(eMsgRequestType.eCS_PickupCoupon, new MsgHandler.MsgEventHandler(this.OnPickupCouponResult));
		
		Dictionary<eCtlTags,string> tagsDict = new Dictionary<eCtlTags, string> {
			{eCtlTags.Close, "MAIN_playerInfoCloseButton"},
			{eCtlTags.Bulletin, "MAIN_playerInfoProclameButton"},
			{eCtlTags.Coupon, "MAIN_playerInfoPresentButton"},
			{eCtlTags.ShowType, "MAIN_playerInfoModifyPortraitButton"},
			{eCtlTags.Config, "MAIN_playerInfoConfigButton"},
			{eCtlTags.Service, "MAIN_playerInfoServiceButton"},
			{eCtlTags.Community, "MAIN_playerInfoCommunityButton"},
			{eCtlTags.BlindPhone, "MAIN_playerInfoBindPhoneButton"},
			{eCtlTags.Title, "MAIN_playerInfoTitleButton"},
		};
		GameObject panelObject = this.gameObject;
		
		foreach (var tagPair in tagsDict) {
			var tag = tagPair.Key;
			// Each control is found by name on this panel, and its Tag takes the enum value so the
			// one shared click handler can tell the buttons apart.
			var ctl = panelObject.FindCtl(tagPair.Value);
			ctl.Tag = tag;
			ctl.Click += CtlClickHandler;
			
			_clickCtls.Add(tag, ctl);
		}
		// Community stays hidden for Facebook login; otherwise it shows when getShowUserCenterType
		// returns 1 or 2, and coupon_flag below can still turn it off.
		bool showUserCenter = false;
		if(ThirdPartyAPI.CurrentLoginType != LoginData.LoginType.FaceBookLogin)
		{
			if(this.getShowUserCenterType(ThirdPartyAPI.platformFlag) == 1 || this.getShowUserCenterType(ThirdPartyAPI.platformFlag) == 2)
			{
				showUserCenter = true;
			}
			else
			{
				showUserCenter = false;
			}
		}
		
		Dictionary<string,object> couponData = GameData.ServiceData[7] as Dictionary<string,object>;

		// A false coupon_flag hides the Coupon, Service and BlindPhone buttons and also forces
		// Community hidden; without the key those three keep their prefab visibility.
		if(couponData.ContainsKey("coupon_flag")){
			bool couponFlag = couponData["coupon_flag"].ToBool();
			panelObject.FindCtl(tagsDict[eCtlTags.Coupon]).IsVisible = couponFlag;
			panelObject.FindCtl(tagsDict[eCtlTags.Service]).IsVisible = couponFlag;
			if(showUserCenter)
			{
				showUserCenter = couponFlag ;
			}
			panelObject.FindCtl(tagsDict[eCtlTags.BlindPhone]).IsVisible = couponFlag;
		}
		panelObject.FindCtl(tagsDict[eCtlTags.Community]).IsVisible = showUserCenter;
		
		// These lookups replace whatever was assigned to the public fields in the Inspector.
		this.lblRoleName = panelObject.FindCtl ("MAIN_playerInfoPlayerName") as dfLabel;
		this.lblRolePower = panelObject.FindCtl ("MAIN_playerInfoZhandouliNumber") as dfLabel;
		this.lblNextStrengthTime = panelObject.FindCtl ("MAIN_playerInfoContent1") as dfLabel;
		this.lblAllStrengthTime = panelObject.FindCtl ("MAIN_playerInfoContent2") as dfLabel;
		this.lblNextEnergyTime = panelObject.FindCtl ("MAIN_playerInfoContent3") as dfLabel;
		this.lblAllEnergyTime = panelObject.FindCtl ("MAIN_playerInfoContent4") as dfLabel;
		
		this.sprShowType = panelObject.FindCtl ("MAIN_playerInfoPortrait") as dfSprite;
		this.sprVip1 = panelObject.FindCtl ("MAIN_playerInfovipIcon") as dfSprite;
		this.sprVip2 = panelObject.FindCtl ("MAIN_playerInfovipIcon2") as dfSprite;
	}
	
	private void Start() {
		this.InitCtls();
	}
	
	private void InitCtls ()
	{
		RoleProperty property = GameData.roleProperty;
		string roleName = property.Name;
		int roleLevel = property.TeamFightCapacity;
		int nShowType = property.ShowType;
		
		int roleVip = property.VipLevel;
		
		// Points missing below 150 strength and 30 energy; at or above those values the count is
		// zero or negative, so the totals go to 0 or below and the first refresh clamps them to 0.
		int nStrength = 150 - property.Strength;
		int nEnergy = 30 - property.Energy;
		
		CommonUtil.SetIcon(this.sprShowType, 4, nShowType, false);
		
		// Levels of 10 or more use one sprite per decimal digit, e.g. 12 shows "1" and "2"; below
		// 10 the second sprite is cleared.
		if (roleVip < 10)
		{
			sprVip1.SetSpriteName(roleVip.ToString());
			sprVip2.SetSpriteNone();
		}
		else
		{
			sprVip1.SetSpriteName((roleVip / 10).ToString());
			sprVip2.SetSpriteName((roleVip % 10).ToString());
		}
		
		lblRoleName.SetText(roleName);
		lblRolePower.SetText(roleLevel.ToString());
		
		_serverLocalTime = TimeUtil.GetServerTime ();
		// Refills are taken to land on multiples of the renew period on the server clock. Example:
		// server time 1000 with 2 missing strength gives 1000 % 360 = 280 seconds since the last
		// tick, so 360 * 2 - 280 = 440 seconds until full.
		_strengthAllTime = _serverLocalTime % _StrengthRenewTime;
		_strengthAllTime = _StrengthRenewTime * nStrength - _strengthAllTime;
		_energyAllTime = _serverLocalTime % _EnergyRenewTime;
		_energyAllTime = _EnergyRenewTime * nEnergy - _energyAllTime;
		
		// Runs RefreshLeftTime at once and then every second until OnDestroy cancels it; both
		// calls name the method as a string, so renaming it means updating both strings.
		InvokeRepeating("RefreshLeftTime", 0, 1);
	}
	
	public void RefreshLeftTime()
	{
		// Each call takes one second off the total, and the next-point time is the remainder
		// within one period. Continuing the example, 440 becomes 439, and 439 % 360 = 79 seconds
		// to the next point. Once the total reaches 0, both values stay at 0.
		if (_strengthAllTime <= 0)
		{
			_strengthAllTime = 0;
			_strengthNextTime = 0;
		}
		else
		{
			_strengthAllTime--;
			_strengthNextTime = _strengthAllTime % _StrengthRenewTime;
		}
		
		this.lblAllStrengthTime.SetText(FormatSec(_strengthAllTime));
		this.lblNextStrengthTime.SetText(FormatSec(_strengthNextTime));

		if (_energyAllTime <= 0)
		{
			_energyAllTime = 0;
			_energyNextTime = 0;
		}
		else
		{
			_energyAllTime--;
			_energyNextTime = _energyAllTime % _EnergyRenewTime;
		}
		
		this.lblAllEnergyTime.SetText(FormatSec(_energyAllTime));
		this.lblNextEnergyTime.SetText(FormatSec(_energyNextTime));
	}
	
	private string FormatSec(long secs)
	{
		return TimeUtil.FormatSpan (System.TimeSpan.FromSeconds (secs), "h:m:s", true);
	}

	//Receive Resposne From eCS_ChangeShowType
	private  void RequestReceiver(Dictionary<string, object> msg)
	{
		// Stop Loading UI.
		WaitUIHandle.Stop ();
		Print.P("PlayerInfo RequestReceiver ", msg);
		
		eMsgRequestType reqType = (eMsgRequestType)(msg["request_type"].ToInt());
		eMsgResponseType resType = (eMsgResponseType)(msg["response_type"].ToInt());
		// The handler removes itself from MsgHandler on the first eCS_ChangeShowType reply. Only
		// on success is the portrait redrawn from show_type and a hint shown; a failure only stops
		// the wait UI.
		if (reqType == eMsgRequestType.eCS_ChangeShowType) {
			MsgHandler.UnRegistRequestFun (eMsgRequestType.eCS_ChangeShowType,new MsgHandler.MsgEventHandler(this.RequestReceiver));
			if(resType == eMsgResponseType.eResponseSuccess)
			{
				int iCurShowType = (int)msg["show_type"].ToInt();
				CommonUtil.SetIcon(this.sprShowType, 4, iCurShowType, false);
					CommonUtil.DisplayHint("change_show_type_success");
			}
		}
	}
	
	public  void OnPickupCouponResult(Dictionary<string, object> msg)
	{
			eMsgRequestType reqType = (eMsgRequestType)(msg["request_type"].ToInt());
			eMsgResponseType resType = (eMsgResponseType)(msg["response_type"].ToInt());
			// This handler stays registered after a reply. On success each attach_list entry
			// becomes a PrizeTable and the whole list is shown in one prize display; PrizeTable
			// takes count before level, unlike the read order here.
			if(resType == eMsgResponseType.eResponseSuccess)
			{
					Dictionary<string,object> attachList =  msg["attach_list"] as Dictionary <string,object>;
					List <PrizeTable> table = new List <PrizeTable>();
					foreach(KeyValuePair<string,object> attach in attachList)
					{
							Dictionary<string,object> entry = attach.Value as Dictionary<string,object>;
							int nObjectType = System.Convert.ToInt32(entry["object_type"]);
							int nAttachType = System.Convert.ToInt32(entry["attach_type"]);
						int nAttachLevel = System.Convert.ToInt32(entry["attach_level"]);
							int nCount = System.Convert.ToInt32(entry["attach_count"]);
							PrizeTable prize = new PrizeTable(nObjectType, nAttachType, nCount,nAttachLevel);
							table.Add(prize);
					}
					
					CommonUtil.DisplayPrize(this.gameObject,table,"use_coupon_success");
			}
	}
	
	private void CtlClickHandler (dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		// Awake set every hooked control's Tag to an eCtlTags value, so this cast holds for each
		// of them.
		eCtlTags tag = (eCtlTags)ctl.Tag;
		
		Print.P("CtlClickHandler", tag);
		
		switch (tag)
		{
		case eCtlTags.Close:
			Clear();
			break;
		case eCtlTags.Bulletin:
                BulletinUIHandle.Create(null,false);
			break;
		case eCtlTags.Coupon:
			// Removes and re-adds OnPickupCouponResult before opening the coupon input under
			// RootGo; the server's answer arrives in OnPickupCouponResult.
			MsgHandler.UnRegistRequestFun (eMsgRequestType.eCS_PickupCoupon,new MsgHandler.MsgEventHandler(this.OnPickupCouponResult));
			MsgHandler.RegistRequestFun (eMsgRequestType.eCS_PickupCoupon,new MsgHandler.MsgEventHandler(this.OnPickupCouponResult));			
			CommonInputUIHandle.ShowCouponInput(RootGo);
			break;
		case eCtlTags.ShowType:
			// Same remove-then-add for the portrait change; RequestReceiver removes itself again
			// once the reply arrives.
			MsgHandler.UnRegistRequestFun (eMsgRequestType.eCS_ChangeShowType,new MsgHandler.MsgEventHandler(this.RequestReceiver));
			MsgHandler.RegistRequestFun (eMsgRequestType.eCS_ChangeShowType,new MsgHandler.MsgEventHandler(this.RequestReceiver));
			ShowTypeUIHandle.Create(RootGo);
			break;
		case eCtlTags.Title:
			NameSysUIHandle.Create(RootGo.GetComponent<dfControl>());
			break;
		case eCtlTags.Config:
			ConfigUIHandle.Create(RootGo);
			break;
		case eCtlTags.Service:
			ServiceUIHandle.Create(RootGo);
			break;
		case eCtlTags.Community:
			// Type 1 opens the third-party user center and type 2 the in-game personal center;
			// type 3 does nothing, and Awake keeps the button hidden in that case.
			if(getShowUserCenterType(ThirdPartyAPI.platformFlag) == 1)
			{
				ThirdPartyAPI.UserCenter();
			}
			else if(getShowUserCenterType(ThirdPartyAPI.platformFlag) == 2)
			{
				PersonalCenterUIHandle.Create(RootGo);
			}
			break;
		case eCtlTags.BlindPhone:
			// A telephone of "0" or at most one character counts as unbound and opens the binding
			// dialog; a longer value opens the tip showing the current number.
			if (GameData.roleProperty.Telephone.Equals("0")|| GameData.roleProperty.Telephone.Length <= 1) {
				BlindPhone.Create (RootGo.GetComponent<dfControl> ());
			}else {
				BlindPhoneTip.Create (RootGo.GetComponent<dfControl> (), GameData.roleProperty.Telephone.ToString ());
			}
			break;
		default:
			break;
		}
	}
	
	void OnDestroy()
	{
		// Cleanup for every way the panel goes away, including the Close button: the static
		// references, the countdown, both request handlers and all click handlers are released.
		_wrInstance = null;
		_wrRootGo = null;

		this.CancelInvoke("RefreshLeftTime");
		
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eCS_ChangeShowType,new MsgHandler.MsgEventHandler(this.RequestReceiver));
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eCS_PickupCoupon,new MsgHandler.MsgEventHandler(this.OnPickupCouponResult));
		
		foreach (var ctl in _clickCtls.Values)
		{
			ctl.Click -= CtlClickHandler;
		}
	}
	
	private void Clear (bool beforeCommunity = false)
	{
		_beforeCommunity = beforeCommunity;
		this.gameObject.Destroy();
	}

	public static GameObject RootGo
	{
		get
		{
			return _wrRootGo.ToOrigin<GameObject>(null);
		}
	}
	
	public static PlayerInfoUIHandle Instance
	{
		get{
			return _wrInstance.ToOrigin<PlayerInfoUIHandle>(null);
		}
	}
	
	/// <summary>
	/// The weak references are recorded after the component is attached; RootGo, used to open
	/// sub-panels from clicks, is the root passed here.
	/// </summary>
	public static void Create (GameObject rootGo)
	{
		// Get Control in Prefab.
		dfControl ctl = rootGo.GetdfControl()
				.AddPrefabWithPosition(@"UIPanel/MainUI/MAIN_playerInfoPanel",
			                     new Vector3(0f, 0f, 0f));
		
		var pInfoUI = ctl.AddComponent<PlayerInfoUIHandle>();
		_wrInstance = new WeakReference(pInfoUI);
		_wrRootGo = new WeakReference(rootGo);
	}
	
	/// <summary>
	/// Reads ThirdPartyAPI.platformFlag and maps flags 51, 53 and 56 to 1, flags 0 to 4 and 110 to
	/// 112 to 2, and every other flag to 3.
	/// </summary>
	private int getShowUserCenterType(int pt){
		switch (ThirdPartyAPI.platformFlag) {
		case 51:
		case 53:
		case 56:
			return 1;
		case 0:
		case 1:
		case 2:
		case 3:
		case 4:
		case 110:
		case 111:
		case 112:
			return 2;
		default:
			return 3;
		}
	}
}
