/*
 * Collects device and advertising identifiers and packages them for reporting. InitAdertIds runs
 * once and fills the static ActivateArgs holder. Model, network type and IP come from Unity's
 * SystemInfo and Network APIs, while idfa, mac and imei come from an Android Java helper through
 * Identify, or on iOS partly from native functions whose results arrive later through a
 * MonoBehaviour callback. Assigning each of those three marks it filled, and once all three are
 * filled VersionManager.LoadLoginLevelFromAdvert runs. GetFeatures and GetReportParams trigger
 * InitAdertIds if needed and return string dictionaries, the latter Base64-encoding its values,
 * while any failure during init falls back to fixed per-platform placeholder strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// 广告工具
/// </summary>
public static class AdvertTool  {

    #region private properties

    /// <summary>
    /// Set before the lookups start, so a run that throws is not retried and later calls return at
    /// once.
    /// </summary>
    private static bool _initFlag = false;
    /// <summary>
    /// Used both to turn strings into bytes before Base64 encoding and back after decoding;
    /// characters outside ASCII become '?' before encoding.
    /// </summary>
    private static Encoding _base64Encodeing = System.Text.Encoding.ASCII;

    /// <summary>
    /// Kinds of identifier that can be requested; the lookup tables in Identify and
    /// IosIdentifyInitHandler each cover only some of them, and a type missing from a table falls
    /// through to a default value.
    /// </summary>
    enum eIdentifyTypes
    {
        imei,
        subid,
        md5,
        all,
        mobile1,
        mobile2,
        mobile3,
        duid,
        vdid,
        deviceName,
        systemName,
        systemVersion,
        trackEnabled,
        generation,
        dpi,
        resolution,

        idfa,
        mac,
        model,
        net,
        ip,
    }

    #endregion    

    #region public interface
    /// <summary>
    /// 初始化获取idfa
    /// </summary>
    public static void InitAdertIds()
    {
        if (_initFlag)
        {
            return;
        }
        _initFlag = true;

        try
        {
            // testFlag is false, so real platform lookups are made; on Android the constructor
            // binds to the Java helper, and if that throws the catch below supplies placeholders.
            Identify _identify = new Identify(false);
            // common
            ActivateArgs.Model = _identify.GetIdentify(eIdentifyTypes.model);
            // Model, Net and Ip are plain fields, so assigning them does not count toward
            // ArgsInited.
            ActivateArgs.Net = _identify.GetIdentify(eIdentifyTypes.net);
            ActivateArgs.Ip = _identify.GetIdentify(eIdentifyTypes.ip);

            // Off iOS all three identifiers are read synchronously, and the third assignment,
            // Imei, completes ArgsInited and triggers the login-level load.
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                ActivateArgs.Idfa = _identify.GetIdentify(eIdentifyTypes.idfa);
                ActivateArgs.Mac = _identify.GetIdentify(eIdentifyTypes.mac);
                ActivateArgs.Imei = _identify.GetIdentify(eIdentifyTypes.imei);
            }
            else
            {
                // InitIdentify returns true when it has started a native request whose value
                // arrives later through the handler's callback; only when it returns false is a
                // synchronous value read here. With the tables below, idfa and mac go native
                // whenever a host object is found.
                if (!IosIdentifyInitHandler.InitIdentify(eIdentifyTypes.idfa))
                {
                    ActivateArgs.Idfa = _identify.GetIdentify(eIdentifyTypes.idfa);
                }
                if (!IosIdentifyInitHandler.InitIdentify(eIdentifyTypes.mac))
                {
                    ActivateArgs.Mac = _identify.GetIdentify(eIdentifyTypes.mac);
                }
                // imei has no native function, so on iOS it is always set here, to the default
                // "0000000000000000", and ArgsInited then waits only on the idfa and mac
                // callbacks.
                if (!IosIdentifyInitHandler.InitIdentify(eIdentifyTypes.imei))
                {
                    ActivateArgs.Imei = _identify.GetIdentify(eIdentifyTypes.imei);
                }
            }
            
        }
        catch
        {
            // Reached if Identify construction or any lookup throws; assigning all three
            // placeholders completes ArgsInited at once and overwrites any values set before the
            // exception.
            Debug.Log("########## AdvertTool.InitAdertIds failed. use test idfa/mac values");
            string idfa;
            string mac;
            string imei;
            // For example on Android GetFeatures then sends IDFA_ANDROID, MAC_ANDROID and
            // IMEI_ANDROID after upper-casing.
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                idfa = "idfa_android";
                mac = "mac_android";
                imei = "imei_android";
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                idfa = "idfa_ios";
                mac = "mac_ios";
                imei = "imei_ios";
            }
            else
            {
                idfa = "idfa_pc";
                mac = "mac_pc";
                imei = "imei_pc";
            }
            ActivateArgs.Idfa = idfa;
            ActivateArgs.Mac = mac;
            ActivateArgs.Imei = imei;
        }
    }   
    
    /// <summary>
    /// 特征字典
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, string> GetFeatures()
    {
        // Lazy init: on iOS the idfa and mac read below can still be the unset placeholders "idfa"
        // and "mac" if their callbacks have not yet arrived, sent upper-cased as "IDFA" and "MAC".
        if (!_initFlag)
        {
            InitAdertIds();
        }

        // ad_channel and ad_id are not cached; each call reads them from
        // DataInterface.JAdvertConfig through the ActivateArgs getters.
        Dictionary<string, string> dict = new Dictionary<string, string>()
        {
            {"idfa", ActivateArgs.Idfa.ToUpper()},            
            {"mac", ActivateArgs.Mac.ToUpper()},
            {"imei", ActivateArgs.Imei.ToUpper()},

            {"ad_channel", ActivateArgs.AdChannel},
            {"ad_id", ActivateArgs.AdId.ToString()},
        };
        return dict;
    }

    /// <summary>
    /// Model keeps its case while net, idfa and mac are upper-cased before encoding; for example
    /// Net "wifi" is sent as the Base64 of "WIFI", which is "V0lGSQ==".
    /// </summary>
    public static Dictionary<string, string> GetReportParams()
    {
        if (!_initFlag)
        {
            InitAdertIds();
        }

        Dictionary<string, string> dict = new Dictionary<string, string>()
        {
            {"device_type", Base64Encode(ActivateArgs.Model)},
            {"net_type", Base64Encode(ActivateArgs.Net.ToUpper())},

            {"idfa", Base64Encode(ActivateArgs.Idfa.ToUpper())},
            {"mac", Base64Encode(ActivateArgs.Mac.ToUpper())},

        };
        return dict;
    }
    #endregion

    #region private encode&decode

    /// <summary>
    /// Sizes the output exactly: Base64 writes 4 characters for each started group of 3 bytes, so 4
    /// bytes give ceil(4/3) * 4 = 8 characters including padding, and the array is filled
    /// completely.
    /// </summary>
    private static String Base64Encode(string str)
    {
        byte[] bytes = _base64Encodeing.GetBytes(str);
        int inArrayLength = (int)Math.Ceiling(((double)bytes.Length / 3d)) * 4;
        char[] charArray = new char[inArrayLength];

        Convert.ToBase64CharArray(bytes, 0, bytes.Length, charArray, 0);

        return new string(charArray);
    }

    /// <summary>
    /// Inverse of Base64Encode; input that is not valid Base64 makes Convert.FromBase64CharArray
    /// throw a FormatException.
    /// </summary>
    private static String Base64Decode(string base64)
    {
        char[] charArray = base64.ToCharArray();

        byte[] bytes = Convert.FromBase64CharArray(charArray, 0, charArray.Length);

        return _base64Encodeing.GetString(bytes);
    }
    #endregion

    #region inner classes

    /// <summary>
    /// Key of the imei in the activation arguments, and the value sent when none was read (the
    /// unset imei, upper-cased as GetFeatures sends it).
    /// </summary>
    public static class Activate
    {
        public const string ImeiKey = "imei";
        public const string ImeiFlag = "IMEI";
    }
    
    /// <summary>
    /// 激活参数
    /// </summary>
    public static class ActivateArgs
    {
        /// <summary>
        /// These flags start false and become true only through the property setters, even when the
        /// value assigned equals the placeholder.
        /// </summary>
        private static bool _idfaInited = false;
        private static bool _macInited = false;
        private static bool _imeiInited = false;

        /// <summary>
        /// Placeholders returned until the matching setter runs.
        /// </summary>
        private static string _idfa = "idfa";
        private static string _mac = "mac";
        private static string _imei = "imei";

        /// <summary>
        /// Plain fields with no init tracking; InitAdertIds overwrites them from Identify.
        /// </summary>
        public static string Model = "unknown";
        public static string Net = "unknown";
        public static string Ip = "0.0.0.0";

        /// <summary>
        /// True once Idfa, Mac and Imei have each been assigned at least once, whatever the values.
        /// </summary>
        public static bool ArgsInited
        {
            get
            {
                return _idfaInited
                    && _macInited
                    && _imeiInited;
            }
        }

        /// <summary>
        /// Runs after every identifier assignment, so once all three are set, each further
        /// assignment, such as a late iOS callback or the fallback in InitAdertIds, calls
        /// VersionManager.LoadLoginLevelFromAdvert again.
        /// </summary>
        private static void OnSetArg()
        {
            if (ArgsInited)
            {
                VersionManager.LoadLoginLevelFromAdvert();
            }
        }

        public static string Idfa
        {
            get
            {
                return _idfa;
            }
            set
            {
                _idfa = value;

                // The flag is set before OnSetArg so that this assignment itself counts toward
                // ArgsInited.
                _idfaInited = true;
                OnSetArg();
            }
        }

        public static string Mac
        {
            get
            {
                return _mac;
            }
            set
            {
                _mac = value;

                _macInited = true;
                OnSetArg();
            }
        }

        public static string Imei
        {
            get
            {
                return _imei;
            }
            set
            {
                _imei = value;

                _imeiInited = true;
                OnSetArg();
            }
        }
      
        /// <summary>
        /// Not stored: each read queries DataInterface.JAdvertConfig again.
        /// </summary>
        public static string AdChannel
        {
            get
            {
                return DataInterface.JAdvertConfig.GetAdChannel();
            }
        }

        public static int AdId
        {
            get
            {
                return DataInterface.JAdvertConfig.GetAdId();
            }
        }
    }

    /// <summary>
    /// Receives iOS identifier values: it is added as a component to a scene object found by tag,
    /// and that object's name plus a callback method name are handed to a native function, with
    /// InitIdfa, InitMac and InitImei as the named receivers.
    /// </summary>
    class IosIdentifyInitHandler : MonoBehaviour
    {
        #region dll functions

        /// <summary>
        /// Native functions linked into the iOS build through "__Internal"; each takes the name of
        /// the receiving GameObject and the name of the method meant to receive the result.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void LJUnityDeviceUniqueIdentifier(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnityMediaAccessControlAddress(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnityVendorIdentifier(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnityAdvertisingIdentifier(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnityAdvertisingTrackingEnabled(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnityDeviceName(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnitySystemName(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnitySystemVersion(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnityDeviceModel(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnityDeviceGeneration(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJUnityDeviceDPI(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void LJQueryTargetResolution(string goName, string methodName);

        #endregion
       
        /// <summary>
        /// Name of the object the handler is attached to, passed to native code as the callback
        /// target; it is set together with _instance.
        /// </summary>
        static string _goName = null;
        static IosIdentifyInitHandler _instance = null;
        /// <summary>
        /// Only types present in both tables can be requested natively: of the three with callback
        /// names, idfa and mac have native functions and imei does not.
        /// </summary>
        static Dictionary<eIdentifyTypes, Action<string, string>> _iosDllFuns;
        static Dictionary<eIdentifyTypes, string> _iosCallbackFuns;

        /// <summary>
        /// init static hash table
        /// </summary>
        static IosIdentifyInitHandler()
        {
            // The extern methods convert to Action<string, string> as method groups, so
            // InitIdentify can call any of them the same way.
            _iosDllFuns = new Dictionary<eIdentifyTypes, Action<string, string>>()
            {
                {eIdentifyTypes.duid, LJUnityDeviceUniqueIdentifier},
                {eIdentifyTypes.vdid, LJUnityVendorIdentifier},
                {eIdentifyTypes.deviceName, LJUnityDeviceName},
                {eIdentifyTypes.systemName, LJUnitySystemName},
                {eIdentifyTypes.systemVersion, LJUnitySystemVersion},
                {eIdentifyTypes.model, LJUnityDeviceModel},
                {eIdentifyTypes.idfa, LJUnityAdvertisingIdentifier},
                {eIdentifyTypes.mac, LJUnityMediaAccessControlAddress},
                {eIdentifyTypes.trackEnabled, LJUnityAdvertisingTrackingEnabled},
                {eIdentifyTypes.generation, LJUnityDeviceGeneration},
                {eIdentifyTypes.dpi, LJUnityDeviceDPI},
                {eIdentifyTypes.resolution, LJQueryTargetResolution},
            };

            _iosCallbackFuns = new Dictionary<eIdentifyTypes, string>()
            {
                {eIdentifyTypes.idfa, "InitIdfa"},
                {eIdentifyTypes.mac, "InitMac"},
                {eIdentifyTypes.imei, "InitImei"},
            };
        }


        /// <summary>
        /// Attaches at most one handler: it looks for an object tagged VersionManager, then
        /// GameSetting, then GameController, and adds the component to the first found. If none
        /// exists, _instance stays null and the search repeats on the next call.
        /// </summary>
        private static void InitInstance()
        {
            if (null == _instance)
            {
                GameObject go = GameObject.FindGameObjectWithTag("VersionManager");
                if (null == go)
                {
                    go = GameObject.FindGameObjectWithTag("GameSetting");
                }
                if (null == go)
                {
                    go = GameObject.FindGameObjectWithTag("GameController");
                }
                if (null == go)
                {
                    Debug.LogError("########## can't find versionManager, gameSetting and gameController");
                    return;
                }

                _goName = go.name;
                _instance = go.AddComponent<IosIdentifyInitHandler>();
            }
        }

        /// <summary>
        /// Clearing the static reference when the host object is destroyed makes the next
        /// InitIdentify search and attach again.
        /// </summary>
        private void OnDestroy()
        {
            _instance = null;
        }

        /// <summary>
        /// Returns false when no host object exists or the type lacks a native function or callback
        /// name; callers then read the value synchronously instead.
        /// </summary>
        public static bool InitIdentify(eIdentifyTypes idType)
        {
            InitInstance();
            if (null == _instance)
            {
                return false;
            }

            // True only when a callback target, a native function and a callback exist for the
            // type. The value itself arrives later.
            if (_iosDllFuns.ContainsKey(idType)
                && _iosCallbackFuns.ContainsKey(idType))
            {
                // For example, for idfa this calls LJUnityAdvertisingIdentifier(_goName,
                // "InitIdfa").
                _iosDllFuns[idType](_goName, _iosCallbackFuns[idType]);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Named by string in _iosCallbackFuns rather than called directly, so renaming it breaks
        /// delivery; assigning through ActivateArgs marks the value set and may complete
        /// ArgsInited.
        /// </summary>
        private void InitIdfa(string idfa)
        {
            Debug.Log("Ios InitIdfa: " + idfa);
            ActivateArgs.Idfa = idfa;
        }

        private void InitMac(string mac)
        {
            Debug.Log("Ios InitMac: " + mac);
            ActivateArgs.Mac = mac;
        }

        private void InitImei(string imei)
        {
            Debug.Log("Ios InitImei: " + imei);
            ActivateArgs.Imei = imei;
        }
    }

    /// <summary>
    /// 依赖Android端advert jar包
    /// </summary>
    class Identify
    {    
        #region private properties

        /// <summary>
        /// When true, no platform calls are made and every lookup returns the type name plus a
        /// "_&lt;platform&gt;_test" suffix.
        /// </summary>
        bool _testFlag;

        /// <summary>
        /// Suffixes built by the constructor, such as "_android_null"; they appear in results only
        /// in test mode or for types with no entry in _defaultValues.
        /// </summary>
        string _idFixTest;
        string _idFixNull;
        string _idFixError;

        /// <summary>
        /// Java helper instance, created only on Android outside test mode; it stays null
        /// elsewhere, and GetIdentifyAndroid is reached only on Android.
        /// </summary>
        AndroidJavaObject _handle = null;

        #endregion

        enum ePlatformTypes
        {
            pc,
            ios,
            android,
        }

        /// <summary>
        /// Java method names on the helper for each type; on Android a type missing here gets an
        /// error default, and idfa maps to the Android ID method.
        /// </summary>
        static Dictionary<eIdentifyTypes, string> _androidFunNames = new Dictionary<eIdentifyTypes, string>()
        {
            {eIdentifyTypes.imei, "getIMEI"},
            {eIdentifyTypes.subid, "getSubscriberId"},
            {eIdentifyTypes.md5, "makeMD5"},
            {eIdentifyTypes.all, "getIdentifies"},
            {eIdentifyTypes.mobile1, "getMobileInfo1"},
            {eIdentifyTypes.mobile2, "getMobileInfo2"},
            {eIdentifyTypes.mobile3, "getMobileInfo3"},
            {eIdentifyTypes.idfa, "getAndroidId"},
            {eIdentifyTypes.mac, "getMac"},
            {eIdentifyTypes.model, "getMobileType"},
            {eIdentifyTypes.net, "getNetType"},
            {eIdentifyTypes.ip, "getIp"},
        };

        // unity functions
        static Dictionary<eIdentifyTypes, string> _unityIdentifies = new Dictionary<eIdentifyTypes, string>()
        {    
            {eIdentifyTypes.model, UnityModel},
            {eIdentifyTypes.net, UnityNet},
            {eIdentifyTypes.ip, UnityIp},
        };

        // common, android, ios
        static Dictionary<eIdentifyTypes, string> _defaultValues = new Dictionary<eIdentifyTypes, string>()
        {
            {eIdentifyTypes.imei, "0000000000000000"},
            {eIdentifyTypes.subid, "0000000000000000"},
            {eIdentifyTypes.md5, "null"},
            {eIdentifyTypes.all, "null"},
            {eIdentifyTypes.mobile1,"null"},
            {eIdentifyTypes.mobile2,"null"},
            {eIdentifyTypes.mobile3,"null"},
            {eIdentifyTypes.duid, "0000000000000000"},
            {eIdentifyTypes.vdid, "0000000000000000"},
            {eIdentifyTypes.deviceName, "unknown"},
            {eIdentifyTypes.systemName, "unknown"},
            {eIdentifyTypes.systemVersion, "unknown"},
            {eIdentifyTypes.idfa, "0000000000000000"},
            {eIdentifyTypes.mac, "00:00:00:00:00:00"},
            {eIdentifyTypes.model, "unknown"},
            {eIdentifyTypes.net, "unknown"},
            {eIdentifyTypes.ip, "0.0.0.0"}
        };

        #region public properties
        /// <summary>
        /// Thin wrappers over Unity's SystemInfo and Network; only UnityModel, UnityNet and UnityIp
        /// feed the lookup table.
        /// </summary>
        public static string UnityModel
        {
            get { return SystemInfo.deviceModel; }
        }

        public static string UnityName
        {
            get { return SystemInfo.deviceName; }
        }

        public static string UnityType
        {
            get { return SystemInfo.deviceType.ToString(); }
        }

        public static int UnityMemory
        {
            get { return SystemInfo.systemMemorySize; }
        }

        public static string UnityOs
        {
            get { return SystemInfo.operatingSystem; }
        }

        public static string UnityGuid
        {
            get { return Network.player.guid; }
        }

        public static string UnityIp
        {
            get { return Network.player.ipAddress; }
        }

        /// <summary>
        /// Maps reachability to "wwan" for carrier data, "wifi" for a local network, and "unknown"
        /// when unreachable.
        /// </summary>
        public static string UnityNet
        {
            get
            {
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        return "wwan";
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        return "wifi";
                    default:
                        return "unknown";
                }
            }
        }
        #endregion

        #region private utils

        /// <summary>
        /// Test mode yields type name plus suffix, e.g. idfa with "_pc_test" gives "idfa_pc_test".
        /// Otherwise the fixed default wins, and the suffix only matters for types without one,
        /// e.g. trackEnabled with "_android_error" gives "trackEnabled_android_error".
        /// </summary>
        private string GetDefault(eIdentifyTypes idType, string posFix)
        {
            if (_testFlag)
            {
                return idType + posFix;
            }
            else if (_defaultValues.ContainsKey(idType))
            {
                return _defaultValues[idType];
            }
            else
            {
                return idType + posFix;
            }
        }

  

        #endregion

        #region public API

        /// <summary>
        /// The platform suffix is fixed here, so all fallback strings of one instance share it. On
        /// Android it also takes the current activity from UnityPlayer and obtains the helper
        /// through its static getInstance; exceptions here propagate to the caller.
        /// </summary>
        public Identify(bool testFlag = false)
        {
            string posFix;
            if (Application.platform == RuntimePlatform.Android)
            {
                posFix = ePlatformTypes.android.ToString();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                posFix = ePlatformTypes.ios.ToString();
            }
            else
            {
                posFix = ePlatformTypes.pc.ToString();
            }

            _idFixTest = "_" + posFix + "_test";
            _idFixNull = "_" + posFix + "_null";
            _idFixError = "_" + posFix + "_error";

            _testFlag = testFlag;

            // Test mode skips all Java binding, so it can run on any platform.
            if (_testFlag)
            {
                return;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject curActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass helper = new AndroidJavaClass("com.fendatro.advert.Identify");
                _handle = helper.CallStatic<AndroidJavaObject>("getInstance", curActivity);
            }
        }

        /// <summary>
        /// Resolution order: test mode first, then the Unity-backed table, then the platform, where
        /// Android calls the Java helper and iOS and other platforms return defaults. On iOS,
        /// reaching here logs an error for every type except mac.
        /// </summary>
        public string GetIdentify(eIdentifyTypes idType, string extraStr = null)
        {
            // common
            if (_testFlag)
            {
                Debug.Log("to GetIdentifyDefault " + idType);
                return GetDefault(idType, _idFixTest);
            }

            if (_unityIdentifies.ContainsKey(idType))
            {
                Debug.Log("to GetIdentifyUnity " + idType);
                // The stored strings were read from SystemInfo and Network once, when Identify's
                // static fields were initialized, not at each call.
                return _unityIdentifies[idType];                
            }


            // 平台特定的
            if (Application.platform == RuntimePlatform.Android)
            {
                Debug.Log("to GetIdentifyAndroid " + idType);
                return GetIdentifyAndroid(idType, extraStr);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (idType == eIdentifyTypes.mac)
                {
                    Debug.Log("to GetIdentifyIos Mac Default Value");
                }
                else
                {
                    Debug.LogError("should call InitIdentifyIos " + idType);
                }
                
                // Non-test iOS calls still pass the test suffix, but it only shows for types
                // without a default, such as trackEnabled giving "trackEnabled_ios_test".
                return GetDefault(idType, _idFixTest);
            }
            else
            {
                Debug.Log("to GetIdentifyDefault " + idType);
                return GetDefault(idType, _idFixTest);
            }
        }

        #endregion
        /// <summary>
        /// Three fallbacks: no Java method for the type or a throwing call use the error suffix, a
        /// null result uses the null suffix. Types with a fixed default get that default in every
        /// case, e.g. imei falls back to "0000000000000000".
        /// </summary>
        private string GetIdentifyAndroid(eIdentifyTypes idType, string extraStr = null)
        {            
            if (!_androidFunNames.ContainsKey(idType))
            {
                string msg = 
                    string.Format("can not find Java Function: idType=[{0}], extraStr=[{1}]", 
                    idType, extraStr);
                Debug.Log(msg);                
                return GetDefault(idType, _idFixError);
            }

            string funName = _androidFunNames[idType];
            string ret = null;
            try
            {
                // extraStr selects the zero-argument or one-argument Java call; GetIdentify passes
                // it straight through.
                if (extraStr == null)
                {
                    ret = _handle.Call<string>(funName);
                }
                else
                {
                    ret = _handle.Call<string>(funName, extraStr);
                }
            }
            catch
            {
                ret = GetDefault(idType, _idFixError);
            }

            if (ret == null)
            {
                ret = GetDefault(idType, _idFixNull);
            }
            return ret;
        }
    }
    #endregion
}
