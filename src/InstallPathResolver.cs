using System;

internal static class InstallPathResolver
{
    /// <summary>
    /// The folder the launcher runs from.
    /// </summary>
    internal static string ResolveInstallPath()
    {
        return AppDomain.CurrentDomain.BaseDirectory;
    }
}
