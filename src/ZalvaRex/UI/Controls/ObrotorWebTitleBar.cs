/*
 * Draws a custom title bar: a background bitmap and an icon are painted by the Paint handler, and
 * three child buttons (close, min and home) sit on top and raise on_close_click, on_min_click and
 * on_home_click for left clicks. Position and image properties let callers move the icon and
 * buttons and swap their bitmaps, with button moves marshalled onto the UI thread. A left press on
 * the bar itself is handed to the parent form as a caption press so the form can be dragged. This
 * only happens after on_first_load has cleared the loading flag, and while the toggle state is
 * enabled.
 */
using ZalvaRex.Objects;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRex.UI.Controls
{
    public class ObrotorWebTitleBar : ObrotorToggleUI
    {
        /// <summary>
        /// Set true in the constructor and cleared only in on_first_load; while true, OnMouseDown
        /// starts no window drag.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Replacing this through BaseImage disposes the previous bitmap, so a caller must not keep
        /// using a bitmap after handing in a different one.
        /// </summary>
        private Bitmap baseImage;
        private Bitmap iconImage;
        private ObrotorButton closeButton;
        /// <summary>
        /// A mutable Point field, so IconLeft and IconTop can change X or Y in place; if this were
        /// a property, writing .X would not compile because Point is a struct.
        /// </summary>
        private Point iconLocation;
        /// <summary>
        /// Holds the requested close button position; UpdateCloseLocation copies it onto the button
        /// itself.
        /// </summary>
        private Point closeLocation;
        private ObrotorButton minButton;
        private ObrotorButton homeButton;
        private Point minLocation;
        private Point homeLocation;

        /// <summary>
        /// Raised only for left-button clicks on the close button, with that button as sender.
        /// </summary>
        public event MouseEventHandler on_close_click;

        public event MouseEventHandler on_min_click;

        public event MouseEventHandler on_home_click;

        public Bitmap IconImage
        {
            get
            {
                return this.iconImage;
            }
            set
            {
                // The old bitmap is disposed only when a non-null, different one was held, so
                // passing the same instance again keeps it alive. Any exception from Dispose is
                // swallowed, so the new value is still stored and refreshed.
                try
                {
                    if (this.iconImage != null && this.iconImage != value)
                    {
                        this.iconImage.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                this.iconImage = value;
                this.invoke_refresh();
            }
        }

        public Bitmap BaseImage
        {
            get
            {
                return this.baseImage;
            }
            set
            {
                try
                {
                    // Same disposal rule as IconImage. The background is drawn at (0, 0) at its
                    // own size, not scaled to the bar's 380 x 49.
                    if (this.baseImage != null && this.baseImage != value)
                    {
                        this.baseImage.Dispose();
                    }
                }
                catch (Exception)
                {
                }
                this.baseImage = value;
                this.invoke_refresh();
            }
        }

        public int IconLeft
        {
            get
            {
                return this.iconLocation.X;
            }
            set
            {
                // The icon is not a child control and appears only through OnTitleBarPaint, so a
                // new position shows once the bar repaints.
                this.iconLocation.X = value;
                this.invoke_refresh();
            }
        }

        public int IconTop
        {
            get
            {
                return this.iconLocation.Y;
            }
            set
            {
                this.iconLocation.Y = value;
                this.invoke_refresh();
            }
        }

        public int CloseLeft
        {
            get
            {
                return this.closeLocation.X;
            }
            set
            {
                // Unlike the icon, the close button is a real child control, so its Left and Top
                // are moved rather than repainted.
                this.closeLocation.X = value;
                this.UpdateCloseLocation();
            }
        }

        public int CloseTop
        {
            get
            {
                return this.closeLocation.Y;
            }
            set
            {
                this.closeLocation.Y = value;
                this.UpdateCloseLocation();
            }
        }

        public int MinLeft
        {
            get
            {
                return this.minLocation.X;
            }
            set
            {
                this.minLocation.X = value;
                this.UpdateMinLocation();
            }
        }

        public int MinTop
        {
            get
            {
                return this.minLocation.Y;
            }
            set
            {
                this.minLocation.Y = value;
                this.UpdateMinLocation();
            }
        }

        public int HomeLeft
        {
            get
            {
                return this.homeLocation.X;
            }
            set
            {
                this.homeLocation.X = value;
                this.UpdateHomeLocation();
            }
        }

        public int HomeTop
        {
            get
            {
                return this.homeLocation.Y;
            }
            set
            {
                this.homeLocation.Y = value;
                this.UpdateHomeLocation();
            }
        }

        /// <summary>
        /// Forwards to the close button's own image, returning null and dropping writes if
        /// closeButton is null.
        /// </summary>
        public Bitmap CloseBaseImage
        {
            get
            {
                Bitmap result;
                if (this.closeButton != null)
                {
                    result = this.closeButton.BaseImage;
                }
                else
                {
                    result = null;
                }
                return result;
            }
            set
            {
                if (this.closeButton != null)
                {
                    this.closeButton.BaseImage = value;
                }
            }
        }

        public Bitmap CloseHoverImage
        {
            get
            {
                Bitmap result;
                if (this.closeButton != null)
                {
                    result = this.closeButton.HoverImage;
                }
                else
                {
                    result = null;
                }
                return result;
            }
            set
            {
                if (this.closeButton != null)
                {
                    this.closeButton.HoverImage = value;
                }
            }
        }

        /// <summary>
        /// Same forwarding as CloseBaseImage, for the min button.
        /// </summary>
        public Bitmap MinBaseImage
        {
            get
            {
                Bitmap result;
                if (this.minButton != null)
                {
                    result = this.minButton.BaseImage;
                }
                else
                {
                    result = null;
                }
                return result;
            }
            set
            {
                if (this.minButton != null)
                {
                    this.minButton.BaseImage = value;
                }
            }
        }

        public Bitmap MinHoverImage
        {
            get
            {
                Bitmap result;
                if (this.minButton != null)
                {
                    result = this.minButton.HoverImage;
                }
                else
                {
                    result = null;
                }
                return result;
            }
            set
            {
                if (this.minButton != null)
                {
                    this.minButton.HoverImage = value;
                }
            }
        }

        /// <summary>
        /// Same forwarding as CloseBaseImage, for the home button.
        /// </summary>
        public Bitmap HomeBaseImage
        {
            get
            {
                Bitmap result;
                if (this.homeButton != null)
                {
                    result = this.homeButton.BaseImage;
                }
                else
                {
                    result = null;
                }
                return result;
            }
            set
            {
                if (this.homeButton != null)
                {
                    this.homeButton.BaseImage = value;
                }
            }
        }

        public Bitmap HomeHoverImage
        {
            get
            {
                Bitmap result;
                if (this.homeButton != null)
                {
                    result = this.homeButton.HoverImage;
                }
                else
                {
                    result = null;
                }
                return result;
            }
            set
            {
                if (this.homeButton != null)
                {
                    this.homeButton.HoverImage = value;
                }
            }
        }

        /// <summary>
        /// From another thread, Invoke re-runs this same method on the UI thread and blocks until
        /// it finishes, so the button is only moved on the thread that owns the control. Both
        /// coordinates are copied each time. It has no null check, so it relies on closeButton
        /// having been created by InitializeComponent.
        /// </summary>
        private void UpdateCloseLocation()
        {
            bool invokeRequired = base.InvokeRequired;
            if (invokeRequired)
            {
                base.Invoke(new Action(this.UpdateCloseLocation));
            }
            else
            {
                this.closeButton.Left = this.closeLocation.X;
                this.closeButton.Top = this.closeLocation.Y;
            }
        }

        /// <summary>
        /// Same marshalling pattern as UpdateCloseLocation, for the min button.
        /// </summary>
        private void UpdateMinLocation()
        {
            bool invokeRequired = base.InvokeRequired;
            if (invokeRequired)
            {
                base.Invoke(new Action(this.UpdateMinLocation));
            }
            else
            {
                this.minButton.Left = this.minLocation.X;
                this.minButton.Top = this.minLocation.Y;
            }
        }

        /// <summary>
        /// Same marshalling pattern as UpdateCloseLocation, for the home button.
        /// </summary>
        private void UpdateHomeLocation()
        {
            bool invokeRequired = base.InvokeRequired;
            if (invokeRequired)
            {
                base.Invoke(new Action(this.UpdateHomeLocation));
            }
            else
            {
                this.homeButton.Left = this.homeLocation.X;
                this.homeButton.Top = this.homeLocation.Y;
            }
        }

        public ObrotorWebTitleBar()
        {
            // InitializeComponent must run first, because the three location fields are read from
            // the buttons it creates and the click handlers attach to those buttons.
            this.InitializeComponent();
            // The button positions start where InitializeComponent places the buttons (x 304, 326
            // and 348, y 16). Each setter writes both coordinates, so CloseLeft = 340 alone moves
            // the close button to (340, 16).
            this.iconLocation = new Point(0, 0);
            this.closeLocation = this.closeButton.Location;
            this.minLocation = this.minButton.Location;
            this.homeLocation = this.homeButton.Location;
            // Dragging stays disabled from here until on_first_load runs.
            this.isLoading = true;
            this.Paint += new PaintEventHandler(this.OnTitleBarPaint);
            this.homeButton.MouseClick += new MouseEventHandler(this.HomeButton_MouseClick);
            this.minButton.MouseClick += new MouseEventHandler(this.MinButton_MouseClick);
            this.closeButton.MouseClick += new MouseEventHandler(this.CloseButton_MouseClick);
        }

        /// <summary>
        /// Builds the three 16 x 16 buttons with base and hover bitmaps from the resource manager,
        /// adds them as child controls and sizes the bar to 380 x 49. Resource keys and names come
        /// from ResourceStringLoader by number.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ObrotorWebTitleBar));
            this.homeButton = new ObrotorButton();
            this.minButton = new ObrotorButton();
            this.closeButton = new ObrotorButton();
            this.SuspendLayout();
            this.homeButton.BackColor = Color.Transparent;
            this.homeButton.BaseImage = (Bitmap)resources.GetObject(ResourceStringLoader.LookupString(45063));
            this.homeButton.Cursor = Cursors.Hand;
            this.homeButton.DisabledImage = null;
            this.homeButton.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(45158), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
            this.homeButton.HoverImage = (Bitmap)resources.GetObject(ResourceStringLoader.LookupString(45273));
            this.homeButton.ImageLeft = 2;
            this.homeButton.ImageTop = 2;
            this.homeButton.Location = new Point(304, 16);
            this.homeButton.Name = ResourceStringLoader.LookupString(45261);
            this.homeButton.Size = new Size(16, 16);
            this.homeButton.TabIndex = 2;
            this.minButton.BackColor = Color.Transparent;
            this.minButton.BaseImage = (Bitmap)resources.GetObject(ResourceStringLoader.LookupString(45132));
            this.minButton.Cursor = Cursors.Hand;
            this.minButton.DisabledImage = null;
            this.minButton.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(45158), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
            this.minButton.HoverImage = (Bitmap)resources.GetObject(ResourceStringLoader.LookupString(45076));
            this.minButton.ImageLeft = 2;
            this.minButton.ImageTop = 2;
            this.minButton.Location = new Point(326, 16);
            this.minButton.Name = ResourceStringLoader.LookupString(45182);
            this.minButton.Size = new Size(16, 16);
            this.minButton.TabIndex = 1;
            this.closeButton.BackColor = Color.Transparent;
            this.closeButton.BaseImage = (Bitmap)resources.GetObject(ResourceStringLoader.LookupString(45302));
            this.closeButton.Cursor = Cursors.Hand;
            this.closeButton.DisabledImage = null;
            this.closeButton.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(45158), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
            this.closeButton.HoverImage = (Bitmap)resources.GetObject(ResourceStringLoader.LookupString(45092));
            this.closeButton.ImageLeft = 2;
            this.closeButton.ImageTop = 2;
            this.closeButton.Location = new Point(348, 16);
            this.closeButton.Name = ResourceStringLoader.LookupString(45114);
            this.closeButton.Size = new Size(16, 16);
            this.closeButton.TabIndex = 0;
            this.Controls.Add(this.homeButton);
            this.Controls.Add(this.minButton);
            this.Controls.Add(this.closeButton);
            this.Name = ResourceStringLoader.LookupString(45146);
            this.Size = new Size(380, 49);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Draws the background first and the icon second, so the icon lands on top. Either image
        /// may be null and is then skipped.
        /// </summary>
        private void OnTitleBarPaint(object sender, PaintEventArgs e)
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

        /// <summary>
        /// Passes the enabled state to each button, so all three follow the bar's toggle state. The
        /// bar's own drag check reads that state through IsToggleEnabled.
        /// </summary>
        protected override void on_toggle_action(bool enabled)
        {
            this.closeButton.toggle_ui(enabled);
            this.minButton.toggle_ui(enabled);
            this.homeButton.toggle_ui(enabled);
        }

        protected override void on_first_load()
        {
            // The base logic runs before the flag is cleared, so dragging becomes possible only
            // once that logic has completed.
            base.on_first_load();
            this.isLoading = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // All five checks must pass: left button, not in the designer, past first load, toggle
            // enabled and hosted on a form.
            if (e.Button == MouseButtons.Left && this.DesignMode == false && !this.isLoading && this.IsToggleEnabled() && this.ParentForm != null)
            {
                // Releasing the mouse capture taken on the press, then sending WM_NCLBUTTONDOWN
                // with HTCAPTION, makes Windows treat the press as one on the parent form's
                // caption. The form then moves with the mouse until the button is released.
                NativeMethods.ReleaseCapture();
                NativeMethods.SendMessage(this.ParentForm.Handle, NativeMethods.WindowMessage.WM_NCLBUTTONDOWN, NativeMethods.HTCAPTION, 0);
            }
        }

        /// <summary>
        /// Only left clicks are forwarded, and sender stays the close button, not the title bar.
        /// Control.Invoke runs the subscribers on the UI thread and waits for them to return.
        /// </summary>
        private void CloseButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (this.on_close_click != null)
                {
                    base.Invoke(this.on_close_click, new object[]
                    {
                        sender,
                        e
                    });
                }
            }
        }

        /// <summary>
        /// Same forwarding as CloseButton_MouseClick, raising on_min_click.
        /// </summary>
        private void MinButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (this.on_min_click != null)
                {
                    base.Invoke(this.on_min_click, new object[]
                    {
                        sender,
                        e
                    });
                }
            }
        }

        /// <summary>
        /// Same forwarding as CloseButton_MouseClick, raising on_home_click.
        /// </summary>
        private void HomeButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (this.on_home_click != null)
                {
                    base.Invoke(this.on_home_click, new object[]
                    {
                        sender,
                        e
                    });
                }
            }
        }
    }
}
