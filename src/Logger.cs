/*
 * Appends timestamped lines to launcher.log in the install folder through one shared instance.
 */
using System;
using System.IO;

/// <summary>
/// Appends lines and exceptions to a log file beside the program.
/// </summary>
internal class Logger
{
    private static readonly Logger instance = new Logger();
    private readonly object sync = new object();
    private readonly string path = Path.Combine(InstallPathResolver.ResolveInstallPath(), "launcher.log");

    internal static Logger GetInstance()
    {
        return instance;
    }

    internal void Write(string message)
    {
        // The lock serializes writes from any threads within this process.
        lock (sync)
        {
            File.AppendAllText(path, DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
        }
    }

    internal void LogError(string message)
    {
        Write("ERROR " + message);
    }

    internal void LogException(Exception exception)
    {
        // The exception's ToString includes its type, message and stack trace.
        Write("ERROR " + exception);
    }
}
