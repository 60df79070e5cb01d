/*
 * Draws a translucent black layer over an owner form's bounds and closes on a left click when
 * IsInputOpen allows; the full-size panel does all the painting and click handling because the
 * form's own background paint is left empty.
 */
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

    /// <summary>
    /// Copies the owner's size and position so this form covers it; Manual start position keeps
    /// Left and Top from being overridden when shown.
    /// </summary>
    internal OverlayForm(BusyForm owner) {
        InitializeComponent();

        this.Height = owner.Height;
        this.Width = owner.Width;
        this.Left = owner.Left;
        this.Top = owner.Top;

        if (owner != null) {
            // This form joins tracking only when the owner has no overlay yet.
            if (!owner.HasOverlay())
                owner.EnsureOverlay().TrackForm(this);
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

    /// <summary>
    /// Nulling the filter after unregistering makes a repeated Dispose skip Unregister.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (this.mouseFilter != null) {
            this.mouseFilter.Unregister();
            this.mouseFilter = null;
        }

        base.Dispose(disposing);
    }

    private void OverlayPanel_MouseClick(object sender, MouseEventArgs e) {
        // Only a left click closes the form, and only while IsInputOpen() returns true.
        if (e.Button != MouseButtons.Left || !this.IsInputOpen())
            return;

        this.Close();
    }

    private void OverlayPanel_Paint(object sender, PaintEventArgs e) {
        // Alpha 100 of 255 gives a fill about 39% opaque.
        using (var b = new SolidBrush(Color.FromArgb(100, 0, 0, 0))) {
            e.Graphics.FillRectangle(b, 0, 0, this.Width, this.Height);
        }
    }

    /// <summary>
    /// Empty on purpose: skipping the base call leaves the black BackColor unpainted.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e) {
    }
}
