/*
 * Walks a fixed set of install-relative folders chosen by the scan mode, hands each folder's files
 * to a packer, and reports progress and outcome through events. Run resets the counters and picks
 * one of three pack sequences. Each sequence first sums file counts over the mode's name list to
 * set the overall total, then packs folders in a fixed order and stops at the first one that
 * fails. PackFolder and PackFolderSharded build a packer, route its progress to FilesFound, and
 * share ProcessFolder, which recursively collects files, writes the index and deletes the
 * collected sources.
 */
using System;
using System.Collections.Generic;
using System.IO;

class FileScanner
{
    private ProgressCounter directoryCounter;
    /// <summary>
    /// Total is set once per pack sequence. Done grows by one for every file visited in every
    /// folder, so PercentChanged reflects progress across the whole run.
    /// </summary>
    private ProgressCounter totalProgress;
    private ScanMode mode;
    private string currentFolder;
    /// <summary>
    /// Set true only when the chosen sequence returns without throwing, even if that sequence
    /// returned false after a failed folder.
    /// </summary>
    private bool completed;

    /// <summary>
    /// Raised for both outcomes: RequestContext.Completed after a full sequence and
    /// RequestContext.Failed for a folder that could not be packed.
    /// </summary>
    internal event ErrorHandler ErrorOccurred;

    internal event IntHandler FilesFound;

    internal event IntHandler PercentChanged;

    internal event PathHandler FileProcessed;

    internal FileScanner(ScanMode mode)
    {
        this.mode = mode;
    }

    internal bool IsCompleted()
    {
        return this.completed;
    }

    /// <summary>
    /// The null check makes raising with no subscribers a no-op. The context is wrapped in a
    /// ContextHolder before being passed on.
    /// </summary>
    private void RaiseErrorOccurred(RequestContext context)
    {
        if (this.ErrorOccurred != null)
        {
            this.ErrorOccurred(new ContextHolder(context));
        }
    }

    private void RaisePercentChanged(int percent)
    {
        if (this.PercentChanged != null)
        {
            this.PercentChanged(percent);
        }
    }

    private void RaiseFilesFound(int count)
    {
        if (this.FilesFound != null)
        {
            this.FilesFound(count);
        }
    }

    private void RaiseFileProcessed(string path)
    {
        if (this.FileProcessed != null)
        {
            this.FileProcessed(path);
        }
    }

    /// <summary>
    /// Each packer's ProgressChanged is subscribed here, so the packer's value is republished
    /// unchanged as FilesFound.
    /// </summary>
    private void OnPackerProgress(NamedValue value)
    {
        this.RaiseFilesFound(value.Value);
    }

    /// <summary>
    /// Fresh counters per run keep Done and Total from a previous run from skewing the new
    /// percentages.
    /// </summary>
    private void ResetState()
    {
        this.directoryCounter = new ProgressCounter();
        this.totalProgress = new ProgressCounter();
        this.currentFolder = string.Empty;
    }

    /// <summary>
    /// A mode value matching no case packs nothing but still marks the run completed. Any exception
    /// escaping a sequence is logged and leaves completed false.
    /// </summary>
    internal void Run()
    {
        try
        {
            this.ResetState();
            this.completed = false;
            switch (this.mode)
            {
                case ScanMode.Service:
                    this.PackServiceFolders();
                    break;
                case ScanMode.Extra:
                    this.PackExtraFolders();
                    break;
                case ScanMode.Full:
                    this.PackFullFolders();
                    break;
            }
            this.completed = true;
        }
        catch (Exception e)
        {
            Logger.GetInstance().Write(ResourceStringLoader.LookupString(54622));
            Logger.GetInstance().LogException(e);
        }
    }

    /// <summary>
    /// Sums the recursive file count of each name in the mode's list under the install path. For
    /// example, names holding 10 and 5 files give 15. It returns 0 when the mode has no list.
    /// </summary>
    private int CountTotalFiles()
    {
        int num = 0;
        string[] array = null;
        switch (this.mode)
        {
            case ScanMode.Service:
                array = AppResources.ServiceNames;
                break;
            case ScanMode.Extra:
                array = AppResources.ExtraNames;
                break;
            case ScanMode.Full:
                array = AppResources.FullNames;
                break;
        }
        if (array == null)
        {
            return 0;
        }
        int i;
        for (i = 0; i < array.Length; i++)
        {
            string path = Path.Combine(InstallPathResolver.ResolveInstallPath(), array[i]);
            num += FileHelper.CountFilesRecursive(path, true);
        }
        return num;
    }

    /// <summary>
    /// Folders are packed in this order, and the first false result ends the sequence before
    /// Completed is raised. All three sharded calls pass the same archive-name lookup.
    /// </summary>
    private bool PackServiceFolders()
    {
        // Total holds the file count. Done is incremented once per file visited in CollectFiles.
        this.totalProgress.Total = this.CountTotalFiles();
        if (!this.PackFolder(ResourceStringLoader.LookupString(54652)))
        {
            return false;
        }
        if (!this.PackFolder(ResourceStringLoader.LookupString(54625)))
        {
            return false;
        }

        if (!this.PackFolderSharded(ResourceStringLoader.LookupString(54630), ResourceStringLoader.LookupString(54630), 16, true))
        {
            return false;
        }

        if (!this.PackFolderSharded(ResourceStringLoader.LookupString(54637), ResourceStringLoader.LookupString(54630), 16, true))
        {
            return false;
        }

        if (!this.PackFolderSharded(ResourceStringLoader.LookupString(54546), ResourceStringLoader.LookupString(54630), 16, true))
        {
            return false;
        }

        this.RaiseErrorOccurred(RequestContext.Completed);
        return true;
    }

    /// <summary>
    /// Same pattern as the service sequence over five folders. The second sharded call passes false
    /// as its last argument.
    /// </summary>
    private bool PackExtraFolders()
    {
        this.totalProgress.Total = this.CountTotalFiles();
        if (!this.PackFolder(ResourceStringLoader.LookupString(54551)))
        {
            return false;
        }
        if (!this.PackFolder(ResourceStringLoader.LookupString(54556)))
        {
            return false;
        }

        if (!this.PackFolderSharded(ResourceStringLoader.LookupString(54529), ResourceStringLoader.LookupString(54529), 16, true))
        {
            return false;
        }

        if (!this.PackFolderSharded(ResourceStringLoader.LookupString(54536), ResourceStringLoader.LookupString(54536), 16, false))
        {
            return false;
        }

        if (!this.PackFolder(ResourceStringLoader.LookupString(54542)))
        {
            return false;
        }

        this.RaiseErrorOccurred(RequestContext.Completed);
        return true;
    }

    /// <summary>
    /// Six folders in order. Completed is raised only if every step returns true.
    /// </summary>
    private bool PackFullFolders()
    {
        this.totalProgress.Total = this.CountTotalFiles();
        if (!this.PackFolder(ResourceStringLoader.LookupString(54577)))
        {
            return false;
        }

        if (!this.PackFolder(ResourceStringLoader.LookupString(54582)))
        {
            return false;
        }

        if (!this.PackFolderSharded(ResourceStringLoader.LookupString(54587), ResourceStringLoader.LookupString(54587), 16, true))
        {
            return false;
        }

        if (!this.PackFolderSharded(ResourceStringLoader.LookupString(54562), ResourceStringLoader.LookupString(54562), 16, false))
        {
            return false;
        }

        if (!this.PackFolder(ResourceStringLoader.LookupString(54568)))
        {
            return false;
        }

        if (!this.PackFolder(ResourceStringLoader.LookupString(54571)))
        {
            return false;
        }

        this.RaiseErrorOccurred(RequestContext.Completed);
        return true;
    }

    /// <summary>
    /// A folder with no files is skipped and reported as success, so the sequence moves on. The
    /// session is released whether or not processing succeeded.
    /// </summary>
    private bool PackFolder(string folder)
    {
        if (FileHelper.CountFilesRecursive(Path.Combine(InstallPathResolver.ResolveInstallPath(), folder), true) <= 0)
        {
            return true;
        }
        PackingSession session = new PackingSession(folder);
        session.ProgressChanged += this.OnPackerProgress;
        bool packed = this.ProcessFolder(folder, session);
        if (!packed)
        {
            this.RaiseErrorOccurred(RequestContext.Failed);
        }
        session.Release();
        return packed;
    }

    /// <summary>
    /// Like PackFolder, but the archive name can differ from the folder being read, and size and
    /// option are passed through to the ShardedPacker.
    /// </summary>
    private bool PackFolderSharded(string folder, string archiveName, int size, bool option)
    {
        if (FileHelper.CountFilesRecursive(Path.Combine(InstallPathResolver.ResolveInstallPath(), folder), true) <= 0)
        {
            return true;
        }
        ShardedPacker packer = new ShardedPacker(archiveName, size, option);
        packer.ProgressChanged += this.OnPackerProgress;
        bool packed = this.ProcessFolder(folder, packer);
        if (!packed)
        {
            this.RaiseErrorOccurred(RequestContext.Failed);
        }
        packer.Release();
        return packed;
    }

    /// <summary>
    /// Returns true unless an exception escapes, which is logged with the folder name and turns
    /// into false. TransformToRemaster runs before any files are collected.
    /// </summary>
    private bool ProcessFolder(string folder, PackerBase packer)
    {
        bool packed = false;
        try
        {
            this.currentFolder = folder;
            bool transformed = packer.TransformToRemaster();
            // Collects full paths of files to delete after the index is written.
            HashSet<string> hashSet = new HashSet<string>();
            this.CollectFiles(Path.Combine(InstallPathResolver.ResolveInstallPath(), folder), string.Empty, ref hashSet, packer);
            // WriteIndex is called only when the index was transformed or at least one file was
            // collected. Its result is only logged and does not change the return value.
            if (transformed || hashSet.Count > 0)
            {
                bool result = packer.WriteIndex();
                Logger.GetInstance().Write(string.Format(ResourceStringLoader.LookupString(54736), result));
                // Collected files are deleted only after WriteIndex, so sources remain if anything
                // before this line throws.
                FileHelper.DeleteAll(hashSet);
            }
            packed = true;
        }
        catch (Exception e)
        {
            Logger.GetInstance().Write(string.Format(ResourceStringLoader.LookupString(54729), folder));
            Logger.GetInstance().LogException(e);
        }
        return packed;
    }

    /// <summary>
    /// Depth first: subdirectories are handled before this directory's own files. relativePath
    /// grows by one name per level. For example, a file x in subfolder a gets the relative path
    /// a\x, because combining an empty string with "a" gives "a".
    /// </summary>
    private void CollectFiles(string path, string relativePath, ref HashSet<string> processed, PackerBase packer)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(path);
        // Each call, including each recursive one, resets this counter to its own directory's file
        // count.
        this.directoryCounter.Done = 0;
        this.directoryCounter.Total = directoryInfo.GetFiles().Length;
        DirectoryInfo[] directories = directoryInfo.GetDirectories();
        int num = 0;
        while (num < directories.Length)
        {
            DirectoryInfo directoryInfo2 = directories[num];
            string childPath = Path.Combine(path, directoryInfo2.Name);
            string childRelativePath = Path.Combine(relativePath, directoryInfo2.Name);
            this.CollectFiles(childPath, childRelativePath, ref processed, packer);
            num++;
        }
        // Full mode limits file names to AppResources.MaxFullFileNameLength, and other modes to
        // AppResources.MaxFileNameLength.
        int maxNameLength = (this.mode == ScanMode.Full) ? AppResources.MaxFullFileNameLength : AppResources.MaxFileNameLength;
        // Listed again after recursion, so these are this directory's files as they stand once the
        // subfolders have been handled.
        FileInfo[] files = directoryInfo.GetFiles();
        num = 0;
        while (num < files.Length)
        {
            FileInfo fileInfo = files[num];
            // Empty files are offered to RemoveFile but always queued for deletion, whatever it
            // returns.
            if (fileInfo.Length == 0L)
            {
                packer.RemoveFile(Path.Combine(relativePath, fileInfo.Name));
                processed.Add(fileInfo.FullName);
            }
            else if (fileInfo.Name.Length <= maxNameLength)
            {
                this.RaiseFileProcessed(fileInfo.FullName);
                if (packer.AddFile(fileInfo.FullName, Path.Combine(relativePath, fileInfo.Name)))
                {
                    // Only files the packer adds are deleted later. The HashSet keeps each
                    // path once.
                    processed.Add(fileInfo.FullName);
                }
            }
            // Reached for every file, whether it was empty, added, refused or skipped, so
            // totalProgress.Done can reach the total computed by CountTotalFiles.
            this.directoryCounter.Done++;
            this.totalProgress.Done++;
            this.RaisePercentChanged(MathUtil.PercentOf(this.totalProgress.Done, this.totalProgress.Total));
            num++;
        }
    }
}
