/*
 * Contracts through which code reaches shared game services. ICommonProxy covers UI helpers
 * (icons, names, hints, message boxes, prize and shop dialogs, a wait indicator), and
 * IFightCallbackProxy covers fight-end callbacks and the result screen. IGameDataProxy gives role,
 * hero and VIP data, INetProxy sends a message by event id, and IResourceProxy loads assets,
 * tables and scripts. Only signatures are given here, so each call's effect comes from the class
 * behind it.
 */
using System.Collections.Generic;

public interface ICommonProxy
{
    void SetIcon(dfSprite sprite, int objectType, int typeID, bool noSuitEffect = false);
    string GetObjectName(int objectType, int typeID);
    string GetObjectDesc(int objectType, int typeID);
    ScopeType ExchangeScopetype(int damageScope);
    void DisplayTipString(int requestType, int responseType);
    /// <summary>
    /// r, g and b default to 255 each, so a call that passes only content uses (255, 255, 255).
    /// </summary>
    void DisplayHint(string content, int r = 255, int g = 255, int b = 255);
    dfButton HotDotTip(dfControl root, UnityEngine.Vector2 v2, int number = 1, bool isNumber = false);
    string GetTipString(int requestType, int responseType);
    void ShowInfo(int objectType, int typeID);
    string StringToMD5(string inputString);
    dfControl GetDfControl(string resourcePath);
    void DisplayPrize(UnityEngine.GameObject parent, List<PrizeTable> list, string title);
    void DisplayPrizeWithWebData(UnityEngine.GameObject parent, Dictionary<string, object> attachList, string title);
    void ShowSpriteNumber(string preFixStr, int showNumber, params dfSprite[] spriteArrary);
    void ShowVipNumber(int showNumber, dfSprite spriteTens, dfSprite spriteSingle);
    /// <summary>
    /// For Strcat("{0}", x) with one argument, C# picks this object overload over the params one.
    /// Passing an object[] instead binds to the params overload, with that array as args.
    /// </summary>
    string Strcat(string strFormat, object arg0);
    string Strcat(string strFormat, params object[] args);
    void SendQueryLineupMsg(object roleID);
    System.DateTime timeStampToDateTime(string timeStamp);
    UnityEngine.GameObject CreateView(string name);
    void DestroyView();
    /// <summary>
    /// Every parameter after showText has a default: showTitle is "tip_title", and UIStyle and
    /// contentStyle are 1.
    /// </summary>
    dfControl ShowMessageBox(string showText, string showTitle = "tip_title", string okName = "", string cancelName = "", int UIStyle = 1, int contentStyle = 1, int costGold = 0, string plusTip = "", int typeID = 0);
    /// <summary>
    /// Button handlers are set apart from ShowMessageBox, and MessageClickHandler takes no
    /// parameters, so a handler gets no detail about the box.
    /// </summary>
    void SetClickOK(MessageClickHandler h);
    void SetClickCancel(MessageClickHandler h);
    void ShowChargeTip();
    /// <summary>
    /// waitSecond defaults to 20 and tipKey to "wait_server_tip_default"; WaitStop takes an
    /// IsOverTime flag that is false by default.
    /// </summary>
    void WaitStart(int waitSecond = 20, string tipKey = "wait_server_tip_default");
    void WaitStop(bool IsOverTime = false);
    void CreateMainFrameUI(UnityEngine.GameObject root, int type);
    void RefreshNameSys();
    void EventInformerForceRefresh();
    void PrintMsg(Dictionary<string, object> msg);
    Dictionary<int, object> GetServiceData();
    RoleProperty GetRoleProperty();
    int GetVipCount(int vipLevel, VipProperty vipProperty);
    List<ItemProperty> GetItemListOrder();
    void ShowActivityRule(UnityEngine.GameObject parent, string showTitle, string showContent);
    void RefreshFamilyHome();
    void OneBoxPreviewUIHandleCreate(dfControl rootPanel, dfControl scp, Newtonsoft.Json.Linq.JObject prize);
    void TianJiangCreate(Dictionary<string, object> Msg, int type);
    void ActivityRuleUIHandleCreate(string showTitle, string showContent);
    void HuoDongHot();
    void ShowChargeUI();
    /// <summary>
    /// The patch box takes a ShopSureCallback, whose buyOrder and buyCount default to 0 and 1.
    /// CreateExchangeTipsBox takes a CommonShopSureCallback instead.
    /// </summary>
    void CreateExchangePatchBox(UnityEngine.GameObject parent, string shopType, int priceType, int price, int limitCount, int objectType, int attachType, int attachCount, ShopSureCallback callback);
    void CreateExchangeTipsBox(UnityEngine.GameObject parent, string shopType, int priceType, int price, int objectType, int attachType, int attachCount, CommonShopSureCallback callback, object commonGoods = null);
    void CreateVipUpTipsBox(eShopType shopType, UnityEngine.GameObject parent, string chanceName, int todayHasBuy = 0, int nextBuyLimit = 0, ShopSureCallback callback = null);
}

public interface IFightCallbackProxy
{
    void SetFightEndCallBack(FightEndCallBack callback);
    void SetFightEndCallBackEx(FightEndCallBackEx callbackEx);
    void CreateFightEndUI(Dictionary<string, object> msg);
}

public interface IGameDataProxy
{
    long RoleId { get; }
    RoleProperty Role { get; }
    long RoleCortegeId { get; }
    int PlayerLevel { get; }
    List<CortegeProperty> CortegeListOrder { get; }
    /// <summary>
    /// Takes a raw int rather than a RolePropertyDef, so a member must be cast, as in
    /// (int)RolePropertyDef.vipLevel, which is 10.
    /// </summary>
    int GetRoleProperty(int def);
    Dictionary<int, object> ServiceData();
    string GetStringProperty(string fieldKey);
    PlatformType GetPlatformType();
    int GetVipPropertyInt(VipProperty vp, int vipLevel = -1);
    int GetVipPropertyNextInt(VipProperty vp);
}

public interface INetProxy
{
    void SendCommonMsg(eMsgEventID EventID, Dictionary<string, object> msg);
}

public interface IResourceProxy
{
    UnityEngine.Object LoadResource(string resName);
    UnityEngine.Sprite[] LoadAll(string resName);
    System.IO.Stream LoadCsv(string resName, bool IsEncrypt = false);
    string LoadJson(string resName);
    System.IO.Stream LoadSkill(string resName);
    System.IO.Stream LoadString(string resName);
    void LoadScript(UnityEngine.GameObject go, string typeName);
    /// <summary>
    /// This overload adds a method name and params arguments; when no extra arguments are given,
    /// parameters is an empty array.
    /// </summary>
    void LoadScript(UnityEngine.GameObject go, string typeName, string methodName, params object[] parameters);
    UnityEngine.Object GetResourceInRuntime(string path);
}
