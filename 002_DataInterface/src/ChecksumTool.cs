/*
 * Computes a file's MD5 as hex text and compares it with an expected hash. A read failure is
 * logged and yields an empty hash, which never counts as a match.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// 文件校验
/// </summary>
public static class ChecksumTool  {

    /// <summary>
    /// The comparison ignores case, since GetMD5Hash returns upper-case hex.
    /// </summary>
    public static bool IsMD5Matched(string fullPath, string md5)
    {
        string localMD5 = GetMD5Hash(fullPath);
        Debug.Log(localMD5);
        return !string.IsNullOrEmpty(localMD5) &&
               string.Equals(localMD5, md5, StringComparison.OrdinalIgnoreCase);
    }

    public static string GetMD5Hash(string fullPath)
    {
        string ret = string.Empty;
        var md5 = new MD5CryptoServiceProvider();
        FileStream fs = null;
        try
        {
            // FileShare.ReadWrite lets the file be hashed while another handle has it open for
            // writing.
            fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] fileMd5Bytes = md5.ComputeHash(fs);

            // BitConverter gives dash-separated upper-case pairs; removing the dashes leaves 32
            // hex characters for the 16-byte digest.
            string fileMd5 = BitConverter.ToString(fileMd5Bytes);
            fileMd5 = fileMd5.Replace("-", string.Empty);

            ret = fileMd5;
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Get MD5 Error!msg:{0}", e.Message));
        }
        finally
        {
            if (fs != null)
            {
                fs.Close();
            }
        }
        return ret;
    }
}
