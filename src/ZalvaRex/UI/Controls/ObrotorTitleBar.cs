/*
 * Draws a custom title bar: a background bitmap at the top-left corner and an icon bitmap at a
 * settable offset, with close and minimize child buttons whose positions and images are exposed as
 * properties. A left press on the bar moves the parent form by handing the press to Windows as a
 * caption click. The press is ignored in the designer, before the base class's first-load callback
 * and while the control is toggled off. Left clicks on the buttons are raised again as
 * on_close_click and on_min_click on the UI thread, and toggling the bar also toggles both
 * buttons.
 */
using ZalvaRex.Objects;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZalvaRex.UI.Controls
{
    public class ObrotorTitleBar : ObrotorToggleUI
    {
        /// <summary>
        /// Set to true in the constructor and cleared by on_first_load. While it is true,
        /// OnMouseDown does not start a drag.
        /// </summary>
        private bool awaitingFirstLoad;
        private Bitmap baseImage;
        private Bitmap iconImage;
        private ObrotorButton closeButton;
        /// <summary>
        /// Offset at which OnTitleBarPaint draws the icon. The icon is painted, not a child
        /// control, and the offset starts at 0,0.
        /// </summary>
        private Point iconLocation;
        /// <summary>
        /// closeLocation and minLocation hold copies of the button positions, so each Left or Top
        /// setter changes one coordinate and then applies both coordinates to the button.
        /// </summary>
        private Point closeLocation;
        private ObrotorButton minButton;
        private Point minLocation;

        public event global::System.Windows.Forms.MouseEventHandler on_close_click;

        public event global::System.Windows.Forms.MouseEventHandler on_min_click;

        public Bitmap IconImage
        {
            get => this.iconImage;
            set
            {
                // The control owns the assigned bitmap. The previous one is disposed here unless
                // it is assigned again, so callers must not keep using a bitmap after replacing
                // it. A failure while disposing is ignored so the repaint still happens.
                Bitmap image = this.iconImage;
                this.iconImage = value;
                try
                {
                    if (image != null && image != value)
                    {
                        image.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                base.invoke_refresh();
            }
        }

        /// <summary>
        /// Follows the same ownership rule as IconImage: the previous bitmap is disposed unless it
        /// is assigned again, and the control then repaints.
        /// </summary>
        public Bitmap BaseImage
        {
            get => this.baseImage;
            set
            {
                Bitmap image = this.baseImage;
                this.baseImage = value;
                try
                {
                    if (image != null && image != value)
                    {
                        image.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                base.invoke_refresh();
            }
        }

        /// <summary>
        /// IconLeft and IconTop only move where the icon is painted, so they update iconLocation
        /// and force a repaint.
        /// </summary>
        public int IconLeft
        {
            get => this.iconLocation.X;
            set
            {
                this.iconLocation.X = value;
                base.invoke_refresh();
            }
        }

        public int IconTop
        {
            get => this.iconLocation.Y;
            set
            {
                this.iconLocation.Y = value;
                base.invoke_refresh();
            }
        }

        /// <summary>
        /// The Close and Min position setters move real child controls, so they reposition the
        /// button instead of repainting.
        /// </summary>
        public int CloseLeft
        {
            get => this.closeLocation.X;
            set
            {
                this.closeLocation.X = value;
                this.UpdateCloseButtonLocation();
            }
        }

        public int CloseTop
        {
            get => this.closeLocation.Y;
            set
            {
                this.closeLocation.Y = value;
                this.UpdateCloseButtonLocation();
            }
        }

        public int MinLeft
        {
            get => this.minLocation.X;
            set
            {
                this.minLocation.X = value;
                this.UpdateMinButtonLocation();
            }
        }

        public int MinTop
        {
            get => this.minLocation.Y;
            set
            {
                this.minLocation.Y = value;
                this.UpdateMinButtonLocation();
            }
        }

        /// <summary>
        /// The Close and Min image properties pass through to the buttons' own image properties. If
        /// the button is null, the getter returns null and the setter does nothing.
        /// </summary>
        public Bitmap CloseBaseImage
        {
            get => (this.closeButton == null) ? null : this.closeButton.BaseImage;
            set
            {
                if (this.closeButton == null)
                {
                    return;
                }
                this.closeButton.BaseImage = value;
            }
        }

        public Bitmap CloseHoverImage
        {
            get => (this.closeButton == null) ? null : this.closeButton.HoverImage;
            set
            {
                if (this.closeButton == null)
                {
                    return;
                }
                this.closeButton.HoverImage = value;
            }
        }

        public Bitmap MinBaseImage
        {
            get => (this.minButton == null) ? null : this.minButton.BaseImage;
            set
            {
                if (this.minButton == null)
                {
                    return;
                }
                this.minButton.BaseImage = value;
            }
        }

        public Bitmap MinHoverImage
        {
            get
            {
                if (this.minButton == null)
                {
                    return null;
                }
                return this.minButton.HoverImage;
            }
            set
            {
                if (this.minButton == null)
                {
                    return;
                }
                this.minButton.HoverImage = value;
            }
        }

        /// <summary>
        /// Called off the UI thread, this runs itself again through Invoke. It reads closeLocation
        /// when it runs, so the button gets both current coordinates.
        /// </summary>
        private void UpdateCloseButtonLocation()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.UpdateCloseButtonLocation));
                return;
            }
            this.closeButton.Left = this.closeLocation.X;
            this.closeButton.Top = this.closeLocation.Y;
        }

        private void UpdateMinButtonLocation()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.UpdateMinButtonLocation));
                return;
            }
            this.minButton.Left = this.minLocation.X;
            this.minButton.Top = this.minLocation.Y;
        }

        /// <summary>
        /// The base is drawn before the icon, so the icon appears on top, and a null bitmap is
        /// skipped. Each bitmap is drawn at its own Width and Height without stretching, so a
        /// 380x49 base exactly covers the default size set in InitializeComponent.
        /// </summary>
        private void OnTitleBarPaint(object sender, global::System.Windows.Forms.PaintEventArgs e)
        {
            if (this.baseImage != null)
            {
                e.Graphics.DrawImage(this.baseImage, 0, 0, this.baseImage.Width, this.baseImage.Height);
            }
            if (this.iconImage != null)
            {
                e.Graphics.DrawImage(this.iconImage, this.iconLocation.X, this.iconLocation.Y, this.iconImage.Width, this.iconImage.Height);
            }
        }

        public ObrotorTitleBar()
        {
            InitializeComponent();
            // The button positions start where InitializeComponent placed them (348,16 and
            // 326,16), so setting one coordinate keeps the other.
            this.iconLocation = new Point(0, 0);
            this.closeLocation = this.closeButton.Location;
            this.minLocation = this.minButton.Location;
            // Set before the Load event fires, so presses on the bar cannot drag the form until
            // on_first_load clears it.
            this.awaitingFirstLoad = true;
            this.Paint += new global::System.Windows.Forms.PaintEventHandler(this.OnTitleBarPaint);
            this.minButton.MouseClick += new global::System.Windows.Forms.MouseEventHandler(this.OnMinButtonClick);
            this.closeButton.MouseClick += new global::System.Windows.Forms.MouseEventHandler(this.OnCloseButtonClick);
        }

        /// <summary>
        /// Builds two 16x16 buttons: minimize at 326,16, just left of close at 348,16, inside a
        /// 380x49 control. Both get the same image offset of 2,2, and their images, font and names
        /// come from resource lookups.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ObrotorTitleBar));
            this.closeButton = new ObrotorButton();
            this.minButton = new ObrotorButton();
            this.SuspendLayout();
            this.closeButton.BackColor = global::System.Drawing.Color.Transparent;
            this.closeButton.BaseImage = (Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(45892));
            this.closeButton.Font = new global::System.Drawing.Font(ResourceStringLoader.LookupString(45198), 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, (byte)129);
            this.closeButton.HoverImage = (Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(45244));
            this.closeButton.ImageLeft = 2;
            this.closeButton.ImageTop = 2;
            this.closeButton.Location = new global::System.Drawing.Point(348, 16);
            this.closeButton.Name = ResourceStringLoader.LookupString(45290);
            this.closeButton.Size = new global::System.Drawing.Size(16, 16);
            this.closeButton.TabIndex = 0;
            this.minButton.BackColor = global::System.Drawing.Color.Transparent;
            this.minButton.BaseImage = (Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(45212));
            this.minButton.Font = new global::System.Drawing.Font(ResourceStringLoader.LookupString(45198), 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, (byte)129);
            this.minButton.HoverImage = (Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(45905));
            this.minButton.ImageLeft = 2;
            this.minButton.ImageTop = 2;
            this.minButton.Location = new global::System.Drawing.Point(326, 16);
            this.minButton.Name = ResourceStringLoader.LookupString(45204);
            this.minButton.Size = new global::System.Drawing.Size(16, 16);
            this.minButton.TabIndex = 1;
            this.Controls.Add(this.minButton);
            this.Controls.Add(this.closeButton);
            this.Name = ResourceStringLoader.LookupString(45944);
            this.Size = new global::System.Drawing.Size(380, 49);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs inside the base toggle_ui, after the enabled flag is stored and before the refresh,
        /// so both buttons follow the bar's state.
        /// </summary>
        protected override void on_toggle_action(bool enabled)
        {
            this.closeButton.toggle_ui(enabled);
            this.minButton.toggle_ui(enabled);
        }

        /// <summary>
        /// The base hook runs first, and clearing the flag afterwards enables dragging from here
        /// on.
        /// </summary>
        protected override void on_first_load()
        {
            base.on_first_load();
            this.awaitingFirstLoad = false;
        }

        /// <summary>
        /// base.OnMouseDown runs first, so MouseDown subscribers are still notified even when no
        /// drag starts. Only left presses on an enabled, loaded, non-designer bar go on to move the
        /// form.
        /// </summary>
        protected override void OnMouseDown(global::System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != global::System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            if (this.DesignMode || this.awaitingFirstLoad || !base.IsToggleEnabled())
            {
                return;
            }
            // A control that is not yet hosted in a Form has no window to move.
            if (this.ParentForm == null)
            {
                return;
            }
            // The press gave this control the mouse capture. Releasing it lets the parent form
            // take over the drag. WM_NCLBUTTONDOWN with HTCAPTION then makes Windows treat the
            // press as a click on the form's caption and run its own move loop.
            NativeMethods.ReleaseCapture();
            NativeMethods.SendMessage(this.ParentForm.Handle, NativeMethods.WindowMessage.WM_NCLBUTTONDOWN, NativeMethods.HTCAPTION, 0);
        }

        /// <summary>
        /// Only left clicks are forwarded. Invoke runs the subscribers on the UI thread with the
        /// button as sender, and does nothing when no one has subscribed.
        /// </summary>
        private void OnCloseButtonClick(object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != global::System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            if (this.on_close_click != null)
            {
                this.Invoke(new global::System.Windows.Forms.MouseEventHandler(this.on_close_click.Invoke), new object[] { sender, e });
            }
        }

        /// <summary>
        /// Works the same way as the close handler, but raises on_min_click.
        /// </summary>
        private void OnMinButtonClick(object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != global::System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            if (this.on_min_click != null)
            {
                this.Invoke(new global::System.Windows.Forms.MouseEventHandler(this.on_min_click.Invoke), new object[] { sender, e });
            }
        }
    }
}
