/*
 * Compresses and decompresses files with the LZMA encoder and decoder in two layouts. A single
 * file becomes 5 property bytes, an 8-byte little-endian original size and one LZMA stream; Zip
 * writes this layout and Unzip reads it. ZipDictory and UnzipDictory apply that layout to every
 * file of a folder tree and mirror its subfolders. A pack holds one folder's top-level files: the
 * property bytes, a 4-byte file count, then for each file its LZMA stream followed by a trailer of
 * sizes and name. ZipAction writes a pack, and the coroutine UnzipActon reads it back from the end
 * of the stream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SevenZip.Compression.LZMA;
namespace SevenZip
{
    public class SevenZipHelper
    {

        //存储所有资源

        public static Dictionary<string, long> FileDic = new Dictionary<string, long>();


        //文件夹压缩
        public static void ZipDictory(string input, string output)
        {
            DirectoryInfo dir = new DirectoryInfo(input);
            DirectoryInfo dir_ = new DirectoryInfo(output);
            // The output folder is created first, because FileMode.Create in ZipFile needs an
            // existing directory.
            if(!dir_.Exists) dir_.Create();
            FileInfo[] files = dir.GetFiles();
            foreach (var file in files)
            {
                var index = file.Name.IndexOf(".") == -1 ? file.Name.Length - 1 : file.Name.IndexOf(".");
                var oldName = file.Name.Substring(0, index);

                // Each output keeps the full file name with .7z appended, so a.png becomes
                // a.png.7z under output.
                oldName = string.Format("{0}.7z", Path.Combine(output,file.Name));
                // ZipFile logs and swallows its failures, so one bad file does not stop the rest
                // of the folder.
                ZipFile(file.FullName.Replace('\\', '/'), oldName.Replace('\\', '/'));
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (var directory in dirs)
            {
                // Subfolders recurse into a matching output subfolder, which keeps the tree shape.
                ZipDictory(directory.FullName, Path.Combine(output, directory.Name));
            }
        }

        //文件夹解压缩
        public static void UnzipDictory(string input, string output)
        {
            DirectoryInfo dir = new DirectoryInfo(input);
            DirectoryInfo dir_ = new DirectoryInfo(output);
            if (!dir_.Exists) dir_.Create();
            FileInfo[] files = dir.GetFiles();
            foreach (var file in files)
            {
                // Cuts at the last dot, turning a.png.7z back into a.png.
                var index = file.Name.LastIndexOf(".");
                var newName = file.Name.Substring(0, index);
                newName = Path.Combine(output, newName);

                // Unzip does not catch errors, so one failing file ends the whole walk.
                Unzip(file.FullName, newName);

            }
            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (var directory in dirs)
            {
                UnzipDictory(directory.FullName, Path.Combine(output, directory.Name));
            }
        }

        /// <summary>
        /// Creates or overwrites zipedFile and packs only the top-level files of strDirectory. It
        /// returns false and logs the message when anything throws, and the using block still
        /// closes the output.
        /// </summary>
        public static bool ZipAction(string strDirectory, string zipedFile)
        {
            try
            {
                //压缩输出.7z文件
                using (System.IO.FileStream zipFile = new System.IO.FileStream(zipedFile, System.IO.FileMode.Create))
                {
                    ZipSetp(strDirectory, zipFile);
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
        /// 资源7z压缩
        /// </summary>
        /// <param name="Dictionary">Target Path ，原始文件夹路径</param>
        /// <param name="outStream">Output File ，输出的文件7z格式</param>
        private static void ZipSetp(string Dictionary, FileStream outStream)
        {
            //文件压缩格式，官方通用方法
            bool eos = false;
            // Because eos is always false, the dictionary size always ends up as 1 << 23, which is
            // 8 MiB.
            int setDictionary = (1 << 21);
            if (!eos)
            {
                setDictionary = (1 << 23);
            }
            int setAlgorithm = 2;
            int setPosStateBits = 2;
            int setLitContextBits = 3;
            int setLitPosBits = 0;

            int setFastBytes = 128;
            string setMatchFinderCycles = "bt4";
            // With no end marker, the decoder must be given each stream's original size, which is
            // why the sizes are stored beside the data.
            bool setEndMarkerMode = false;


            //文件压缩并操作
            CoderPropID[] propIDs = 
                {
                    CoderPropID.DictionarySize,//词典大小
                    CoderPropID.PosStateBits,//PosStateBit
                    CoderPropID.LitContextBits,//LitContextBits
					CoderPropID.LitPosBits,//LitPosBits
					CoderPropID.Algorithm,//压缩方法
					CoderPropID.NumFastBytes,//FastBytes
					CoderPropID.MatchFinder,//MatchFinder
					CoderPropID.EndMarker,//EndMark
                };
            // Values must line up entry for entry with propIDs, and the dictionary size is passed
            // as Int32.
            object[] properties =
                {
                    (Int32)(setDictionary), setPosStateBits,setLitContextBits, setLitPosBits,
                    setAlgorithm,setFastBytes,setMatchFinderCycles,setEndMarkerMode
                };
            Encoder encoder = new Encoder();

            encoder.SetCoderProperties(propIDs, properties);
            // Writes the property bytes that open the pack; every file in the pack is decoded with
            // these same settings.
            encoder.WriteCoderProperties(outStream);

            DirectoryInfo info = new DirectoryInfo(Dictionary);
            FileInfo[] fileInfos = info.GetFiles();

            Int32 numfile = fileInfos.Length;
            // The file count is stored as 4 bytes, least significant first; for example, 300 files
            // gives 2C 01 00 00.
            for (int i = 0; i < 4; i++)
            {
                outStream.WriteByte((byte)(numfile >> (8 * i)));
            }


            // temp tracks the stream length so that each file's compressed bytes can be measured.
            long temp = 4;
            foreach (var file in fileInfos)
            {
                FileStream stream = new System.IO.FileStream(file.FullName, FileMode.Open);
                if (stream != null)
                {
                    //开始压缩
                    temp = outStream.Length;
                    // Each file becomes its own LZMA stream, appended right after the previous
                    // file's trailer.
                    encoder.Code(stream, outStream, -1, -1, null);
                    //文件压缩大小
                    long compressedSize = outStream.Length - temp;
                    // The compressed size is how much outStream grew during Code; a length of 1000
                    // before and 1350 after records 350.
                    temp = outStream.Length;
                    // The trailer order is an 8-byte compressed size, an 8-byte original size, the
                    // name bytes, then the 4-byte name length last, so that UnzipActon can find
                    // each trailer from the end.
                    for (int j = 0; j < 8; j++)
                    {
                        outStream.WriteByte((Byte)(compressedSize >> (8 * j)));
                    }
                    temp += 8;
                    //文件原始大小
                    long outSize = stream.Length;
                    for (int j = 0; j < 8; j++)
                    {
                        outStream.WriteByte((Byte)(outSize >> (8 * j)));
                    }
                    temp += 8;
                    //文件名
                    var nameByte = System.Text.Encoding.Default.GetBytes(file.Name);
                    int nameSize = nameByte.Length;
                    outStream.Write(nameByte, 0, nameByte.Length);
                    temp += nameByte.Length;
                    //文件名字长度单位
                    for (int j = 0; j < 4; j++)
                    {
                        // For a 5-byte name such as a.txt, the trailer takes 8+8+5+4 = 25 bytes
                        // after the compressed data.
                        outStream.WriteByte((Byte)(nameSize >> (8 * j)));
                    }
                    temp += 4;
                }
                stream.Close();
            }
        }
        /// <summary>
        /// 对文件压缩
        /// </summary>
        /// <param name="OriPath">Original Path原始路径</param>
        /// <param name="destPath">Dest Path目标路径</param>
        public static void ZipFile(string OriPath, string destPath)
        {
            // Errors are logged with the source path and not rethrown, so callers cannot tell
            // whether the .7z was written.
            try
            {
                using (System.IO.FileStream zipFile = new System.IO.FileStream(destPath, System.IO.FileMode.Create))
                {
                    using (System.IO.FileStream inFile = new System.IO.FileStream(OriPath, System.IO.FileMode.Open))
                    {
                        Zip(inFile, zipFile);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("PackFiles Error!\r\nfile:{0}\r\nex.Message:{1}", OriPath, ex.Message));
            }
        }
        /// <summary>
        /// 文件压缩
        /// </summary>
        /// <param name="inStream">Input File</param>
        /// <param name="outStream">Out File</param>
        public static void Zip(System.IO.FileStream inStream, System.IO.FileStream outStream)
        {
            bool eos = false;
            int setDictionary = (1 << 21);
            if (!eos)
            {
                // Uses the same encoder settings as ZipSetp, so both layouts share one set of
                // property bytes.
                setDictionary = (1 << 23);
            }
            int setAlgorithm = 2;
            int setPosStateBits = 2;
            int setLitContextBits = 3;
            int setLitPosBits = 0;

            int setFastBytes = 128;
            string setMatchFinderCycles = "bt4";
            bool setEndMarkerMode = false;


            CoderPropID[] propIDs = 
                {
                    CoderPropID.DictionarySize,
                    CoderPropID.PosStateBits,
                    CoderPropID.LitContextBits,
					CoderPropID.LitPosBits,
					CoderPropID.Algorithm,
					CoderPropID.NumFastBytes,
					CoderPropID.MatchFinder,
					CoderPropID.EndMarker,
                };
            object[] properties =
                {
                    (Int32)(setDictionary), setPosStateBits,setLitContextBits, setLitPosBits,
                    setAlgorithm,setFastBytes,setMatchFinderCycles,setEndMarkerMode
                };
            Encoder encoder = new Encoder();

            encoder.SetCoderProperties(propIDs, properties);
            // The header is the property bytes followed by the original size as 8 little-endian
            // bytes, which is the layout Unzip expects.
            encoder.WriteCoderProperties(outStream);
            long fileSize = inStream.Length;
            for (int i = 0; i < 8; i++)
                outStream.WriteByte((Byte)(fileSize >> (8 * i)));


            // The whole input becomes a single LZMA stream that runs to the end of the output.
            encoder.Code(inStream, outStream, -1, -1, null);

            encoder = null;
            // Drops the encoder and forces a collection so that its memory can be reclaimed right
            // away.
            GC.Collect();

        }
        /// <summary>
        /// 文件解压
        /// </summary>
        /// <param name="OriPath">原始路径</param>
        /// <param name="destPath">目标路径</param>
        public static void Unzip(string OriPath, string destPath)
        {
            System.IO.FileStream OriFile = new System.IO.FileStream(OriPath, System.IO.FileMode.Open);
            System.IO.FileStream destFile = new System.IO.FileStream(destPath, System.IO.FileMode.Create);

            byte[] properties = new byte[5];
            // Fewer than 5 bytes means there is no property header, so decoding stops with an
            // exception.
            if (OriFile.Read(properties, 0, 5) != 5)
                throw (new Exception("input .lzma is too short"));
            Decoder decoder = new Decoder();

            decoder.SetDecoderProperties(properties);

            //存储着文件大小 
            long outSize = 0;
            // Rebuilds the 8-byte little-endian original size written by Zip; for example, bytes
            // 00 04 00 00 00 00 00 00 give 1024.
            for (int i = 0; i < 8; i++)
            {
                int v = OriFile.ReadByte();
                if (v < 0)
                    throw (new Exception("Can't Read 1"));
                outSize |= ((long)(byte)v) << (8 * i);
            }
            // Everything after the 13-byte header counts as the compressed stream.
            long compressedSize = OriFile.Length - OriFile.Position;

            // outSize tells the decoder where to stop, because Zip writes no end marker.
            decoder.Code(OriFile, destFile, compressedSize, outSize, null);
            OriFile.Close();
            destFile.Close();
        }


        /// <summary>
        /// Rebuilds a pack made by ZipSetp into destPath, one file per frame, reporting progress
        /// through process and calling endcallback(true) when done. A read failure throws out of
        /// the coroutine, and endcallback is then not called.
        /// </summary>
        public static IEnumerator UnzipActon(System.IO.Stream inStream, string destPath, Action<float> process, Action<bool> endcallback)
        {
            // Any existing destPath is deleted with all of its contents before extraction starts.
            if(Directory.Exists(destPath)) { Directory.Delete(destPath, true); }
            Directory.CreateDirectory(destPath);
            Debug.Log("CreateDirectory: " + destPath);
            byte[] properties = new byte[5];
            if (inStream.Read(properties, 0, 5) != 5)
                throw (new Exception("input .lzma is too short"));
            Decoder decoder = new Decoder();

            decoder.SetDecoderProperties(properties);

            Int32 fileCount = 0;

            //压缩包里的资源数量
            for (int i = 0; i < 4; i++)
            {
                int v = inStream.ReadByte();
                if (v < 0)
                    throw (new Exception("Can't Read 1"));
                fileCount |= ((int)(byte)v) << (8 * i);
            }

            // destRoot ends in exactly one separator, so a sibling folder such as dest2 cannot
            // pass the prefix test meant for dest.
            string destRoot = Path.GetFullPath(destPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

            // offset walks back from the end of the stream, so files come out last-written first.
            long offset = inStream.Length;
            for (int i = 0; i < fileCount; i++)
            {
                // The last 4 bytes of the current trailer hold the name length.
                inStream.Seek(offset - 4, SeekOrigin.Begin);

                //文件名字符长度
                Int32 nameSize = 0;
                for (int j = 0; j < 4; j++)
                {
                    int v = inStream.ReadByte();
                    if (v < 0) throw (new Exception("Can't Read 1"));
                    nameSize |= ((int)(byte)v) << (8 * j);
                }
                offset -= 4;
                // Jumps back over the name and the 16 bytes of sizes to the trailer's start;
                // offset 1000 with a 5-byte name gives 979.
                inStream.Seek(offset - 16 - nameSize, SeekOrigin.Begin);

                long compressedSize = 0;
                for (int j = 0; j < 8; j++)
                {
                    int v = inStream.ReadByte();
                    if (v < 0) throw (new Exception("Can't Read 1"));
                    compressedSize |= ((long)(byte)v) << (8 * j);
                }
                offset -= 8;

                long outSize = 0;
                for (int j = 0; j < 8; j++)
                {
                    int v = inStream.ReadByte();
                    if (v < 0)
                        throw (new Exception("Can't Read 1"));
                    outSize |= ((long)(byte)v) << (8 * j);
                }
                offset -= 8;

                byte[] nameByte = new byte[nameSize];
                inStream.Read(nameByte, 0, nameByte.Length);

                string name = System.Text.Encoding.Default.GetString(nameByte);
                // offset now marks the end of this file's compressed stream.
                offset -= nameSize;

                string desFile = string.Format(string.Format("{0}/{1}", destPath, name));
                // A resolved path outside destRoot, such as one from a name containing ../, throws
                // before any file is created.
                if (!Path.GetFullPath(desFile).StartsWith(destRoot, StringComparison.Ordinal))
                    throw (new Exception("Invalid entry name: " + name));
                System.IO.FileStream outStream = new System.IO.FileStream(desFile, System.IO.FileMode.Create);

                // The compressed data ends where the trailer began, so it starts compressedSize
                // bytes earlier; after this, offset points at the end of the previous file's
                // trailer.
                inStream.Seek(offset - compressedSize, SeekOrigin.Begin);

                // One decoder serves every file, since they all share the pack's property bytes.
                decoder.Code(inStream, outStream, compressedSize, outSize, null);

                offset -= compressedSize;
                outStream.Close();

                // Progress is reported before the finished file is counted, so 4 files report 0,
                // 0.25, 0.5 and 0.75.
                process(((float)i) / fileCount);
                // A zero-second wait still yields, so each file is extracted on its own frame.
                yield return new WaitForSeconds(0.0f);
            }
            decoder = null;
            // A file count of 0 skips the loop and comes straight here.
            endcallback(true);
        }

    }


}
