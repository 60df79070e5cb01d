using System;
using System.Threading;

/// <summary>
/// Reports from a value to another in steps spread over a duration, on its own thread.
/// </summary>
internal class ProgressAnimation
{
    private Thread thread;

    internal static ProgressAnimation Start(int from, int to, int duration, int step, Action<int, int> report)
    {
        ProgressAnimation animation = new ProgressAnimation();
        animation.thread = new Thread(() =>
        {
            int steps = Math.Max((to - from) / step, 1);
            for (int value = from; value <= to; value += step)
            {
                report(value, to);
                Thread.Sleep(duration / steps);
            }
        });
        animation.thread.IsBackground = true;
        animation.thread.Start();
        return animation;
    }

    /// <summary>
    /// Waits until the animation has reached its end.
    /// </summary>
    internal void AcquireLock()
    {
        thread.Join();
    }
}
