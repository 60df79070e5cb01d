/// <summary>
/// Small wait dialog with an animated progress strip and a message line, usable in two modes. The
/// parameterless constructor shows a default message and leaves running and closing the dialog to
/// the caller. The job constructor registers a Shown handler instead; if the job is non-null, that
/// handler restarts the animation and passes the job, its arguments and CloseDialog to the
/// inherited TryShowJob. Closing the form in either mode stops the animation.
/// </summary>
internal class WaitDialog2 : BusyForm {
    private ZalvaRex.UI.Controls.ObrotorWaitProgress waitProgress;
    private System.Windows.Forms.Label messageLabel;
    private System.Action<ThreadHost> job;
    private object[] jobArgs;
    internal WaitDialog2() {
        InitializeComponent();
        messageLabel.ForeColor = AppResources.AccentColor;
        ResizeToBackground();
        StartProgress();
        // Only this constructor sets a default text; the job constructor leaves the label empty
        // until SetMessage is called.
        SetMessage(ResourceStringLoader.LookupString(36426));
        FormClosing += new System.Windows.Forms.FormClosingEventHandler(WaitDialog2_FormClosing);
    }
    internal WaitDialog2(System.Action<ThreadHost> job, object[] jobArgs) {
        InitializeComponent();
        messageLabel.ForeColor = AppResources.AccentColor;
        this.job = job;
        this.jobArgs = jobArgs;
        // This is called after InitializeComponent, so the form's BackgroundImage is already
        // assigned when it runs.
        ResizeToBackground();
        StartProgress();
        FormClosing += new System.Windows.Forms.FormClosingEventHandler(WaitDialog2_FormClosing);
        Shown += new System.EventHandler(WaitDialog2_Shown);
    }
    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitDialog2));
        messageLabel = new System.Windows.Forms.Label();
        waitProgress = new ZalvaRex.UI.Controls.ObrotorWaitProgress();
        this.SuspendLayout();
        messageLabel.BackColor = System.Drawing.Color.Transparent;
        messageLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
        messageLabel.ForeColor = System.Drawing.Color.FromArgb(215, 176, 165);
        messageLabel.Location = new System.Drawing.Point(0, 181);
        messageLabel.Name = ResourceStringLoader.LookupString(36399);
        messageLabel.Size = new System.Drawing.Size(244, 32);
        messageLabel.TabIndex = 0;
        messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        waitProgress.BackColor = System.Drawing.Color.Transparent;
        waitProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
        waitProgress.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(36451), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)129);
        waitProgress.Location = new System.Drawing.Point(0, 137);
        waitProgress.Name = ResourceStringLoader.LookupString(36474);
        waitProgress.ProcessImageLeft = 100;
        waitProgress.ProcessImageTop = 0;
        waitProgress.ProgressImage = (System.Drawing.Bitmap)resources.GetObject(ResourceStringLoader.LookupString(36369));
        waitProgress.ProgressSliceWidth = 44;
        waitProgress.ProgressUpdateInterval = 80;
        waitProgress.Size = new System.Drawing.Size(244, 44);
        waitProgress.TabIndex = 1;
        this.BackgroundImage = (System.Drawing.Image)resources.GetObject(ResourceStringLoader.LookupString(36360));
        ClientSize = new System.Drawing.Size(244, 213);
        this.Controls.Add(waitProgress);
        this.Controls.Add(messageLabel);
        this.Name = ResourceStringLoader.LookupString(36414);
        this.ResumeLayout(false);
    }
    internal void SetMessage(string message) {
        if (this.InvokeRequired) {
            this.Invoke(new System.Action<string>(SetMessage), new object[]{message});
            return;
        }
        messageLabel.Text = message;
    }
    internal void ShowMessage(string message) {
        if (this.InvokeRequired) {
            this.Invoke(new System.Action<string>(ShowMessage), new object[]{message});
            return;
        }
        // This line is already on the UI thread, so SetMessage writes the label directly before
        // the same text is passed to ShowErrorOnForm together with this form.
        SetMessage(message);
        ProcessRegistry.GetInstance().ShowErrorOnForm(message, this);
    }
    internal void StartProgress() {
        waitProgress.StartProgress();
    }
    private void WaitDialog2_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
        waitProgress.StopProgress();
    }
    private void WaitDialog2_Shown(object sender, System.EventArgs e) {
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
