/*
 * Runs the loading screen while the scene named in Globe.loadName loads. Start reads the
 * "load-tips" config, binds the widgets and shows a random background, tint and tip. It then
 * either waits for ResourceLoader progress events or begins the scene load at once. The first
 * resourceLoadingPercent of the bar covers resource loading reported to UpdateProcess, and the
 * rest follows the async scene load. Update advances the bar smoothly and activates the scene only
 * when the bar is full. ReadLoadJson and InitControl must run before LoadTips, which uses their
 * arrays and widgets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class LoadScene : MonoBehaviour
{
    public dfTextureSprite loadBkg;
    public dfTextureSprite LoadDi_1;
    public dfTextureSprite LoadDi_2;
    public dfTextureSprite LoadDi_3;
    public dfTextureSprite LoadDi_4;
    public dfTextureSprite LoadDi_5;
    public dfSprite LoadBar;
    /// <summary>
    /// Value the bar moves toward, from 0 to 1; UpdateProcess sets it during resource loading and
    /// Update sets it during the scene load.
    /// </summary>
    public float targetProgress = 0;
    public dfLabel loadTipLabel;
    public bool loadDone = false;

    //加载界面背景
    private JArray loadBkgs;

    //加载界面提示
    private JArray loadTips;

    // 加载进度数据动态更新的速度,单位为 progress/秒
    public float realProgressSpeed = 2;

    //进度条默认的最小进度
    public float minProgress = 0.4f;

    //列表：加载场景需要预加载的资源名
    private List<string> preloadList;

    /// <summary>
    /// Static, so once platform tips are appended it stays true for the rest of the process and
    /// later loading screens skip that step.
    /// </summary>
    public static bool IsTipAdd = false;

    private GameController gameController;
    private AsyncOperation async;
    private float progress = 0;
    private bool startProgress = false;
    private List<string> BkgList = new List<string>(){"liyuanba","muguiying"};

    //是否已经调用资源加载请求
    private bool isLoadEnded = false;
    private bool loadingResource = false;

    //资源加载进度占总进度的比例
    private float resourceLoadingPercent = 0.5f;

    public static void Create()
    {
        GameObject obj = UnityEngine.Object.Instantiate(ResourceManager.Instance.LoadResource("LoadUI")) as GameObject;
        ResourceManager.Instance.LoadScript(obj, "LoadScene");
    }

    void Awake()
    {
        dfRenderData.FlushObjectPool();
    }

    public void ReadLoadJson()
    {
        JObject jsonLoad = JSONConfigManager.GetConfigData("load-tips");

        loadTips = new JArray();
        loadBkgs = new JArray();
        loadBkgs = jsonLoad["load_bkg"] as JArray;
        loadTips = jsonLoad["load_tips"] as JArray;

        // Platform tips are skipped when heading to the Login scene and after the first time they
        // are added.
        if (Globe.loadName != "Login" && !IsTipAdd)
        {
            // Platform-specific tips are looked up by the enum name; if none exist, the shared
            // "garsatec" list is used instead.
            JArray tempArray = jsonLoad[((PlatformType)ThirdPartyAPI.platformFlag).ToString()] as JArray;
            //第三方通用
            if (tempArray == null)
            {
                tempArray = jsonLoad["garsatec"] as JArray;
            }
            if (tempArray != null)
            {
                foreach (JObject item in tempArray)
                {
                    loadTips.Add(item);
                }
            }
            IsTipAdd = true;
        }        
    }

    private void LoadTips()
    {
        preloadList = new List<string>();

        // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can be
        // picked; an empty load_bkg array makes index 0 out of range and throws.
        JObject eachBkg = loadBkgs[UnityEngine.Random.Range(0, loadBkgs.Count)] as JObject;
        loadBkg.Texture = ResourceManager.Instance.LoadResource(string.Format("Bkg/LoadBkg/{0}", Convert.ToString(eachBkg["name"]))) as Texture;
        // r, g and b must parse as bytes (0 to 255) or byte.Parse throws; alpha is fixed at 255,
        // and all five LoadDi sprites share this tint.
        Color32 loadColor = new Color32(byte.Parse(Convert.ToString(eachBkg["r"])), byte.Parse(Convert.ToString(eachBkg["g"])), byte.Parse(Convert.ToString(eachBkg["b"])), 255);
        LoadDi_1.Color = loadColor;
        LoadDi_2.Color = loadColor;
        LoadDi_3.Color = loadColor;
        LoadDi_4.Color = loadColor;
        LoadDi_5.Color = loadColor;

        JObject tipJson = loadTips[UnityEngine.Random.Range(0, loadTips.Count)] as JObject;

        loadTipLabel.Text = Convert.ToString(tipJson["tip"]);
    }

    // Use this for initialization
    void Start()
    {
        InitGameProxy.InitGameProxyImpl();

        ReadLoadJson();

        InitControl();

        LoadTips();

        ResourceManager.Instance.unload_atlas();

        startProgress = true;
        loadDone = false;

        ViewController.ClearStack();

        PoolManager.Instance.ClearAllPooledObject();

        System.GC.Collect();

        dfGUIManager.Clear();

        // A true result means resource loading is under way, so the scene load waits for
        // UpdateProcess; false starts Load immediately.
        loadingResource = ResourceLoader.Instance.StartLoad();

        if (!loadingResource)
        {
            StartCoroutine("Load");
        }
        else
        {
            ResourceLoader.Instance.LoadingProcess += new ResourceLoader.LoadingProcessEventHandler(UpdateProcess);
        }   
    }

    IEnumerator Load()
    {
        AssetBundle bundle = null;

        // When the version index maps the scene name to a file, that bundle (the mapped value plus
        // .unity3d) is loaded from disk first so the scene inside it can be loaded by name.
        if (ResourceManager._sVersionControllIndex.FileMD5Map.ContainsKey(Globe.loadName))
        {
            string sceneFilePath = Path.Combine(PathHelper.ScriptRootDir, ResourceManager._sVersionControllIndex.FileMD5Map[Globe.loadName] + ".unity3d");
            sceneFilePath = "file:///" + sceneFilePath;
            Debug.Log(sceneFilePath);

            WWW www = new WWW(sceneFilePath);
            yield return www;

            bundle = www.assetBundle;
        }

        async = Application.LoadLevelAsync(Globe.loadName);
        async.allowSceneActivation = false;
        // With allowSceneActivation false the operation halts at progress 0.9 and only finishes
        // once Update allows activation, so the bundle is unloaded (keeping loaded objects) only
        // after the bar fills.
        yield return async;

        if (bundle != null)
        {
            bundle.Unload(false);
        }

        Debug.Log("Loading complete");
    }

    void UpdateProcess(float process)
    {
        // Resource progress fills only the first share of the bar: with the 0.5 share, process 0.6
        // gives targetProgress 0.3.
        targetProgress = resourceLoadingPercent * process;

        if (process >= 1)
        {
            loadingResource = false;
            StartCoroutine("Load");
            // Removing a new delegate instance works because delegates compare by target and
            // method, so this detaches the handler added in Start.
            ResourceLoader.Instance.LoadingProcess -= new ResourceLoader.LoadingProcessEventHandler(UpdateProcess);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (startProgress && null != LoadBar)
        {
            //资源加载完毕，已经异步加载场景，接下来不断的更新进度条。
            if (async != null && !loadDone && !loadingResource)
            {
                // The scene load fills the remaining share: async.progress 0.5 gives 0.5 + 0.5 *
                // 0.5 = 0.75.
                targetProgress = resourceLoadingPercent + async.progress * (1 - resourceLoadingPercent);

                // async.progress never exceeds 1, so this holds from 0.8 upward, which covers the
                // 0.9 where a load with activation held back stops.
                if (Mathf.Abs(async.progress - 0.9f) <= 0.1f)
                {
                    loadDone = true;
                    targetProgress = 1;
                }
            }

            // 平滑过渡
            if (LoadBar.FillAmount <= targetProgress)
            {
                // Each Update moves the bar by realProgressSpeed * 0.03, which is 0.06 at the
                // default of 2, capped at targetProgress.
                float progress = LoadBar.FillAmount + realProgressSpeed * 0.03f;
                LoadBar.FillAmount = Mathf.Min(progress, targetProgress);
                // Activation is allowed only once async exists and the bar is within 0.01 of full,
                // which in turn lets Load resume past its yield.
                if (async != null && Math.Abs(LoadBar.FillAmount - 1) <= 0.01f)
                {
                    async.allowSceneActivation = true;
                }
            }
        }
    }

    private void InitControl()
    {

        // Overwrites any widgets assigned in the Inspector; a missing child path makes Find return
        // null and the line throw.
        loadBkg = gameObject.transform.Find("Panel/LoadBack").gameObject.transform.GetComponent<dfTextureSprite>();
        LoadBar = gameObject.transform.Find("Panel/LoadProcess/LoadBar").gameObject.transform.GetComponent<dfSprite>();
        loadTipLabel = gameObject.transform.Find("Panel/tip_lable").gameObject.transform.GetComponent<dfLabel>();
        LoadDi_1 = gameObject.transform.Find("Panel/LoadDi_1").gameObject.transform.GetComponent<dfTextureSprite>();
        LoadDi_2 = gameObject.transform.Find("Panel/LoadDi_2").gameObject.transform.GetComponent<dfTextureSprite>();
        LoadDi_3 = gameObject.transform.Find("Panel/LoadDi_3").gameObject.transform.GetComponent<dfTextureSprite>();
        LoadDi_4 = gameObject.transform.Find("Panel/LoadDi_4").gameObject.transform.GetComponent<dfTextureSprite>();
        LoadDi_5 = gameObject.transform.Find("Panel/LoadDi_5").gameObject.transform.GetComponent<dfTextureSprite>();
        
    }
}
