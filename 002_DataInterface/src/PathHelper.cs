/*
 * Holds shared path settings: format templates for config folders, directories under
 * persistentDataPath for downloaded updates, scripts and sandbox assets, and helpers that build a
 * download target path, a file URL for the font bundle and the atlas XML path. The static fields
 * are set once, when the class is first used.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;

public class PathHelper
{
    public static StringBuilder lua_time =new StringBuilder();
    /// <summary>
    /// Templates with a {0} slot; e.g. string.Format(JsonPath, "item") gives
    /// "Config/json_config/item".
    /// </summary>
    public static string JsonPath = "Config/json_config/{0}";
    public static string SkillPath = "Config/skill_config/{0}";
    public static string CsvPath = "Config/csv_config/{0}";
    public static string StringPath = "Config/string_config/{0}";
    public static string UpdateCacheDir = Path.Combine(Application.persistentDataPath, "UpdateCache");//远程升级临时存储目录
    public static string ScriptRootDir = Path.Combine(Application.persistentDataPath, "ScriptRoot");//lua目录
    public static string SanBoxAssetDir = Path.Combine(Application.persistentDataPath, "MainAsset");// asset目录
    public static string ConfigRootDir = Path.Combine(Application.persistentDataPath, "ScriptRoot");//config目录
    public static string ConfigDir = Path.Combine(Application.dataPath, "..//Config");// Config目录
    public static string UIAtlasFile = Path.Combine(SanBoxAssetDir, "UI_Atlas.xml");// atlas目录
    public static string DataDir = Application.persistentDataPath;
    public static string AppAssetDir = Application.streamingAssetsPath;

    public static string Fonts_File = "DFHuaZongW5-B5 (Dynamic).assetbundle";
    public static string GetDownloadFullPath(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            // A null or empty URL yields null instead of a path.
            return null;
        }

        // Takes the last non-empty segment as the file name; e.g. "a/b/patch.zip/" splits into a,
        // b and patch.zip, so a trailing slash is ignored.
        var tempFileArray = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        var fileName = tempFileArray[tempFileArray.Length - 1];

        // Creates the cache folder on demand so callers can write to the returned path at once.
        if (!Directory.Exists(UpdateCacheDir))
        {
            Directory.CreateDirectory(UpdateCacheDir);
        }


        return Path.Combine(UpdateCacheDir, fileName);
    }

    public static string GetFontsFullPath()
    {
        return "file:///" + Path.Combine(SanBoxAssetDir, Fonts_File);
    }

    public static string getAtlasXML()
    {
        string path = Path.Combine(ScriptRootDir, "Atlas_xml.xml");
        return path; 
    } 

}
