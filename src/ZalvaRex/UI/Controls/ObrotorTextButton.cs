/*
 * Provides a clickable text control on top of the toggle base class: it paints one string at a
 * configurable offset, with its colour and font picked from the hover and enabled states. Each
 * property setter stores its value and then calls invoke_refresh so the new value shows on the
 * next paint. Mouse enter and leave events keep the hover flag current. The paint handler reads
 * all of this state, and the toggle override swaps the cursor between hand and arrow.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace ZalvaRex.UI.Controls
{
    public class ObrotorTextButton : ObrotorToggleUI
    {
        private bool isHovered;
        private Point messageLocation;
        private string message;
        private Font messageFont;
        private Font messageHoverFont;
        private Color messageColor;
        private Color messageHoverColor;
        private Color messageDisabledColor;

        public ObrotorTextButton()
        {
            InitializeComponent();
            isHovered = false;
            message = string.Empty;
            messageLocation = new Point(0, 0);
            // Both message fonts are new objects built from the control's Font, so when a setter
            // later disposes one of them, the control's own Font is not affected.
            messageFont = new Font(Font.FontFamily, Font.Size, Font.Style);
            // The hover font is the same face with underline added.
            messageHoverFont = new Font(Font.FontFamily, Font.Size, Font.Style | FontStyle.Underline);
            messageColor = Color.FromArgb(77, 163, 207);
            messageHoverColor = Color.White;
            messageDisabledColor = AppResources.PrimaryColor;
            this.Cursor = Cursors.Hand;
            MouseEnter += OnButtonMouseEnter;
            MouseLeave += OnButtonMouseLeave;
            Paint += OnButtonPaint;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = ResourceStringLoader.LookupString(45481);
            this.Size = new Size(132, 112);
            this.ResumeLayout(false);
        }

        public int MessageLocationLeft
        {
            get { return messageLocation.X; }
            set
            {
                // messageLocation is a Point struct held in a field, so setting X changes the
                // stored value directly.
                messageLocation.X = value;
                invoke_refresh();
            }
        }

        public int MessageLocationTop
        {
            get { return messageLocation.Y; }
            set
            {
                messageLocation.Y = value;
                invoke_refresh();
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                invoke_refresh();
            }
        }

        public Color MessageColor
        {
            get { return messageColor; }
            set
            {
                messageColor = value;
                invoke_refresh();
            }
        }

        public Color MessageHoverColor
        {
            get { return messageHoverColor; }
            set
            {
                messageHoverColor = value;
                invoke_refresh();
            }
        }

        public Color MessageDisabledColor
        {
            get { return messageDisabledColor; }
            set
            {
                messageDisabledColor = value;
                invoke_refresh();
            }
        }

        public Font MessageFont
        {
            get { return messageFont; }
            set
            {
                Font oldFont = messageFont;
                messageFont = value;
                // The replaced font is disposed unless the same instance is assigned again. A font
                // passed in here is therefore disposed once it is replaced, so it should not be
                // shared with other code.
                if (oldFont != null && oldFont != value)
                {
                    oldFont.Dispose();
                }
                invoke_refresh();
            }
        }

        public Font MessageHoverFont
        {
            get { return messageHoverFont; }
            set
            {
                Font oldFont = messageHoverFont;
                messageHoverFont = value;
                if (oldFont != null && oldFont != value)
                {
                    oldFont.Dispose();
                }
                invoke_refresh();
            }
        }

        private void OnButtonPaint(object sender, PaintEventArgs e)
        {
            // When the message is null or empty, nothing is drawn.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            Color color;
            // The disabled state overrides hover: a disabled control under the pointer still uses
            // the disabled colour.
            if (!IsToggleEnabled())
            {
                color = messageDisabledColor;
            }
            else
            {
                color = isHovered ? messageHoverColor : messageColor;
            }

            // The underlined hover font is only used while the control is enabled and hovered.
            // Otherwise the plain font is used.
            Font font = (IsToggleEnabled() && isHovered) ? messageHoverFont : messageFont;
            using (Brush brush = new SolidBrush(color))
            {
                // The text is drawn at messageLocation, measured from the control's top-left, with
                // no wrapping or clipping.
                e.Graphics.DrawString(message, font, brush, messageLocation.X, messageLocation.Y);
            }
        }

        private void OnButtonMouseEnter(object sender, EventArgs e)
        {
            isHovered = true;
            // The hover flag is updated even while disabled, so it is already correct if the
            // control is enabled while the pointer is over it. A repaint happens only when
            // enabled, because the disabled look does not depend on hover.
            if (IsToggleEnabled())
            {
                invoke_refresh();
            }
        }

        private void OnButtonMouseLeave(object sender, EventArgs e)
        {
            isHovered = false;
            if (IsToggleEnabled())
            {
                invoke_refresh();
            }
        }

        protected override void on_toggle_action(bool enabled)
        {
            // The cursor is the only thing changed here. No repaint is requested.
            this.Cursor = enabled ? Cursors.Hand : Cursors.Arrow;
        }
    }
}
