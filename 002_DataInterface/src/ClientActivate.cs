/*
 * Sends a one-time activation request to an HTTP endpoint chosen by platform, and records the
 * outcome in PlayerPrefs so it is not repeated. Create builds the single instance on the
 * GameController object only after both CreateOnPfType and CreateOnLogin have run. Awake then
 * polls every 0.2 s until the advert arguments are ready, and Activate sends the request.
 * CheckActivate follows each send after 10 s and schedules a resend. Request and success counters
 * persist across launches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class ClientActivate : MonoBehaviour
{
    private const float _PreCheckInterval = 0.2f;
    private const string test_postfix = "201504161501";
    public const string m_activate_key_res = "activate_key_res__201504161501";
    public const string m_activate_key_req = "activate_key_req__201504161501";
    private const int m_activate_timeout = 10;
    private const string m_activate_suc_cnt = "{\"ok\":\"true\"}";
    /// <summary>
    /// Indexed by the request count after CheckActivate's increment. Sends happen at counts 1 to 4,
    /// so at most four requests go out, with resend gaps of 10 + 10, 10 + 30 and 10 + 60 seconds.
    /// </summary>
    readonly int[] m_resend_intervals = {0, 0, 10, 30, 60};

    private Http _httpClient;
    private static int c_req = 0;
    private static int c_res = 0;
    /// <summary>
    /// Polls left before activating anyway. At 0.2 s each, 300 polls give about a minute.
    /// </summary>
    private int _leftChance = 300;

    private static bool _pfTypeReady;
    private static bool _loginReady;
    private static WeakReference _wrInstance;

    private void Awake()
    {
        var adChannel = AdvertTool.ActivateArgs.AdChannel;
        Print.Pf("########## ClientActivate Awake, adChannel=[{0}], argsInited=[{1}]", adChannel, GetActivateArgsInitFlag());

        _httpClient = gameObject.GetComponent<Http>();
        if (_httpClient == null)
        {
            _httpClient = gameObject.AddComponent<Http>();
        }

        CheckInitFlag();
    }

    public void CheckInitFlag()
    {
        Print.Pf("ClientActivate.CheckInitFlag time=[{0}]", Time.time);

        var ready = GetActivateArgsInitFlag();
        // Activates once the arguments are ready, or when the polls run out, so the request still
        // goes out with whatever arguments exist.
        if (ready || _leftChance <= 0)
        {
            Activate();
        }
        else
        {
            if ((_leftChance--) > 0)
            {
                Invoke("CheckInitFlag", _PreCheckInterval);
            }
        }
    }

    private void active_suc(string s_res)
    {
        // Only a body exactly equal to the expected JSON counts as success. The count stored here
        // makes every later Activate return early.
        if (s_res == m_activate_suc_cnt)
        {
            Print.Pf("########## ACTIVATE 4: active_suc, count_res=[{0}], res=[{1}], time=[{2}]", c_res, s_res, Time.time);
            PlayerPrefs.SetInt(m_activate_key_res, c_res);
        }
        else
        {
            Print.Pf("########## ACTIVATE 5: active_fal, count_req=[{0}], res=[{1}], time=[{2}]", c_req, s_res, Time.time);
        }
    }

    private void active_fal(string s_err)
    {
        Print.Pf("########## ACTIVATE 6: active_fal, count_req=[{0}], err=[{1}], time=[{2}]", c_req, s_err, Time.time);
    }

    private void Activate()
    {
        c_res = 0;
        if (PlayerPrefs.HasKey(m_activate_key_res))
        {
            c_res = PlayerPrefs.GetInt(m_activate_key_res);
        }
        // A missing key gives 1 here and lets activation proceed. Any stored success count pushes
        // c_res above 1 and stops it.
        c_res++;
        if (c_res > 1)
        {
            Print.Pf("########## ACTIVATE 1: activated, time=[{0}]", Time.time);
            return;
        }

        c_req = 0;
        if (PlayerPrefs.HasKey(m_activate_key_req))
        {
            c_req = PlayerPrefs.GetInt(m_activate_key_req);
        }
        c_req++;
        // The counter comes from PlayerPrefs, so attempts made in earlier launches count toward
        // the limit.
        if (c_req >= m_resend_intervals.Length)
        {
            Print.P("########## ACTIVATE 2: not activated, but no chance");
            return;
        }

        Print.Pf("########## ACTIVATE 3: do activate, count_req=[{0}]", c_req);
        // The first request is sent with retry false, and later ones with retry true.
        bool retry = c_req > 1;
        var args = GetActivateArgs(retry);

        DataInterface.eHttpRequestType httpType;
        switch ((PlatformType) ThirdPartyAPI.platformFlag)
        {
            case PlatformType.PlatformTypeMowanqq:
            case PlatformType.PlatformTypeQQ:
                httpType = DataInterface.eHttpRequestType.FirstActivateQQ;
                break;
            default:             
                httpType = DataInterface.eHttpRequestType.FirstActivate;
                break;
        }

        var httpConfig = DataInterface.JHttpConfig.GetConfig(httpType);
        if (DataInterface.HttpHead.GET == httpConfig.Method)
        {
            _httpClient.HttpGet(httpConfig.Host, httpConfig.Port, httpConfig.Head,
                new HttpResponse(active_suc), new HttpResponse(active_fal), args);
        }
        else
        {
            _httpClient.HttpPost(httpConfig.Host, httpConfig.Port, httpConfig.Head,
                new HttpResponse(active_suc), new HttpResponse(active_fal), args);
        }

        PlayerPrefs.SetInt(m_activate_key_req, c_req);
        // The follow-up runs after 10 seconds whatever the response, sharing the static c_req with
        // Activate.
        Invoke("CheckActivate", m_activate_timeout);
    }

    private void CheckActivate()
    {
        c_req++;
        if (c_req >= m_resend_intervals.Length)
        {
            Print.Pf("########## ACTIVATE 6: not activated, but no chance, time=[{0}]", Time.time);
            return;
        }

        // Example: after the first send, c_req becomes 2 here and the next Activate waits 10 s.
        // After the fourth send, c_req reaches 5 and retries end.
        int delay = m_resend_intervals[c_req];
        Print.Pf("########## ACTIVATE 7: resend activate req, count_req=[{0}], delay=[{1}], time=[{2}]", c_req, delay, Time.time);
        Invoke("Activate", delay);
    }

    private static bool GetActivateArgsInitFlag()
    {
        return AdvertTool.ActivateArgs.ArgsInited;
    }

    /// <summary>
    /// Starts from the advert feature map and fills a default IMEI entry when absent. It then adds
    /// retry, IP, platform and device fields and URL-escapes every value as UTF-8 into a new
    /// dictionary.
    /// </summary>
    private static Dictionary<string, string> GetActivateArgs(bool retry)
    {
        Dictionary<string, string> dict = AdvertTool.GetFeatures();

        // 硬改数据
        if (!dict.ContainsKey(AdvertTool.Activate.ImeiKey))
            dict[AdvertTool.Activate.ImeiKey] = AdvertTool.Activate.ImeiFlag;

        dict.Add("retry", retry.ToString().ToLower());
        dict.Add("ip", Network.player.ipAddress);

        var platform = (PlatformType) ThirdPartyAPI.platformFlag;
        dict.Add("pf_type", ((int) platform).ToString());
        dict.Add("pf_id", platform.ToString());

        dict.Add("device_type", AdvertTool.ActivateArgs.Model);
        dict.Add("os_version", SystemInfo.operatingSystem);

        var result = new Dictionary<string, string>();
        foreach (var kv in dict)
        {
            result[kv.Key] = WWW.EscapeURL(kv.Value, System.Text.Encoding.UTF8);
        }

        return result;
    }

    private static ClientActivate Instance { get { return _wrInstance.ToOrigin<ClientActivate>(); } }

    public static void CreateOnPfType()
    {
        _pfTypeReady = true;
        Create();
    }

    public static void CreateOnLogin()
    {
        _loginReady = true;
        Create();
    }

    /// <summary>
    /// Does nothing until both flags are set, or while Instance still returns a live component.
    /// Otherwise it reuses or creates a persistent GameObject named GameController and adds the
    /// component there.
    /// </summary>
    private static void Create()
    {
        if (!_pfTypeReady || !_loginReady)
            return;

        if (null != Instance)
            return;

        var go = GameObject.Find("GameController");
        if (null == go)
        {
            go = new GameObject("GameController");
            go.tag = "GameController";
            DontDestroyOnLoad(go);
        }

        _wrInstance = new WeakReference(go.AddComponent<ClientActivate>());
    }
}
