using System;

internal class ProgressMonitor
{
    private readonly Action<int, int> report;

    internal ProgressMonitor(Action<int, int> report)
    {
        this.report = report;
    }

    /// <summary>
    /// Reports that the monitored step has begun.
    /// </summary>
    internal void Start()
    {
        report(0, 100);
    }
}
