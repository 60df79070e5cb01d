/*
 * Small file-system helpers for counting, deleting and overwriting files.
 */
using System.Collections.Generic;
using System.IO;

internal static class FileHelper
{
    internal static int CountFilesRecursive(string path, bool recursive)
    {
        // A missing folder counts as zero files instead of throwing.
        if (!Directory.Exists(path))
        {
            return 0;
        }
        return Directory.GetFiles(path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).Length;
    }

    internal static void DeleteAll(IEnumerable<string> paths)
    {
        foreach (string path in paths)
        {
            File.Delete(path);
        }
    }

    internal static void ReplaceFile(string path, byte[] bytes)
    {
        // Creates the file or replaces its whole contents.
        File.WriteAllBytes(path, bytes);
    }
}
