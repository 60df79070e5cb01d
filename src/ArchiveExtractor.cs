/*
 * Unpacks the zip at the package's target path into the resolved install folder and reports
 * progress after each entry; Extract returns false after logging the first exception, and entries
 * already written stay on disk.
 */
using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Unpacks a downloaded zip into the install path.
/// </summary>
internal class ArchiveExtractor
{
    private readonly CommonAppDataDirectory file;
    private readonly Action<int> percent;

    internal ArchiveExtractor(CommonAppDataDirectory file, Action<int> percent)
    {
        this.file = file;
        this.percent = percent;
    }

    internal bool Extract()
    {
        try
        {
            string root = InstallPathResolver.ResolveInstallPath();
            using (ZipArchive archive = ZipFile.OpenRead(file.GetTargetPath()))
            {
                int done = 0;
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(root, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // Directory entries have an empty Name, so only their folder is created; file
                    // entries overwrite any existing file.
                    if (entry.Name.Length > 0)
                    {
                        entry.ExtractToFile(target, true);
                    }
                    // Directory entries count too, so with 4 entries the calls pass 1 to 4 of 4;
                    // an empty archive reports nothing.
                    percent(MathUtil.PercentOf(++done, archive.Entries.Count));
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Logger.GetInstance().LogException(e);
            return false;
        }
    }
}
