/*
 * Tests how FileScanner packs the mode folders of the install path into .idx and .pak index pairs
 * and deletes the files it packed; also covers the sharded packer and the decompression helpers.
 * Every test starts and ends on a cleaned install path. Run drives one scan to completion and
 * collects the contexts reported through its ErrorOccurred event; a successful scan reports
 * exactly one, Completed. AllEntries and TestSupport.ReadIndex read the written indexes back so
 * that entry names and bytes can be compared with the files written beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

public class PackingTests : IDisposable
{
    public PackingTests()
    {
        TestSupport.CleanInstallPath();
    }

    public void Dispose()
    {
        TestSupport.CleanInstallPath();
    }

    /// <summary>
    /// The optional lists collect PercentChanged and FilesFound values. onFile, when given, runs
    /// for each FileProcessed and may throw to make the scan fail.
    /// </summary>
    private static List<RequestContext> Run(ScanMode mode, List<int> percents = null, List<int> found = null, PathHandler onFile = null)
    {
        var contexts = new List<RequestContext>();
        var scanner = new FileScanner(mode);
        scanner.ErrorOccurred += holder => contexts.Add(holder.Context);
        scanner.PercentChanged += percent => percents?.Add(percent);
        scanner.FilesFound += value => found?.Add(value);
        if (onFile != null)
        {
            scanner.FileProcessed += onFile;
        }
        scanner.Run();
        Assert.True(scanner.IsCompleted());
        return contexts;
    }

    private static List<KeyValuePair<string, byte[]>> AllEntries()
    {
        return Directory.GetFiles(InstallPathResolver.ResolveInstallPath(), "*.idx")
            .SelectMany(file => TestSupport.ReadIndex(Path.GetFileNameWithoutExtension(file))).ToList();
    }

    [Theory]
    [InlineData((int)ScanMode.Service)]
    [InlineData((int)ScanMode.Extra)]
    [InlineData((int)ScanMode.Full)]
    public void EachModePacksItsFoldersIntoIndexesAndDeletesThePackedFiles(int modeNumber)
    {
        ScanMode mode = (ScanMode)modeNumber;
        // For every folder of the mode there is one small top-level file and one deeper file of
        // over 3000 bytes. A file outside all mode folders must survive the scan.
        string[] folders = mode == ScanMode.Service ? AppResources.ServiceNames : mode == ScanMode.Extra ? AppResources.ExtraNames : AppResources.FullNames;
        var files = new Dictionary<string, string>();
        foreach (string folder in folders)
        {
            files[Path.Combine(folder, "top" + folder + ".txt")] = "top of " + folder;
            files[Path.Combine(folder, "sub", "deep" + folder + ".bin")] = new string('x', 3000) + folder;
        }
        foreach (var file in files)
        {
            TestSupport.Write(file.Key, file.Value);
        }
        TestSupport.Write("outside/left.txt", "not in any mode folder");
        var percents = new List<int>();
        var found = new List<int>();

        Assert.Equal(RequestContext.Completed, Assert.Single(Run(mode, percents, found)));

        Assert.Equal(100, percents.Last());
        Assert.Contains(100, found);
        List<KeyValuePair<string, byte[]>> entries = AllEntries();
        foreach (var file in files)
        {
            Assert.False(File.Exists(TestSupport.InstallPath(file.Key)));
            // Entries are named relative to their folder: for folder F, F/sub/deepF.bin is
            // expected as sub/deepF.bin, with the platform's separator.
            string entryName = file.Key.Substring(file.Key.IndexOf(Path.DirectorySeparatorChar) + 1);
            Assert.Contains(entries, entry => entry.Key == entryName && Encoding.UTF8.GetString(entry.Value) == file.Value);
        }
        Assert.True(File.Exists(TestSupport.InstallPath("outside/left.txt")));
        // Removed here because CleanInstallPath deletes only mode folders and index files.
        Directory.Delete(TestSupport.InstallPath("outside"), true);
    }

    [Fact]
    public void AShardedFolderSpreadsItsFilesOverSixteenIndexes()
    {
        string folder = AppResources.ServiceNames[2];
        for (int i = 0; i < 16; i++)
        {
            TestSupport.Write(Path.Combine(folder, "x" + (char)('a' + i) + ".dat"), "shard file " + i);
        }

        Run(ScanMode.Service);

        // The sixteen files xa.dat to xp.dat must land one per shard index, whose names are the
        // folder plus the formatted resource string. The plain folder index must exist but hold no
        // entry.
        var shards = Enumerable.Range(0, 16).Select(i => TestSupport.ReadIndex(folder + string.Format(ResourceStringLoader.LookupString(54615), i))).ToList();
        Assert.All(shards, shard => Assert.Single(shard));
        Assert.Equal(16, shards.Select(shard => shard.Keys.Single()).Distinct().Count());
        Assert.Empty(TestSupport.ReadIndex(folder));

        // An entry added by a path with a directory part is removed from the same shard. The two
        // directory names shift the path's checksum by different amounts, so at least one path
        // picks another shard than its file name alone would.
        var packer = new ShardedPacker(folder, 16, false);
        foreach (string directory in new[] { "sub", "subs" })
        {
            string nested = TestSupport.InstallPath(Path.Combine(folder, directory + "\\xa.dat"));
            File.WriteAllText(nested, "nested");
            Assert.True(packer.AddFile(nested));
            Assert.True(packer.RemoveFile(nested));
        }
    }

    [Fact]
    public void AnEmptyFileIsRemovedFromItsIndexAndDeleted()
    {
        string folder = AppResources.ServiceNames[0];
        TestSupport.Write(Path.Combine(folder, "gone.txt"), "first version");
        TestSupport.Write(Path.Combine(folder, "kept.txt"), "kept");
        Run(ScanMode.Service);
        Assert.Equal(new[] { "gone.txt", "kept.txt" }, TestSupport.ReadIndex(folder).Keys.OrderBy(name => name));

        // Rewriting a packed file as empty makes the next scan drop its entry from the index and
        // delete the file.
        TestSupport.Write(Path.Combine(folder, "gone.txt"), string.Empty);
        Run(ScanMode.Service);

        Assert.Equal(new[] { "kept.txt" }, TestSupport.ReadIndex(folder).Keys);
        Assert.False(File.Exists(TestSupport.InstallPath(Path.Combine(folder, "gone.txt"))));
    }

    [Fact]
    public void ANameLongerThanTheModesLimitIsLeftAlone()
    {
        string folder = AppResources.ServiceNames[0];
        // longest has exactly MaxFileNameLength characters and gets packed; tooLong has one more
        // and stays on disk.
        string longest = new string('a', AppResources.MaxFileNameLength - 4) + ".txt";
        string tooLong = new string('b', AppResources.MaxFileNameLength - 3) + ".txt";
        TestSupport.Write(Path.Combine(folder, longest), "fits");
        TestSupport.Write(Path.Combine(folder, tooLong), "too long");

        Run(ScanMode.Service);

        Assert.Equal(new[] { longest }, TestSupport.ReadIndex(folder).Keys);
        Assert.True(File.Exists(TestSupport.InstallPath(Path.Combine(folder, tooLong))));
    }

    [Fact]
    public void AFailingFolderRaisesFailedAndStopsTheRest()
    {
        string first = AppResources.ServiceNames[0];
        string second = AppResources.ServiceNames[1];
        TestSupport.Write(Path.Combine(first, "a.txt"), "a");
        TestSupport.Write(Path.Combine(second, "b.txt"), "b");

        // Every FileProcessed throws, so the scan must report only Failed, leave both files in
        // place and never write the second folder's index.
        List<RequestContext> contexts = Run(ScanMode.Service, onFile: path => { throw new IOException(path); });

        Assert.Equal(RequestContext.Failed, Assert.Single(contexts));
        Assert.True(File.Exists(TestSupport.InstallPath(Path.Combine(first, "a.txt"))));
        Assert.True(File.Exists(TestSupport.InstallPath(Path.Combine(second, "b.txt"))));
        Assert.False(File.Exists(TestSupport.InstallPath(second + ".idx")));
    }

    [Fact]
    public void TheDecompressorsGiveBackTheOriginalBytes()
    {
        byte[] original = Encoding.UTF8.GetBytes(string.Join(",", Enumerable.Range(0, 500)));
        string gzipFile = Path.GetTempFileName();
        string brotliFile = Path.GetTempFileName();
        string output = Path.GetTempFileName();
        using (var gzip = new GZipStream(File.Create(gzipFile), CompressionMode.Compress))
        {
            gzip.Write(original, 0, original.Length);
        }
        File.WriteAllBytes(brotliFile, BrotliSharpLib.Brotli.CompressBuffer(original, 0, original.Length));

        // Both helpers return true and write the original bytes to the output; a missing input
        // yields false rather than an exception.
        Assert.True(PackingSession.DecompressGzipToFile(gzipFile, output));
        Assert.Equal(original, File.ReadAllBytes(output));
        Assert.True(PackingSession.DecompressBrotliToFile(brotliFile, output));
        Assert.Equal(original, File.ReadAllBytes(output));
        Assert.False(PackingSession.DecompressGzipToFile(brotliFile + ".missing", output));

        foreach (string file in new[] { gzipFile, brotliFile, output })
        {
            File.Delete(file);
        }
    }
}
