/*
 * Keeps the player's login state: credentials and login type in PlayerPrefs, and a short
 * recent-server list in a JSON file under the persistent data path. The in-memory state is shared
 * statics: Login_Data, serverInfo and PlayerNameDic, the player name per server ID. init must run
 * first; it builds Login_Data from PlayerPrefs and loads the server list. SaveLoginData writes the
 * prefs back and moves the current server to the end of the list. It also classifies the build's
 * platform number, which decides whether the one-shot cached auto-login is allowed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Collections.Generic;
using System.Net;

public class LoginSetting : MonoBehaviour
{
    /// <summary>
    /// Explicit values start at 1, so a zero read back as this type matches no member.
    /// </summary>
    public enum UpdateType
    {
        None = 1,
        All = 2,
        One = 3,
    }

    /// <summary>
    /// Backing store for Login_Data; null until init runs, and replaced wholesale by
    /// SaveLastMobileLoginInfo.
    /// </summary>
    private static LoginData _longin_data;
    public static LoginData Login_Data
    {
        get { return _longin_data; }
        set { _longin_data = value; }
    }
    /// <summary>
    /// Player names keyed by server ID, filled from the "PlayerName" field of the saved list and
    /// written back by ServerInfoToJson.
    /// </summary>
    public static Dictionary<int, string> PlayerNameDic = new Dictionary<int, string>();
    /// <summary>
    /// Recently used servers, oldest first, reloaded from server_list.txt by GetServerList.
    /// </summary>
    public static List<ServerInfo> serverInfo;
    private static string HOST
    {
        get
        {
            // Reads element 2 of the "host_addr" config array, the target of the POST in
            // uploadBug.
            return JSONConfigManager.GetArrayConfigData("host_addr")[2].ToString();
        }
    }
    /// <summary>
    /// Each PlayerPrefs key that is missing falls back to an empty string.
    /// </summary>
    public static void init()
    {
        _longin_data = new LoginData();
        if (PlayerPrefs.HasKey("username"))
        {
            _longin_data.UserName = PlayerPrefs.GetString("username");
        }
        else
        {
            _longin_data.UserName = string.Empty;
        }
        if (PlayerPrefs.HasKey("password"))
        {
            _longin_data.PassWord = PlayerPrefs.GetString("password");
        }
        else
        {
            _longin_data.PassWord = string.Empty;
        }
        if (PlayerPrefs.HasKey("md5password"))
        {
            _longin_data.PassWordMD5 = PlayerPrefs.GetString("md5password");
        }
        else
        {
            _longin_data.PassWordMD5 = string.Empty;
        }
        // With no saved LoginAction, the login type becomes MobileLogin and the user name is
        // replaced by the device's unique identifier, discarding any saved "username".
        if (PlayerPrefs.HasKey("LoginAction"))
        {
            _longin_data.LoginAction = (LoginData.LoginType)PlayerPrefs.GetInt("LoginAction");
        }
        else
        {
            _longin_data.LoginAction = LoginData.LoginType.MobileLogin;
            _longin_data.UserName = SystemInfo.deviceUniqueIdentifier;
        }
        _longin_data.LoginServer = null;
        // Cleared before GetServerList so the dictionary holds only names from the current file.
        PlayerNameDic = new Dictionary<int, string>();
        GetServerList(_longin_data.UserName);
    }
    /// <summary>
    /// LoginServer must be set, since its ID is read unguarded. Only the MD5 password is kept; the
    /// plain "password" key is always overwritten with an empty string.
    /// </summary>
    public static void SaveLoginData()
    {
        PlayerPrefs.SetString("username", _longin_data.UserName);
        PlayerPrefs.SetString("password", string.Empty);
        PlayerPrefs.SetString("md5password", _longin_data.PassWordMD5);
        PlayerPrefs.SetInt("LoginAction", Convert.ToInt32(_longin_data.LoginAction));

        // Reloads the file first so the list is rebuilt from disk, not from whatever serverInfo
        // held.
        GetServerList(_longin_data.UserName);
        // Removes the current server's old entry, if any, so the Add below moves it to the end
        // instead of duplicating it.
        for (int i = 0; i < serverInfo.Count; i++)
        {
            if (serverInfo[i].ID == _longin_data.LoginServer.ID)
            {
                serverInfo.Remove(serverInfo[i]);
                break;
            }
        }
        serverInfo.Add(_longin_data.LoginServer);
        // After adding, only the first entry is dropped. For example, [1,2,3,4] plus server 5
        // becomes [2,3,4,5], while logging into 2 again gives [1,3,4,2].
        if (serverInfo.Count > 4)
        {
            serverInfo.Remove(serverInfo[0]);
        }
        // An empty name entry makes ServerInfoToJson write a "PlayerName" field for the new
        // server.
        if (!PlayerNameDic.ContainsKey(_longin_data.LoginServer.ID))
        {
            PlayerNameDic.Add(_longin_data.LoginServer.ID, string.Empty);
        }
        StreamWriter sw = new StreamWriter(Path.Combine(Application.persistentDataPath, "server_list.txt"));
        string json = ServerInfoToJson(serverInfo);
        sw.Write(json);
        sw.Close();
    }

    /// <summary>
    /// The MD5 is computed from the plain password given here; SaveLoginData then persists it and
    /// updates the server list.
    /// </summary>
    public static void BindAccount(string account, string password, LoginData.LoginType loginType)
    {
        _longin_data.UserName = account;
        _longin_data.PassWord = password;
        _longin_data.PassWordMD5 = CommonUtil.StringToMD5(password);
        _longin_data.LoginAction = loginType;

        SaveLoginData();
    }

    /// <summary>
    /// Replaces the shared object itself, so later changes to logindata are seen through
    /// Login_Data.
    /// </summary>
    public static void SaveLastMobileLoginInfo(LoginData logindata)
    {
        _longin_data = logindata;
    }

    /// <summary>
    /// The username argument is not read. A missing file yields an empty list; otherwise the whole
    /// file must parse as a JSON array.
    /// </summary>
    public static void GetServerList(string username)
    {
        string path = Path.Combine(Application.persistentDataPath, "server_list.txt");
        if (!File.Exists(path))
        {
            serverInfo = new List<ServerInfo>();
            Debug.Log("local serverlist is null");
            return;
        }
        FileStream fs = new FileStream(path, FileMode.Open);
        StreamReader sr = new StreamReader(fs);//构造一个StreamReader对象准备读取文本  
        string data = sr.ReadToEnd();//读取所有数据 ，也可以一行一行读  
        sr.Close();                    //关闭数据流  
        fs.Close();                  //关闭文件  
        JArray ase = JArray.Parse(data);
        serverInfo = JsonToServerInfo(ase);
    }

    public static bool IsSyAdvert(PlatformType pfType)
    {
        // Every platform value at or above GarsatecAdvert counts.
        return pfType >= PlatformType.GarsatecAdvert;
    }

    public static bool IsCpsIos(PlatformType pfType)
    {
        // The range is half-open: CpsIosFrom is included and CpsIosTo is not.
        return PlatformType.CpsIosFrom <= pfType && pfType < PlatformType.CpsIosTo;
    }

    public static bool IsCpsAndroid(PlatformType pfType)
    {
        return PlatformType.CpsAndroidFrom <= pfType && pfType < PlatformType.CpsAndroidTo;
    }

    public static bool IsCpsPlatform(PlatformType pfType)
    {
        return IsCpsIos(pfType) || IsCpsAndroid(pfType);
    }

    /// <summary>
    /// 判断是否为第三方平台
    /// </summary>
    /// <returns></returns>
    public static bool IsThirdParty()
    {
        // Any CPS platform, iOS or Android, is collapsed to CpsIosFrom, so that single case below
        // covers the whole CPS range.
        var pfType = (PlatformType)VersionController.Instance.PlatformNO;
        if (IsCpsPlatform(pfType)) 
        {
            pfType = PlatformType.CpsIosFrom;
        }

        // The listed platforms are first-party; any other value, including numbers with no named
        // member, is third-party.
        switch (pfType)
        {
            case PlatformType.Test:
            case PlatformType.GoogleEn:
            case PlatformType.IOS:
            case PlatformType.Android:
            case PlatformType.HTV:
            case PlatformType.Xy:
            case PlatformType.Yt:
            case PlatformType.Tp:
            case PlatformType.CpsIosFrom:
                return false;
            default:
                break;
        }
        return true;
    }

    public static bool HasUpdate()
    {
        return true;
    }

    public static UpdateType GetUpdateType() 
    {
        return UpdateType.All;
    }

    public static int PlatformNo 
    {
        get { return VersionController.Instance.PlatformNO; }
    }

    public static int GetCSharpNO()
    {
        return VersionController.Instance.CShapNO;
    }

    public static int GetResoucesNO()
    {
        return VersionController.Instance.CurVersionControll.Version;
    }

    public static void SendLoginFailMsg()
    {
        Debug.Log(NetConncect.instance.HOST);
    }
    /// <summary>
    /// The message is sent as UTF-8 bytes in a form-encoded POST to HOST, with the proxy disabled,
    /// after the end of the frame. The call blocks until the response body has been read.
    /// </summary>
    static IEnumerator uploadBug(string butMsg)
    {
        yield return new WaitForEndOfFrame();
        Encoding encode = Encoding.GetEncoding("utf-8");
        string content = butMsg;
        byte[] arr = encode.GetBytes(content);

        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(HOST);
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        request.ContentLength = arr.Length;
        request.Proxy = null;

        Stream outStream = request.GetRequestStream();
        outStream.Write(arr, 0, arr.Length);
        outStream.Close();

        HttpWebResponse myResponse = (HttpWebResponse)request.GetResponse();
        StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.Default);
        string response = reader.ReadToEnd();
    }
    /// <summary>
    /// Each element must be an object with a "Notice" object, because the Notice lines index into
    /// it directly. A missing PlayerName leaves any existing dictionary entry unchanged.
    /// </summary>
    public static List<ServerInfo> JsonToServerInfo(JArray serverlist)
    {
        List<ServerInfo> sl = new List<ServerInfo>();
        foreach (JObject item in serverlist)
        {
            ServerInfo p = new ServerInfo();
            p.ID = Convert.ToInt32(item["ID"]);
            if (item["PlayerName"] != null)
            {
                if (PlayerNameDic.ContainsKey(p.ID))
                {
                    PlayerNameDic[p.ID] = Convert.ToString(item["PlayerName"]);
                }
                else
                {
                    PlayerNameDic.Add(p.ID, Convert.ToString(item["PlayerName"]));
                }
            }

            p.Name = Convert.ToString(item["Name"]);
            p.Status = Convert.ToInt32(item["Status"]);
            p.Port = Convert.ToInt32(item["Port"]);
            p.IP = Convert.ToString(item["IP"]);
            p.Pri = Convert.ToInt32(item["Pri"]);

            p.Status_Name = Convert.ToString(item["Status_Name"]);
            p.Version = Convert.ToInt32(item["Version"]);
            JObject a = item["Notice"] as JObject;
            p.Notice = new ServerNoticeInfo();
            p.Notice.Title = Convert.ToString(item["Notice"]["Title"]);
            p.Notice.Content = Convert.ToString(item["Notice"]["Content"]);
            p.Notice.Team = Convert.ToString(item["Notice"]["Team"]);
            p.Notice.Date = Convert.ToString(item["Notice"]["Date"]);
            sl.Add(p);
        }
        return sl;
    }

    /// <summary>
    /// The JSON is built by hand. String fields go through JsonConvert.ToString for quoting and
    /// escaping, and numeric fields are written raw. "PlayerName" appears only for IDs present in
    /// PlayerNameDic.
    /// </summary>
    public static string ServerInfoToJson(List<ServerInfo> serverList)
    {
        StringBuilder sb = new StringBuilder("[");
        foreach (ServerInfo item in serverList)
        {
            sb.Append("{");
            sb.Append(string.Format("\"ID\":{0},", item.ID));
            if (PlayerNameDic.ContainsKey(item.ID))
            {
                sb.Append(string.Format("\"PlayerName\":{0},", JsonConvert.ToString(PlayerNameDic[item.ID])));
            }
            sb.Append(string.Format("\"IP\":{0},", JsonConvert.ToString(item.IP)));
            sb.Append(string.Format("\"Port\":{0},", item.Port));
            sb.Append(string.Format("\"Name\":{0},", JsonConvert.ToString(item.Name)));
            sb.Append(string.Format("\"Status_Name\":{0},", JsonConvert.ToString(item.Status_Name)));
            sb.Append(string.Format("\"Status\":{0},", item.Status));
            sb.Append(string.Format("\"Pri\":{0},", item.Pri));
            sb.Append("\"Notice\":{");
            sb.Append(string.Format("\"Title\":{0},", JsonConvert.ToString(item.Notice.Title)));
            sb.Append(string.Format("\"Content\":{0},", JsonConvert.ToString(item.Notice.Content)));
            sb.Append(string.Format("\"Team\":{0},", JsonConvert.ToString(item.Notice.Team)));
            sb.Append(string.Format("\"Date\":{0},", JsonConvert.ToString(item.Notice.Date)));
            // Each field, and each object in the array, is written followed by a comma, including
            // the last one.
            sb.Append("},");
            sb.Append(string.Format("\"Version\":{0},", item.Version));
          
            sb.Append("},");
        }
        sb.Append("]");
        return sb.ToString();
    }
    /// <summary>
    /// Turns auto-login on and snapshots the user, MD5 password and server address under separate
    /// cache keys. LoginServer must not be null.
    /// </summary>
    public static void SaveCacheLogin(LoginData data)
    {
        PlayerPrefs.SetInt("AutoLogin", 1);
        PlayerPrefs.SetString("UserNameCache", data.UserName);
        PlayerPrefs.SetString("PassWordCache", string.Empty);
        PlayerPrefs.SetString("PassWordMD5Cache", data.PassWordMD5);
        PlayerPrefs.SetInt("ServerIDCache", data.LoginServer.ID);
        PlayerPrefs.SetString("ServerIPCache", data.LoginServer.IP);
        PlayerPrefs.SetInt("ServerPortCache", data.LoginServer.Port);
    }
    /// <summary>
    /// Third-party platforms never auto-login. An unset "AutoLogin" reads as 0, which also gives
    /// false.
    /// </summary>
    public static bool IsAutoLogin()
    {
        if(IsThirdParty())
        {
            return false;
        }

        return PlayerPrefs.GetInt("AutoLogin") == 1;
    }
    /// <summary>
    /// data.LoginServer must already exist, since its fields are set in place.
    /// </summary>
    public static LoginData GetCacheLogin(LoginData data)
    {
        data.UserName = PlayerPrefs.GetString("UserNameCache");
        data.PassWord = PlayerPrefs.GetString("PassWordCache");
        data.PassWordMD5 = PlayerPrefs.GetString("PassWordMD5Cache");
        data.LoginServer.ID = PlayerPrefs.GetInt("ServerIDCache");
        data.LoginServer.IP = PlayerPrefs.GetString("ServerIPCache");
        data.LoginServer.Port = PlayerPrefs.GetInt("ServerPortCache");
        // Setting -1 turns auto-login off, so each SaveCacheLogin allows a single automatic login.
        PlayerPrefs.SetInt("AutoLogin", -1);
        return data;
    }
}
