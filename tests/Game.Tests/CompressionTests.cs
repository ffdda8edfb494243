/*
 * Round-trips real files through the project's archive helpers inside a temp folder made for each
 * test. SevenZipHelper handles one file, ZipTool handles a folder with an extension filter, and
 * IonicZip extracts a zip built with System.IO.Compression that includes an entry pointing outside
 * the target.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SevenZip;
using Xunit;

public class CompressionTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder, which Dispose
    /// removes with all its contents.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "CompressionTests-" + Guid.NewGuid().ToString("N"));

    public CompressionTests()
    {
        Directory.CreateDirectory(root);
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    static byte[] Bytes(int count, int seed)
    {
        Random random = new Random(seed);
        byte[] data = new byte[count];
        for (int i = 0; i < count; i++)
            data[i] = (byte)(random.Next(16) + i / 700);
        return data;
    }

    [Fact]
    public void LzmaRoundTripThroughSevenZipHelperAndZipTool()
    {
        string src = Path.Combine(root, "src");
        Directory.CreateDirectory(Path.Combine(src, "sub"));
        byte[] big = Bytes(150000, 1);
        byte[] small = Bytes(900, 2);
        File.WriteAllBytes(Path.Combine(src, "big.bin"), big);
        File.WriteAllBytes(Path.Combine(src, "sub", "small.txt"), small);
        File.WriteAllBytes(Path.Combine(src, "skip.meta"), small);

        string packed = Path.Combine(root, "big.7z");
        SevenZipHelper.ZipFile(Path.Combine(src, "big.bin"), packed);
        // A smaller archive shows that the file was actually compressed.
        Assert.True(new FileInfo(packed).Length < big.Length);
        SevenZipHelper.Unzip(packed, Path.Combine(root, "big.out"));
        Assert.Equal(big, File.ReadAllBytes(Path.Combine(root, "big.out")));

        string packDir = Path.Combine(root, "pack");
        Directory.CreateDirectory(packDir);
        // Listing .meta is what keeps skip.meta out of the archive.
        Assert.True(ZipTool.ZipArchiveAndSevenZip(src, packDir, "update.7z", new[] { ".meta" }));
        string outDir = Path.Combine(root, "out");
        Assert.True(ZipTool.UnZipArchiveAndSevenZip(Path.Combine(packDir, "update.7z"), outDir));
        Assert.Equal(big, File.ReadAllBytes(Path.Combine(outDir, "big.bin")));
        Assert.Equal(small, File.ReadAllBytes(Path.Combine(outDir, "sub", "small.txt")));
        Assert.False(File.Exists(Path.Combine(outDir, "skip.meta")));
    }

    [Fact]
    public void IonicZipExtractsEntriesAndSkipsOnesOutsideTheTarget()
    {
        string zipPath = Path.Combine(root, "data.zip");
        byte[] top = Bytes(5000, 3);
        byte[] nested = Bytes(300, 4);
        using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
        {
            using (Stream s = archive.CreateEntry("top.bin").Open())
                s.Write(top, 0, top.Length);
            using (Stream s = archive.CreateEntry("dir/nested.txt").Open())
                s.Write(nested, 0, nested.Length);
            // This entry climbs out of the target folder, and extraction must not write it into
            // root.
            using (Stream s = archive.CreateEntry("../escape.txt").Open())
                s.Write(nested, 0, nested.Length);
        }

        string outDir = Path.Combine(root, "out");
        Assert.True(IonicZip.UnZipFiles(zipPath, outDir));
        Assert.Equal(top, File.ReadAllBytes(Path.Combine(outDir, "top.bin")));
        Assert.Equal(nested, File.ReadAllBytes(Path.Combine(outDir, "dir", "nested.txt")));
        Assert.False(File.Exists(Path.Combine(root, "escape.txt")));
        // Root must hold only the zip and out, which shows nothing was written anywhere beside the
        // target.
        Assert.Equal(new[] { "data.zip", "out" }, Directory.GetFileSystemEntries(root).Select(Path.GetFileName).OrderBy(n => n).ToArray());
    }
}
