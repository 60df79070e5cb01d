/*
 * Runs one FileScanner per ScanMode in turn, sends each scanner's percent to the progress callback
 * against a fixed total of 100, and sends its errors to the status callback tagged with the
 * current mode.
 */
using System;

/// <summary>
/// Packs the install folders: a FileScanner for each ScanMode.
/// </summary>
internal class SetupRunner
{
    private readonly Action<int, int> progress;
    private readonly Action<string> status;
    /// <summary>
    /// Holds the scan now being run, so the error handler can name it in the status text.
    /// </summary>
    private ScanMode mode;

    internal SetupRunner(Action<int, int> progress, Action<string> status)
    {
        this.progress = progress;
        this.status = status;
    }

    internal void Execute()
    {
        foreach (ScanMode each in Enum.GetValues(typeof(ScanMode)))
        {
            mode = each;
            status("Packing " + mode);
            FileScanner scanner = new FileScanner(mode);
            scanner.PercentChanged += new IntHandler(OnPercentChanged);
            scanner.ErrorOccurred += new ErrorHandler(OnErrorOccurred);
            scanner.Run();
        }
    }

    private void OnPercentChanged(int percent)
    {
        progress(percent, 100);
    }

    private void OnErrorOccurred(ContextHolder holder)
    {
        status("Packing " + mode + ": " + holder.Context);
    }
}
