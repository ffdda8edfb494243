/*
 * Packs a directory into a zip with SharpZipLib, then LZMA-compresses that zip into a file holding
 * 5 bytes of coder properties, 8 bytes of uncompressed length and the LZMA stream;
 * UnZipArchiveAndSevenZip reads that layout back, decodes to a temporary "update" file in the
 * target folder and unzips it. Both directions delete their intermediate "update" file afterwards.
 * The extractors check each entry with IsInsideDir and skip any that would land outside the output
 * folder; UnZipFilesAction repeats the work as a coroutine with progress.
 */
using SevenZip.Compression.LZMA;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

public class ZipTool
{
    /// <summary>
    /// 压缩文件并且使用7zip
    /// </summary>
    /// <param name="strDirectory">压缩文件夹</param>
    /// <param name="zipedPath">zip路径</param>
    /// <param name="zipedFileName">zip文件名</param>
    /// <param name="excludeExtension">扩展名</param>
    /// <returns></returns>
    public static bool ZipArchiveAndSevenZip(string strDirectory, string zipedPath, string zipedFileName, string[] excludeExtension)
    {
        // Level 0 stores entries without zip compression, so all compression comes from the LZMA
        // pass below; the zip result is returned, but the LZMA step runs regardless of it.
        bool isRight = ZipFile(strDirectory, Path.Combine(zipedPath, "update"), excludeExtension, 0);

        Encoder coder = new Encoder();
        FileStream beforeFS = new FileStream(Path.Combine(zipedPath, "update"), FileMode.Open);
        //压缩后文件名.7z
        FileStream afterFS = new FileStream(Path.Combine(zipedPath, zipedFileName), FileMode.Create);
        coder.WriteCoderProperties(afterFS);
        // Written between the coder properties and the data, the order UnZipArchiveAndSevenZip
        // reads back; BitConverter uses machine byte order, so both ends must share it.
        afterFS.Write(BitConverter.GetBytes(beforeFS.Length), 0, 8);
        coder.Code(beforeFS, afterFS, beforeFS.Length, -1, null);
        afterFS.Flush();
        afterFS.Close();
        beforeFS.Close();
        File.Delete(Path.Combine(zipedPath, "update"));
        return isRight;
    }

    /// <summary>
    /// 解压缩文件并且使用7zip
    /// </summary>
    /// <param name="file">解压文件名及路径</param>
    /// <param name="dir">解压后文件夹</param>
    /// <returns></returns>
    public static bool UnZipArchiveAndSevenZip(string file, string dir)
    {
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
            Debug.Log("CreateDirectory: " + dir);
        }

        //7z解压缩读取属性,并解压到临时文件
        Decoder coder = new Decoder();
        FileStream inStream = new FileStream(file, FileMode.Open);
        FileStream outStream = new FileStream(Path.Combine(dir, "update"), FileMode.Create);
        // Header layout must match ZipArchiveAndSevenZip: 5 property bytes, then 8 bytes of
        // original length.
        byte[] decoderProperties = new byte[5];
        inStream.Read(decoderProperties, 0, 5); //字节型属性信息
        byte[] fileLengthBytes = new byte[8]; //Int64型的文件长度信息
        inStream.Read(fileLengthBytes, 0, 8);
        long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);
        coder.SetDecoderProperties(decoderProperties);
        // The original length is passed as outSize, so the decoder stops after producing exactly
        // that many bytes.
        coder.Code(inStream, outStream, inStream.Length, fileLength, null);
        outStream.Flush();
        outStream.Close();
        inStream.Close();

        // The temp zip sits inside the output folder while its entries are extracted there, and is
        // removed afterwards whatever UnZipFiles returns.
        bool isRight = UnZipFiles(Path.Combine(dir, "update"), dir);
        File.Delete(Path.Combine(dir, "update"));
        return isRight;
    }

    /// <summary>
    /// 压缩文件
    /// </summary>
    /// <param name="strDirectory">压缩文件夹</param>
    /// <param name="zipedFile">zip路径</param>
    /// <param name="excludeExtension">排除文件扩展名</param>
    /// <returns></returns>
    public static bool ZipFile(string strDirectory, string zipedFile, string[] excludeExtension, int compressLevel = 9)
    {
        // Disposing ZipOutputStream before the FileStream finishes the archive; any exception,
        // including from the recursive walk, is logged and turned into false.
        try
        {
            using (FileStream ZipFile = File.Create(zipedFile))
            {
                using (ZipOutputStream s = new ZipOutputStream(ZipFile))
                {
                    s.SetLevel(compressLevel);
                    ZipSetp(strDirectory, s, string.Empty, excludeExtension);
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format("PackFiles Error!\r\nfile:{0}\r\nex.Message:{1}", strDirectory, ex.Message));
            return false;
        }
    }

    /// <summary>
    /// 递归压缩
    /// </summary>
    /// <param name="strDirectory"></param>
    /// <param name="s"></param>
    /// <param name="parentPath"></param>
    /// <param name="excludeExtension"></param>
    private static void ZipSetp(string strDirectory, ZipOutputStream s, string parentPath, string[] excludeExtension)
    {
        // An empty strDirectory indexes position -1 here and throws, which ZipFile catches and
        // reports as false.
        if (strDirectory[strDirectory.Length - 1] != Path.DirectorySeparatorChar)
        {
            strDirectory += Path.DirectorySeparatorChar;
        }

        string[] filenames = Directory.GetFileSystemEntries(strDirectory);        

        Debug.Log(strDirectory);
        foreach (string file in filenames)
        {
            if (Directory.Exists(file))
            {
                // Example: folder "scripts/ui" gets prefix "scripts//ui//", so its a.lua is stored
                // as "scripts//ui//a.lua"; folders with no files add no entry.
                string pPath = parentPath;
                // Takes the last path component using the platform's separators.
                pPath += Path.GetFileName(file);
                pPath += "//";
                ZipSetp(file, s, pPath, excludeExtension);
            }
            else
            {
                FileInfo fileInfo = new FileInfo(file);
                // True when no excluded extension equals the file's extension, dot included and
                // case-sensitive, or the file has none: with {".meta"}, "a.lua.meta" is skipped
                // and "a.lua" kept; an empty array keeps every file.
                bool isNotExt = excludeExtension.All(ex =>
                 {
                     return string.IsNullOrEmpty(fileInfo.Extension) || !ex.Equals(fileInfo.Extension);
                 });

                if (!isNotExt)
                    continue;
                using (FileStream fs = File.OpenRead(file))
                {
                    // The whole file is read into memory with a single Read before the entry is
                    // written; DateTime.Now stamps every entry with packing time.
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    string fileName = parentPath + Path.GetFileName(file);
                    ZipEntry entry = new ZipEntry(fileName);
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;
                    fs.Close();
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
            }
        }
    }

    /// <summary>
    /// 解压功能(解压压缩文件到指定目录)
    /// </summary>
    /// <param name="file">待解压的文件</param>
    /// <param name="dir">输出目录</param>
    public static bool UnZipFiles(string file, string dir)
    {
        try
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                Debug.Log("CreateDirectory: " + dir);
            }
            ZipInputStream s = new ZipInputStream(File.OpenRead(file));

            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                // Entries resolving outside dir, such as "../x", are logged and skipped, and
                // extraction continues with the next.
                if (!IsInsideDir(dir, theEntry.Name))
                {
                    Debug.LogError("UnZipFiles skip entry outside output directory: " + theEntry.Name);
                    continue;
                }

                // Directory entries like "data/" give an empty file name: their folder is created
                // and nothing is written.
                string directoryName = Path.GetDirectoryName(theEntry.Name);
                string fileName = Path.GetFileName(theEntry.Name);
                if (directoryName != string.Empty)
                {
                    Directory.CreateDirectory(Path.Combine(dir, directoryName));
                }

                if (fileName == string.Empty)
                    continue;

                FileStream streamWriter = File.Create(Path.Combine(dir, theEntry.Name));
                byte[] data = new byte[2048];
                // Copies the current entry in 2048-byte chunks; Read returns 0 at the end of that
                // entry, not of the archive.
                while (true)
                {
                    int size = s.Read(data, 0, data.Length);
                    if (size > 0)
                    {
                        streamWriter.Write(data, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }
                streamWriter.Close();
            }
            s.Close();
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format("UnZipFiles Error!\r\nfile:{0}\r\nex.Message:{1}", file, ex.Message));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same walk as UnZipFiles but as an instance coroutine; it has no try/catch, so an exception
    /// ends it without calling endcallback.
    /// </summary>
    public IEnumerator UnZipFilesAction(string file, string dir, Action<float> process, Action<bool> endcallback)
    {
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
            Debug.Log("CreateDirectory: " + dir);
        }
        ZipInputStream s = new ZipInputStream(File.OpenRead(file));
        ZipEntry theEntry;
        int curCount = 0;
        while ((theEntry = s.GetNextEntry()) != null)
        {
            if (!IsInsideDir(dir, theEntry.Name))
            {
                Debug.LogError("UnZipFilesAction skip entry outside output directory: " + theEntry.Name);
                continue;
            }

            string directoryName = Path.GetDirectoryName(theEntry.Name);
            string fileName = Path.GetFileName(theEntry.Name);
            if (directoryName != string.Empty)
            {
                Directory.CreateDirectory(Path.Combine(dir, directoryName));
            }

            if (fileName == string.Empty)
                continue;

            // Writes by the entry's relative path, like UnZipFiles.
            FileStream streamWriter = File.Create(Path.Combine(dir, theEntry.Name));
            curCount += 1;
            // Progress divides by a fixed 401: the 100th file reports about 0.249, and more than
            // 401 files push it past 1.
            process(curCount / 401f);
            byte[] data = new byte[2048];
            while (true)
            {
                int size = s.Read(data, 0, data.Length);
                if (size > 0)
                {
                    streamWriter.Write(data, 0, size);
                }
                else
                {
                    break;
                }
            }
            // Pauses the coroutine after each file while its writer is still open; the file is
            // closed when the coroutine resumes.
            yield return new WaitForSeconds(0f);
            streamWriter.Close();
        }
        s.Close();
        endcallback(true);
    }

    private static bool IsInsideDir(string dir, string entryName)
    {
        string baseDir = string.IsNullOrEmpty(dir) ? "." : dir;
        // Both paths are made absolute and the trailing separator keeps "/data/out" from matching
        // "/data/output/x"; entry "../x" resolves to "/data/x" and fails.
        string root = Path.GetFullPath(baseDir);
        if (root[root.Length - 1] != Path.DirectorySeparatorChar)
        {
            root += Path.DirectorySeparatorChar;
        }
        string target = Path.GetFullPath(Path.Combine(baseDir, entryName));
        // Ordinal, so case differences fail; an entry resolving to dir itself, such as ".", lacks
        // the trailing separator and is rejected.
        return target.StartsWith(root, StringComparison.Ordinal);
    }
}
