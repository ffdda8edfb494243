/*
 * Maps file paths to MD5 hashes for an update package covering versions From to To.
 */
using System.Collections.Generic;

public class UpdatePackageIndex
{
    /// <summary>
    /// key:文件路径
    /// value:MD5
    /// </summary>
    public Dictionary<string, string> FileMD5Map;

    public int From { get; set; }

    public int To { get; set; }

}
