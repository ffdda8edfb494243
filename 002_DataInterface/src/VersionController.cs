/*
 * Keeps a sandbox version index, which maps file names to MD5 values, in step with downloaded
 * update packages, and can roll it back to a saved earlier index. Awake reads the base version
 * settings, then Prepare loads the sandbox index or flags that the shipped content must be
 * unzipped again; initVersionControl rebuilds the sandbox from the shipped LuaMD5_xml.xml. An
 * update runs through DownloadAndUpdate, an MD5 check, a worker-thread unzip polled by a
 * coroutine, and then InstallUpdate, which merges the atlas lists and writes the new index.
 * Rollback and install wrap each index change with _RenameAtlasName before it and RenameAtlasName
 * after it, so bundle file names follow the index in force.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Newtonsoft.Json.Linq;

public class VersionController : MonoBehaviour
{
    /// <summary>
    /// Live index name inside PathHelper.SanBoxAssetDir; backups append '.' and a version, e.g.
    /// VersionControll.xml.103.
    /// </summary>
    public const string VersionControllFile = "VersionControll.xml";
    /// <summary>
    /// Format for the package index found in ScriptRootDir after unzipping; version 105 gives
    /// UpdatePackege_105.xml.
    /// </summary>
    public const string PackageIndexFile = "UpdatePackege_{0}.xml";
    /// <summary>
    /// Raised by the CurVersionControll setter with a clone, so listeners do not receive the live
    /// index object.
    /// </summary>
    public Action<VersionControllIndex> OnVersionControllIndexChanged;
    /// <summary>
    /// Set true by Prepare when the sandbox has no usable index or its BaseVersion differs from
    /// ServerNo; nothing in this class sets it back to false.
    /// </summary>
    bool _is_need_unzip = false;

    public bool is_need_unzip
    {
        set
        {
            _is_need_unzip = value;
        }
        get
        {
            return _is_need_unzip;
        }
    }
    /// <summary>
    /// Shared between the unzip worker thread and WaitForUnzipFinished: 0 while unzipping, 1 on
    /// success, -1 on failure.
    /// </summary>
    int _unzippingStatus = 0;

    /// <summary>
    /// The 100 default is replaced in Awake by BaseVersion from the settings JSON, and both saves
    /// in this class write this value into the index's BaseVersion.
    /// </summary>
    public int ServerNo = 100;
    public string EnvType = "";
    public string BundleNO = "";
    int _csharpNO = 100;
    public int PlatformNO = 0;

    public int CShapNO
    {
        get { return _csharpNO; }
        set { _csharpNO = value; }
    }
    VersionControllIndex _curVersionControll;

    public VersionControllIndex CurVersionControll
    {
        set
        {
            _curVersionControll = value;
            // Logging reads value.Version, so assigning null throws here before listeners are
            // told.
            Debug.Log("VersionControll update"+value.Version);
            if (OnVersionControllIndexChanged != null)
            {
                OnVersionControllIndexChanged((VersionControllIndex)_curVersionControll.Clone());
            }
        }
        get { return _curVersionControll; }
    }

    public int CurVersion
    {
        // Reports 0 until an index has been loaded.
        get { return (CurVersionControll == null) ? 0 : CurVersionControll.Version; }
    }
    bool _needRestartGame;

    public bool NeedRestartGame
    {
        set { _needRestartGame = value; }
        get { return _needRestartGame; }
    }

    // INSTANCE
    static VersionController instance = null;
    /// <summary>
    /// Finds a VersionController already in the scene, or creates one on a new GameObject; only a
    /// created object is marked DontDestroyOnLoad. AddComponent runs Awake at once on the new
    /// active object, so the settings and Prepare have run before the instance is returned.
    /// </summary>
    public static VersionController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(VersionController)) as VersionController;
                if (!instance)
                {
                    GameObject go = new GameObject("VersionController");
                    instance = go.AddComponent<VersionController>();
                    DontDestroyOnLoad(go);
                }
            }
            return instance;
        }
    }

    void Awake()
    {


        // Settings come from a JSON TextAsset at Resources/Text/VersionSetting; a missing key
        // converts to 0 for the numbers and to an empty string for the text fields.
        var txt = Resources.Load("Text/VersionSetting") as TextAsset;
        string jsonStr = txt.ToString();
        var json = JObject.Parse(jsonStr);
        ServerNo = Convert.ToInt32(json["BaseVersion"]);
        CShapNO = Convert.ToInt32(json["CSharpVersion"]);
        BundleNO = Convert.ToString(json["BundleVersion"]);
        EnvType = Convert.ToString(json["EnvType"]);
        // ServerNo must be read before Prepare, which compares it with the loaded index's
        // BaseVersion.
        ResourceManager.Prepare();
        Prepare();
    }

    /// <summary>
    /// Decides whether the shipped content must be unzipped again, and loads the sandbox index when
    /// one can be found. A missing sandbox directory is created and flagged. A missing live index
    /// is replaced by the highest-numbered backup, and the flag is set when there is no backup. An
    /// index whose BaseVersion differs from ServerNo is also flagged, e.g. base 100 against
    /// ServerNo 101. The early returns leave CurVersionControll unset.
    /// </summary>
    public void Prepare()
    {
        bool isDitExist = Directory.Exists(PathHelper.SanBoxAssetDir);
        if (!isDitExist)
        {
            Directory.CreateDirectory(PathHelper.SanBoxAssetDir);
            is_need_unzip = true;
            return;
        }

        var versionControllPath = GetSanboxVersionControllPath();
        var sandBoxVersionControllExit = File.Exists(versionControllPath);
        if (!sandBoxVersionControllExit)
        {
            var backupFileName = TryFindLastestIndexPath();
            if (string.IsNullOrEmpty(backupFileName))
            {
                is_need_unzip = true;
                return;
            }

            // Promotes the newest backup, e.g. VersionControll.xml.104 rather than .103, to be the
            // live index.
            File.Move(backupFileName, versionControllPath);
        }
        VersionControllIndex curControllFile = ReadXMLFile(versionControllPath);
        CurVersionControll = curControllFile;

        if (CurVersionControll.BaseVersion != ServerNo)
        {
            is_need_unzip = true;
        }
    }

    /// <summary>
    /// Starts loadScene as a coroutine, forwarding each progress value to process and logging it.
    /// </summary>
    public void loadAsyn(string loadName, Action<float> process)
    {
        StartCoroutine(loadScene(loadName, (p) =>
            {
                process(p);
                Debug.Log(p);
            }));
    }

    /// <summary>
    /// Starts WaitForLoad alongside to report progress while this coroutine yields the load
    /// operation itself, so it finishes when the scene load completes.
    /// </summary>
    public IEnumerator loadScene(string loadName, Action<float> process)
    {
        AsyncOperation async = Application.LoadLevelAsync(loadName);
        StartCoroutine(WaitForLoad(async, (p) =>
        {
            Debug.Log(p);
            process(p);
        }));
        yield return async;
    }

    /// <summary>
    /// Polls every 0.05 seconds of scaled time and reports async.progress; the loop ends once
    /// isDone is true, so the finished state is never reported.
    /// </summary>
    public IEnumerator WaitForLoad(AsyncOperation async, Action<float> process_back)
    {
        while (!async.isDone)
        {
            process_back(async.progress);
            yield return new WaitForSeconds(0.05F);
        }
    }

    /// <summary>
    /// True when a backup index for that version exists, which is the file RollbackVersion
    /// restores.
    /// </summary>
    public bool HasVersionControlOld(int version)
    {
        var indexBackFileName = GetIndexBackPathByVersion(version);

        bool sanboxOldIndexExit = File.Exists(indexBackFileName);
        return sanboxOldIndexExit;
    }

    /// <summary>
    /// Swaps the live index with the backup for version, and the UI atlas list with its matching
    /// backup, keeping the current ones as backups under the current version number. For example,
    /// with current 105 and version 103, VersionControll.xml becomes VersionControll.xml.105 and
    /// VersionControll.xml.103 becomes VersionControll.xml. UI_Atlas.xml likewise becomes
    /// UI_Atlas.xml.105 when UI_Atlas.xml.103 exists. Returns false before any file changes when
    /// the backup is missing or records a different version.
    /// </summary>
    public bool RollbackVersion(int version)
    {
        CommonUtil.DisplayHint("roll_back_success");
        var indexBackFileName = GetIndexBackPathByVersion(version);
        bool sanboxOldIndexExit = File.Exists(indexBackFileName);

        if (!sanboxOldIndexExit)
        {
            return false;
        }

        var atlasControlFile = Path.Combine(PathHelper.SanBoxAssetDir, "UI_Atlas.xml");
        var atlasControlBackFileName = Path.Combine(PathHelper.SanBoxAssetDir, string.Format("UI_Atlas.xml.{0}", version));
        // Named with the version still current before the swap, so this is where the atlas list
        // being replaced is kept.
        var atlasControlBackFileName2 = Path.Combine(PathHelper.SanBoxAssetDir, string.Format("UI_Atlas.xml.{0}", CurVersionControll.Version));
        VersionControllIndex _oldVersionControll = ReadXMLFile(indexBackFileName);
        if (_oldVersionControll == null)
        {
            Debug.Log(string.Format("Load Version {0} Success!", version));
            return false;
        }

        var curVersionControll = GetSanboxVersionControllPath();
        // The backup's own Version field must match the number in its name.
        if (_oldVersionControll.Version != version)
        {
            return false;
        }

        //set to cur atlasMd5
        _RenameAtlasName();

        // At this point the bundles carry the MD5 names from the current map. Any older backup for
        // the current version, and its atlas backup, are removed first because File.Move does not
        // overwrite an existing file.
        var curIndexBackFileName = GetIndexBackPathByVersion(CurVersionControll.Version);
        if (File.Exists(curIndexBackFileName))
        {
            File.Delete(curIndexBackFileName);
            File.Delete(atlasControlBackFileName2);
        }

        // Moving the live index out first frees its path for the restored index.
        File.Move(curVersionControll, curIndexBackFileName);
        File.Delete(curVersionControll);
        File.Move(indexBackFileName, curVersionControll);

        // The atlas list is swapped only when both the live list and the backup for version exist;
        // otherwise the live list stays as it is.
        if (File.Exists(atlasControlFile) && File.Exists(atlasControlBackFileName))
        {
            File.Move(atlasControlFile, atlasControlBackFileName2);
            File.Delete(atlasControlFile);
            File.Move(atlasControlBackFileName, atlasControlFile);
        }

        // Reloading through the setter notifies listeners, and RenameAtlasName then gives the
        // bundles the names that match the restored map.
        VersionControllIndex curControllFile = ReadXMLFile(curVersionControll);
        CurVersionControll = curControllFile;
        RenameAtlasName();

        return true;
    }

    /// <summary>
    /// Picks the backup index with the highest positive version suffix; for example, among
    /// VersionControll.xml.101 and VersionControll.xml.103 it returns the .103 path. Returns null
    /// when no backup qualifies. The suffix is the text after the last '.', so a name whose suffix
    /// is not an integer, or is 0 or below, is skipped.
    /// </summary>
    string TryFindLastestIndexPath()
    {
        string[] fileEntries = Directory.GetFiles(PathHelper.SanBoxAssetDir, "VersionControll.xml.*");
        Dictionary<int, string> versionPaths = new Dictionary<int, string>();

        foreach (string fileName in fileEntries)
        {
            var strs = fileName.Split('.');

            int version = -1;
            if (!int.TryParse(strs[strs.Length - 1], out version))
                continue;

            if (version <= 0)
                continue;

            versionPaths.Add(version, fileName);
        }

        if (versionPaths.Count == 0) return null;

        // The extra -1 cannot win, because every stored key is above 0.
        int max = Enumerable.Max(versionPaths.Keys.Concat(new int[] { -1 }));
        return versionPaths[max];
    }

    public string GetSanboxVersionControllPath()
    {
        return Path.Combine(PathHelper.SanBoxAssetDir, VersionControllFile);
    }


    /// <summary>
    /// Downloads the package for toVersion to the path PathHelper derives from url, reporting
    /// progress through onProcessCallback. A failed download or an MD5 mismatch ends with
    /// onUpdateEnd(false). Otherwise onDownloadFinished runs, and unzipping and installation
    /// continue in WaitForUnzipFinished, which reports the final result through onUpdateEnd. Each
    /// callback is checked for null before it is called.
    /// </summary>
    public void DownloadAndUpdate(int toVersion, string url, string md5, Action<float> onProcessCallback, Action onDownloadFinished, Action<bool> onUpdateEnd)
    {

        var downloadPath = PathHelper.GetDownloadFullPath(url);
        bool isDownloadSuccess = false;
        float preProcess = 0;
        Debug.Log("start download: " + Profiler.GetMonoUsedSize());

        StartCoroutine(WebTool.Download(url, downloadPath, this, (f) =>
        {
            if (onProcessCallback != null)
            {
                Debug.Log("process percent is: " + f);
                onProcessCallback(f);
            }
            preProcess = f;
        }, (isSuccess) =>
        {
            Debug.Log("after download: " + Profiler.GetMonoUsedSize());
            isDownloadSuccess = isSuccess;
            if (!isDownloadSuccess)
            {
                Debug.Log("Download failed!");
                if (onUpdateEnd != null)
                {
                    onUpdateEnd(false);
                }
                return;
            }

            Debug.Log("Download success!");

            // The checksum is taken on the downloaded file before unzipping, so a package whose
            // MD5 differs is never extracted.
            if (!ChecksumTool.IsMD5Matched(downloadPath, md5))
            {
                Debug.Log("Check MD5 Error!");
                if (onUpdateEnd != null)
                {
                    onUpdateEnd(false);
                }
                return;
            }


            Debug.Log("before on download Finished");
            if (onDownloadFinished != null)
            {
                Debug.Log("onDownload Finished");
                onDownloadFinished();

            }
            StartCoroutine(WaitForUnzipFinished(onUpdateEnd, downloadPath, toVersion));
        }));
    }

    /// <summary>
    /// Runs on a worker thread: extracts into dir, records the outcome in _unzippingStatus, and
    /// deletes the archive whether or not extraction succeeded.
    /// </summary>
    void UnzipFile(string filePath, string dir)
    {
        Debug.Log("start UnzipFile");
        if (!ZipTool.UnZipFiles(filePath, dir))
        {
            _unzippingStatus = -1;
            Debug.Log("unzip failed");
        }
        else
        {
            _unzippingStatus = 1;
        }
        File.Delete(filePath);
        Debug.Log("end UnzipFile");
    }

    /// <summary>
    /// Waits for a frame end, then resets _unzippingStatus to 0 before the thread starts so a value
    /// left by an earlier run cannot end the wait early. It then polls once per frame until the
    /// worker sets 1 or -1. Installation runs only after a successful unzip, back on the main
    /// thread.
    /// </summary>
    IEnumerator WaitForUnzipFinished(Action<bool> onUpdateEnd, string filePath, int version)
    {
        yield return new WaitForEndOfFrame();

        Debug.Log("WaitForUnzipFinished");
        _unzippingStatus = 0;
        Debug.Log("create unzip thread");
        // Packages unzip into ScriptRootDir, where InstallUpdate looks for the version's
        // UI_Atlas_, AtlasPackege_ and UpdatePackege_ files.
        var dir = PathHelper.ScriptRootDir;
        var thread = new System.Threading.Thread(() =>
            {
                UnzipFile(filePath, dir);
            });
        thread.Start();

        while (_unzippingStatus == 0)
        {

            yield return new WaitForEndOfFrame();
        }

        bool isUpdateSuccess = false;
        if (_unzippingStatus != -1)
        {
            isUpdateSuccess = InstallUpdate(filePath, version);
        }

        // Either outcome is reported once through onUpdateEnd.
        if (!isUpdateSuccess)
        {
            if (onUpdateEnd != null)
            {
                onUpdateEnd(false);
            }
        }
        else
        {
            if (onUpdateEnd != null)
            {
                onUpdateEnd(true);
            }
        }
    }

    /// <summary>
    /// Before any list changes, _RenameAtlasName gives the atlas bundles their MD5 names under the
    /// current map. The UI atlas list and AtlasMD5.xml are then merged with the version's files
    /// when those files are present. The package index must exist and parse; if it does not,
    /// RenameAtlasName restores the names and false is returned. For version 105 the files used are
    /// UI_Atlas_105.xml, AtlasPackege_105.xml and UpdatePackege_105.xml in ScriptRootDir.
    /// </summary>
    bool InstallUpdate(string filePath, int version)
    {
        Debug.Log("start InstallUpdate: " + Profiler.GetMonoUsedSize());
        Debug.Log("after InstallUpdate: " + Profiler.GetMonoUsedSize());

        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        _RenameAtlasName();

        var fileName_new = Path.Combine(PathHelper.ScriptRootDir, string.Format("UI_Atlas_{0}.xml", version));
        ReplaceUIAtlasControl(fileName_new);

        var atlasPackage = Path.Combine(PathHelper.ScriptRootDir, string.Format("AtlasPackege_{0}.xml", version));
        ReplaceAtlasPackageControl(atlasPackage);
        var indexFilePath = Path.Combine(PathHelper.ScriptRootDir, string.Format(PackageIndexFile, version));
        if (!File.Exists(indexFilePath))
        {

            Debug.Log(string.Format("InstallUpdate : Not Found PackageIndex!\r\nIndexFile:{0}", indexFilePath));
            RenameAtlasName();
            return false;
        }

        UpdatePackageIndex index;
        try
        {
            index = ReadUpdatePackage(indexFilePath);
        }
        catch (Exception ex)
        {
            Debug.Log(string.Format("InstallUpdate : Deserialize PackageInfo Error!\r\nex.Message:{0}", ex.Message));
            RenameAtlasName();
            return false;
        }

        return ReplaceVersionControl(index);
    }

    /// <summary>
    /// Keeps the current index as the backup for its version, then updates the loaded index in
    /// place. Version becomes the package's To, BaseVersion becomes ServerNo, and each package
    /// entry is added or overwrites the existing MD5. For example, the map {a: m1} with the package
    /// {a: m2, b: m3} becomes {a: m2, b: m3}. The merged index is saved to the live path and read
    /// back.
    /// </summary>
    bool ReplaceVersionControl(UpdatePackageIndex updatePkgIndex)
    {
        var curVersionControll = GetSanboxVersionControllPath();
        var curIndexBackFileName = GetIndexBackPathByVersion(CurVersionControll.Version);
        if (File.Exists(curIndexBackFileName))
        {
            File.Delete(curIndexBackFileName);
        }

        //bak cur version control file
        File.Move(curVersionControll, curIndexBackFileName);

        try
        {
            // If saving throws, false is returned after the live index has already been moved to
            // its backup; when the live file is missing, Prepare promotes the newest backup.
            CurVersionControll.Version = updatePkgIndex.To;
            CurVersionControll.BaseVersion = ServerNo;
            var newFileMD5Map = CurVersionControll.FileMD5Map;
            foreach (var kv in updatePkgIndex.FileMD5Map)
            {
                if (!newFileMD5Map.ContainsKey(kv.Key))
                {
                    newFileMD5Map.Add(kv.Key, kv.Value);
                }
                else
                {
                    newFileMD5Map[kv.Key] = kv.Value;
                }
            }

            //save to file
            SaveVersionControlFile(CurVersionControll, curVersionControll);
        }
        catch (Exception ex)
        {
            Debug.Log(string.Format("ReplaceVersionControl : Update Error!\r\nex.Message:{0}", ex.Message));
            return false;
        }
        Debug.Log("Replace success");
        // Reading the saved file back replaces the object through the setter, which notifies
        // listeners, before the bundles are renamed to match the new map.
        CurVersionControll = ReadXMLFile(curVersionControll);
        RenameAtlasName();

        return true;
    }

    /// <summary>
    /// Maps each child element's FileName attribute to its Atlas attribute. A missing file gives an
    /// empty map, a repeated FileName keeps its first entry, and non-element children such as
    /// comments are skipped.
    /// </summary>
    public static Dictionary<string, string> ReadAtlasFile(string fileName)
    {
        Dictionary<string, string> pairs = new Dictionary<string, string>();

        FileInfo fi = new FileInfo(fileName);
        if (!fi.Exists)
        {
            Debug.Log("read_fail");
            return pairs;
        }

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, loading does not fetch external DTDs or entities.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(fileName);
        XmlElement xmlElem = xmlDoc.DocumentElement;

        foreach (XmlNode xn in xmlElem.ChildNodes)
        {
            if ((xn as XmlElement) == null)
            {
                continue;
            }

            string FileName = (xn as XmlElement).GetAttribute("FileName");
            string MD5 = (xn as XmlElement).GetAttribute("Atlas");
            if (!pairs.ContainsKey(FileName))
            {
                pairs.Add(FileName, MD5);
            }
        }
        Debug.Log(fileName);

        xmlElem = null;
        xmlDoc = null;
        return pairs;
    }

    /// <summary>
    /// Merges the update's UI atlas list into the sandbox UI_Atlas.xml and keeps the old list as
    /// UI_Atlas.xml.{current version}. Nothing changes unless both files exist. New values win: {x:
    /// A1} merged with {x: A2, y: B1} is written as {x: A2, y: B1}.
    /// </summary>
    void ReplaceUIAtlasControl(string atlasfilenamenew)
    {
        if (!File.Exists(atlasfilenamenew))
        {
            Debug.Log("Update UI Atlas not find");
            return;
        }
        string atlascontrolfilename = Path.Combine(PathHelper.SanBoxAssetDir, "UI_Atlas.xml");
        if (!File.Exists(atlascontrolfilename))
        {
            Debug.Log("UI_atlas not find");
            return;
        }

        var curIndexBackFileName = GetAtlasBackPathByVersion(CurVersionControll.Version);
        if (File.Exists(curIndexBackFileName))
        {
            File.Delete(curIndexBackFileName);
        }

        // Both lists are read before the move, because the live file is gone after it.
        Dictionary<string, string> pairs = ReadAtlasFile(atlascontrolfilename);
        Dictionary<string, string> pairsnew = ReadAtlasFile(atlasfilenamenew);

        File.Move(atlascontrolfilename, curIndexBackFileName);

        foreach (var kv in pairsnew)
        {
            if (pairs.ContainsKey(kv.Key))
            {
                pairs[kv.Key] = kv.Value;
            }
            else
            {
                pairs.Add(kv.Key, kv.Value);
            }
        }

        // Written as a Files root with one File element per entry, the layout ReadAtlasFile reads
        // back.
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement xmlElem = xmlDoc.CreateElement("Files");
        xmlDoc.AppendChild(xmlElem);
        //增加 XmlElement
        foreach (var kv in pairs)
        {
            XmlElement xesub = xmlDoc.CreateElement("File");
            xmlElem.AppendChild(xesub);
            xesub.SetAttribute("FileName", kv.Key);
            xesub.SetAttribute("Atlas", kv.Value);
        }

        xmlDoc.Save(atlascontrolfilename);
        xmlDoc = null;
    }

    public static Dictionary<string, string> ReadMD5File(string fileName)
    {
        Dictionary<string, string> pairs = new Dictionary<string, string>();

        FileInfo fi = new FileInfo(fileName);
        if (!fi.Exists)
        {
            Debug.Log("read_fail");
            return pairs;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(fileName);
        XmlElement xmlElem = xmlDoc.DocumentElement;

        foreach (XmlNode xn in xmlElem.ChildNodes)
        {
            if ((xn as XmlElement) == null)
            {
                continue;
            }

            string FileName = (xn as XmlElement).GetAttribute("FileName");
            string MD5 = (xn as XmlElement).GetAttribute("MD5");
            if (!pairs.ContainsKey(FileName))
            {
                pairs.Add(FileName, MD5);
            }
        }

        xmlElem = null;
        xmlDoc = null;
        return pairs;
    }

    /// <summary>
    /// Merges the version's atlas package index, read with ReadUpdatePackage, into the sandbox
    /// AtlasMD5.xml; no backup is kept. If AtlasMD5.xml is missing, ReadMD5File returns an empty
    /// map and the file is created holding only the package entries.
    /// </summary>
    void ReplaceAtlasPackageControl(string atlasfilenamenew)
    {
        if (!File.Exists(atlasfilenamenew))
        {
            Debug.Log("Update Atlas not find");
            return;
        }
        string atlascontrolfilename = Path.Combine(PathHelper.SanBoxAssetDir, "AtlasMD5.xml");
        Dictionary<string, string> pairs = ReadMD5File(atlascontrolfilename);
        Dictionary<string, string> pairsnew = ReadUpdatePackage(atlasfilenamenew).FileMD5Map;

        foreach (var kv in pairsnew)
        {
            if (pairs.ContainsKey(kv.Key))
            {
                pairs[kv.Key] = kv.Value;
            }
            else
            {
                pairs.Add(kv.Key, kv.Value);
            }
        }

        // Written as a flat Files/File list with FileName and MD5 attributes, the layout that
        // ReadMD5File and both rename methods read.
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement xmlElem = xmlDoc.CreateElement("Files");
        xmlDoc.AppendChild(xmlElem);
        //增加 XmlElement
        foreach (var kv in pairs)
        {
            XmlElement xesub = xmlDoc.CreateElement("File");
            xmlElem.AppendChild(xesub);
            xesub.SetAttribute("FileName", kv.Key);
            xesub.SetAttribute("MD5", kv.Value);
        }

        xmlDoc.Save(atlascontrolfilename);
        xmlDoc = null;
    }

    /// <summary>
    /// Version 103 gives the live index path followed by .103, the name that
    /// TryFindLastestIndexPath and RollbackVersion look for.
    /// </summary>
    public string GetIndexBackPathByVersion(int version)
    {
        return GetSanboxVersionControllPath() + "." + version;
    }

    /// <summary>
    /// Version 105 gives UI_Atlas.xml.105 in the sandbox.
    /// </summary>
    public string GetAtlasBackPathByVersion(int version)
    {

        return Path.Combine(PathHelper.SanBoxAssetDir, "UI_Atlas.xml") + "." + version;
    }

    /// <summary>
    /// Parses the layout SaveVersionControlFile writes: a Files root with Version and BaseVersion
    /// attributes and a FileMD5Map child of File elements. When the file is missing, it returns a
    /// new VersionControllIndex without reading anything and without assigning its map. A missing
    /// node or attribute, or a version that is not an integer, throws. A repeated FileName keeps
    /// its first MD5.
    /// </summary>
    public VersionControllIndex ReadXMLFile(string filePath)
    {
        VersionControllIndex curVersionControll = new VersionControllIndex();

        if (!File.Exists(filePath))
        {
            return curVersionControll;
        }

        curVersionControll.FileMD5Map = new Dictionary<string, string>();


        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(filePath);

        XmlNode root = xmlDoc.SelectSingleNode("Files");
        curVersionControll.Version = int.Parse(root.Attributes["Version"].InnerText);
        curVersionControll.BaseVersion = int.Parse(root.Attributes["BaseVersion"].InnerText);
        Debug.Log(curVersionControll.Version);
        XmlNode FileMD5Map = xmlDoc.SelectSingleNode("Files/FileMD5Map");
        foreach (XmlNode xn in FileMD5Map.ChildNodes)
        {
            if ((xn as XmlElement) == null)
            {
                continue;
            }

            string FileName = (xn as XmlElement).GetAttribute("FileName");
            string MD5 = (xn as XmlElement).GetAttribute("MD5");
            if (!curVersionControll.FileMD5Map.ContainsKey(FileName))
            {
                curVersionControll.FileMD5Map.Add(FileName, MD5);
            }
        }

        xmlDoc = null;
        return curVersionControll;
    }

    /// <summary>
    /// Copies UI_Atlas.xml and AtlasMD5.xml from ScriptRootDir into the sandbox; the atlas list is
    /// parsed and saved rather than copied byte for byte. If the shipped UI_Atlas.xml is missing,
    /// neither file is copied. File.Copy here does not overwrite, so AtlasMD5.xml must be absent
    /// from the sandbox.
    /// </summary>
    public void initAtlasControl()
    {
        FileInfo fi = new FileInfo(Path.Combine(PathHelper.ScriptRootDir, "UI_Atlas.xml"));
        if (!fi.Exists)
        {
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(Path.Combine(PathHelper.ScriptRootDir, "UI_Atlas.xml"));

        string atlascontrolfilename = Path.Combine(PathHelper.SanBoxAssetDir, "UI_Atlas.xml");
        xmlDoc.Save(atlascontrolfilename);
        xmlDoc = null;

        File.Copy(Path.Combine(PathHelper.ScriptRootDir, "AtlasMD5.xml"), Path.Combine(PathHelper.SanBoxAssetDir, "AtlasMD5.xml"));
    }

    /// <summary>
    /// For each entry in the sandbox AtlasMD5.xml whose FileName is also a key in the current index
    /// map, renames the bundle named by that map's MD5 to one named by FileName, e.g.
    /// m1.assetbundle to ui_main.assetbundle, both in ScriptRootDir. A move happens only when the
    /// source exists and the target does not, so calling it again changes nothing more.
    /// CurVersionControll must already be loaded.
    /// </summary>
    public void RenameAtlasName()
    {
        string atlascontrolfilename = Path.Combine(PathHelper.SanBoxAssetDir, "AtlasMD5.xml");
        if (!File.Exists(atlascontrolfilename))
        {
            return;
        }

        Dictionary<string, string> pairs = new Dictionary<string, string>();
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(atlascontrolfilename);
        XmlElement xmlElem = xmlDoc.DocumentElement;

        foreach (XmlNode xn in xmlElem.ChildNodes)
        {
            if ((xn as XmlElement) == null)
            {
                continue;
            }

            string FileName = (xn as XmlElement).GetAttribute("FileName");
            string MD5 = (xn as XmlElement).GetAttribute("MD5");
            if (CurVersionControll.FileMD5Map.ContainsKey(FileName))
            {
                string LuaMD5 = CurVersionControll.FileMD5Map[FileName];
                var fileName = Path.Combine(PathHelper.ScriptRootDir, LuaMD5 + ".assetbundle");
                var newFileName = Path.Combine(PathHelper.ScriptRootDir, FileName + ".assetbundle");

                if (File.Exists(fileName) && !File.Exists(newFileName))
                {
                    File.Move(fileName, newFileName);
                }
            }
        }

        xmlElem = null;
        xmlDoc = null;
    }

    /// <summary>
    /// Reverses RenameAtlasName under the same map, moving FileName.assetbundle back to
    /// {MD5}.assetbundle. It runs before an index change so the bundles sit under MD5 names;
    /// RenameAtlasName then renames whichever bundles match the new map.
    /// </summary>
    public void _RenameAtlasName()
    {
        string atlascontrolfilename = Path.Combine(PathHelper.SanBoxAssetDir, "AtlasMD5.xml");
        if (!File.Exists(atlascontrolfilename))
        {
            return;
        }

        Dictionary<string, string> pairs = new Dictionary<string, string>();
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(atlascontrolfilename);
        XmlElement xmlElem = xmlDoc.DocumentElement;

        foreach (XmlNode xn in xmlElem.ChildNodes)
        {
            if ((xn as XmlElement) == null)
            {
                continue;
            }

            string FileName = (xn as XmlElement).GetAttribute("FileName");
            string MD5 = (xn as XmlElement).GetAttribute("MD5");
            if (CurVersionControll.FileMD5Map.ContainsKey(FileName))
            {
                string LuaMD5 = CurVersionControll.FileMD5Map[FileName];
                var fileName = Path.Combine(PathHelper.ScriptRootDir, LuaMD5 + ".assetbundle");
                var newFileName = Path.Combine(PathHelper.ScriptRootDir, FileName + ".assetbundle");

                if (File.Exists(newFileName) && !File.Exists(fileName))
                {
                    File.Move(newFileName, fileName);
                }
            }
        }

        xmlElem = null;
        xmlDoc = null;
    }

    /// <summary>
    /// Rebuilds the sandbox from the shipped LuaMD5_xml.xml. Its FileName-to-MD5 pairs become a new
    /// index whose Version and BaseVersion both equal ServerNo, so Prepare no longer flags an unzip
    /// for this base. The sandbox directory is deleted and recreated, which drops every backup
    /// index and atlas list. Then the atlas files are copied, the index is saved and loaded, and
    /// the bundles are renamed.
    /// </summary>
    public void initVersionControl(Action<float> process)
    {
        string curVersionControll = GetSanboxVersionControllPath();
        string filePath = Path.Combine(PathHelper.ScriptRootDir, "LuaMD5_xml.xml");

        Dictionary<string, string> pairs = new Dictionary<string, string>();
        VersionControllIndex curControllFile = new VersionControllIndex();

        curControllFile.Version = ServerNo;
        curControllFile.BaseVersion = ServerNo;
        Debug.Log(filePath);
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(filePath);
        XmlElement xmlElem = xmlDoc.DocumentElement;

        int value = 0;

        foreach (XmlNode xn in xmlElem.ChildNodes)
        {
            if ((xn as XmlElement) == null)
            {
                continue;
            }

            value = value + 1;

            // Progress is the element count divided by 400; for example, the 100th element reports
            // 0.25. process must not be null.
            process(value / 400f);

            string FileName = (xn as XmlElement).GetAttribute("FileName");
            string MD5 = (xn as XmlElement).GetAttribute("MD5");
            if (!pairs.ContainsKey(FileName))
            {
                pairs.Add(FileName, MD5);
            }
        }
        xmlElem = null;
        xmlDoc = null;

        curControllFile.FileMD5Map = pairs;

        // The wipe comes before initAtlasControl and the save, because File.Copy there does not
        // overwrite and a later wipe would delete the new index.
        var dir = new DirectoryInfo(PathHelper.SanBoxAssetDir);
        if (dir.Exists)
            dir.Delete(true);
        dir.Create();

        initAtlasControl();
        SaveVersionControlFile(curControllFile, curVersionControll);
        CurVersionControll = ReadXMLFile(curVersionControll);
        RenameAtlasName();
    }

    /// <summary>
    /// Reads a package index laid out like the version index, but with From and To attributes on
    /// Files. A missing file returns a new UpdatePackageIndex without reading anything. A missing
    /// node or attribute, or a value that is not an integer, throws, which InstallUpdate catches. A
    /// repeated FileName keeps its first MD5.
    /// </summary>
    public UpdatePackageIndex ReadUpdatePackage(string fileName)
    {
        UpdatePackageIndex curUpdatePkgIndex = new UpdatePackageIndex();

        if (!File.Exists(fileName))
        {
            return curUpdatePkgIndex;
        }

        curUpdatePkgIndex.FileMD5Map = new Dictionary<string, string>();


        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(fileName);

        XmlNode root = xmlDoc.SelectSingleNode("Files");
        curUpdatePkgIndex.From = int.Parse(root.Attributes["From"].InnerText);
        curUpdatePkgIndex.To = int.Parse(root.Attributes["To"].InnerText);

        XmlNode FileMD5Map = xmlDoc.SelectSingleNode("Files/FileMD5Map");
        foreach (XmlNode xn in FileMD5Map.ChildNodes)
        {
            if ((xn as XmlElement) == null)
            {
                continue;
            }

            string FileName = (xn as XmlElement).GetAttribute("FileName");
            string MD5 = (xn as XmlElement).GetAttribute("MD5");
            if (!curUpdatePkgIndex.FileMD5Map.ContainsKey(FileName))
            {
                curUpdatePkgIndex.FileMD5Map.Add(FileName, MD5);
            }
        }

        return curUpdatePkgIndex;
    }

    /// <summary>
    /// Writes the index as a Files root with Version and BaseVersion attributes and a FileMD5Map
    /// child holding one File element per map entry, replacing any file at SavePath; ReadXMLFile
    /// reads this layout back.
    /// </summary>
    static void SaveVersionControlFile(VersionControllIndex curversioncontrol, string SavePath)
    {
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement xmlElem = xmlDoc.CreateElement("Files");
        xmlDoc.AppendChild(xmlElem);

        xmlElem.SetAttribute("Version", curversioncontrol.Version.ToString());
        xmlElem.SetAttribute("BaseVersion", curversioncontrol.BaseVersion.ToString());

        XmlElement xelFileMD5Map = xmlDoc.CreateElement("FileMD5Map");
        xmlElem.AppendChild(xelFileMD5Map);

        foreach (var kv in curversioncontrol.FileMD5Map)
        {
            XmlElement xesub = xmlDoc.CreateElement("File");
            xelFileMD5Map.AppendChild(xesub);
            xesub.SetAttribute("FileName", kv.Key);
            xesub.SetAttribute("MD5", kv.Value);
        }

        xmlDoc.Save(SavePath);
        xmlElem = null;
        xmlDoc = null;

        Debug.Log(SavePath);
    }
}
