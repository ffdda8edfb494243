/*
 * Bridges the game to the native Android activity through Unity's AndroidJavaObject. Static
 * methods send login, logout, payment, role-data and notification calls by name to the current
 * activity. Private methods that take one string receive status codes and user fields back; none
 * of them is called inside this class. These methods share static state: userInfo collects tokens,
 * ids and store receipts, and platformFlag picks the per-platform branches. Create must run first,
 * because it sets up the persistent object and starts the debug-then-init handshake. Server
 * replies to orders reach ReceiveGSOrderBack only after PrepareEvents has registered it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

//play framwork 
public class ThirdPartyAPI : MonoBehaviour
{
    public static LoginData.LoginType CurrentLoginType = LoginData.LoginType.AccountLogin;
    /// <summary>
    /// Set true by Logout for two platform cases and by onLogoutCallback; nothing in this class
    /// sets it back to false.
    /// </summary>
    public static bool IsChangeAccout = false;
    /// <summary>
    /// Shared record filled piece by piece by the native callbacks below (token, ids, names,
    /// receipt fields) and read by the payment and login code.
    /// </summary>
    public static SDKUserInfo userInfo = new SDKUserInfo();
    /// <summary>
    /// Compared against PlatformType values cast to int. It is 0 until Awake copies
    /// VersionController.PlatformNO, and onGetFlag can overwrite it later with the value the native
    /// side reports.
    /// </summary>
    public static int platformFlag = 0;
    /// <summary>
    /// True for every EnvType except exactly "Release", so an unknown environment name runs the SDK
    /// in debug mode.
    /// </summary>
    public static bool SDK_DEBUG = false;
    /// <summary>
    /// Replaced on every call to the nine-argument Purchase, so it holds only the most recent
    /// payment request.
    /// </summary>
    public static PayInfo lastPayInfo;

    /// <summary>
    /// Filled lazily on the first purchase in one platform branch, mapping server product ids to
    /// the ids that platform expects; it is kept for the rest of the session.
    /// </summary>
    private static Dictionary<string, string> productIds = null;

    /// <summary>
    /// While true, a resubmitted store receipt that belongs to another role or server is shown to
    /// the player for confirmation first. Confirming sets it false; OnDestroy and an iOS order
    /// reply set it back to true.
    /// </summary>
    private static bool isRemindPurchaseWarning = true;

    /// <summary>
    /// Null until parseOrderConfig runs. After that it is rebuilt on every DoSDKAction and keyed by
    /// store product id, which is the key dealIOSPurchaseWarning looks up.
    /// </summary>
    private static Dictionary<string, OrderItemProperty> OrderConfigList = null;   //服务端的商品列表

    /// <summary>
    /// Added in Awake on this same GameObject; one payment branch passes its object name to the
    /// native side.
    /// </summary>
    private static MyCardAPI myCard = null;

    //联运绑定用户信息-start
    private GameObject exitGame;
    //联运绑定用户信息-end
    //----------------------

    static AndroidJavaClass jc = null;
    /// <summary>
    /// jo is the current Unity player activity, and every native call in this class goes through
    /// it.
    /// </summary>
    static AndroidJavaObject jo = null;
    static dfTextbox currentInputBox;

    /// <summary>
    /// Creates the Java handles only on the first call. Every bridge method calls it before using
    /// jo because static methods can run before any instance exists.
    /// </summary>
    static void InitAndroid()
    {
        if (jc == null)
        {
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    public static void OpenWebViewOnAndroid(string request_url)
    {
        // The URL is passed unchanged to the activity's StartWebView method.
        InitAndroid();
        jo.Call("StartWebView", request_url);
    }

    /// <summary>
    /// Create adds this component to an active object, and Unity runs Awake during that
    /// AddComponent call. So SDK_DEBUG and platformFlag are set before setDebugAndInit sends them.
    /// </summary>
    void Awake()
    {
        Debug.Log("-----------------------ThirdParty_EnvType:" + VersionController.Instance.EnvType);
        SDK_DEBUG = VersionController.Instance.EnvType.Equals("Release") ? false : true;
        platformFlag = VersionController.Instance.PlatformNO;

        Debug.Log("ThirdPartyAPI.platformFlag " + platformFlag);
        Debug.Log("Creating mycard script" + gameObject.name);
        // MyCardAPI gets this object's name so that it can be addressed by name later.
        myCard = gameObject.AddComponent<MyCardAPI>();
        myCard.objectName = gameObject.name;
    }

    /// <summary>
    /// Sends the notification config before switching notifications on. setNotificationActive
    /// relies on the InitAndroid call made inside initNotifyConfig.
    /// </summary>
    void Start()
    {
        // Cached only here; nothing else in this class reads or updates it.
        currentOrientation = Input.deviceOrientation;
        Debug.Log("Start Notification Setup");
        initNotifyConfig();
        setNotificationActive(true);

        Debug.Log("End Notification Setup");
    }

    public static void Create()
    {
        // The object is named "ThirdParty" and survives scene loads, so there is one bridge
        // instance for the whole session as long as Create is called once.
        GameObject tp = new GameObject("ThirdParty");
        ThirdPartyAPI tpai = tp.AddComponent<ThirdPartyAPI>();
        // Starts the handshake: the native reply "0" arrives in onSetDebugCallback, which then
        // calls startInit.
        setDebugAndInit();

        GameObject.DontDestroyOnLoad(tp);
    }

    /// <summary>
    /// Reads ServiceData index 2 as a dictionary keyed by item id strings. Each value is converted
    /// with ToMsg, and its fields are copied into a new OrderItemProperty; for example, key "3"
    /// gives ItemId 3.
    /// </summary>
    private static void parseOrderConfig()
    {
        Dictionary<string, object> payItems = GameData.ServiceData[2] as Dictionary<string, object>;

        // A fresh dictionary on each call, so items removed on the server side do not linger from
        // an earlier parse.
        OrderConfigList = new Dictionary<string, OrderItemProperty>();

        foreach (KeyValuePair<string, object> kvp in payItems)
        {
            OrderItemProperty orderItem = new OrderItemProperty();
            orderItem.ItemId = kvp.Key.ToInt();
            var detail = kvp.Value.ToMsg();
            orderItem.ItemName = detail["item_name"].ToString();
            orderItem.GoldCount = detail["gold_count"].ToInt();
            orderItem.PlusCount = detail["plus_count"].ToInt();
            orderItem.OrderMode = detail["order_mode"].ToInt();
            orderItem.FirstCharge = detail["first_charge"].ToInt();
            orderItem.ItemPrice = detail["item_price"].ToDouble();
            orderItem.ProductId = detail["product_id"].ToString();
            orderItem.ItemType = detail["item_type"].ToInt();

            // Add throws if two items share a product_id, which stops the parse partway through.
            OrderConfigList.Add(orderItem.ProductId, orderItem);
        }
    }

    void OnDestroy()
    {
        // Detaches the order reply handler and resets the warning flag when the bridge object is
        // destroyed.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRspCommon_Order, ReceiveGSOrderBack);
        isRemindPurchaseWarning = true;
    }

    /// <summary>
    /// Called only from onSetDebugCallback after the native side has accepted the debug setting.
    /// </summary>
    void startInit()
    {
        Debug.Log("SDKInit");
        InitAndroid();
        jo.Call("SDK_init");
        Debug.Log("SDKInit Finished");
    }

    public static void OpenWebViewOnIOS(string request_url)
    {
    }

    /// <summary>
    /// Always takes the Android path; OpenWebViewOnIOS has an empty body.
    /// </summary>
    public static void OpenWebView(string url)
    {
        OpenWebViewOnAndroid(url);
    }

    //返回字符串通过平台截取
    private static string HOST
    {
        get
        {
            // Element 3 of the host_addr config array, as a string.
            return JSONConfigManager.GetArrayConfigData("host_addr")[3].ToString();
        }
    }

    public static void openAppStore()
    {
    }

    public static void openGooglePlay()
    {
        InitAndroid();
        // Sends element 4 of the host_addr config array to the native OpenWeb method.
        jo.Call("OpenWeb", JSONConfigManager.GetArrayConfigData("host_addr")[4].ToString());
    }

    //lib基础函数接口
    public static void DoSDKAction(string action)
    {
        //加载商品列表
        parseOrderConfig();
        InitAndroid();
        // The product table has just been rebuilt, so order lookups use the current server list
        // before the action string goes to native code.
        jo.Call("DoSDKAction", action);
    }

    public static void setDebugAndInit()
    {
        Debug.Log("------------------------------debugMode:" + SDK_DEBUG);
        Debug.Log("------------------------------start_setDebug");
        InitAndroid();
        // The boolean goes to SDK_setDebug. Native initialisation continues only when
        // onSetDebugCallback later receives "0".
        jo.Call("SDK_setDebug", SDK_DEBUG);
    }

    /// <summary>
    /// Must run before any order is placed, or the server's order and prebuy replies have no
    /// handler here.
    /// </summary>
    public static void PrepareEvents()
    {
        //订单处理回调
        MsgHandler.RegistRequestFun(eMsgRequestType.eRspCommon_Order, ReceiveGSOrderBack);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRspCommon_PrebuyInfo, ReceivePrebuyBack);
    }

    public static void Login()
    {
        // Each login path clears the role-data latch first, so role data is reported once per
        // login.
        ResetRoleDataEndFlags();

        Debug.Log("SDKLogin");
        // Two platform cases do nothing here. One platform only shows a 20-unit wait dialog while
        // offline. Every other platform asks the native SDK to log in.
        switch (platformFlag)
        {
            case (int)PlatformType.yyb:
            case (int)PlatformType.yyb_android:
                break;
            case (int)PlatformType.handjoy:
                if (!userInfo.online)
                {
                    WaitUIHandle.Start(20, "wait_server_tip_default");
                }
                break;
            default:
                InitAndroid();
                jo.Call("SDK_login");
                break;
        }
        Debug.Log("SDKLogin-finish");
    }

    public static void LoginAgain()
    {
        ResetRoleDataEndFlags();
        Debug.Log("SDKLoginAgain");
        // For the two cases that cannot log in again, the player sees an error hint and is logged
        // out; every other platform requests a new SDK login.
        switch (platformFlag)
        {
            case (int)PlatformType.yyb:
            case (int)PlatformType.yyb_android:
                CommonUtil.DisplayHint(StrDict.GetStr("yyb_login_error"));
                userInfo.online = false;
                Logout();
                break;
            default:
                InitAndroid();
                jo.Call("SDK_login");
                break;
        }
        Debug.Log("SDKLoginAgain-finish");
    }

    public static void LoginWX()
    {
        ResetRoleDataEndFlags();

        Debug.Log("SDKLogin");
        InitAndroid();
        // Same steps as Login's default path, but it calls the native SDK_login_WX.
        jo.Call("SDK_login_WX");
        Debug.Log("SDKLogin-finish");
    }

    public static void LoginQQ()
    {
        ResetRoleDataEndFlags();

        Debug.Log("SDKLogin");
        InitAndroid();
        // Same steps as Login's default path, but it calls the native SDK_login_QQ.
        jo.Call("SDK_login_QQ");
        Debug.Log("SDKLogin-finish");
    }

    public static void Logout()
    {
        // Local state is cleared before the native logout, so the player is offline here even if
        // the native call never answers.
        userInfo.token = null;
        userInfo.online = false;
        switch (platformFlag)
        {
            case (int)PlatformType.yyb:
            case (int)PlatformType.yyb_android:
                IsChangeAccout = true;
                break;
        }
        Debug.Log("SDKLogout");
        InitAndroid();
        jo.Call("SDK_logout");
        Debug.Log("SDKLogout-finish");
    }

    public static void SwitchAccount()
    {
        InitAndroid();
        jo.Call("SDK_switchAccount");
    }

    public static void Purchase(string productId)
    {

        // Saves the current role and server only if no role id is stored yet, so a purchase still
        // pending keeps its first owner. OnIosPurchaseCallback compares these values with the
        // current role and server.
        string lastRoleID = PlayerPrefs.GetString("lastIOSPurchaseRoleId");
        if (lastRoleID == null || lastRoleID.Equals(string.Empty))
        {
            PlayerPrefs.SetString("lastIOSPurchaseRoleId", GameData.roleProperty.ID.ToString());
            PlayerPrefs.SetString("lastIOSPurchaseAreaID", LoginSetting.Login_Data.LoginServer.ID.ToString());
            PlayerPrefs.Save();
        }
        //good_pay_content

        Dictionary<string, object> cl = GameData.ServiceData[7] as Dictionary<string, object>;
        Dictionary<string, object> pAreas = new Dictionary<string, object>();

        // Without a purchase_area entry, pAreas stays empty and attach stays an empty string.
        if (cl.ContainsKey("purchase_area"))
        {
            pAreas = cl["purchase_area"] as Dictionary<string, object>;
        }
        string attach = string.Empty;

        // Values are read in key order "1" to Count, so the keys must run without gaps, or the
        // lookup throws KeyNotFoundException. After the last value a trailing "/" format is
        // applied.
        for (var i = 1; i <= pAreas.Count; i++)
        {
            attach = CommonUtil.Strcat("{0}/{1}", attach, pAreas[i.ToString()].ToString());
            if (i == pAreas.Count)
            {
                attach = CommonUtil.Strcat("{0}/", attach);
            }
        }

        // Every platform except Google Play shows a 120-unit wait dialog for the store.
        if (platformFlag != (int)PlatformType.google_play)
        {
            WaitUIHandle.Start(120, "wait_itunes_store");
        }
        // Only productId and attach carry data. The order is null, the count is 1, and the price
        // and server id are 0.
        Purchase(null, null, null, 1, 0, null, 0, productId, attach);
    }

    public static void Purchase(Dictionary<string, object> msg)
    {
        Debug.Log("收到的支付请求内容：");
        Print.P(msg);

        string attach = string.Empty;
        // These keys are read for every platform, so a message missing any of them throws before
        // any platform branch runs.
        string order = msg["order_id"].ToString();
        string name = msg["pf_item_name"].ToString();
        string des = msg["pf_item_desc"].ToString();

        if (platformFlag == (int)PlatformType.quickSDK_a || platformFlag == (int)PlatformType.tw)
        {
            name = msg["item_name"].ToString();
            des = msg["item_desc"].ToString();
        }

        if (platformFlag == (int)PlatformType.quickSDK_a || platformFlag == (int)PlatformType.tw)
        {
            name = msg["item_name"].ToString();
            des = msg["item_desc"].ToString();
        }

        // The count is always 1; the server total price is what varies.
        int count = 1;
        double price = msg["total_price"].ToDouble();
        string cbUrl = msg["order_cb_host"].ToString();
        string productId = msg["product_id"].ToString();
        int appServerId = LoginSetting.Login_Data.LoginServer.ID;

        PlatformType curType = (PlatformType)platformFlag;
        // All CPS platforms are handled as garsatec. They take their callback URL from
        // garsatec_cb_host instead of order_cb_host.
        if (LoginSetting.IsCpsPlatform(curType))
        {
            curType = PlatformType.garsatec;
        }

        switch (curType)
        {
            case PlatformType.android:
            case PlatformType.android_hjw:
            case PlatformType.ios_hjw:
            case PlatformType.android3:
            case PlatformType.garsatec:
                Debug.Log("----------------third cburl:" + msg["order_cb_host"].ToString());
                Debug.Log("----------------talretec cburl:" + msg["garsatec_cb_host"].ToString());
                cbUrl = msg["garsatec_cb_host"].ToString();
                break;

            case PlatformType.junlewan:
                // Builds a JSON attach from local role data and account fields in the order
                // message. JObject.ToString writes indented JSON, so the string contains line
                // breaks.
                JObject jObject = new JObject();
                jObject.Add("userId", GameData.roleProperty.ID.ToString());
                jObject.Add("userName", LoginSetting.Login_Data.UserName);
                jObject.Add("appName", msg["app_name"].ToString());
                jObject.Add("pfUserId", msg["account_id"].ToString());
                jObject.Add("pfUserName", msg["account_name"].ToString());
                jObject.Add("productId", msg["product_id"].ToString());
                jObject.Add("exchangeRate", msg["exchange_rate"].ToString());
                attach = jObject.ToString();
                break;

            case PlatformType.vivo:
                JObject vivoObject = new JObject();
                // Two order fields are passed through unchanged as a small JSON object.
                vivoObject.Add("vivoOrder", msg["vivoOrder"].ToString());
                vivoObject.Add("accessKey", msg["accessKey"].ToString());
                attach = vivoObject.ToString();
                break;

            case PlatformType.load_baidu:
                // Copies fifteen order fields unchanged as strings. Any missing key throws
                // KeyNotFoundException, and the native payment is never started.
                JObject baiduObject = new JObject();
                baiduObject.Add("app_id", msg["app_id"].ToString());
                baiduObject.Add("cp_order_id", msg["cp_order_id"].ToString());
                baiduObject.Add("uid", msg["uid"].ToString());
                baiduObject.Add("product_id", msg["product_id"].ToString());
                baiduObject.Add("product_subject", msg["product_subject"].ToString());
                baiduObject.Add("product_body", msg["product_body"].ToString());
                baiduObject.Add("product_unit", msg["product_unit"].ToString());
                baiduObject.Add("buy_amount", msg["buy_amount"].ToString());
                baiduObject.Add("product_per_price", msg["product_per_price"].ToString());
                baiduObject.Add("total_price", msg["total_price"].ToString());
                baiduObject.Add("create_time", msg["create_time"].ToString());
                baiduObject.Add("pay_type", msg["pay_type"].ToString());
                baiduObject.Add("sign", msg["sign"].ToString());
                baiduObject.Add("user_info", msg["user_info"].ToString());
                baiduObject.Add("sign_type", msg["sign_type"].ToString());
                attach = baiduObject.ToString();
                break;

            case PlatformType.zsqd:
                // In this case the cbUrl argument carries the app_secret value, not a URL, and
                // attach carries the account id.
                attach = msg["account_id"].ToString();
                cbUrl = msg["app_secret"].ToString();
                break;

            case PlatformType.nd_91:
                name = msg["item_name"].ToString();
                des = msg["item_desc"].ToString();
                // Takes the item name and description from item_name and item_desc and sends the
                // submit time as attach.
                attach = msg["submit_time"].ToString();
                break;

            case PlatformType.anzhi:
                // attach carries the gold count as a string.
                attach = msg["gold_count"].ToString();
                break;

            case PlatformType.meizu:
                // The player info comes from local game state, not from the order. For example,
                // VIP level 5 gives "vip5". role_id is added as the raw ID value, not as a string.
                JObject player_info = new JObject();
                player_info.Add("balance", GameData.GetRoleProperty((int)RolePropertyDef.ROLE_DIAMOND).ToString());
                player_info.Add("vip", string.Format("vip{0}", GameData.GetRoleProperty((int)RolePropertyDef.ROLE_VIP_LEVEL).ToString()));
                player_info.Add("lv", GameData.PlayerLevel.ToString());
                player_info.Add("role_name", GameData.roleProperty.Name);
                player_info.Add("role_id", GameData.roleProperty.ID);
                player_info.Add("server_name", LoginSetting.Login_Data.LoginServer.Name);
                attach = player_info.ToString();
                break;

            case PlatformType.uc:
                JObject uc_player_info = new JObject();
                // attach is a JSON object holding only the role name and the server name.
                uc_player_info.Add("role_name", GameData.roleProperty.Name);
                uc_player_info.Add("server_name", LoginSetting.Login_Data.LoginServer.Name);
                attach = uc_player_info.ToString();
                break;

            case PlatformType.gfan:
                name = msg["item_name"].ToString();
                string rate = msg["rate"].ToString();
                string orderModeStr = msg["order_mode"].ToString();
                // orderMode is true only when order_mode is exactly "0". bool.ToString gives
                // "True" or "False", so rate "10" with mode "0" gives attach "10@True".
                bool orderMode = orderModeStr == "0";
                Debug.Log("rate is: " + rate);
                Debug.Log("order_mode is: " + orderMode);
                attach = rate + "@" + orderMode;
                break;

            case PlatformType.lenovo:
                // The mapping is loaded from a string-table section once and logged pair by pair.
                if (productIds == null)
                {
                    productIds = new Dictionary<string, string>();
                    StrDict.InitDic(productIds, "lenovo_product");
                    foreach (KeyValuePair<string, string> kv in productIds)
                    {
                        Debug.Log(kv.Key + "---" + kv.Value);
                    }
                }

                // An unmapped product shows a hint and returns before SDK_payment. lastPayInfo
                // keeps its old value, and the wait dialog is not touched.
                if (!productIds.ContainsKey(msg["product_id"].ToString()))
                {
                    //测试限制外购提示直接返回
                    CommonUtil.DisplayHint("Error-请联系服务器人员，更换商品环境为安卓（编号1）");
                    Debug.LogError("Error-请联系服务器人员，更换Lenovo商品环境为安卓（编号1）");
                    return;
                }
                // The mapped platform id replaces the server product id; attach is set to "100".
                productId = productIds[msg["product_id"].ToString()];
                attach = "100";
                break;

            case PlatformType.handjoy:
                // This platform always sends attach "100".
                attach = "100";
                break;

            case PlatformType.r2game:
                // The server total is divided by 100 for this platform, so 600 becomes 6.
                price /= 100;
                break;

            case PlatformType.m4399:
                // Only the name is replaced, by item_name; the description stays pf_item_desc.
                name = msg["item_name"].ToString();
                break;

            case PlatformType.my_card:
                // attach carries the current login server id as a string.
                attach = LoginSetting.Login_Data.LoginServer.ID.ToString();
                break;

            case PlatformType.xiao_mi:
                // attach carries AuthCode, and the description slot is replaced with the value
                // from myCard.GetObjectName().
                attach = msg["AuthCode"].ToString();
                des = myCard.GetObjectName();
                Debug.Log("is myCard object null:" + (myCard == null).ToString() + "gameobject " + des);
                break;
        }

        Debug.Log("======================= order: " + order +
            " name: " + name +
            " des: " + des +
            " count: " + count +
            " price: " + price +
            " cbUrl: " + cbUrl +
            " productId: " + productId +
            " appServerId: " + appServerId +
            " attach: " + attach);

        // Platforms without a case here send the base fields unchanged.
        Purchase(order, name, des, count, price, cbUrl, appServerId, productId, attach);
    }

    //@breif:Purchase
    //@param:order,name,price,count,des,cbUrl,appserver,productId,attach
    //@ret:result
    public static void Purchase(string order, string name, string des, int count, double price, string cbUrl, int appServerId,
        string productId, string attach)
    {
        // The request is recorded before the native call, so the values stay readable even if the
        // native side never calls back.
        lastPayInfo = new PayInfo();
        lastPayInfo.order = order;
        lastPayInfo.name = name;
        lastPayInfo.des = des;
        lastPayInfo.count = count;
        lastPayInfo.price = price;
        lastPayInfo.cbUrl = cbUrl;
        lastPayInfo.appServerId = appServerId;
        lastPayInfo.productId = productId;
        lastPayInfo.attach = attach;

        Debug.Log("invoke thirdparty purchase");

        InitAndroid();
        // The argument order must match the native SDK_payment signature; two strings swapped here
        // would still compile.
        jo.Call("SDK_payment", order, name, des, count, price, cbUrl, appServerId, productId, attach);
    }

    //lib扩展函数接口
    //@breif:ExtendInfoSubmit
    //@param:userInfo
    //@ret:result
    public static void ExtendInfoSubmit(string json)
    {
        // The JSON string is passed unchanged to native SDK_extendInfoSubmit; the SendRoleData
        // methods use this to report role data.
        InitAndroid();
        jo.Call("SDK_extendInfoSubmit", json);
    }

    //@breif:quit
    //@param:
    //@ret:result
    public static void Quit()
    {
        InitAndroid();
        jo.Call("SDK_quit");
    }

    public static void UserCenter()
    {
        InitAndroid();
        jo.Call("SDK_UserCenter");
    }

    public static void EnterGame()
    {
        // Only one platform tells the native side about entering the game, sending the server id
        // as a string; all others do nothing.
        switch (platformFlag)
        {
            case (int)PlatformType.handjoy:
                InitAndroid();
                int serverId = LoginSetting.Login_Data.LoginServer.ID;
                jo.Call("SDK_enterGame", serverId.ToString());
                break;
            default:
                break;
        }
    }

    public static void ShowInputTextView(dfTextbox input)
    {
    }

    public static void CreateRole()
    {
        Debug.Log("AndroidCreateRole");
        InitAndroid();
        jo.Call("SDK_createRole");
    }

    public static void AdTrackReportCreateRole()
    {
    }

    /// <summary>
    ///  IOS处理Android发送过来的验证返回
    /// </summary>
    /// <param name="receiptMd5Str"></param>
    public static void IOSDealPurchaseResult(string receiptMd5Str)
    {
    }

    /// <summary>
    /// 请求订单成功之后服务端返回的内容
    /// </summary>
    public static void ReceiveGSOrderBack(Dictionary<string, object> msg)
    {
        // The wait dialog closes for every response type. Only the three types below are processed
        // further.
        WaitUIHandle.Stop(false);
        int responseType = MsgValueExtensions.ToInt(msg["response_type"]);
        Debug.Log("ReceiveGSOrderBack....." + responseType);
        if (responseType == (int)RspOrderType.ORDER_CHARGE_SUCCESS || responseType == (int)RspOrderType.ORDER_BUY_SUCCESS ||
            responseType == (int)RspOrderType.ORDER_FAILED)
        {
            if (platformFlag == (int)PlatformType.ios || platformFlag == (int)PlatformType.ios_ovr)
            {
                //链接游戏服务器成功之后，再去Yeepay IOS验证
                IOSDealPurchaseResult(msg["receipt_summary"].ToString());
                Debug.Log("receipt_summary..........");
                isRemindPurchaseWarning = true;
            }
            else if (platformFlag == (int)PlatformType.google_play)
            {
                // On Google Play the receipt_summary field is handed on as the token to
                // PaymentVerified.
                string tokenStr = msg["receipt_summary"].ToString();
                Debug.Log("get token md5: " + tokenStr);
                GooglePlayPaymentHelper.Instance.PaymentVerified(tokenStr);
            }
            // For a buy success, the hint shows gold plus bonus, so 60 and 6 show 66. Other item
            // types get no hint.
            if (responseType == (int)RspOrderType.ORDER_BUY_SUCCESS)
            {
                int goldNum = MsgValueExtensions.ToInt(msg["gold_count"]);
                int plusNums = MsgValueExtensions.ToInt(msg["plus_count"]);
                int item_type = MsgValueExtensions.ToInt(msg["item_type"]);
                if (item_type == (int)YueKaType.CHONGZHI)
                {
                    CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("order_gold_success"), goldNum + plusNums));
                }
                else if (item_type == (int)YueKaType.YUEKA)
                {
                    //debug (-)发放完虚拟物品提示购买成功
                    CommonUtil.DisplayHint("yueka_success");
                }
            }
            // Every handled response, failed orders included, asks for fresh accumulated-charge
            // data.
            ChongZhiLeiJiUI.RequestChongZLJMsg();
        }
    }

    /// <summary>
    /// 请求订单成功之后服务端返回的内容
    /// </summary>
    public static void ReceivePrebuyBack(Dictionary<string, object> msg)
    {
    }

    /// <summary>
    /// OK handler for the warning box. It sends the receipt and turns off further warnings until
    /// isRemindPurchaseWarning is reset.
    /// </summary>
    public static void IOSPurchaseNgoreWarning()
    {
        IOSPurchaseRequestToGS();
        isRemindPurchaseWarning = false;
    }

    public void dealIOSPurchaseWarning()
    {
        if (isRemindPurchaseWarning)
        {
            MessageBoxUIHandle.ClickOK = new MessageClickHandler(IOSPurchaseNgoreWarning);
            // Needs DoSDKAction to have built OrderConfigList and the store product id to be in
            // it; otherwise the indexer throws.
            OrderItemProperty orderData = OrderConfigList[userInfo.IOSproductid];
            // The cast drops the fraction, so a price of 6.99 is shown as 6.
            int showRMB = (int)orderData.ItemPrice;
            string warning = CommonUtil.Strcat(StrDict.GetStr("ios_purchase_warning"), showRMB);
            MessageBoxUIHandle.ShowMessageBox(warning, "tip_title");
        }
        else
        {
            //自动发起请求
            IOSPurchaseRequestToGS();
        }
    }

    /// <summary>
    /// "0" means success, and the code then decides whether to resend the receipt at once or warn
    /// first. With no saved md5, role or area, it stores the receipt md5 and sends. A saved area
    /// that is empty or equals the current server, together with a saved role that is empty or
    /// equals the current role, also sends at once. Any other saved area or role shows the warning
    /// first.
    /// </summary>
    private void OnIosPurchaseCallback(string code)
    {
        WaitUIHandle.Stop(false);
        // 0 成功 1 失败 -1 未知错误
        if (code.Equals("0"))
        {
            Debug.Log("------------------------------ios purchase success----------------------------------");
            string lastRoleID = PlayerPrefs.GetString("lastIOSPurchaseRoleId");
            string lastmd5Str = PlayerPrefs.GetString("lastIOSPurchaseMd5");
            string lastArea = PlayerPrefs.GetString("lastIOSPurchaseAreaID");
            Debug.Log("lastRoleID:" + lastRoleID);
            Debug.Log("lastmd5Str:" + lastmd5Str);
            Debug.Log("lastArea:" + lastArea);
            Debug.Log("nowRoleID:" + GameData.roleProperty.ID);
            Debug.Log("nowArea:" + LoginSetting.Login_Data.LoginServer.ID.ToString());
            //第一次支付成功
            if ((lastmd5Str == null || lastmd5Str.Equals(string.Empty)) &&
                (lastRoleID == null || lastRoleID.Equals(string.Empty)) &&
                (lastArea == null || lastArea.Equals(string.Empty)))
            {
                PlayerPrefs.SetString("lastIOSPurchaseMd5", userInfo.IOSreceiptMd5);
                PlayerPrefs.Save();

                //发起平台验证请求
                IOSPurchaseRequestToGS();
            }
            else
            {
                //曾经支付后没有Finish，目前允许个性化处理
                if (lastArea.Equals(string.Empty) ||
                    lastArea == null || lastArea.Equals(LoginSetting.Login_Data.LoginServer.ID.ToString()))
                {
                    if (lastRoleID.Equals(GameData.roleProperty.ID.ToString()) ||
                        lastRoleID.Equals(string.Empty) || lastRoleID == null)
                    {
                        //自动发起请求
                        IOSPurchaseRequestToGS();
                    }
                    else
                    {
                        dealIOSPurchaseWarning();
                    }
                }
                else
                {
                    dealIOSPurchaseWarning();
                }
            }
        }
        else
        {
            Debug.Log("------------------------------ios purchase failed  error_code=" + code + "----------------------------------");
            // Any code other than "0" shows the failure hint with the code appended.
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("purchase_failed_tip"), code));
        }
    }

    private void OnIosReceiptCallback(string receiptStr)
    {
        // Null or empty strings are ignored, so an earlier receipt stays in userInfo.
        if (receiptStr != null && receiptStr.Length > 0)
        {
            Debug.Log("------------------------------ios receiptStr success----------------------------------");
            userInfo.IOSreceipt = receiptStr;
        }
    }

    private void OnIosReceiptMd5Callback(string md5Str)
    {
        // Null or empty strings are ignored, so the earlier md5 stays.
        if (md5Str != null && md5Str.Length > 0)
        {
            Debug.Log("------------------------------ios receiptMd5Str success----------------------------------");
            Debug.Log(md5Str);
            userInfo.IOSreceiptMd5 = md5Str;
        }
    }

    private void OnIosProductIDCallback(string productidStr)
    {
        // Null or empty strings are ignored, so the earlier product id stays.
        if (productidStr != null && productidStr.Length > 0)
        {
            Debug.Log("------------------------------ios productidStr success----------------------------------");
            Debug.Log(productidStr);
            userInfo.IOSproductid = productidStr;
        }
    }

    public static void IOSPurchaseRequestToGS()
    {
        // The saved owner is cleared even if the function returns early below, so the next
        // Purchase(productId) records the role and server that are current then.
        PlayerPrefs.SetString("lastIOSPurchaseRoleId", string.Empty);
        PlayerPrefs.SetString("lastIOSPurchaseAreaID", string.Empty);
        PlayerPrefs.Save();
        if (userInfo.IOSreceipt.Length == 0 || userInfo.IOSproductid.Length == 0)
        {
            Debug.Log("------------------------------ios purchase failed IOSreceipt or IOSproductid is null  ----------------------------------");
            return;
        }

        // order_data is a hand-built string; for product "p1" and receipt "r" it is
        // {product_id="p1",receipt_data="r"}. It is sent with the DONE order event.
        Dictionary<string, object> extJson = new Dictionary<string, object> {
                                            {"order_event", (int)RequestOrderEvents.DONE},
                                            {"order_data", "{product_id=\"" + userInfo.IOSproductid + "\",receipt_data=\"" + userInfo.IOSreceipt + "\"}"},
                                         };
        Network.SendCommonMsg((eMsgEventID)C2GS.MSGID_ENM_REQUEST_REQ_COMMON_ORDER, extJson);
    }

    private void verifyGooglePlayPayment(string data)
    {
    }

    // @param: code 状态码 0为成功
    private void onSetDebugCallback(string code)
    {
        // Only "0" continues to SDK_init; any other code ends the handshake here.
        if (code.Equals("0"))
        {
            Debug.Log("------------------------------DebugCallback----------------------------------");
            startInit();
        }
    }

    private void GooglePlayPaymentFinished(string rawJson)
    {
        Debug.Log("GooglePlayPaymentFinished in unity");
        // The raw purchase JSON from the native store flow goes unchanged to VerifyPayment.
        GooglePlayPaymentHelper.Instance.VerifyPayment(rawJson);
    }

    /// <summary>
    /// 获取Google play平台可消耗的物品
    /// </summary>
    /// <param name="rawJson"></param>
    private void GetGooglePlayInventory(string rawJson)
    {
        Debug.Log("GetGooglePlayInventory in unity: "+rawJson);
        // The raw JSON passed in is handed unchanged to GetQueryVerify.
        GooglePlayPaymentHelper.Instance.GetQueryVerify(rawJson);
    }


    // @param: code 状态码 0为成功
    private void onInitCallback(string code)
    {
        // Only logs; initialisation has no follow-up step here.
        if (code.Equals("0"))
        {
            Debug.Log("------------------------------init callback----------------------------------");
        }
    }

    // @param: code 状态码 0为成功
    private void onLoginCallback(string code)
    {
        if (code.Equals("0"))
        {
            // Only "0" closes the wait dialog and marks the player online; other codes leave both
            // unchanged.
            WaitUIHandle.Stop(false);
            Debug.Log("------------------------------login success----------------------------------");
            userInfo.online = true;
            // Every case, listed or default, runs the same block below.
            switch (platformFlag)
            {
                case (int)PlatformType.yyb:
                case (int)PlatformType.yyb_android:
                default:
                    // A successful login shows the login UI again on the Login(Clone) object,
                    // which LoginUIHandle hid for the SDK.
                    GameObject loginObject = GameObject.Find("Login(Clone)");

                    LoginUIHandle loginUIHandle = loginObject.GetComponent<LoginUIHandle>();
                    loginUIHandle.ShowLoginUI();
                    break;
            }

        }
    }

    //@param: code 状态码 0为成功
    private void onLogoutCallback(string code)
    {
        if (code.Equals("0"))
        {
            // A successful logout marks the account as changed, clears the token and returns to
            // the login UI.
            IsChangeAccout = true;
            userInfo.token = null;
            Debug.Log("------------------------------logout success----------------------------------");
            MainUIHandle.ReturnToLoginUI();
        }
    }

    //@param: code 状态码 0为成功
    private void onLogCancelCallback(string code)
    {
        if (code.Equals("0"))
        {
            Debug.Log("------------------------------logout cancel----------------------------------");
            // A cancelled login counts as offline, closes the wait dialog and shows the login
            // screen again, whose login button asks the SDK again.
            userInfo.online = false;
            WaitUIHandle.Stop(false);
            GameObject loginObject = GameObject.Find("Login(Clone)");
            if (loginObject != null)
            {
                loginObject.GetComponent<LoginUIHandle>().ShowLoginUI();
            }
        }
    }

    //@param: code 状态码 0为成功
    private void onRefreshCallback(string code)
    {
        if (code.Equals("0"))
        {
            Debug.Log("------------------------------refresh token----------------------------------");
            // Only the two listed platform cases show the login UI again on a token refresh; each
            // lookup is null-checked.
            switch (platformFlag)
            {
                case (int)PlatformType.yyb:
                case (int)PlatformType.yyb_android:
                    GameObject loginObject = GameObject.Find("Login(Clone)");
                    if (loginObject != null)
                    {
                        LoginUIHandle loginUIHandle = loginObject.GetComponent<LoginUIHandle>();
                        if (loginUIHandle != null)
                        {
                            loginUIHandle.ShowLoginUI();
                        }
                    }
                    break;
            }
        }
    }

    public static void reportPaymentSuccess()
    {
        Debug.Log("SDK_report_payment_success");
        InitAndroid();
        // Tells the native side that a payment succeeded.
        jo.Call("SDK_report_payment_success");
    }

    private void onPayResultCallback(string code)
    {
        // "0" only logs. "1" closes the wait dialog. Any other code does nothing here, so the wait
        // dialog started by Purchase stays open.
        if (code.Equals("0"))
        {
            Debug.Log("------------------------------pay success----------------------------------");
            switch (platformFlag)
            {
                case (int)PlatformType.yyb:
                case (int)PlatformType.yyb_android:
                    break;
            }
        }

        if (code.Equals("1"))
        {
            Debug.Log("------------------------------pay fail----------------------------------");
            WaitUIHandle.Stop(false);
        }
    }

    //@breif:cancel yingyongbao ui
    private void onCancelWaitUI(string code)
    {
        // For the two listed cases the dialog closes only if ChargeUIHandle.yyb_canPay is set;
        // otherwise queryYYBYuerCircleStart runs. All other platforms just close the dialog.
        if (code.Equals("0"))
        {
            Debug.Log("------------------------------cancel waiting----------------------------------");
            switch (platformFlag)
            {
                case (int)PlatformType.yyb:
                case (int)PlatformType.yyb_android:
                    if (ChargeUIHandle.yyb_canPay)
                    {
                        WaitUIHandle.Stop(false);
                    }
                    else
                    {
                        ChargeUIHandle.queryYYBYuerCircleStart();
                    }
                    break;
                default:
                    WaitUIHandle.Stop(false);
                    break;
            }
        }
    }

    //获取硬件平台
    //@param:flag 0123字符串 与PF定义一致
    private void onGetFlag(string flag)
    {
        // Convert.ToInt32 throws on a non-numeric flag. The native value replaces the one Awake
        // took from VersionController and is also written back there.
        platformFlag = Convert.ToInt32(flag);

        VersionController.Instance.PlatformNO = platformFlag;
        Debug.Log("------------------------------onGetFlag-" + platformFlag);
        // These setup calls run after the flag is stored, so each sees the platform type the
        // native side reported.
        ClientActivate.CreateOnPfType();
        InitGameProxy.InitGameProxyImpl();

        TalkingData.Create(gameObject);
    }

    private void onGetResumeFlag(string flag)
    {
        // "0" redraws all GUI managers.
        if (flag.Equals("0"))
        {
            dfGUIManager.RefreshAll(true);
        }
    }

    //@param: code 状态码 0为告知成功
    //传入的json为
    // 1. roleId: String类型。必填。用户的游戏账号ID，也就是游戏服务器的玩家角色唯一标示。注意：假如生成游服角色信息串时，没有游戏账号ID或为-1，“管理控制台”就无法自动关注用户，导致后续用户中心无法对用户进行及时运营，产生的订单也无法及时进行核查和发货。
    // 2. roleName: String 类型。必填。用户游戏账号名，也就是游戏服务器的玩家角色名称，可以空。
    // 3. roleLevel: String 类型。游戏账号的游戏等级，可以空。
    // 4. zoneId: String类型。必填。用户所在的区ID，即游戏服务器ID，一般为数值。注意：假如生成游服角色信息串时，没有游戏区ID，“管理控制台”就无法自动关注用区，导致后续用户中心无法对区进行及时监控，产生的订单也无法及时进行核查和发货。
    // 5. zoneName: String类型。必填。用户所在的区组名，即游戏服务器ID，可以空。
    private void onGetUserInfo(string code)
    {
        // Builds the same role JSON as SendRoleDataUca but returns it through setUserInfo instead
        // of SDK_extendInfoSubmit. zoneId is added as the raw server ID, while roleId is a string.
        if (code.Equals("0"))
        {
            Debug.Log("into c# getuserinfo");
            InitAndroid();
            //除index1以外 都需要调用此接口获取customerJson
            RoleProperty role = GameData.roleProperty;
            ServerInfo server = Network.GetServerInfo();

            JObject JCustomData = new JObject();
            JCustomData.Add("roleId", role.ID.ToString());
            JCustomData.Add("roleName", role.Name);
            JCustomData.Add("roleLevel", GameData.PlayerLevel.ToString());
            JCustomData.Add("zoneId", server.ID);
            JCustomData.Add("zoneName", server.Name);

            var customerJson = JCustomData.ToString();
            jo.Call("setUserInfo", customerJson);
        }
    }

    void initNotifyConfig()
    {
        // The notification_config JSON is loaded through the resource proxy and sent unchanged to
        // the native setNotifyConfig.
        string json = GameScriptProxy.Instance.resourceProxy.LoadJson("notification_config");

        InitAndroid();
        jo.Call("setNotifyConfig", json);
    }

    void setNotificationActive(bool value)
    {
        // Uses jo without InitAndroid, so initNotifyConfig must have run first, as it does in
        // Start.
        jo.Call("setNotificationActive", value);
    }

    private void setServerID(string param)
    {
        // The incoming string is not used. The current login server id is sent as an int.
        InitAndroid();
        int serverId = LoginSetting.Login_Data.LoginServer.ID;
        jo.Call("setServerID", serverId);
    }

    private void getPrint(string log)
    {
        // Writes native log text to the Unity console.
        Debug.Log(log);
    }

    private void getTokenCallback(string str)
    {
        // Stores the SDK user token in userInfo. Logout and onLogoutCallback clear it.
        userInfo.token = str;     
        Debug.Log("------------------------getUserToken:" + str);
    }

    private void getRefreshTokenCallback(string str)
    {
        // Stores the refresh token in userInfo.
        userInfo.yyb_refresh_token = str;     
        Debug.Log("------------------------getRefreshToken:" + str);
    }

    private void getIdCallback(string str)
    {
        // Stores the SDK user id in userInfo.
        userInfo.userId = str;
        Debug.Log("-----------------------------getUserId:" + str);
    }

    private void getNameCallback(string str)
    {
        // Stores the SDK user name in userInfo.
        userInfo.userName = str;
        Debug.Log("--------------------------------getUserName:" + str);
    }

    private void getInputTextCallback(string str)
    {
        // The native text goes into both userInfo.userName and the current text box, and the
        // cursor then moves to the end.
        userInfo.userName = str;
        currentInputBox.Text = str;
        currentInputBox.MoveCursorToEnd();
    }

    private void getPFCallback(string str)
    {
        // Stores the pf string in userInfo.
        userInfo.yyb_pf = str;
    }

    private void getPFKeyCallback(string str)
    {
        // Stores the pf key in userInfo.
        userInfo.yyb_pf_key = str;
    }

    private void getPayTokenCallback(string str)
    {
        // Stores the pay token in userInfo.
        userInfo.yyb_pay_token = str;
    }

    #region role_data

    /// <summary>
    /// Latch: once true, SendRoleData does not run again until a login path resets it.
    /// </summary>
    static bool _roleDataEnd = false;
    /// <summary>
    /// Records whether role data has arrived since the last login.
    /// </summary>
    static bool _roleDataFromRole = false;
    /// <summary>
    /// Records whether cortege data has arrived since the last login.
    /// </summary>
    static bool _roleDataFromCortege = false;

    private static void ResetRoleDataEndFlags()
    {
        // Clears all three role-data flags so the next login reports again.
        _roleDataEnd = false;
        _roleDataFromRole = false;
        _roleDataFromCortege = false;

        // Also clears the account in the TalkingData class.
        TalkingData.ClearAccount();
    }

    public static void OnRoleDataEnd(bool isRole, bool isCortege)
    {
        // Flags only ever become true here; a false argument keeps the earlier value. For example,
        // (true,false) and then (false,true) sends once, on the second call.
        _roleDataFromRole = isRole ? true : _roleDataFromRole;
        _roleDataFromCortege = isCortege ? true : _roleDataFromCortege;
        if (!_roleDataFromRole || !_roleDataFromCortege || _roleDataEnd)
        {
            return;
        }
        _roleDataEnd = true;

        // Runs at most once per login because _roleDataEnd was just set.
        SendRoleData();
    }

    static void SendRoleData()
    {
        // Platforms without a case send no role data.
        switch ((PlatformType)platformFlag)
        {
            case PlatformType.ucloud:
                SendRoleDataUca();
                break;
            case PlatformType.junlewan:
                SendRoleData360a();
                break;
            case PlatformType.kugou_a:
                SendRoleDataKGa();
                break;
            case PlatformType.ios_ovr:
            case PlatformType.xiao_mi:
            case PlatformType.google_play:
                // Three platform cases send no JSON; they set the account info in the TalkingData
                // class instead.
                TalkingData.SetAccountInfo();
                break;
        }
    }

    static void SendRoleDataUca()
    {
        // Builds the role JSON from GameData and the current server info.
        RoleProperty role = GameData.roleProperty;
        ServerInfo server = Network.GetServerInfo();

        //customerJson为游戏CP自定义数据。
        //研发SDK接入获得customerJson的途径：
        JObject JCustomData = new JObject();
        JCustomData.Add("roleId", role.ID.ToString());
        JCustomData.Add("roleName", role.Name);
        JCustomData.Add("roleLevel", GameData.PlayerLevel.ToString());
        JCustomData.Add("zoneId", server.ID);
        // zoneId and zoneName are added as the raw server fields, not converted to strings.
        JCustomData.Add("zoneName", server.Name);

        var customerJson = JCustomData.ToString();
        // Sent to native through ExtendInfoSubmit.
        ExtendInfoSubmit(customerJson);
    }

    static void SendRoleData360a()
    {
        RoleProperty role = GameData.roleProperty;

        //customerJson为游戏CP自定义数据。
        //研发SDK接入获得customerJson的途径：
        //调用sdk提供的获取json数据接口，例如：var customerJson = JSON.stringify({"score":"100"});
        JObject JCustomData = new JObject();
        // The only field is score, taken from TeamFightCapacity as a string.
        JCustomData.Add("score", role.TeamFightCapacity.ToString());
        var customerJson = JCustomData.ToString();
        ExtendInfoSubmit(customerJson);
    }

    static void SendRoleDataKGa()
    {
        RoleProperty role = GameData.roleProperty;

        JObject JCustomData = new JObject();
        JCustomData.Add("roleId", role.ID.ToString());
        JCustomData.Add("roleName", role.Name);
        // roleLevel is the raw PlayerLevel value here, not converted with ToString as in the other
        // two payloads.
        JCustomData.Add("roleLevel", GameData.PlayerLevel);
        var customerJson = JCustomData.ToString();
        ExtendInfoSubmit(customerJson);
    }

    #endregion

    #region 联运绑定用户信息



    // @param: code 状态码 0为成功
    private void closeGameCallback(string str)
    {
        // Detaches the exit-dialog handlers before the application quits.
        exitGame.transform.Find("MessageBox/Panel_back/ButtonOk").GetComponent<dfControl>().Click -= CloseGame;
        exitGame.transform.Find("MessageBox/Panel_back/ButtonOk").GetComponent<dfControl>().Click -= Cancel;
        Application.Quit();
    }

    public void CloseGame(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // For the five listed cases the native Quit runs first, and the code then still falls
        // through to Application.Quit below.
        switch ((PlatformType)platformFlag)
        {
            case PlatformType.samsung_a:
            case PlatformType.samsung_i:
            case PlatformType.samsung_new:
            case PlatformType.r2game:
            case PlatformType.android_changxiang:
                Quit();
                break;
        }

        //-存在闪退的问题 (-)已修复
        if (platformFlag == (int)PlatformType.kugou_a)
        {
            Quit();
            return;
        }

        exitGame.transform.Find("MessageBox/Panel_back/ButtonOk").GetComponent<dfControl>().Click -= CloseGame;
        exitGame.transform.Find("MessageBox/Panel_back/ButtonOk").GetComponent<dfControl>().Click -= Cancel;
        Application.Quit();
    }

    public void Cancel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Detaches the handlers before the panel is destroyed.
        exitGame.transform.Find("MessageBox/Panel_back/ButtonOk").GetComponent<dfControl>().Click -= CloseGame;
        exitGame.transform.Find("MessageBox/Panel_back/ButtonOk").GetComponent<dfControl>().Click -= Cancel;
        // After Destroy, Unity's == treats exitGame as null, so the next Escape builds a new
        // panel.
        Destroy(exitGame.gameObject);
        // Redraws all GUI once the panel is gone.
        dfGUIManager.RefreshAll(true);
    }


    void Update()
    {
        //-调试查找全局搜索字符串(点击Home键保持游戏后台运行)
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // On five listed platforms Escape goes straight to the native Quit. All others show
            // the exit panel, which is created only if none exists.
            bool isGamePause = false;
            switch ((PlatformType)platformFlag)
            {
                case PlatformType.junlewan:
                case PlatformType.lenovo:
                case PlatformType.yyh:
                case PlatformType.handjoy:
                case PlatformType.ucloud:
                    isGamePause = true;
                    break;
            }

            //快速游戏需要点击Home键保持游戏后台运行
            if (isGamePause)
            {
                Quit();
            }
            //使用第三方退出游戏提示框
            else
            {
                if (exitGame == null)
                {
                    exitGame = Instantiate(ResourceManager.Instance.LoadResource("UIPanel/CommonPanel/ExitGame")) as GameObject;
                }

                // The OK button runs CloseGame and the cancel button runs Cancel.
                exitGame.transform.Find("MessageBox/Panel_back/ButtonOk").GetComponent<dfControl>().Click += CloseGame;
                exitGame.transform.Find("MessageBox/Panel_back/ButtonCancel").GetComponent<dfControl>().Click += Cancel;
            }
        }
    }

    #endregion //联运绑定用户信息

    #region Device_orientation_state
    private DeviceOrientation currentOrientation;
    #endregion
}
