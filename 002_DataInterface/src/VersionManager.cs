/*
 * Boots the app: Awake sets up proxies, the resource loader, camera size and advert ids, and Start
 * either extracts the bundled ScriptRoot.7z into persistentDataPath or goes straight to login.
 * Login needs two static conditions met from separate paths, extraction done (_fileUnziped) and
 * advert args ready; whichever of LoadLoginLevel or LoadLoginLevelFromAdvert finds both calls
 * DoLoadLoginLevel, whose _loginLoaded flag makes it run once. IsNeedLoad picks the Loading scene
 * or Login.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using SevenZip;

public class VersionManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads; true after Start unless an extraction
    /// method cleared it, and then login goes through the Loading scene.
    /// </summary>
    static bool IsNeedLoad = false;

	 void Awake()
    {
        InitGameProxy.InitGameProxyImpl();
        dfResourceLoader.Instance.Impl = new dfGetResourceImpl();
        SetCamera();
        AdvertTool.InitAdertIds();

        // Transform.Find without a slash looks only at direct children, so a deeper "UI Root" is
        // not found and nothing is enabled.
        var creatyImg = transform.Find("UI Root");

        if (creatyImg != null)
        {
            creatyImg.gameObject.SetActive(true);
        }
    }

	void Start ()
    {
        IsNeedLoad = true;

        if (VersionController.Instance.is_need_unzip)
            UnZip();
        else
            LoadLoginLevel();

        InitGameProxy.InitGameProxyImpl();
    }

    static bool _loginLoaded = false;
    static bool _fileUnziped = false;

    static void DoLoadLoginLevel()
    {
        _loginLoaded = true;

        // Example: no unzip needed leaves IsNeedLoad true, so Globe.loadName becomes "Login" and
        // the Loading scene opens; after UnZip it is false and Login opens directly.
        if (IsNeedLoad)
        {
            Globe.loadName = "Login";
            Application.LoadLevel("Loading");
        }
        else
        {
            Application.LoadLevel("Login");
        }
    }

    static void LoadLoginLevel()
    {
        // Runs on every call, before the guard, so the third-party Create happens even when login
        // is not loaded from here.
        ResourceManager.Instance.AccessStaticMethod("ThirdPartyAPI", "Create");

        _fileUnziped = true;
        
        // If advert args aren't ready, _fileUnziped stays true so LoadLoginLevelFromAdvert can
        // load login later.
        if (_loginLoaded || !AdvertTool.ActivateArgs.ArgsInited)
            return;

        DoLoadLoginLevel();

        Debug.Log("########## FileUnziped LoadLoginLevel");
    }

    public static void LoadLoginLevelFromAdvert()
    {
        if (_loginLoaded || !_fileUnziped)
            return;

        DoLoadLoginLevel();

        Debug.Log("########## ArgsInited LoadLoginLevel");
    }

    public static void LoadLoginFromThirdParty()
    {
    }

    //解压7zip包
    public dfLabel loadingTip;
    public dfSprite LoadBar;
    /// <summary>
    /// Extracts the per-file archives listed in ResouceInfo.txt, feeding LoadWWW's progress into
    /// LoadBar; login is requested only when it reports success.
    /// </summary>
    public void SevenUnZip()
    {
        IsNeedLoad = false;
        StartCoroutine(LoadWWW((p) =>
        {
            LoadBar.FillAmount = p;
        }, (b) =>
        {
            if (b)
            {
                LoadLoginLevel();
            }
        }));
    }

    public void UnZip()
    {
        IsNeedLoad = false;
        StartCoroutine(ZipWWW((b) =>
        {
            if (b)
            {
                LoadLoginLevel();
            }
        }));
    }

    #region 相机大小

    public UnityEngine.Camera camera;

    /// <summary>
    /// Compares width/height ratios within 0.001, e.g. 1920x1080 gives 1.7778, matching 16/9.
    /// </summary>
    static bool IsSameAspect(double lw, double lh, double rw, double rh)
    {
        double l = lw / lh;
        double r = rw / rh;
        return Math.Abs(l - r) <= 0.001;
    }

    public void SetCamera()
    {
        if (camera != null)
        {
            int w = 1280;
            int h = 720;
            if (Application.isPlaying)
            {
                w = Screen.width;
                h = Screen.height;
            }

            // First match wins; an unlisted ratio such as 1280x800 (1.6) falls through to the 16:9
            // size 0.975.
            if (IsSameAspect(w, h, 4, 3))
                camera.orthographicSize = 1.303f;
            else if (IsSameAspect(w, h, 3, 2))
                camera.orthographicSize = 1.153f;
            else if (IsSameAspect(w, h, 16, 9))
                camera.orthographicSize = 0.975f;
            else if (IsSameAspect(w, h, 15, 9))
                camera.orthographicSize = 1.042f;
            else
                camera.orthographicSize = 0.975f;
        }
    }
    #endregion

    /// <summary>
    /// 解压ScriptRoot.7z
    /// </summary>
    /// <param name="endcallback"></param>
    /// <returns></returns>
    IEnumerator ZipWWW(Action<bool> endcallback)
    {
        // Wipes any earlier extraction: the folder is deleted recursively and recreated empty
        // before the archive is read.
        string ScriptRoot = Path.Combine(Application.persistentDataPath, "ScriptRoot");
        DirectoryInfo dir = new DirectoryInfo(ScriptRoot);
        if (dir.Exists)
        {
            dir.Delete(true);
        }
        dir.Create();

        //测试流文件下的资源
        string path = Path.Combine(Application.streamingAssetsPath, "ScriptRoot.7z");
        WWW www = new WWW(path);
        yield return www;
        byte[] _data = www.bytes;
        loadingTip.Text = "正在解壓遊戲資源(本操作不耗費流量)";
        Stream InputStream = new MemoryStream(_data);
        StartCoroutine(SevenZipHelper.UnzipActon(InputStream, ScriptRoot
            , (p) =>
            {
                LoadBar.FillAmount = p;
            }
            , (b) =>
            {
                // Only success continues: version control is initialised, the buffer and stream
                // are released and endcallback(true) fires; on false nothing is called back.
                if (b)
                {
                    VersionController.Instance.initVersionControl((p) =>
                    {
                    });

                    _data = null;
                    InputStream.Close();
                    InputStream = null;
                    endcallback(b);
                    
                }
            }));
    }

    /// <summary>
    /// 加载进度条
    /// </summary>
    /// <param name="endcallback"></param>
    /// <returns></returns>
    IEnumerator LoadWWW(Action<float> process, Action<bool> endcallback)
    {
        //测试流文件下的资源
        string dirPath = Application.streamingAssetsPath + "/ScriptRoot";
        string path = Application.streamingAssetsPath + "/ResouceInfo.txt";
        WWW www = new WWW(path);
        yield return www;
        byte[] _data = www.bytes;

        string fileInfo = Application.persistentDataPath + @"/ResouceInfo.txt";
        FileStream fs = new FileStream(fileInfo, FileMode.Create);
        fs.Write(_data, 0, _data.Length);
        fs.Close();

        _data = null;

        loadingTip.Text = "正在解壓遊戲資源(本操作不耗費流量)";
        
        FileStream aFile = new FileStream(fileInfo, FileMode.Open);
        StreamReader sr = new StreamReader(aFile);
        int count = 0;
        // Counts every '\n'-separated part, .meta lines and a trailing empty part included;
        // "a.7z\na.7z.meta\nb.7z\n" gives 4, so two extractions report 0.25 then 0.5.
        float legth = sr.ReadToEnd().Split('\n').Length * 1.0f;
        aFile.Close();
        aFile = new FileStream(fileInfo, FileMode.Open);
        sr = new StreamReader(aFile);
        string strLine = sr.ReadLine();
        while (strLine != null)
        {
            if (strLine.Contains(".meta"))
            {
                //Do nothing
            }
            else
            {
                // Yielding on the nested coroutine runs extractions one at a time in list order;
                // count rises only when the callback reports true.
                yield return StartCoroutine(UnZipAction(Path.Combine(dirPath, strLine), strLine, (b) =>
                {
                    if (b)
                    {
                        process(++count / legth);
                    }
                }));
            }

            strLine = sr.ReadLine();
        }
        sr.Close();
        aFile.Close();

        VersionController.Instance.initVersionControl((p) =>
        {
        });
        endcallback(true);
    }

    IEnumerator UnZipAction(string FullName, string Name, Action<bool> CallBack)
    {
        string path = FullName;
        WWW www = new WWW(path);
        yield return www;
        byte[] _data = www.bytes;
        // Drops the last extension: "ui/main.7z" gives "ui/main"; a name with no '.' makes
        // LastIndexOf return -1 and Substring throw.
        string FileName = Name.Substring(0, Name.LastIndexOf("."));
        string fileInfo = Application.persistentDataPath + string.Format(@"/{0}.7z", FileName);
        FileStream fs = new FileStream(fileInfo, FileMode.Create);
        fs.Write(_data, 0, _data.Length);
        fs.Close();
        _data = null;

        // Extracts the temporary .7z into ScriptRootDir under the same relative name, then deletes
        // the temporary copy.
        SevenZipHelper.Unzip(fileInfo, Path.Combine(PathHelper.ScriptRootDir, FileName));
        File.Delete(fileInfo);

        CallBack(true);
    }


	void Update () {	
	}
}
