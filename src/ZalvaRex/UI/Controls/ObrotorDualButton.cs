namespace ZalvaRex.UI.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// ObrotorDualButton
    /// </summary>
    public class ObrotorDualButton : ObrotorButton
    {
        /// <summary>
        /// A child control placed at (264, 18), 21x21, inside the 300x57 outer button. Its clicks
        /// are raised through InnerButtonClicked.
        /// </summary>
        private ObrotorButton innerButton;

        private string message;

        private Point messageLocation;

        private Color messageColor;

        private Font messageFont;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObrotorDualButton" /> class.
        /// </summary>
        public ObrotorDualButton()
        {
            // Must run before the handler hookup below, because innerButton is created there and
            // is null until then.
            InitializeComponent();
            messageLocation = new Point(0, 0);
            messageColor = Color.White;
            // An empty message means nothing is painted until Message is set.
            message = string.Empty;
            Paint += onAssetPaint;
            // Copy of the control font, so the MessageFont setter can dispose it without touching
            // Control.Font.
            messageFont = new Font(Font.FontFamily, Font.Size, Font.Style);
            // The inner child receives its own mouse events, so a click on it does not raise this
            // control's MouseClick.
            innerButton.MouseClick += OnInnerUIClick;
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            var e = new System.ComponentModel.ComponentResourceManager(typeof(ObrotorDualButton));
            innerButton = new ObrotorButton();
            SuspendLayout();
            innerButton.BackColor = Color.Transparent;
            innerButton.BaseImage = ((Bitmap)(e.GetObject(ResourceStringLoader.LookupString(45356))));
            innerButton.Cursor = Cursors.Hand;
            innerButton.DisabledImage = ((Bitmap)(e.GetObject(ResourceStringLoader.LookupString(45383))));
            innerButton.Font = new Font(ResourceStringLoader.LookupString(45364), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(129)));
            innerButton.HoverImage = ((Bitmap)(e.GetObject(ResourceStringLoader.LookupString(45504))));
            innerButton.ImageLeft = 0;
            innerButton.ImageTop = 0;
            innerButton.Location = new Point(264, 18);
            innerButton.Name = ResourceStringLoader.LookupString(45346);
            innerButton.Size = new Size(21, 21);
            innerButton.TabIndex = 0;
            BaseImage = ((Bitmap)(e.GetObject(ResourceStringLoader.LookupString(45328))));
            Controls.Add(innerButton);
            DisabledImage = ((Bitmap)(e.GetObject(ResourceStringLoader.LookupString(45312))));
            HoverImage = ((Bitmap)(e.GetObject(ResourceStringLoader.LookupString(45439))));
            Name = ResourceStringLoader.LookupString(45398);
            Size = new Size(300, 57);
            ResumeLayout(false);
        }

        /// <summary>
        /// Occurs when the inner button is clicked with the left mouse button.
        /// </summary>
        internal event Action<ObrotorDualButton, ObrotorButton, MouseEventArgs> InnerButtonClicked;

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
                // The replaced font is disposed, so do not assign a font that is shared elsewhere.
                var e = messageFont;
                messageFont = value;
                if (e != null && e != value)
                    e.Dispose();
                invoke_refresh();
            }
        }

        /// <summary>
        /// Gets or sets the inner left.
        /// </summary>
        public int InnerLeft
        {
            get
            {
                return innerButton.Left;
            }

            set
            {
                // The inner geometry properties are relative to this control's client area. Moving
                // or resizing a child control repaints it, so no refresh is called here.
                innerButton.Left = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner top.
        /// </summary>
        public int InnerTop
        {
            get
            {
                return innerButton.Top;
            }

            set
            {
                innerButton.Top = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner width.
        /// </summary>
        public int InnerWidth
        {
            get
            {
                return innerButton.Width;
            }

            set
            {
                innerButton.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner height.
        /// </summary>
        public int InnerHeight
        {
            get
            {
                return innerButton.Height;
            }

            set
            {
                innerButton.Height = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner base image.
        /// </summary>
        public Bitmap InnerBaseImage
        {
            get
            {
                return innerButton.BaseImage;
            }

            set
            {
                innerButton.BaseImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner hover image.
        /// </summary>
        public Bitmap InnerHoverImage
        {
            get
            {
                return innerButton.HoverImage;
            }

            set
            {
                innerButton.HoverImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner disabled image.
        /// </summary>
        public Bitmap InnerDisabledImage
        {
            get
            {
                return innerButton.DisabledImage;
            }

            set
            {
                innerButton.DisabledImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner image left.
        /// </summary>
        public int InnerImageLeft
        {
            get
            {
                return innerButton.ImageLeft;
            }

            set
            {
                innerButton.ImageLeft = value;
            }
        }

        /// <summary>
        /// Gets or sets the inner image top.
        /// </summary>
        public int InnerImageTop
        {
            get
            {
                return innerButton.ImageTop;
            }

            set
            {
                innerButton.ImageTop = value;
            }
        }

        /// <summary>
        /// toggle_action
        /// </summary>
        /// <param name="enabled">
        /// The enabled.
        /// </param>
        protected override void on_toggle_action(bool enabled)
        {
            // Base first, then the inner button is set to the same state so both always match.
            base.on_toggle_action(enabled);
            innerButton.toggle_ui(enabled);
        }

        /// <summary>
        /// OnInnerUIClick
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <param name="m">
        /// The m.
        /// </param>
        private void OnInnerUIClick(object e, MouseEventArgs m)
        {
            var eBtn = m.Button;
            // Only left clicks are reported, and only while this outer button is enabled.
            if (eBtn != System.Windows.Forms.MouseButtons.Left)
                return;
            if (!IsToggleEnabled())
                return;
            // With no subscribers the click is ignored. Handlers receive this control, the inner
            // button and the original mouse arguments.
            if (InnerButtonClicked != null)
                InnerButtonClicked(this, innerButton, m);
        }

        /// <summary>
        /// onAssetPaint
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <param name="m">
        /// The m.
        /// </param>
        private void onAssetPaint(object e, PaintEventArgs m)
        {
            // A null or empty message draws nothing.
            if (string.IsNullOrEmpty(message))
                return;
            // Unlike the check box, the text keeps MessageColor in the disabled state.
            using (Brush eBr = new SolidBrush(messageColor))
            using (var eStr = new StringFormat())
            {
                // The text's vertical middle sits on MessageTop; MessageLeft is its left edge.
                eStr.LineAlignment = StringAlignment.Center;
                m.Graphics.DrawString(message, messageFont, eBr, messageLocation, eStr);
            }
        }
    }
}
