/*
 * Extracts a zip archive into a directory with DotNetZip, creating the directory if needed and
 * overwriting existing files. Any entry whose resolved path falls outside the directory is logged
 * and skipped.
 */
using Ionic.Zip;
using System;
using System.IO;
using UnityEngine;

public class IonicZip
{
    public static bool UnZipFiles(string file, string dir)
    {
        //是否存在文件夹，没有则创建
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
            Debug.Log("CreateDirectory: " + dir);
        }

        // The trailing separator makes the prefix test match whole folder names, so a base of
        // "out" does not accept a sibling such as "outside".
        string baseDir = Path.GetFullPath(dir);
        if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            baseDir += Path.DirectorySeparatorChar;
        }

        using (ZipFile zip = ZipFile.Read(file))
        {
            foreach (ZipEntry entry in zip)
            {
                if (!IsInsideDir(baseDir, entry.FileName))
                {
                    Debug.LogError("Skip zip entry outside target directory: " + entry.FileName);
                    continue;
                }
                entry.Extract(dir, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        // Returns true whenever the archive opens, even if entries were skipped; a read failure
        // throws instead.
        return true;
    }

    private static bool IsInsideDir(string baseDir, string entryName)
    {
        string target = Path.GetFullPath(Path.Combine(baseDir, entryName));
        // The second clause accepts an entry that resolves to the base directory itself.
        return target.StartsWith(baseDir, StringComparison.Ordinal)
            || string.Equals(target + Path.DirectorySeparatorChar, baseDir, StringComparison.Ordinal);
    }
}
