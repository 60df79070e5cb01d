/*
 * Wraps one native packing index file so callers work with plain strings and booleans. The
 * constructor sets up the library for the index path with gzip reading and hooks up progress and
 * error callbacks. Each instance operation records a step description in m_errorType before
 * calling the library, so any error the library reports is logged under that step. Release is the
 * final call that closes the library's work on the index. The two static decompress helpers need
 * no session and share no state with it.
 */
using System;
using System.Runtime.InteropServices;
using PackingLibrary;

/// <summary>
/// 主要用于将PackingWrapper进行封装,方便上层使用
/// </summary>
class PackingSession : PackerBase
{
    /// <summary>
    /// 用于通知上层当前压缩的进度.
    /// </summary>
    internal event FileFoundHandler ProgressChanged;

    /// <summary>
    /// Wraps one index file. Each operation first stores a resource-string description in
    /// m_errorType, so LogLibraryError can log which step was running when the library reported an
    /// error.
    /// </summary>
    internal unsafe PackingSession(string indexPath)
    {
        m_indexPath = indexPath;
        m_errorType = ResourceStringLoader.LookupString(53778);
        m_packingWrapper = new PackingWrapper();
        m_packingWrapper.SetReadType(ReadTypeInDll.RT_WithGzip);
        // The install path and index path are copied into unmanaged ANSI buffers only for the
        // InitializeManager call, and both are freed as soon as it returns.
        IntPtr installPath = Marshal.StringToHGlobalAnsi(InstallPathResolver.ResolveInstallPath());
        IntPtr indexPathPointer = Marshal.StringToHGlobalAnsi(m_indexPath);
        m_packingWrapper.InitializeManager(installPath.ToPointer(), indexPathPointer.ToPointer());
        Marshal.FreeHGlobal(installPath);
        Marshal.FreeHGlobal(indexPathPointer);
        // The delegates are kept in fields so the objects handed to SetProgressExecutor and
        // SetExceptionProcessor stay referenced as long as the session does.
        m_progressExecutor = new PackingWrapper.ProgressExecutor(OnProgress);
        m_packingWrapper.SetProgressExecutor(m_progressExecutor);
        m_exceptionProcessor = new PackingWrapper.ExceptionInfo(LogLibraryError);
        m_packingWrapper.SetExceptionProcessor(m_exceptionProcessor);
    }

    /// <summary>
    /// part and total go to MathUtil.PercentOf, and the result is reported together with this
    /// session's index path.
    /// </summary>
    private void OnProgress(int part, int total)
    {
        // With no subscriber the progress report is dropped.
        if (ProgressChanged != null)
        {
            ProgressChanged(new NamedValue(m_indexPath, MathUtil.PercentOf(part, total)));
        }
    }

    private void LogLibraryError(string message)
    {
        // Two error entries are written. The first is a resource-string header formatted with the
        // index path as argument 0 and the current step description as argument 1. The second is
        // the library's own message.
        Logger.GetInstance().LogError(string.Format(ResourceStringLoader.LookupString(53789), m_indexPath, m_errorType));
        Logger.GetInstance().LogError(message);
    }

    internal IndexKind GetIndexType()
    {
        m_errorType = ResourceStringLoader.LookupString(53797);
        // The library's numeric result is cast directly to IndexKind, with no range check.
        return (IndexKind)m_packingWrapper.GetIndexType();
    }

    /// <summary>
    /// An index that is already Remaster returns false. Any other index returns the result of
    /// TransformRemasterIndexType, which runs under its own description.
    /// </summary>
    internal override bool TransformToRemaster()
    {
        if (GetIndexType() == IndexKind.Remaster)
        {
            return false;
        }
        m_errorType = ResourceStringLoader.LookupString(53968);
        return m_packingWrapper.TransformRemasterIndexType();
    }

    internal override unsafe bool AddFile(string path)
    {
        m_errorType = ResourceStringLoader.LookupString(53962);
        IntPtr nptr = Marshal.StringToHGlobalAnsi(path);
        bool result = m_packingWrapper.AddElement(nptr.ToPointer(), true);
        Marshal.FreeHGlobal(nptr);
        return result;
    }

    internal override unsafe bool AddFile(string filePath, string entryName)
    {
        m_errorType = ResourceStringLoader.LookupString(53987);
        IntPtr nptr1 = Marshal.StringToHGlobalAnsi(filePath);
        IntPtr nptr2 = Marshal.StringToHGlobalAnsi(entryName);
        bool result = m_packingWrapper.AddElement(nptr1.ToPointer(), nptr2.ToPointer(), true);
        Marshal.FreeHGlobal(nptr1);
        Marshal.FreeHGlobal(nptr2);
        return result;
    }

    internal override unsafe bool RemoveFile(string path)
    {
        m_errorType = ResourceStringLoader.LookupString(53897);
        IntPtr nptr = Marshal.StringToHGlobalAnsi(path);
        bool result = m_packingWrapper.RemoveFile(nptr.ToPointer());
        Marshal.FreeHGlobal(nptr);
        return result;
    }

    internal override bool WriteIndex()
    {
        m_errorType = ResourceStringLoader.LookupString(53944);
        //不管进程是否执行成功,都生成新的索引文件.
        m_packingWrapper.OptimizePack();
        // OptimizePack's outcome is not checked. Only WriteIndex's result reaches the caller.
        return m_packingWrapper.WriteIndex();
    }

    internal override void Release()
    {
        m_errorType = ResourceStringLoader.LookupString(53924);
        // Release sets its own description, so an error raised during FinalizeCommander is logged
        // under that step.
        m_packingWrapper.FinalizeCommander();
    }

    /// <summary>
    /// Both paths are converted to ANSI and passed as sbyte pointers. The buffers are freed after
    /// the call, whatever result it gives.
    /// </summary>
    internal static unsafe bool DecompressGzipToFile(string zipFilePath, string outputFile)
    {
        IntPtr nptr1 = Marshal.StringToHGlobalAnsi(zipFilePath);
        IntPtr nptr2 = Marshal.StringToHGlobalAnsi(outputFile);
        bool result = PackingWrapper.DecompressByGzipToFile((sbyte*)nptr1.ToPointer(), (sbyte*)nptr2.ToPointer());
        Marshal.FreeHGlobal(nptr1);
        Marshal.FreeHGlobal(nptr2);
        return result;
    }

    /// <summary>
    /// Same pattern as DecompressGzipToFile, but through the Brotli entry point.
    /// </summary>
    internal static unsafe bool DecompressBrotliToFile(string zipFilePath, string outputFile)
    {
        IntPtr nptr1 = Marshal.StringToHGlobalAnsi(zipFilePath);
        IntPtr nptr2 = Marshal.StringToHGlobalAnsi(outputFile);
        bool result = PackingWrapper.DecompressByBrotliToFile((sbyte*)nptr1.ToPointer(), (sbyte*)nptr2.ToPointer());
        Marshal.FreeHGlobal(nptr1);
        Marshal.FreeHGlobal(nptr2);
        return result;
    }

    private readonly string m_indexPath;
    /// <summary>
    /// Overwritten by every instance operation before its library call, and read by LogLibraryError
    /// when the library reports an error.
    /// </summary>
    private string m_errorType;
    private PackingWrapper m_packingWrapper;

    private PackingWrapper.ExceptionInfo m_exceptionProcessor;
    private PackingWrapper.ProgressExecutor m_progressExecutor;
}
