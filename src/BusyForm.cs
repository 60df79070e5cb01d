using System;
using System.Windows.Forms;

/// <summary>
/// Base of every form: borderless, since the forms draw their own title bars. IsInputOpen()
/// is true while input is open.
/// </summary>
internal class BusyForm : Form
{
    private bool inputOpen;
    private bool closing;
    private MouseMoveFilter overlay;

    internal BusyForm()
    {
        inputOpen = true;
        FormBorderStyle = FormBorderStyle.None;
        FormClosing += new FormClosingEventHandler(BusyForm_FormClosing);
    }

    internal bool IsInputOpen()
    {
        return inputOpen;
    }

    internal void SetInputOpen(bool open)
    {
        inputOpen = open;
        OnInputOpenChanged(open);
    }

    protected virtual void OnInputOpenChanged(bool open)
    {
    }

    internal bool HasOverlay()
    {
        return overlay != null;
    }

    internal MouseMoveFilter EnsureOverlay()
    {
        if (overlay == null)
        {
            overlay = MouseMoveFilter.Create();
            overlay.Register();
            overlay.TrackForm(this);
        }
        return overlay;
    }

    internal bool IsDisposing()
    {
        return closing;
    }

    internal void TryShowJob(Action<ThreadHost> job, object[] args, Action done, int attempts, int pollInterval)
    {
        ThreadHost host = new ThreadHost(this, job, args);
        host.Attempts = attempts;
        host.PollInterval = pollInterval;
        host.Actions.Add(done);
        host.Terminate();
    }

    /// <summary>
    /// Makes the client area the size of the background image, when there is one.
    /// </summary>
    internal void ResizeToBackground()
    {
        if (BackgroundImage != null)
        {
            ClientSize = BackgroundImage.Size;
        }
    }

    private void BusyForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        closing = true;
    }

    protected override void Dispose(bool disposing)
    {
        closing = true;
        if (overlay != null)
        {
            overlay.Unregister();
            overlay = null;
        }
        base.Dispose(disposing);
    }
}
