using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal class OverlayForm : BusyForm {
    protected System.Windows.Forms.Panel OverlayPanel;

    private MouseMoveFilter mouseFilter;

    internal OverlayForm() {
        InitializeComponent();
    }

    internal OverlayForm(BusyForm e) {
        InitializeComponent();

        this.Height = e.Height;
        this.Width = e.Width;
        this.Left = e.Left;
        this.Top = e.Top;

        if (e != null) {
            // This form joins tracking only when e has no overlay yet.
            if (!e.HasOverlay())
                e.EnsureOverlay().TrackForm(this);
        }

        OverlayPanel.Paint += new PaintEventHandler(OverlayPanel_Paint);
        OverlayPanel.MouseClick += new MouseEventHandler(OverlayPanel_MouseClick);
    }

    private void InitializeComponent() {
        this.OverlayPanel = new System.Windows.Forms.Panel();
        this.SuspendLayout();
        this.OverlayPanel.BackColor = System.Drawing.Color.Transparent;
        this.OverlayPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.OverlayPanel.Location = new System.Drawing.Point(0, 0);
        this.OverlayPanel.Name = ResourceStringLoader.LookupString(40376);
        this.OverlayPanel.Size = new System.Drawing.Size(809, 503);
        this.OverlayPanel.TabIndex = 0;
        this.AutoScaleMode = AutoScaleMode.None;
        this.BackColor = System.Drawing.Color.Black;
        this.ClientSize = new System.Drawing.Size(809, 503);
        this.Controls.Add(this.OverlayPanel);
        this.DoubleBuffered = true;
        this.Name = ResourceStringLoader.LookupString(40380);
        this.ShowInTaskbar = false;
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.MinimizeBox = false;
        this.MaximizeBox = false;
        this.ResumeLayout(false);
    }

    protected override void Dispose(bool disposing) {
        if (this.mouseFilter != null) {
            this.mouseFilter.Unregister();
            this.mouseFilter = null;
        }

        base.Dispose(disposing);
    }

    private void OverlayPanel_MouseClick(Object e, MouseEventArgs m) {
        // Only a left click closes the form, and only while IsInputOpen() returns true.
        if (m.Button != MouseButtons.Left || !this.IsInputOpen())
            return;

        this.Close();
    }

    private void OverlayPanel_Paint(Object e, PaintEventArgs m) {
        // Alpha 100 of 255 paints black at about 39% opacity.
        using (var b = new SolidBrush(Color.FromArgb(100, 0, 0, 0))) {
            m.Graphics.FillRectangle(b, 0, 0, this.Width, this.Height);
        }
    }

    /// <summary>
    /// Left empty so the background is never erased before painting; the panel draws the tint
    /// itself.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e) {
    }
}
