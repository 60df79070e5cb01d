/*
 * A clickable image control that paints one of three bitmaps at an adjustable offset, chosen by
 * the inherited toggle state and by whether the mouse is over it. The property setters and mouse
 * handlers only update state and call invoke_refresh. All drawing happens in the Paint handler,
 * which reads that state. The control takes ownership of assigned bitmaps and disposes each one
 * when it is replaced.
 */
namespace ZalvaRex.UI.Controls {
    public class ObrotorButton : ObrotorToggleUI {
        private System.Drawing.Bitmap baseImage;
        private System.Drawing.Bitmap hoverImage;
        private System.Drawing.Bitmap disabledImage;
        /// <summary>
        /// MouseEnter and MouseLeave set this whatever the toggle state is, so it can be true while
        /// the button is disabled.
        /// </summary>
        private bool isHovered;
        private int imageLeft;
        private int imageTop;
        public ObrotorButton() {
            InitializeComponent();
            isHovered = false;
            ImageLeft = 0;
            ImageTop = 0;
            this.MouseEnter += new System.EventHandler(ObrotorButton_MouseEnter);
            this.MouseLeave += new System.EventHandler(ObrotorButton_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(ObrotorButton_Paint);
            // The cursor starts as a hand; on_toggle_action switches it to an arrow when the
            // toggle is disabled.
            this.Cursor = System.Windows.Forms.Cursors.Hand;
        }
        private void InitializeComponent() {
            this.SuspendLayout();
            this.Name = ResourceStringLoader.LookupString(36538);
            this.Size = new System.Drawing.Size(127, 117);
            this.ResumeLayout(false);
        }
        public System.Drawing.Bitmap BaseImage {
            get {
                return baseImage;
            }
            set {
                // The previous bitmap is disposed unless the same instance is assigned again, so a
                // bitmap given to this setter must not be used elsewhere once it is replaced.
                // Assigning null disposes the old bitmap and leaves nothing to draw. Exceptions
                // from Dispose are swallowed, so the new image is still stored and refreshed.
                System.Drawing.Image oldImage = baseImage;
                baseImage = value;
                try {
                    if (oldImage != null && oldImage != value) {
                        oldImage.Dispose();
                    }
                } catch (System.Exception) {
                }
                invoke_refresh();
            }
        }
        public System.Drawing.Bitmap HoverImage {
            get {
                return hoverImage;
            }
            set {
                System.Drawing.Image oldImage = hoverImage;
                hoverImage = value;
                try {
                    if (oldImage != null && oldImage != value) {
                        oldImage.Dispose();
                    }
                } catch (System.Exception) {
                }
                invoke_refresh();
            }
        }
        public System.Drawing.Bitmap DisabledImage {
            get {
                return disabledImage;
            }
            set {
                System.Drawing.Image oldImage = disabledImage;
                disabledImage = value;
                try {
                    if (oldImage != null && oldImage != value) {
                        oldImage.Dispose();
                    }
                } catch (System.Exception) {
                }
                invoke_refresh();
            }
        }
        public int ImageLeft {
            get {
                return imageLeft;
            }
            set {
                imageLeft = value;
                invoke_refresh();
            }
        }
        public int ImageTop {
            get {
                return imageTop;
            }
            set {
                imageTop = value;
                invoke_refresh();
            }
        }
        protected override void on_toggle_action(bool enabled) {
            this.Cursor = enabled ? System.Windows.Forms.Cursors.Hand : System.Windows.Forms.Cursors.Arrow;
        }
        private void ObrotorButton_MouseEnter(object sender, System.EventArgs e) {
            isHovered = true;
            if (IsToggleEnabled() && hoverImage != null) {
                invoke_refresh();
            }
        }
        private void ObrotorButton_MouseLeave(object sender, System.EventArgs e) {
            isHovered = false;
            // The control repaints when either image exists, because the picture may change from
            // hover to base; with only a hover image set, leaving the control draws nothing.
            if (IsToggleEnabled() && (baseImage != null || hoverImage != null)) {
                invoke_refresh();
            }
        }
        private void ObrotorButton_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            // A disabled button with no disabled image falls through and draws the hover or base
            // image as an enabled one would.
            if (!IsToggleEnabled() && disabledImage != null) {
                e.Graphics.DrawImage(disabledImage, ImageLeft, ImageTop, disabledImage.Width, disabledImage.Height);
                return;
            }
            System.Drawing.Bitmap image = (isHovered && hoverImage != null) ? hoverImage : baseImage;
            if (image != null) {
                // Images are drawn at their own pixel size from (ImageLeft, ImageTop) and are not
                // scaled, so a 150-pixel-wide bitmap at ImageLeft 0 is cut off by the default
                // 127-pixel width.
                e.Graphics.DrawImage(image, ImageLeft, ImageTop, image.Width, image.Height);
            }
        }
    }
}
