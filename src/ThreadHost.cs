/*
 * Runs one piece of work on a dedicated thread for a BusyForm, closing the form's input while it
 * runs and reopening it afterwards. Terminate either aborts a running worker or starts a new run.
 * A pool thread then waits for the run to end and invokes each queued action on the form's thread.
 * RequestStop and the stopRequested flag let callers abort the run and end that wait early.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

internal class ThreadHost
{
    private int attempts;
    private int pollInterval;
    private List<Action> actions;
    private BusyForm host;
    private IntPtr handle;
    private Action<ThreadHost> work;
    private object[] arguments;
    /// <summary>
    /// Set by RequestStop and cleared at each start; the wait loop and the work delegate read it.
    /// </summary>
    private bool stopRequested;
    /// <summary>
    /// Null when no run is active; Terminate and RequestStop clear it after aborting.
    /// </summary>
    private Thread worker;

    internal int Attempts
    {
        get
        {
            return this.attempts;
        }
        set
        {
            this.attempts = value;
        }
    }

    internal int PollInterval
    {
        get
        {
            return this.pollInterval;
        }
        set
        {
            this.pollInterval = value;
        }
    }

    internal List<Action> Actions
    {
        get
        {
            return this.actions;
        }
        private set
        {
            this.actions = value;
        }
    }

    internal BusyForm Host
    {
        get
        {
            return this.host;
        }
    }

    internal IntPtr Handle
    {
        get
        {
            return this.handle;
        }
    }

    internal object[] Arguments
    {
        get
        {
            return this.arguments;
        }
    }

    internal bool StopRequested
    {
        get
        {
            return this.stopRequested;
        }
    }

    internal ThreadHost(BusyForm host, Action<ThreadHost> work, object[] args)
    {
        this.host = host;
        // Read once on the constructing thread so the handle is available to other threads later.
        this.handle = this.host.Handle;
        this.work = work;
        this.arguments = args;
        this.stopRequested = false;
        this.Actions = new List<Action>();
        this.Attempts = 5;
        this.PollInterval = 500;
    }

    internal void Terminate()
    {
        // A worker that is still alive is aborted and cleared; only when none is running does the
        // call start a new run.
        if (this.worker != null && this.worker.ThreadState != ThreadState.Stopped)
        {
            this.worker.Abort();
            this.worker = null;
            return;
        }
        // Input is closed before the worker starts; RunWork's finally opens it again. A stop
        // requested for an earlier run does not end the wait for this one.
        this.stopRequested = false;
        this.host.SetInputOpen(false);
        this.worker = new Thread(new ParameterizedThreadStart(this.RunWork));
        this.worker.Start();
        // This pool thread waits for the worker and then runs the queued actions.
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunActionsWhenDone), null);
    }

    private void RunWork(object state)
    {
        try
        {
            // The work delegate gets this ThreadHost, so it can read Arguments and poll
            // StopRequested.
            this.work(this);
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception exception)
        {
            // An abort from Terminate or RequestStop is caught above without logging; any other
            // failure logs a message and the exception.
            Logger.GetInstance().LogError(ResourceStringLoader.LookupString(0x8638));
            Logger.GetInstance().LogException(exception);
        }
        finally
        {
            // Input is reopened only while the form is not being disposed.
            if (!this.host.IsDisposing() && !this.host.Disposing && !this.host.IsDisposed)
            {
                this.host.SetInputOpen(true);
            }
        }
    }

    private void RunActionsWhenDone(object state)
    {
        try
        {
            // The wait ends once a stop is requested, the worker is cleared or the worker has
            // stopped, checking every 500 ms.
            while (!this.stopRequested && this.worker != null && this.worker.ThreadState != ThreadState.Stopped)
            {
                Thread.Sleep(500);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Actions run however the wait ended. Each one is invoked on the form's thread in
            // turn, and a failure is swallowed so the remaining actions still run.
            foreach (Action current in this.Actions)
            {
                try
                {
                    this.host.Invoke(new Action(current.Invoke));
                }
                catch (Exception)
                {
                }
            }
        }
    }

    internal void RequestStop()
    {
        // The flag is set first so the wait loop ends even when no worker exists.
        this.stopRequested = true;
        if (this.worker == null)
        {
            return;
        }
        if (this.worker.ThreadState != ThreadState.Stopped)
        {
            this.worker.Abort();
        }
        this.worker = null;
    }
}
