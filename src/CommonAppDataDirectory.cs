using System;
using System.IO;

/// <summary>
/// A file kept in the common application-data folder, and the address it is fetched from.
/// </summary>
internal class CommonAppDataDirectory
{
    internal string FileName { get; set; }

    internal string Address { get; set; }

    internal string GetTargetPath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Launcher", FileName);
    }
}
