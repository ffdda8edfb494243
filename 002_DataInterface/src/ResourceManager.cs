/*
 * Loads game assets, config text and script code either from update files under
 * PathHelper.ScriptRootDir or, when the current version index has no entry for a name, from the
 * packaged Resources folder. Prepare installs a VersionController callback that stores each new
 * index in a static field, rereads the atlas map and loads that version's script assembly; every
 * later lookup depends on that stored index. The reflection helpers resolve type names against the
 * loaded assembly when there is one, and against Type.GetType otherwise. The panel and atlas
 * caches belong to the singleton instance and are released together by unload_atlas.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.IO;
using Object = UnityEngine.Object;

public class ResourceManager : MonoBehaviour {
	/// <summary>
	/// Set only by the callback installed in Prepare; FileMD5Map maps a resource name to the file
	/// name of its updated copy under ScriptRootDir.
	/// </summary>
	public static VersionControllIndex _sVersionControllIndex;
	public static List<UnityEngine.Object> _UI = new List<UnityEngine.Object>();
	/// <summary>
	/// Maps an asset's FileName to a slash-separated list of atlas bundle names, as read by
	/// ReadAtlasFile; LoadResource looks it up by the FileMD5Map value.
	/// </summary>
	private static Dictionary<string, string> _UIAtlas = new Dictionary<string,string>();
	/// <summary>
	/// Static, so the font bundle is opened at most once per process, even if the singleton is
	/// destroyed and recreated.
	/// </summary>
	private static bool is_Fonts_load = false;
	/// <summary>
	/// Caches the main assets of update bundles by resource name, so LoadResource opens each bundle
	/// only once until unload_atlas clears it.
	/// </summary>
	private Dictionary<string, Object> _UIPanelDic;
	/// <summary>
	/// Atlas bundles stay open so that assets loaded afterwards can still reference their contents;
	/// keyed by bundle name.
	/// </summary>
	private Dictionary<string, AssetBundle> _atlasDic;
	public static Assembly assembly;
	/// <summary>
	/// Keyed by version number, so returning to an already loaded version reuses its assembly
	/// instead of loading the bytes again.
	/// </summary>
	private static Dictionary<int, Assembly> assemblyDic = new Dictionary<int, Assembly>();

	private static AssemblyLoader assemblyLoader; 
	
	private static ResourceManager instance = null;
	public static ResourceManager Instance
	{
		get {
			// Unity's overloaded bool check also treats a destroyed component as missing, so after
			// unload_atlas the next access finds or creates a new manager.
			if (!instance)
			{
				instance = FindObjectOfType(typeof(ResourceManager)) as ResourceManager;
				
				if (!instance)
				{
					GameObject manager = new GameObject("ResourceManager");
					instance = manager.AddComponent<ResourceManager>();
					// Only a manager created here is kept across scene loads; one found in the
					// scene is not marked.
					DontDestroyOnLoad(manager);
				}
			}
			
			return instance; 
			
		}
	}
	
	void Awake()
	{
        // Awake runs inside AddComponent, so the Instance getter always returns an object whose
        // caches exist.
        _atlasDic = new Dictionary<string, AssetBundle>();
        _UIPanelDic = new Dictionary<string, Object>();
        Debug.Log("ResourceManager awake");
	}

	public static void Prepare()
	{
		// Prepare must run after a VersionController is in the scene; otherwise no callback is
		// installed and the static index stays null.
		VersionController vc = GameObject.FindObjectOfType<VersionController> ();
		if (null == vc)
		{
			Debug.LogError("Can not found VersionController");
			return;
		}

		vc.OnVersionControllIndexChanged = (VersionControllIndex index) => {
			_sVersionControllIndex = index;
			// Only the All update type rereads the atlas map and reloads code; for other types
			// only the index is replaced, and assembly keeps whatever value it had.
			if (LoginSetting.GetUpdateType () == LoginSetting.UpdateType.All) {
                _UIAtlas = ReadAtlasFile(PathHelper.UIAtlasFile);
                LoadAssembly();
			}
            Debug.Log(string.Format("ResourceManager OnVersionControllIndexChanged!CurVersion:{0}", _sVersionControllIndex.Version));
		};
	}

	public static void LoadAssembly()
	{
		// When the version equals the base version, the code built into the game is used, so
		// assembly is cleared and the reflection helpers fall back to Type.GetType.
		if (_sVersionControllIndex.BaseVersion == _sVersionControllIndex.Version) {
			assembly = null;
			return;
		}
		if (assemblyDic.ContainsKey (_sVersionControllIndex.Version)) {
			assembly = assemblyDic [_sVersionControllIndex.Version];
			return;
		}
		
		// The bundle name is built from the version number; for example, version 12 gives
		// NordeRenDll_12.unity3d.
		string resPath = Path.Combine (PathHelper.ScriptRootDir, "NordeRenDll_" + _sVersionControllIndex.Version + ".unity3d");
        
        if (!File.Exists(resPath))
        {
            Debug.Log("Error! " + _sVersionControllIndex.Version + " NordeRenDll Not Find"); 
            // On a missing file, assembly keeps its previous value.
            return;
        }
        AssetBundle myLoadedAssetBundle = AssetBundle.CreateFromFile(resPath);
		
		TextAsset myTextAsset = myLoadedAssetBundle.mainAsset as TextAsset;
		
		assembly = Assembly.Load(myTextAsset.bytes);
		assemblyDic.Add (_sVersionControllIndex.Version, assembly);

        Debug.Log(assembly.FullName);

        // The text asset and its bundle are released after Assembly.Load returns; Unload(false)
        // closes the bundle without destroying objects already loaded.
        Resources.UnloadAsset(myTextAsset);
        myLoadedAssetBundle.Unload(false);
    }

	
	//对atlas的资源解析
	public static Dictionary<string, string> ReadAtlasFile(string fileName)
    {

		// Returned empty when the file is missing, so callers always receive a dictionary.
		Dictionary<string, string> _tempResourceList = new Dictionary<string, string>();
		
        FileInfo t = new FileInfo(fileName);
        if (!t.Exists)
        {
			Debug.Log("read_fail");
            return _tempResourceList; ;
        }
		XmlDocument doc = new XmlDocument();
		// A null resolver stops XmlDocument from fetching external DTDs or entities that the file
		// references.
		doc.XmlResolver = null;
        doc.Load(fileName);
		XmlElement root = doc.DocumentElement;
		
		foreach (XmlNode x in root.ChildNodes)
		{
			if(!(x is XmlElement))
			{
				continue;
			}
			string assetName = (x as XmlElement).GetAttribute("FileName");
			string assetMD5 = (x as XmlElement).GetAttribute("Atlas");
			// When FileName values repeat, the first element wins.
			if(!_tempResourceList.ContainsKey(assetName))
			{
				_tempResourceList.Add(assetName, assetMD5);
			}
			
		}
		Debug.Log(fileName);
		root = null;
		doc = null;
		return _tempResourceList;
    }

	public static void AddObjectToDic(Object ob)
	{
	}

	/// <summary>
	/// 切换场景时 删除图集等资源
	/// </summary>
	public void unload_atlas()
	{
		
		foreach (KeyValuePair<string, Object> item in _UIPanelDic)
        {
            // Resources.UnloadAsset cannot take GameObjects or components, so only plain assets
            // are unloaded one by one; the rest are left to UnloadUnusedAssets.
            if (!(item.Value is GameObject) && !(item.Value is Component))
            {
                Resources.UnloadAsset(item.Value);
            }
        }
        _UIPanelDic.Clear();
        Resources.UnloadUnusedAssets();

        foreach (KeyValuePair<string, AssetBundle> item in _atlasDic)
        {
            // Unload(true) also destroys every object loaded from the atlas bundles, so anything
            // still showing those sprites loses them.
            item.Value.Unload(true);
        }
        _atlasDic.Clear();
		
		// Destroying the manager means the next Instance access creates a fresh one with empty
		// caches.
		Destroy(this.gameObject);
	}
	
#region 动态脚本
	/// <summary>
	/// Loads the script.
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="typeName">Type name.</param>
	public void LoadScript(GameObject go, string typeName)
	{
		Type t;
		if(assembly != null)
		{
			t = assembly.GetType(typeName);
		}
		else
		{
			// Without an assembly-qualified name, Type.GetType searches only the executing
			// assembly and mscorlib.
			t = Type.GetType(typeName);
		}
		
		// AddComponent runs the component's Awake at once, and t must derive from Component.
		object o = go.AddComponent(t);
		Debug.Log (o);
	}
	
	/// <summary>
	/// Loads the script.
	/// </summary>
	/// <param name="go">GameObject.</param>
	/// <param name="typeName">Script Name</param>
	/// <param name="methodName">Method name.</param>
	/// <param name="parameters">Parameters.</param>
	public void LoadScript(GameObject go, string typeName, string methodName, params object[] parameters)
	{
		
		Type t;
		if(assembly != null)
		{
			t = assembly.GetType(typeName);
		}
		else
		{
			t = Type.GetType(typeName);
		}
		object o = go.AddComponent(t);
		// GetMethod finds public methods only and throws AmbiguousMatchException when several
		// overloads share the name.
		MethodInfo mi = t.GetMethod(methodName);
		mi.Invoke( o, parameters );
	}
	
	/// <summary>
	/// 设置静态字段
	/// </summary>
	/// <param name="typeName">Type name.</param>
	/// <param name="fieldName">Field name.</param>
	/// <param name="parameter">Parameter.</param>
	public void SetStaticField(string typeName, string fieldName, object parameter)
	{
		Type t;
		if(assembly != null)
		{
			t = assembly.GetType(typeName);
		}
		else
		{
			t = Type.GetType(typeName);
		}
		// GetField finds public fields only; a null target in SetValue works only for static
		// fields.
		FieldInfo fi = t.GetField(fieldName);
		fi.SetValue(null, parameter);
	}
	
	/// <summary>
	/// 获取静态字段的值
	/// </summary>
	/// <returns>The static field.</returns>
	/// <param name="typeName">Type name.</param>
	/// <param name="fieldName">Field name.</param>
	public object GetStaticField(string typeName, string fieldName)
	{
		Type t;
		if(assembly != null)
		{
			t = assembly.GetType(typeName);
		}
		else
		{
			t = Type.GetType(typeName);
		}
		FieldInfo fi = t.GetField(fieldName);
		return fi.GetValue(null);
	}
	
	/// <summary>
	/// 动态调用方法
	/// </summary>
	/// <param name="typeName">Type name.</param>
	/// <param name="methodName">Method name.</param>
	/// <param name="parameters">Parameters.</param>
	public object AccessStaticMethod(string typeName, string methodName, params object[] parameters)
	{
		Type t;
		if(assembly != null)
		{
			t = assembly.GetType(typeName);
		}
		else
		{
			t = Type.GetType(typeName);
		}
		MethodInfo mi = t.GetMethod(methodName);
		// A null target limits this to static methods; void methods return null and value types
		// come back boxed.
		return mi.Invoke( null, parameters );
	}
	#endregion
	
	#region 无脚本资源加载
	public static Stream ReadByStream(string resName, bool IsEncrypt = false)
	{

		// Names listed in FileMD5Map were replaced by an update and are read from disk; all others
		// come from the packaged Resources copy.
		if (_sVersionControllIndex.FileMD5Map.ContainsKey(resName))
		{
			Debug.Log("Update");
			string assetMD5 = _sVersionControllIndex.FileMD5Map[resName];
			string resPath = Path.Combine(PathHelper.ScriptRootDir, assetMD5);
			if(!File.Exists(resPath))
			{
				Debug.Log(string.Format("not find{0}",resName));
				return null;
			}
			
			byte[] byteCSV = File.ReadAllBytes(resPath);
			MemoryStream stream = new MemoryStream(byteCSV);
			if(IsEncrypt)
			{
				Debug.Log("DecodeForSteam");
				// Only the update path decodes; the Resources copy is returned unchanged even when
				// IsEncrypt is true.
				Stream decodeStream = Encrypt.DecodeForSteam(stream);
				return decodeStream;
			}
			else
			{
				return stream;
			}
		}
		else
		{
			TextAsset textAsset = Resources.Load(resName) as TextAsset;
			if(textAsset == null)
			{
				return null;
			}
			byte[] byteCSV = textAsset.bytes;
			MemoryStream stream = new MemoryStream(byteCSV);
			return stream;
		}
	}
	
	public static Stream LoadCsv(string resName,bool IsEncrypt = false)
	{
		// CsvPath is a format string whose {0} is replaced by the given name.
		resName = string.Format(PathHelper.CsvPath, resName);
		return ReadByStream(resName, IsEncrypt);
	}
	
	public static Stream LoadString(string resName)
	{
		resName = string.Format(PathHelper.StringPath, resName);
		return ReadByStream(resName);
	}
	
	public static Stream LoadSkill(string resName)
	{
		resName = string.Format(PathHelper.SkillPath, resName);
		// Skill files are always requested with decoding.
		return ReadByStream(resName, true);
	}
	
	public static string LoadJson(string resName)
	{
		resName = string.Format(PathHelper.JsonPath, resName);
		// Until the first unpack sets the index, configs come from Resources.
		if (_sVersionControllIndex != null && _sVersionControllIndex.FileMD5Map.ContainsKey(resName))
		{
			string assetMD5 = _sVersionControllIndex.FileMD5Map[resName];
			string resPath = Path.Combine(PathHelper.ScriptRootDir, assetMD5);
			if(!File.Exists(resPath))
			{
				Debug.Log(string.Format("not find{0}",resName));
				return null;
			}
			string byteJson = File.ReadAllText(resPath);
			// Both branches expand %NAME% environment variables, so the updated and packaged
			// copies are treated alike.
			return Environment.ExpandEnvironmentVariables(byteJson);
		}
		else
		{
			TextAsset textAsset = Resources.Load(resName) as TextAsset;
			if(textAsset == null)
			{
				return null;
			}
			string byteJson = textAsset.text;
			// Addresses in configs name their port by setting (%GAMESERVER_HTTP_PORT%).
			return Environment.ExpandEnvironmentVariables(byteJson);
		}
	}
	#endregion
	
	#region 资源加载
	public Sprite[] LoadAll(string resName)
    {
        Sprite[] _res;
        string fileMD5 = string.Empty;
        bool IsExist = _sVersionControllIndex.FileMD5Map.ContainsKey(resName);
        if (IsExist)
        {
            fileMD5 = _sVersionControllIndex.FileMD5Map[resName];
        }
        // An entry with an empty file name counts as not updated and falls back to Resources.
        if (!IsExist || string.IsNullOrEmpty(fileMD5))
        {
            _res = Resources.LoadAll<Sprite>(resName);
        }
        else
        {
            string resPath = Path.Combine(PathHelper.ScriptRootDir, fileMD5 + ".assetbundle");
             AssetBundle spriteBundle = AssetBundle.CreateFromFile(resPath);
             Object[] _tempobj = spriteBundle.LoadAll();
             // The first loaded object is left out; for example, 5 objects give a 4-element array
             // of items 1 to 4, with null wherever an item is not a Sprite.
             _res = new Sprite[_tempobj.Length - 1];
             if(_tempobj != null)
            {
                     for(int i =0;i< _tempobj.Length-1;i++)
                     {
                         _res[i] = _tempobj[i+1] as Sprite;
                     }
            }
             spriteBundle.Unload(false);
            
        }
        return _res;
    }

	public Object LoadMusicResource(string resName)
	{
		Object _res = new Object();
		


		// Music bundles are not cached, so every call opens the bundle again.
		if (!_sVersionControllIndex.FileMD5Map.ContainsKey(resName))
        {
            _res = Resources.Load(resName);
        }
		else
		{
			string fileMD5 = _sVersionControllIndex.FileMD5Map[resName];
			string resPath = Path.Combine(PathHelper.ScriptRootDir, string.Format("{0}.assetbundle",fileMD5));
			AssetBundle items = AssetBundle.CreateFromFile(resPath);
			_res = items.mainAsset;
			
			items.Unload(false);
		}
		return _res;
	}

	public Object LoadResource(string resName)
	{
		Object _res = new Object();

        string fileMD5 = string.Empty;
        bool IsExist = _sVersionControllIndex.FileMD5Map.ContainsKey(resName);
        if (IsExist)
        {
            fileMD5 = _sVersionControllIndex.FileMD5Map[resName];
        }
        if (!IsExist || string.IsNullOrEmpty(fileMD5))
        {
            _res = Resources.Load(resName);
        }
        else if (_UIPanelDic.ContainsKey(resName))
		{
			_res = _UIPanelDic[resName];
		}
        else
        {
			// The listed atlas bundles are opened before the asset's own bundle, so its references
			// to them can resolve when the main asset loads.
			if(_UIAtlas.ContainsKey(fileMD5))
				{
		if(!is_Fonts_load)
				{
						
						string fontsPath = Path.Combine(PathHelper.ScriptRootDir, "DFHuaZongW5-B5 (Dynamic).assetbundle");
						AssetBundle fontBundle = AssetBundle.CreateFromFile(fontsPath);
						is_Fonts_load = true;
				}
				
				// For example, the value a/b opens a.assetbundle and b.assetbundle; bundles
				// already in _atlasDic or missing on disk are skipped.
				string[] atlasItem = _UIAtlas[fileMD5].Split('/');
				foreach(string asset in atlasItem)
				{
					string altaspath = Path.Combine(PathHelper.ScriptRootDir, string.Format("{0}.assetbundle",asset));
					if(!File.Exists(altaspath))
				{
					Debug.Log(string.Format("{0}_not find",asset));
					continue;
				}
					if(_atlasDic.ContainsKey(asset))
					{
						continue;
					}
					AssetBundle atlasBundle = AssetBundle.CreateFromFile(altaspath);
					_atlasDic.Add(asset, atlasBundle);
					atlasBundle =null;
				}
			}
			string resPath = Path.Combine(PathHelper.ScriptRootDir, string.Format("{0}.assetbundle",fileMD5));
			AssetBundle items = AssetBundle.CreateFromFile(resPath);
			_res = items.mainAsset;
			if (!_UIPanelDic.ContainsKey(resName))
			{
				_UIPanelDic.Add(resName, _res);
			}
			
			// Unload(false) closes the bundle but keeps the cached main asset usable.
			items.Unload(false);
        }
		return _res;
		
	}
	#endregion

    /// <summary>
    /// Always returns true without loading anything.
    /// </summary>
    public bool load_atlas(string fileMD5)
    {
	   return true;
    }
    
}
