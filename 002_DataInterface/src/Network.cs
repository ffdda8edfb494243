using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// The connection to the game. Login: the login server (packet 3001) at the chosen server-list
/// entry's address answers lsLoginResponse {result, account, auth_key, seed}; then the game server at
/// the same address gets packet 1001 built from that reply and answers gsLoginRsp {result,
/// random_key} and gsInsideGame. In game a gsKeepAlive goes out every HeartBeatInterval ms; a
/// connection silent for HeartBeatOvertime s, or lost, is reconnected (packet 1003 with the
/// random_key) up to MaxReconnectCount times, ReconnectInterval s apart.
/// </summary>
public static class Network
{
	private static NetTCPClient _client;
	// Socket of the live connection, from its connect notice; notices of any other socket are stale.
	private static Socket _socket;
	private static LoginData _loginData;
	private static CallBackVoid _registCallBack;
	private static Dictionary<string, object> _lsRsp;
	private static object _randomKey;
	private static NetworkStatus _status;
	private static bool _reconnecting;
	private static int _reconnectCount;
	private static long _nextReconnect;
	private static long _nextKeepAlive;
	private static long _lastReceive;
	private static readonly string _guid = Guid.NewGuid().ToString("N");
	// The login server's event of each SDK platform that has one of its own; any other SDK's user logs in as an
	// official account, with the SDK's user id and token as account and password.
	private static readonly Dictionary<PlatformType, eMsgEventID> _sdkLoginEvents = new Dictionary<PlatformType, eMsgEventID>
	{
		{ PlatformType.oppo_a, eMsgEventID.lsOppoAccountLogin }, { PlatformType.vivo_a, eMsgEventID.lsVivoAccountLogin },
		{ PlatformType.p360_a, eMsgEventID.lsP360AccountLogin }, { PlatformType.xy_i, eMsgEventID.lsXyAccountLogin },
		{ PlatformType.itools_i, eMsgEventID.lsIToolsAccountLogin }, { PlatformType.tb_i, eMsgEventID.lsTongbuAccountLogin },
		{ PlatformType.pp_i, eMsgEventID.lsPpAccountLogin }, { PlatformType.ky_i, eMsgEventID.lsKyAccountLogin },
		{ PlatformType.bd91_i, eMsgEventID.lsP91AcccountLogin }, { PlatformType.haima_i, eMsgEventID.lsHaimaAccountLogin },
		{ PlatformType.as_i, eMsgEventID.lsAsAccountLogin }, { PlatformType.iiapple_i, eMsgEventID.lsIiappleAccountLogin },
		{ PlatformType.baidu_a, eMsgEventID.lsBaiDuaAccountLogin }, { PlatformType.dj_a, eMsgEventID.lsDjaAccountLogin },
		{ PlatformType.uc_a, eMsgEventID.lsUcaAccountLogin }, { PlatformType.xm_a, eMsgEventID.lsXmaAccountLogin },
		{ PlatformType.lenovo_a, eMsgEventID.lsLxaAccountLogin }, { PlatformType.jl_a, eMsgEventID.lsjlaAccountLogin },
		{ PlatformType.wdj_a, eMsgEventID.lsWdjaAccountLogin }, { PlatformType.hw_a, eMsgEventID.lshwaAccountLogin },
		{ PlatformType.mz_a, eMsgEventID.lsMzaAccountLogin }, { PlatformType.az_a, eMsgEventID.lsAzaAccountLogin },
		{ PlatformType.m4399_a, eMsgEventID.lsM4399aAccountLogin }, { PlatformType.kp_a, eMsgEventID.lsCoolPadaAccountLogin },
		{ PlatformType.mzw_a, eMsgEventID.lsMzwaAccountLogin }, { PlatformType.yyb_QQ_a, eMsgEventID.lsQQaAccountLogin },
		{ PlatformType.yyb_WX_a, eMsgEventID.lsWXaAccountLogin }, { PlatformType.sg_a, eMsgEventID.lsSgaAccountLogin },
		{ PlatformType.yt_a, eMsgEventID.lsYtaAccountLogin }, { PlatformType.aqypps_a, eMsgEventID.lsPPSaAccountLogin },
		{ PlatformType.yyh_a, eMsgEventID.lsYyhaAccountLogin }, { PlatformType.kg_a, eMsgEventID.lsKgaAccountLogin },
		{ PlatformType.af_a, eMsgEventID.lsAfaAccountLogin }, { PlatformType.lt_a, eMsgEventID.lsLtaAccountLogin },
		{ PlatformType.mh3g_a, eMsgEventID.lsMh3gaAccountLogin }, { PlatformType.dx_a, eMsgEventID.lsDxaAccountLogin },
		{ PlatformType.gfan_a, eMsgEventID.lsGFanaAccountLogin }, { PlatformType.yl_a, eMsgEventID.lsYlaAccountLogin },
	};

	public static NetworkStatus Status
	{
		get { return _status; }
	}

	public static NetworkPlayer player
	{
		get
		{
			NetworkPlayer p = new NetworkPlayer();
			p.guid = _guid;
			p.ipAddress = IPAddress.Loopback.ToString();
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					continue;
				foreach (UnicastIPAddressInformation address in ni.GetIPProperties().UnicastAddresses)
				{
					if (address.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						p.ipAddress = address.Address.ToString();
						return p;
					}
				}
			}
			return p;
		}
	}

	public static void LoginGame(LoginData loginData)
	{
		StartLogin(loginData, null);
	}

	/// <summary>
	/// Registers the account at the login server, calls registCallBack when it accepts, then logs in
	/// as LoginGame does.
	/// </summary>
	public static void RegistGame(LoginData loginData, CallBackVoid registCallBack)
	{
		StartLogin(loginData, registCallBack);
	}

	public static ServerInfo GetServerInfo()
	{
		return _loginData.LoginServer;
	}

	public static void SendCommonMsg(eMsgEventID EventID, Dictionary<string, object> msg)
	{
		MsgFormat.InitEventDef();
		Send(MsgFormat.FormatCommonMsg(EventID, msg));
	}

	/// <summary>
	/// Closes the connection on purpose: no reconnect follows.
	/// </summary>
	public static void Disconnect()
	{
		_reconnecting = false;
		_socket = null;
		if (_client != null)
		{
			_client.Disconnect();
			_client = null;
		}
		if (_status >= NetworkStatus.Connecting_GS)
		{
			_status = NetworkStatus.GS_Disconnect;
		}
	}

	/// <summary>
	/// Forgets the login: the next LoginGame starts from the login server again.
	/// </summary>
	public static void ResetLoginStatus()
	{
		_reconnecting = false;
		_registCallBack = null;
		_lsRsp = null;
		_randomKey = null;
		_status = 0;
	}

	private static void StartLogin(LoginData loginData, CallBackVoid registCallBack)
	{
		MsgHandler.RegistAllFun();
		MsgFormat.InitEventDef();
		MsgHandler.RegistEventFun(eMsgEventID.lsLoginResponse, OnLSLoginResponse);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgLoginResponse, OnGSLoginResponse);
		MsgHandler.RegistEventFun(eMsgEventID.eMsgInsideGame, OnInsideGame);
		Disconnect();
		ResetLoginStatus();
		_loginData = loginData;
		_registCallBack = registCallBack;
		_status = NetworkStatus.Connecting_LS;
		Open();
	}

	// Login server and game server both listen at the chosen server-list entry's address.
	private static void Open()
	{
		_client = new NetTCPClient();
		_client.SetIPAndPort(_loginData.LoginServer.IP, _loginData.LoginServer.Port);
		_client.Connect();
	}

	private static void Send(byte[] buffer)
	{
		if (_client == null)
		{
			Debug.LogError("not connected, message dropped");
			return;
		}
		_client.AddToMsgList(buffer);
		_client.SendMsgExt();
	}

	private static eMsgEventID LoginEvent()
	{
		if (_registCallBack != null)
			return eMsgEventID.lsRegisterAccount;
		switch (_loginData.LoginAction)
		{
		case LoginData.LoginType.MobileLogin:
			return eMsgEventID.lsMobileAccountLogin;
		case LoginData.LoginType.FaceBookLogin:
			return eMsgEventID.lsFBAccountLogin;
		default:
			eMsgEventID sdkEvent;
			if (_sdkLoginEvents.TryGetValue((PlatformType)ThirdPartyAPI.platformFlag, out sdkEvent) && LoginSetting.IsThirdParty())
				return sdkEvent;
			return eMsgEventID.lsOfficialAccountLogin;
		}
	}

	private static Dictionary<string, object> LoginFields()
	{
		Dictionary<string, object> msg = new Dictionary<string, object>();
		msg.Add("account", _loginData.UserName);
		// A mobile login has no password: the device id is signed with the mask code instead.
		if (_loginData.LoginAction == LoginData.LoginType.MobileLogin && _registCallBack == null)
			msg.Add("password", CommonUtil.StringToMD5(_loginData.UserName + NetworkConfig.MobileMaskCode));
		else
			msg.Add("password", _loginData.PassWordMD5);
		return msg;
	}

	internal static void OnSocketNotice(ushort id, Socket peer, string error)
	{
		long now = Environment.TickCount64;
		switch (id)
		{
		case 3:
			if (!_reconnecting && _status != NetworkStatus.Connecting_LS && _status != NetworkStatus.Connecting_GS)
				return;
			_socket = peer;
			_lastReceive = now;
			_nextKeepAlive = now + NetworkConfig.HeartBeatInterval;
			if (_reconnecting)
			{
				_reconnecting = false;
				_status = NetworkStatus.Indide_Game;
				Send(MsgFormat.FormatReconnectGSMsg(_lsRsp["account"] as string, _randomKey));
			}
			else if (_status == NetworkStatus.Connecting_LS)
			{
				_status = NetworkStatus.LS_Connect_OK;
				Send(MsgFormat.FormatLoginLSMsg(LoginEvent(), LoginFields()));
			}
			else
			{
				_status = NetworkStatus.GS_Connect_OK;
				Send(MsgFormat.FormatLoginGSMsg(_lsRsp));
			}
			break;
		case 1:
			Debug.Log("connect failed:" + error);
			if (_status == NetworkStatus.Connecting_LS)
			{
				_status = NetworkStatus.LS_Connect_Fail;
				LoginSetting.SendLoginFailMsg();
			}
			else if (_status == NetworkStatus.Connecting_GS)
				_status = NetworkStatus.GS_Connect_Fail;
			break;
		case 2:
			if (peer == null || peer != _socket)
				return;
			Debug.Log("connection lost:" + error);
			if (_status == NetworkStatus.LS_Connect_OK)
			{
				_socket = null;
				_status = NetworkStatus.LS_Connect_Fail;
			}
			else
			{
				Lost();
			}
			break;
		}
	}

	internal static void OnReceive()
	{
		_lastReceive = Environment.TickCount64;
	}

	/// <summary>
	/// Called every frame by NetworkManager: reconnect attempts, keep-alive, overtime.
	/// </summary>
	internal static void Update()
	{
		long now = Environment.TickCount64;
		if (_reconnecting && now >= _nextReconnect)
		{
			Reconnect(now);
		}
		if (_socket == null || (_status != NetworkStatus.GS_Connect_OK && _status != NetworkStatus.Indide_Game))
		{
			return;
		}
		if (now - _lastReceive > NetworkConfig.HeartBeatOvertime * 1000L)
		{
			Debug.Log("connection overtime");
			_client.Disconnect();
			Lost();
			return;
		}
		if (now >= _nextKeepAlive)
		{
			_nextKeepAlive = now + NetworkConfig.HeartBeatInterval;
			SendCommonMsg(eMsgEventID.gsKeepAlive, new Dictionary<string, object>());
		}
	}

	private static void Lost()
	{
		bool inGame = _status == NetworkStatus.Indide_Game;
		_socket = null;
		_status = NetworkStatus.GS_Disconnect;
		if (inGame)
		{
			_reconnecting = true;
			_reconnectCount = 0;
			_nextReconnect = Environment.TickCount64;
		}
	}

	private static void Reconnect(long now)
	{
		if (_reconnectCount >= NetworkConfig.MaxReconnectCount)
		{
			_reconnecting = false;
			Debug.LogError("reconnect failed");
			return;
		}
		_reconnectCount++;
		_nextReconnect = now + NetworkConfig.ReconnectInterval * 1000L;
		Open();
	}

	private static void OnLSLoginResponse(Dictionary<string, object> msg)
	{
		if (_status != NetworkStatus.LS_Connect_OK)
			return;
		_socket = null;
		_client.Disconnect();
		_client = null;
		if (msg["result"].ToInt() != 0)
		{
			// The login screens show the refusal as they do the game server's.
			_status = NetworkStatus.LS_Connect_Fail;
			MsgHandler.DispatchEvent(eMsgEventID.eMsgLoginResponse, msg, null);
			return;
		}
		_lsRsp = msg;
		if (_registCallBack != null)
		{
			CallBackVoid callBack = _registCallBack;
			_registCallBack = null;
			callBack();
		}
		_status = NetworkStatus.Connecting_GS;
		Open();
	}

	private static void OnGSLoginResponse(Dictionary<string, object> msg)
	{
		if (_status == NetworkStatus.GS_Connect_OK && msg["result"].ToInt() == 0)
			_randomKey = msg["random_key"];
	}

	private static void OnInsideGame(Dictionary<string, object> msg)
	{
		if (_status == NetworkStatus.GS_Connect_OK)
			_status = NetworkStatus.Indide_Game;
	}
}
