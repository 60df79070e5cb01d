/*
 * Runs the client update inside a modal progress dialog when the window is first shown, and again
 * whenever the title bar's home button is clicked. The update job builds a package that points at
 * the chosen server and hands it to UpdateRunner. The runner's status and progress callbacks reach
 * the label and progress bar through Invoke. The shared Document is saved after each run, once the
 * dialog has closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRex.UI.Controls;

/// <summary>
/// The window after log-in: it runs the client update when shown, and again from the title bar's
/// home button.
/// </summary>
internal class BrowserForm : BusyForm
{
    private ObrotorWebTitleBar titleBar;
    private Label statusLabel;
    private ProgressBar progressBar;
    private Document document;
    private ProgressDialog progressDialog;

    internal BrowserForm(Document document)
    {
        InitializeComponent();
        this.document = document;
        statusLabel.ForeColor = AppResources.AccentColor;
        Shown += new EventHandler(BrowserForm_Shown);
        titleBar.on_close_click += new MouseEventHandler(OnCloseClick);
        titleBar.on_min_click += new MouseEventHandler(OnMinimizeClick);
        titleBar.on_home_click += new MouseEventHandler(OnHomeClick);
    }

    private void InitializeComponent()
    {
        titleBar = new ObrotorWebTitleBar();
        statusLabel = new Label();
        progressBar = new ProgressBar();
        SuspendLayout();
        titleBar.BackColor = Color.Transparent;
        titleBar.Dock = DockStyle.Top;
        titleBar.CloseLeft = 777;
        titleBar.CloseTop = 16;
        titleBar.MinLeft = 755;
        titleBar.MinTop = 16;
        titleBar.HomeLeft = 733;
        titleBar.HomeTop = 16;
        titleBar.Location = new Point(0, 0);
        titleBar.Name = "titleBar";
        titleBar.Size = new Size(809, 49);
        titleBar.TabIndex = 0;
        statusLabel.BackColor = Color.Transparent;
        statusLabel.Location = new Point(20, 420);
        statusLabel.Name = "statusLabel";
        statusLabel.Size = new Size(769, 30);
        statusLabel.TabIndex = 1;
        statusLabel.TextAlign = ContentAlignment.MiddleLeft;
        progressBar.Location = new Point(20, 455);
        progressBar.Name = "progressBar";
        progressBar.Size = new Size(769, 20);
        progressBar.TabIndex = 2;
        BackColor = Color.FromArgb(39, 43, 52);
        ClientSize = new Size(809, 503);
        Controls.Add(progressBar);
        Controls.Add(statusLabel);
        Controls.Add(titleBar);
        Name = "BrowserForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Launcher";
        ResumeLayout(false);
    }

    private void RunUpdate()
    {
        // The field keeps the current dialog so OnStatus can retitle it while the job runs; each
        // run replaces it.
        using (progressDialog = new ProgressDialog(new Action<ThreadHost>(RunUpdateJob), null))
        {
            progressDialog.StartPosition = FormStartPosition.CenterParent;
            progressDialog.ShowDialog(this);
        }
        // Runs after ShowDialog returns, whether or not the update succeeded.
        document.Save();
    }

    private void RunUpdateJob(ThreadHost host)
    {
        CommonAppDataDirectory package = new CommonAppDataDirectory();
        package.FileName = "client.zip";
        package.Address = "http://" + document.Server + "/package";
        new UpdateRunner(this, package, document, new Action<string>(OnStatus), new Action<int, int>(OnProgress)).Run();
    }

    private void OnStatus(string status)
    {
        progressDialog.SetTitle(status);
        Invoke(new Action(() => statusLabel.Text = status));
    }

    private void OnProgress(int value, int maximum)
    {
        Invoke(new Action(() =>
        {
            progressBar.Maximum = maximum;
            // ProgressBar rejects a Value above Maximum, so 120 of 100 is shown as 100.
            progressBar.Value = Math.Min(value, maximum);
        }));
    }

    private void BrowserForm_Shown(object sender, EventArgs e)
    {
        RunUpdate();
    }

    private void OnHomeClick(object sender, MouseEventArgs e)
    {
        RunUpdate();
    }

    private void OnCloseClick(object sender, MouseEventArgs e)
    {
        Close();
    }

    private void OnMinimizeClick(object sender, MouseEventArgs e)
    {
        WindowState = FormWindowState.Minimized;
    }
}
