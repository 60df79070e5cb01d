/*
 * Holds three helpers for the launcher's windows. MessageDialog and InfoDialog each show a caption
 * and a centred message with an OK button. They are built the same way but load their images from
 * different resource sources. Their static helpers show them modally and dispose them afterwards.
 * MouseMoveFilter watches the application's message loop for mouse moves while a tracked form is
 * open and raises an event for each one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRex.UI.Controls;

internal class MessageDialog : BusyForm {
    private System.Windows.Forms.Panel buttonPanel;
    private System.Windows.Forms.Label messageLabel;
    private ObrotorButton okButton;
    private ObrotorTitleBar titleBar;

    /// <summary>
    /// Caption and content are applied after InitializeComponent, so they replace the designer
    /// text, and the accent colour overrides the designer's label colour.
    /// </summary>
    internal MessageDialog(string content, string caption) : base() {
        InitializeComponent();
        Text = caption;
        messageLabel.Text = content;
        messageLabel.ForeColor = AppResources.AccentColor;
        Load += OnLoad;
        okButton.MouseClick += OnCloseClick;
        titleBar.on_close_click += OnCloseClick;
        titleBar.on_min_click += OnMinimizeClick;
    }

    internal static void ShowModal(IWin32Window parent, string content, string caption) {
        // A form closed after ShowDialog is hidden, not disposed, so the using block disposes it.
        using (var dialog = new MessageDialog(content, caption)) {
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.ShowDialog(parent);
        }
    }

    /// <summary>
    /// No owner is passed, so the dialog centres on the screen rather than on a window.
    /// </summary>
    internal static void ShowCentered(string content, string caption) {
        using (var dialog = new MessageDialog(content, caption)) {
            dialog.StartPosition = FormStartPosition.CenterScreen;
            dialog.ShowDialog();
        }
    }

    /// <summary>
    /// The Fill label is added first, so it is docked last and gets the space left by the title bar
    /// and button panel: 272 - 49 - 50 = 173 high.
    /// </summary>
    private void InitializeComponent() {
        var resources = new ComponentResourceManager(typeof(MessageDialog));
        titleBar = new ObrotorTitleBar();
        buttonPanel = new System.Windows.Forms.Panel();
        okButton = new ObrotorButton();
        messageLabel = new System.Windows.Forms.Label();
        buttonPanel.SuspendLayout();
        SuspendLayout();
        titleBar.BackColor = System.Drawing.Color.Transparent;
        titleBar.BaseImage = ((Bitmap)(resources.GetObject(ResourceStringLoader.LookupString(33194))));
        titleBar.CloseBaseImage = ((Bitmap)(resources.GetObject(ResourceStringLoader.LookupString(32862))));
        titleBar.CloseHoverImage = ((Bitmap)(resources.GetObject(ResourceStringLoader.LookupString(32887))));
        titleBar.CloseLeft = 348;
        titleBar.CloseTop = 16;
        titleBar.Dock = System.Windows.Forms.DockStyle.Top;
        titleBar.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(33263), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
        titleBar.IconImage = ((Bitmap)(resources.GetObject(ResourceStringLoader.LookupString(33206))));
        titleBar.IconLeft = 16;
        titleBar.IconTop = 16;
        titleBar.Location = new System.Drawing.Point(0, 0);
        titleBar.MinBaseImage = ((Bitmap)(resources.GetObject(ResourceStringLoader.LookupString(32986))));
        titleBar.MinHoverImage = ((Bitmap)(resources.GetObject(ResourceStringLoader.LookupString(33009))));
        titleBar.MinLeft = 326;
        titleBar.MinTop = 16;
        titleBar.Name = ResourceStringLoader.LookupString(32770);
        titleBar.Size = new System.Drawing.Size(380, 49);
        titleBar.TabIndex = 1;
        buttonPanel.BackColor = System.Drawing.Color.Transparent;
        buttonPanel.Controls.Add(this.okButton);
        buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        buttonPanel.Location = new System.Drawing.Point(0, 222);
        buttonPanel.Name = ResourceStringLoader.LookupString(32780);
        buttonPanel.Size = new System.Drawing.Size(380, 50);
        buttonPanel.TabIndex = 3;
        okButton.BackColor = System.Drawing.Color.Transparent;
        okButton.BaseImage = ((Bitmap)(resources.GetObject(ResourceStringLoader.LookupString(32785))));
        okButton.Cursor = System.Windows.Forms.Cursors.Hand;
        okButton.DisabledImage = null;
        okButton.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(33263), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
        okButton.HoverImage = ((Bitmap)(resources.GetObject(ResourceStringLoader.LookupString(33181))));
        okButton.ImageLeft = 0;
        okButton.ImageTop = 0;
        okButton.Location = new System.Drawing.Point(317, 9);
        okButton.Name = ResourceStringLoader.LookupString(33167);
        okButton.Size = new System.Drawing.Size(55, 33);
        okButton.TabIndex = 1;
        messageLabel.BackColor = System.Drawing.Color.Transparent;
        messageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        messageLabel.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(33263), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
        messageLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(176)))), ((int)(((byte)(165)))));
        messageLabel.Location = new System.Drawing.Point(0, 49);
        messageLabel.Name = ResourceStringLoader.LookupString(33001);
        messageLabel.Size = new System.Drawing.Size(380, 173);
        messageLabel.TabIndex = 4;
        messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        BackgroundImage = ((Image)(resources.GetObject(ResourceStringLoader.LookupString(32804))));
        ClientSize = new System.Drawing.Size(380, 272);
        Controls.Add(this.messageLabel);
        Controls.Add(this.buttonPanel);
        Controls.Add(this.titleBar);
        Name = ResourceStringLoader.LookupString(32819);
        buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
    }

    void OnCloseClick(object sender, MouseEventArgs e) {
        // Only a left click closes; other mouse buttons are ignored.
        if (e.Button != MouseButtons.Left) return;
        Close();
    }

    /// <summary>
    /// Minimizing, like closing, reacts to the left button only.
    /// </summary>
    void OnMinimizeClick(object sender, MouseEventArgs e) {
        if (e.Button != MouseButtons.Left) return;
        WindowState = FormWindowState.Minimized;
    }

    /// <summary>
    /// InvokeGotFocus raises okButton's GotFocus event without calling Focus, so this call does not
    /// move keyboard focus.
    /// </summary>
    void OnLoad(object sender, EventArgs e) {
        InvokeGotFocus(okButton, e);
    }
}

internal class MouseMoveFilter : IMessageFilter {
    /// <summary>
    /// Off until TrackForm is called, and switched off again when that form starts closing; while
    /// it is off, PreFilterMessage ignores every message.
    /// </summary>
    bool EnableMessageFilter;

    /// <summary>
    /// The constructor is private, so instances come only from Create.
    /// </summary>
    internal static MouseMoveFilter Create() => new MouseMoveFilter();
    MouseMoveFilter() { EnableMessageFilter = false; }
    /// <summary>
    /// Application.AddMessageFilter hooks the message loop of the calling thread.
    /// </summary>
    internal void Register() => Application.AddMessageFilter(this);
    internal void Unregister() => Application.RemoveMessageFilter(this);
    /// <summary>
    /// Tracking ends when the form starts closing. Registration is separate, so callers must call
    /// Register and later Unregister themselves.
    /// </summary>
    internal void TrackForm(Form form) {
        // Each call adds another FormClosing handler, and the flag is set regardless of which form
        // is passed.
        form.FormClosing += OnFormClosing;
        EnableMessageFilter = true;
    }
    /// <summary>
    /// Raised on the message-loop thread, with no arguments, once per mouse-move message.
    /// </summary>
    internal event Action MouseMoved;
    /// <summary>
    /// Always returns false, so each message still reaches its window; the filter only watches and
    /// never consumes input.
    /// </summary>
    public bool PreFilterMessage(ref Message m) {
        if (EnableMessageFilter) {
            // Fires for every WM_MOUSEMOVE on this thread's message loop, over any window, not
            // just the tracked form.
            if (m.Msg == 0x200 /*WM_MOUSEMOVE*/ && MouseMoved != null) {
                MouseMoved();
            }
        }
        return false;
    }
    void OnFormClosing(object sender, FormClosingEventArgs e) {
        // Cleared as soon as FormClosing fires, even if another handler then cancels the close.
        EnableMessageFilter = false;
    }
}

internal class InfoDialog : BusyForm {
    private System.Windows.Forms.Panel buttonPanel;
    private System.Windows.Forms.Label messageLabel;
    private ObrotorButton okButton;
    private ObrotorTitleBar titleBar;

    internal InfoDialog(string content, string caption) {
        InitializeComponent();
        this.Text = caption;
        // Set after InitializeComponent, so this replaces the designer's label text and colour.
        messageLabel.Text = content;
        messageLabel.ForeColor = AppResources.AccentColor;
        Load += OnLoad;
        okButton.MouseClick += OnCloseClick;
        titleBar.on_close_click += OnCloseClick;
        titleBar.on_min_click += OnMinimizeClick;
    }

    /// <summary>
    /// Same modal pattern as MessageDialog: centred on the parent and disposed when ShowDialog
    /// returns.
    /// </summary>
    internal static void ShowModal(IWin32Window parent, string content, string caption) {
        using (var dialog = new InfoDialog(content, caption)) {
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.ShowDialog(parent);
        }
    }

    internal static void ShowCentered(string content, string caption) {
        using (var dialog = new InfoDialog(content, caption)) {
            dialog.StartPosition = FormStartPosition.CenterScreen;
            dialog.ShowDialog();
        }
    }
    /// <summary>
    /// Same docking order as the other dialog: the label gets 340 - 78 - 50 = 212 high.
    /// </summary>
    private void InitializeComponent() { 
        titleBar = new ObrotorTitleBar();
        buttonPanel = new System.Windows.Forms.Panel();
        okButton = new ObrotorButton();
        messageLabel = new System.Windows.Forms.Label();
        buttonPanel.SuspendLayout();
        SuspendLayout();
        titleBar.BackColor = System.Drawing.Color.Transparent;
        titleBar.BaseImage = null;
        titleBar.CloseBaseImage = ZalvaRex.Properties.Resources.czg;
        titleBar.CloseHoverImage = ZalvaRex.Properties.Resources.czh;
        titleBar.CloseLeft = 348;
        titleBar.CloseTop = 16;
        titleBar.Dock = System.Windows.Forms.DockStyle.Top;
        titleBar.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(32900), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
        titleBar.IconImage =ZalvaRex.Properties.Resources.czb;
        titleBar.IconLeft = 16;
        titleBar.IconTop = 16;
        titleBar.Location = new System.Drawing.Point(0, 0);
        titleBar.MinBaseImage =ZalvaRex.Properties.Resources.cyn;
        titleBar.MinHoverImage =ZalvaRex.Properties.Resources.cyo;
        titleBar.MinLeft = 326;
        titleBar.MinTop = 23;
        titleBar.Name = ResourceStringLoader.LookupString(32937);
        titleBar.Size = new System.Drawing.Size(382, 78);
        titleBar.TabIndex = 1;
        buttonPanel.BackColor = System.Drawing.Color.Transparent;
        buttonPanel.Controls.Add(this.okButton);
        buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;        
        buttonPanel.Location = new System.Drawing.Point(0, 290);
        buttonPanel.Name =ResourceStringLoader.LookupString(32946);
        buttonPanel.Size = new System.Drawing.Size(382, 50);
        buttonPanel.TabIndex = 3;
        okButton.BackColor = System.Drawing.Color.Transparent;
        okButton.BaseImage =ZalvaRex.Properties.Resources.cyq;
        okButton.Cursor = System.Windows.Forms.Cursors.Hand;
        okButton.DisabledImage =ZalvaRex.Properties.Resources.cyp;
        okButton.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(32900), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
        okButton.HoverImage = null;
        okButton.ImageLeft = 0;
        okButton.ImageTop = 0;
        okButton.Location = new System.Drawing.Point(309, 9);
        okButton.Name =ResourceStringLoader.LookupString(33631);
        okButton.Size = new System.Drawing.Size(55, 33);
        okButton.TabIndex = 1;
        messageLabel.BackColor = System.Drawing.Color.Transparent;
        messageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        messageLabel.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(32900), 12F);
        messageLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(176)))), ((int)(((byte)(165)))));
        messageLabel.Location = new System.Drawing.Point(0, 78);
        messageLabel.Name = ResourceStringLoader.LookupString(33619);
        messageLabel.Size = new System.Drawing.Size(382, 212);
        messageLabel.TabIndex = 4;
        messageLabel.Text =ResourceStringLoader.LookupString(32917);
        messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        ClientSize = new System.Drawing.Size(382, 340);
        Controls.Add(this.messageLabel);
        Controls.Add(this.buttonPanel);
        Controls.Add(this.titleBar);
        this.Name = ResourceStringLoader.LookupString(32953);
        buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
    }

    void OnCloseClick(object sender, MouseEventArgs e) {
        if (e.Button != MouseButtons.Left) return;
        Close();
    }

    void OnMinimizeClick(object sender, MouseEventArgs e) {
        if (e.Button != MouseButtons.Left) return;
        WindowState = FormWindowState.Minimized;
    }

    /// <summary>
    /// Same as MessageDialog: raises okButton's GotFocus event when the dialog loads.
    /// </summary>
    void OnLoad(object sender, EventArgs e) {
        InvokeGotFocus(okButton, e);
    }
}
