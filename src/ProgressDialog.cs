/// <summary>
/// Shows a wait animation and a title while a job passed to the constructor runs. The constructor
/// starts the animation. The Shown event passes the job, its arguments and CloseDialog to the
/// inherited TryShowJob. FormClosing stops the animation. SetTitle and ShowTitle can be called from
/// any thread and run on the form's own thread.
/// </summary>
internal class ProgressDialog : BusyForm {
    private System.Action<ThreadHost> job;
    private System.Windows.Forms.Panel outerPanel;
    private System.Windows.Forms.Panel imagePanel;
    private System.Windows.Forms.Label titleLabel;
    private ZalvaRex.UI.Controls.ObrotorWaitProgress waitProgress;
    private object[] jobArgs;
    internal ProgressDialog(System.Action<ThreadHost> job, object[] jobArgs) {
        InitializeComponent();
        // This must follow InitializeComponent, which creates the label and gives it a fixed
        // colour that this line replaces.
        titleLabel.ForeColor = AppResources.AccentColor;
        this.job = job;
        this.jobArgs = jobArgs;
        StartProgress();
        FormClosing += new System.Windows.Forms.FormClosingEventHandler(ProgressDialog_FormClosing);
        Shown += new System.EventHandler(ProgressDialog_Shown);
    }
    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
        outerPanel = new System.Windows.Forms.Panel();
        imagePanel = new System.Windows.Forms.Panel();
        titleLabel = new System.Windows.Forms.Label();
        waitProgress = new ZalvaRex.UI.Controls.ObrotorWaitProgress();
        outerPanel.SuspendLayout();
        imagePanel.SuspendLayout();
        this.SuspendLayout();
        outerPanel.BackColor = System.Drawing.Color.Black;
        outerPanel.Controls.Add(imagePanel);
        outerPanel.Controls.Add(titleLabel);
        outerPanel.Location = new System.Drawing.Point(0, 1);
        outerPanel.Name = ResourceStringLoader.LookupString(36487);
        outerPanel.Size = new System.Drawing.Size(498, 319);
        outerPanel.TabIndex = 11;
        imagePanel.BackgroundImage = (System.Drawing.Image)resources.GetObject(ResourceStringLoader.LookupString(36581));
        imagePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
        imagePanel.Controls.Add(waitProgress);
        imagePanel.Location = new System.Drawing.Point(3, 0);
        imagePanel.Name = ResourceStringLoader.LookupString(36510);
        imagePanel.Size = new System.Drawing.Size(495, 274);
        imagePanel.TabIndex = 27;
        titleLabel.BackColor = System.Drawing.Color.Transparent;
        titleLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
        titleLabel.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(36558), 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)129);
        titleLabel.ForeColor = System.Drawing.Color.FromArgb(215, 176, 165);
        titleLabel.Location = new System.Drawing.Point(0, 277);
        titleLabel.Name = ResourceStringLoader.LookupString(36494);
        titleLabel.Size = new System.Drawing.Size(498, 42);
        titleLabel.TabIndex = 25;
        titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        waitProgress.BackColor = System.Drawing.Color.Transparent;
        waitProgress.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
        waitProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
        waitProgress.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(36558), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)129);
        waitProgress.Location = new System.Drawing.Point(0, 235);
        waitProgress.Name = ResourceStringLoader.LookupString(36604);
        waitProgress.ProcessImageLeft = 136;
        waitProgress.ProcessImageTop = 0;
        waitProgress.ProgressImage = null;
        waitProgress.ProgressSliceWidth = 43;
        waitProgress.ProgressUpdateInterval = 10;
        waitProgress.Size = new System.Drawing.Size(495, 39);
        waitProgress.TabIndex = 27;
        this.BackColor = System.Drawing.Color.Black;
        ClientSize = new System.Drawing.Size(479, 319);
        this.Controls.Add(outerPanel);
        this.Name = ResourceStringLoader.LookupString(36571);
        outerPanel.ResumeLayout(false);
        imagePanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }
    internal void SetTitle(string title) {
        if (this.InvokeRequired) {
            // When called from another thread, the method re-runs itself on the UI thread through
            // Invoke and returns, so the label is only written on the thread that owns it.
            this.Invoke(new System.Action<string>(SetTitle), new object[]{title});
            return;
        }
        titleLabel.Text = title;
    }
    internal void ShowTitle(string title) {
        if (this.InvokeRequired) {
            this.Invoke(new System.Action<string>(ShowTitle), new object[]{title});
            return;
        }
        SetTitle(title);
        ProcessRegistry.GetInstance().ShowErrorOnForm(title, this);
    }
    internal void StartProgress() {
        waitProgress.StartProgress();
    }
    private void ProgressDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
        waitProgress.StopProgress();
    }
    private void ProgressDialog_Shown(object sender, System.EventArgs e) {
        // Without a job, the dialog keeps animating until something else closes it.
        if (job == null) {
            return;
        }
        StartProgress();
        TryShowJob(job, jobArgs, new System.Action(CloseDialog), 5, 500);
    }
    private void CloseDialog() {
        Close();
    }
}
