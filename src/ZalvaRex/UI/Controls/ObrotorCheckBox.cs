namespace ZalvaRex.UI.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Drawn check box: the base image sits at the origin and the check image is drawn over it at
    /// CheckdLeft/CheckdTop only while checked. A left click flips the state, but only while the
    /// toggle is enabled.
    /// </summary>
    public class ObrotorCheckBox : ObrotorToggleUI
    {
        /// <summary>
        /// The image setters dispose the bitmap they replace, so this control owns every bitmap
        /// assigned to it. Callers must not use a bitmap again after replacing it.
        /// </summary>
        private Bitmap baseImage;

        private Bitmap checkedImage;

        private Bitmap disabledImage;

        private Point checkedLocation;

        private bool checkedState;

        private string message;

        private Point messageLocation;

        private Font messageFont;

        private Color messageColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotorCheckBox" /> class.
        /// </summary>
        public ObrotorCheckBox()
        {
            // Runs first so the 18x18 size and name are set before the handlers and defaults
            // below.
            InitializeComponent();
            Cursor = Cursors.Hand;
            Paint += OnCheckBoxPaint;
            MouseClick += OnCheckBoxClick;
            checkedState = false;
            checkedLocation = new Point(0, 0);
            messageLocation = new Point(0, 0);
            // A separate copy of the control font, so that disposing it in the MessageFont setter
            // never disposes Control.Font.
            messageFont = new Font(Font.FontFamily, Font.Size, Font.Style);
            messageColor = Color.White;
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            Size = new Size(18, 18);
            Name = ResourceStringLoader.LookupString(36519);
            ResumeLayout(false);
        }

        /// <summary>
        /// Gets or sets a value indicating whether is checked.
        /// </summary>
        public bool Checked
        {
            get
            {
                return checkedState;
            }

            set
            {
                checkedState = value;
                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the checkd left.
        /// </summary>
        public int CheckdLeft
        {
            get
            {
                return checkedLocation.X;
            }

            set
            {
                checkedLocation.X = value;
                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the checkd top.
        /// </summary>
        public int CheckdTop
        {
            get
            {
                return checkedLocation.Y;
            }

            set
            {
                checkedLocation.Y = value;
                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the base image.
        /// </summary>
        public Bitmap BaseImage
        {
            get
            {
                return baseImage;
            }

            set
            {
                // The old bitmap is swapped out before it is disposed. Errors from Dispose are
                // swallowed so the repaint below still runs.
                var e = baseImage;
                baseImage = value;
                try
                {
                    if (e != null && e != value)
                        e.Dispose();
                }
                catch (Exception)
                {
                }

                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the check image.
        /// </summary>
        public Bitmap CheckImage
        {
            get
            {
                return checkedImage;
            }

            set
            {
                var e = checkedImage;
                checkedImage = value;
                try
                {
                    if (e != null && e != value)
                        e.Dispose();
                }
                catch (Exception)
                {
                }

                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the disabled image.
        /// </summary>
        public Bitmap DisabledImage
        {
            get
            {
                return disabledImage;
            }

            set
            {
                var e = disabledImage;
                disabledImage = value;
                try
                {
                    if (e != null && e != value)
                        e.Dispose();
                }
                catch (Exception)
                {
                }

                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                message = value;
                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the message left.
        /// </summary>
        public int MessageLeft
        {
            get
            {
                return messageLocation.X;
            }

            set
            {
                messageLocation.X = value;
                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the message top.
        /// </summary>
        public int MessageTop
        {
            get
            {
                return messageLocation.Y;
            }

            set
            {
                messageLocation.Y = value;
                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the color of the message.
        /// </summary>
        public Color MessageColor
        {
            get
            {
                return messageColor;
            }

            set
            {
                messageColor = value;
                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the message font.
        /// </summary>
        public Font MessageFont
        {
            get
            {
                return messageFont;
            }

            set
            {
                var e = messageFont;
                messageFont = value;
                // The replaced font is disposed, and unlike the image setters this call is not
                // wrapped in try/catch. Do not assign a font that is shared with other controls.
                if (e != null && e != value)
                    e.Dispose();
                invoke_refresh();
            }
        }

        /// <summary>
        /// on_toggle_action
        /// </summary>
        /// <param name="enabled">
        /// The enabled.
        /// </param>
        protected override void on_toggle_action(bool enabled)
        {
            // The cursor shows whether a click will do anything.
            Cursor = enabled ? Cursors.Hand : Cursors.Arrow;
            invoke_refresh();
        }

        /// <summary>
        /// OnCheckBoxClick
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <param name="m">
        /// The m.
        /// </param>
        private void OnCheckBoxClick(object e, MouseEventArgs m)
        {
            var eBtn = m.Button;
            // Right and middle clicks, and any click while disabled, leave the state unchanged.
            if (eBtn != System.Windows.Forms.MouseButtons.Left)
                return;
            if (!IsToggleEnabled())
                return;
            // Goes through the Checked setter rather than the field so the control repaints.
            Checked = !checkedState;
        }

        /// <summary>
        /// OnCheckBoxPaint
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <param name="m">
        /// The m.
        /// </param>
        private void OnCheckBoxPaint(object e, PaintEventArgs m)
        {
            var eGr = m.Graphics;
            eGr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            var eg = m.Graphics;
            eg.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // Text is drawn before the images, so any image that overlaps it covers it. While
            // disabled the text uses AppResources.PrimaryColor instead of MessageColor.
            if (!string.IsNullOrEmpty(message))
                using (Brush eBr = new SolidBrush(IsToggleEnabled() ? messageColor : AppResources.PrimaryColor))
                using (var eStr = new StringFormat())
                {
                    // With a point origin, Center places the text's vertical middle on MessageTop,
                    // not its top edge.
                    eStr.LineAlignment = StringAlignment.Center;
                    m.Graphics.DrawString(message, messageFont, eBr, messageLocation.X, messageLocation.Y, eStr);
                }

            propProcedure(m.Graphics, 0, 0, baseImage);
            if (!checkedState)
                return;
            // An unchecked box shows only the base image, even when disabled. When checked and
            // disabled, the check mark falls back to the checked image if no disabled image is
            // set.
            propProcedure(m.Graphics, checkedLocation.X, checkedLocation.Y, !IsToggleEnabled() && disabledImage != null ? disabledImage : checkedImage);
        }

        /// <summary>
        /// propProcedure
        /// </summary>
        /// <param name="gr">
        /// The gr.
        /// </param>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <param name="img">
        /// The img.
        /// </param>
        private void propProcedure(System.Drawing.Graphics gr, int x, int y, System.Drawing.Bitmap img)
        {
            if (img == null)
                return;
            // Drawn at the bitmap's own size with no scaling, so anything beyond the control
            // bounds is clipped.
            gr.DrawImage(img, x, y, img.Width, img.Height);
        }
    }
}
