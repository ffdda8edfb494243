/*
 * Records a version, a base version and MD5 hashes keyed by relative file path. Clone copies the
 * map into a new dictionary, so edits to the clone leave the original unchanged.
 */
using System;
using System.Collections.Generic;

public class VersionControllIndex : ICloneable
{
    public int Version;

    /// <summary>
    /// key:文件相对路径
    /// value:MD5
    /// </summary>
    public Dictionary<string, string> FileMD5Map;


    public int BaseVersion;

    public object Clone()
    {
        var index = new VersionControllIndex ();
        index.Version = Version;
        index.BaseVersion = BaseVersion;

        index.FileMD5Map = new Dictionary<string, string>();
        // foreach throws if FileMD5Map is null, so the map must be set before Clone is called.
        foreach (KeyValuePair<string,string> pair in FileMD5Map)
        {
            index.FileMD5Map.Add (pair.Key , pair.Value);
        }

        return index;
    }
}
