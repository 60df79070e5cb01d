/*
 * Builds a padded input box from a borderless TextBox that fills the middle of four transparent
 * docked panels, and paints a hint string on the control's own surface whenever the TextBox is
 * hidden. The TextBox starts hidden. A left click on the control or any panel, gaining focus,
 * FocusInput or a non-empty Message shows it; losing focus or clearing Message hides it again, but
 * only when a hint is set and the text is empty. Hover colouring is driven by the parent form's
 * overlay: when the control is parented on a BusyForm or OverlayForm it subscribes to that
 * overlay's MouseMoved, and each notification tests the cursor against the client rectangle and
 * recolours both the control and the TextBox. TextBox key events are re-raised through internal
 * events with this control as the sender.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ZalvaRex.UI.Controls
{
    /// <summary>
    /// 입력창
    /// </summary>
    public class ObrotorEffectedTextBox : ObrotorToggleUI
    {
        /// <summary>
        /// 전체 UI 여백
        /// </summary>
        #region private Panel paddingUI_top;

        private Panel paddingUI_top;

        #endregion
        /// <summary>
        /// 왼쪽 UI 여백
        /// </summary>
        #region private Panel paddingUI_left;

        private Panel paddingUI_left;

        #endregion
        /// <summary>
        /// 오른쪽 UI 여백
        /// </summary>
        #region private Panel paddingUI_right;

        private Panel paddingUI_right;

        #endregion
        /// <summary>
        /// 입력창
        /// </summary>
        #region private TextBox tb;

        private TextBox tb;

        #endregion
        /// <summary>
        /// 하단쪽 UI 여백
        /// </summary>
        #region private Panel paddingUI_bottom;

        private Panel paddingUI_bottom;

        #endregion
        /// <summary>
        /// 기본 색상
        /// </summary>
        #region private Color baseColor;

        private Color baseColor;

        #endregion
        /// <summary>
        /// 호버 색상
        /// </summary>
        #region private Color hoverColor;

        private Color hoverColor;

        #endregion
        /// <summary>
        /// 호버 이미지
        /// </summary>
        #region private Bitmap hoverImage;

        private Bitmap hoverImage;

        #endregion

        /// <summary>
        /// True while the last overlay mouse move found the cursor inside the client rectangle. It
        /// chooses HoverColor over BaseColor in _applyHoverColor and gates the hover image in
        /// _paint; only _invokeUpdate changes it after initialisation.
        /// </summary>
        private bool isFormMouseActivate;

        /// <summary>
        /// Set once either connect method finds a matching form; after that OnParentChanged stops
        /// reconnecting, so later reparenting keeps the first overlay.
        /// </summary>
        private bool isFormReceived;

        /// <summary>
        /// Overlay taken from the parent form; its MouseMoved drives hover updates and is
        /// unsubscribed in Dispose.
        /// </summary>
        private MouseMoveFilter formOverlay;

        /// <summary>
        /// Painted only while tb is hidden; when null or empty, _stop never hides tb.
        /// </summary>
        private string hintText;

        /// <summary>
        /// Backing delegate for TextKeyDown, invoked from _tb_keyDown with this control, not the
        /// inner TextBox, as sender.
        /// </summary>
        private KeyEventHandler tb_key;

        /// <summary>
        /// Backing delegate for TextPreviewKeyDown; whether it has any subscriber also decides
        /// whether a plain Tab becomes an input key in _tb_pkeyDown.
        /// </summary>
        private PreviewKeyDownEventHandler tb_pkey;

        #region public ObrotorEffectedTextBox()

        /// <summary>
        /// Every child control and handler is created in _initComponent, so properties that reach
        /// tb or the panels work only after construction.
        /// </summary>
        public ObrotorEffectedTextBox()
            : base()
        {
            _initComponent();
        }

        #endregion

        /// <summary>
        /// 키 이벤트
        /// </summary>
        #region internal event KeyEventHandler TextKeyDown

        internal event KeyEventHandler TextKeyDown
        {
            // Subscribers attach to the private delegate rather than tb.KeyDown, so they run after
            // the Ctrl+A handling and see this control as sender.
            add
            {
                this.tb_key += value;
            }
            remove
            {
                this.tb_key -= value;
            }
        }

        #endregion

        /// <summary>
        /// PreviewKeyDown 이벤트
        /// </summary>
        #region internal event PreviewKeyDownEventHandler TextPreviewKeyDown

        internal event PreviewKeyDownEventHandler TextPreviewKeyDown
        {
            // Adding any handler here also makes a plain Tab stay in the TextBox instead of moving
            // focus, as handled in _tb_pkeyDown.
            add
            {
                this.tb_pkey += value;
            }
            remove
            {
                this.tb_pkey -= value;
            }
        }

        #endregion

        /// <summary>
        /// 컴포넌트 초기화
        /// </summary>
        #region private void _initComponent()

        private void _initComponent()
        {
            this.paddingUI_top = new Panel();
            this.paddingUI_bottom = new Panel();
            this.paddingUI_left = new Panel();
            this.paddingUI_right = new Panel();
            this.tb = new TextBox();
            // Layout is suspended while docks and sizes are set, so the docked children are
            // arranged once at PerformLayout.
            this.SuspendLayout();
            this.paddingUI_top.BackColor = Color.Transparent;
            this.paddingUI_top.Dock = DockStyle.Top;
            this.paddingUI_top.Location = new Point(1, 1);
            this.paddingUI_top.Name = "paddingUI_top";
            // The explicit sizes are only starting values that docking recomputes; 300-2 is the
            // control's 300-pixel width minus the 1-pixel Padding on each side.
            this.paddingUI_top.Size = new Size(300-2, 15);
            this.paddingUI_top.TabIndex = 0;
            this.paddingUI_bottom.BackColor = Color.Transparent;
            this.paddingUI_bottom.Dock = DockStyle.Bottom;
            this.paddingUI_bottom.Location = new Point(1, 34);
            this.paddingUI_bottom.Name = "paddingUI_bottom";
            this.paddingUI_bottom.Size = new Size(300 - 2, 15);
            this.paddingUI_bottom.TabIndex = 1;
            this.paddingUI_left.BackColor = Color.Transparent;
            this.paddingUI_left.Dock = DockStyle.Left;
            this.paddingUI_left.Location = new Point(1, 16);
            this.paddingUI_left.Name = "paddingUI_left";
            this.paddingUI_left.Size = new Size(15, 18);
            this.paddingUI_left.TabIndex = 2;

            this.paddingUI_right.BackColor = Color.Transparent;
            this.paddingUI_right.Dock = DockStyle.Right;
            this.paddingUI_right.Location = new Point(284, 16);
            this.paddingUI_right.Name = "paddingUI_right";
            this.paddingUI_right.Size = new Size(15, 18);
            this.paddingUI_right.TabIndex = 3;

            // Same colour as the control's initial BackColor; both are overwritten by
            // _applyHoverColor at the end of this method.
            this.tb.BackColor = Color.FromArgb(25, 27, 39);
            this.tb.BorderStyle = BorderStyle.None;
            this.tb.Dock = DockStyle.Fill;
            this.tb.Font = new Font("맑은 고딕", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 129);
            this.tb.ForeColor = Color.White;
            this.tb.Location = new Point(16, 16);
            this.tb.Name = "tb";
            this.tb.Size = new Size(268, 18);
            this.tb.TabIndex = 4;

            this.BackColor = Color.FromArgb(25, 27, 39);

            // ObrotorEffectedTextBox
            this.Controls.Add(this.tb);
            // Docking is resolved from the last added control backwards, so top and bottom take
            // the full width first, then left and right split the remaining height, and tb, added
            // first, fills the rest. With the 300x50 size and Padding 1, the inner area is 298x48,
            // top and bottom take 298x15 each, left and right take 15x18 each, and tb gets 268x18
            // at (16,16).
            this.Controls.Add(this.paddingUI_right);
            this.Controls.Add(this.paddingUI_left);
            this.Controls.Add(this.paddingUI_bottom);
            this.Controls.Add(this.paddingUI_top);
            this.Name = "ObrotorEffectedTextBox";
            // The 1-pixel padding leaves a frame in the control's own BackColor around the
            // children; _paint adds this 1 when placing the hint.
            this.Padding = new Padding(1);
            this.Size = new Size(300, 50);
            this.ResumeLayout(false);
            this.PerformLayout();

            this.Paint += _paint;
            this.Cursor = Cursors.IBeam;

            // Clicks on any padding panel or on the control itself go to _mouse_activate, so the
            // whole padded area acts as the click target for the TextBox.
            this.paddingUI_top.MouseClick += _mouse_activate;
            this.paddingUI_bottom.MouseClick += _mouse_activate;
            this.paddingUI_left.MouseClick += _mouse_activate;
            this.paddingUI_right.MouseClick += _mouse_activate;
            this.MouseClick += _mouse_activate;

            this.tb.KeyDown += _tb_keyDown;
            this.tb.PreviewKeyDown += _tb_pkeyDown;
            // Focus changes drive visibility: gaining focus shows tb, losing it may hide it again
            // so the hint can be painted.
            this.tb.GotFocus += _tb_focus;
            this.tb.LostFocus += _tb_blur;

            this.isFormMouseActivate = false;
            this.isFormReceived = false;

            // isFormMouseActivate is false here, so this first _applyHoverColor paints both the
            // control and tb in baseColor, provided the toggle state is enabled.
            this.baseColor = Color.FromArgb(32, 35, 44);
            this.hoverColor = Color.FromArgb(25, 27, 39);
            _applyHoverColor();
            // Hidden at start so the hint is painted until the first click, focus, or non-empty
            // Message shows the TextBox.
            this.tb.Visible = false;
        }

        #endregion

        /// <summary>
        /// 메모리 할당 해제
        /// </summary>
        #region protected override void Dispose(bool disposing)

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both connect methods may have subscribed to the same overlay.
                if (this.formOverlay != null)
                {
                    // Each -= removes one subscription and does nothing when none is left, so two
                    // removals clear up to two subscriptions without error.
                    this.formOverlay.MouseMoved -= _invokeUpdate;
                    this.formOverlay.MouseMoved -= _invokeUpdate;
                }
                if (this.hoverImage != null)
                {
                    // The control owns the current hover bitmap, because the HoverImage setter
                    // disposes replaced ones; a caller must not use an assigned bitmap after
                    // disposal.
                    this.hoverImage.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// 토글 처리
        /// </summary>
        #region protected override void on_toggle_action(bool enabled)

        protected override void on_toggle_action(bool enabled)
        {
            // Enabling or disabling changes only the cursor and tb here; colours are not
            // recomputed, and _applyHoverColor skips while disabled, so the last applied colours
            // stay.
            this.Cursor = enabled ? Cursors.IBeam : Cursors.Arrow;
            this.tb.Enabled = enabled;
        }

        #endregion

        /// <summary>
        /// 상위 폼이 바뀔 시
        /// </summary>
        #region protected override void OnParentChanged(EventArgs e)

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Retries only until a form is found. If ParentForm is null, for example while the
            // control sits in a panel not yet on a form, or is neither form type, both calls
            // return and a later change of this control's own parent tries again.
            if (isFormReceived == false)
            {
                _connect_form_delegate(this.ParentForm as BusyForm);
                _connect_form_delegate(this.ParentForm as OverlayForm);
            }
        }

        #endregion

        /// <summary>
        /// BusyForm 폼에 간섭하기 시작
        /// </summary>
        #region private void _connect_form_delegate(BusyForm target)

        private void _connect_form_delegate(BusyForm target)
        {
            // ParentForm as BusyForm yields null for any other form or no form, which ends here
            // without marking the form as received.
            if (target == null)
            {
                return;
            }
            this.isFormReceived = true;
            // If both connect methods succeed, the second overwrites this reference; if both
            // return the same overlay, _invokeUpdate ends up subscribed twice.
            this.formOverlay = target.EnsureOverlay();
            this.formOverlay.MouseMoved += _invokeUpdate;
        }

        #endregion

        /// <summary>
        /// Same connection logic as the BusyForm overload, taking the overlay from an OverlayForm
        /// parent.
        /// </summary>
        private void _connect_form_delegate(OverlayForm target)
        {
            if (target == null)
            {
                return;
            }
            this.isFormReceived = true;
            this.formOverlay = target.EnsureOverlay();
            this.formOverlay.MouseMoved += _invokeUpdate;
        }

        /// <summary>
        /// UI마우스가 나갔을 때
        /// </summary>
        #region protected override void OnMouseLeave(EventArgs e)

        protected override void OnMouseLeave(EventArgs e)
        {
            // 벗은 마우스가 실제로는 컨트롤 내부에 있다면? 이건 마우스 이동 시 발생하므로 인터럽트.
            if (this.ClientRectangle.Contains(this.PointToClient(Control.MousePosition)))
            {
                return;
            }
            // Only a cursor outside the client rectangle lets the base raise MouseLeave. Moving
            // from the control's surface onto tb or a padding panel raises a leave while the
            // cursor is still inside, and that leave is swallowed.
            base.OnMouseLeave(e);
        }
        #endregion

        /// <summary>
        /// 왼쪽 패딩
        /// </summary>
        #region public int PaddingLeft

        public int PaddingLeft
        {
            get
            {
                return this.paddingUI_left.Width;
            }
            set
            {
                // Resizing the panel makes docking shift and resize tb, and _paint offsets the
                // hint by the same value, so the hint stays where the text starts.
                this.paddingUI_left.Width = value;
            }
        }
        #endregion
        /// <summary>
        /// 상단 패딩
        /// </summary>
        #region public int PaddingTop

        public int PaddingTop
        {
            get
            {
                return this.paddingUI_top.Height;
            }
            set
            {
                // Same as PaddingLeft, vertically: tb moves down, and the hint is drawn at
                // PaddingTop+1.
                this.paddingUI_top.Height = value;
            }
        }

        #endregion
        /// <summary>
        /// 오른쪽 패딩
        /// </summary>
        #region public int PaddingRight

        public int PaddingRight
        {
            get
            {
                return this.paddingUI_right.Width;
            }
            set
            {
                this.paddingUI_right.Width = value;
            }
        }

        #endregion
        /// <summary>
        /// 하단 패딩
        /// </summary>
        #region public int PaddingBottom

        public int PaddingBottom
        {
            get
            {
                return this.paddingUI_bottom.Height;
            }
            set
            {
                this.paddingUI_bottom.Height = value;
            }
        }

        #endregion
        /// <summary>
        /// 메시지
        /// </summary>
        #region public string Message

        public string Message
        {
            get
            {
                return this.tb.Text;
            }
            set
            {
                // Null is stored as an empty string, so the getter never returns null.
                this.tb.Text = (!string.IsNullOrEmpty(value)) ? value : string.Empty;
                // 값이 비어있으면 커서의 존재를 감춘다
                if (string.IsNullOrEmpty(value))
                {
                    // With a hint set, an empty Message hides tb so the hint is painted, e.g. hint
                    // "ID" and Message = null gives Text "" and a hidden tb. Without a hint, _stop
                    // leaves tb as it is.
                    _stop();
                }
                else
                {
                    _begin();
                }
            }
        }

        #endregion
        /// <summary>
        /// 메시지 폰트
        /// </summary>
        #region public Font MessageFont

        public Font MessageFont
        {
            get
            {
                return this.tb.Font;
            }
            set
            {
                this.tb.Font = value;
            }
        }
        #endregion
        /// <summary>
        /// 메시지 색상
        /// </summary>
        #region public Color MessageColor

        public Color MessageColor
        {
            get
            {
                return this.tb.ForeColor;
            }
            set
            {
                this.tb.ForeColor = value;
            }
        }

        #endregion
        /// <summary>
        /// 기본 UI 색상
        /// </summary>
        #region public Color BaseColor

        public Color BaseColor
        {
            get
            {
                return this.baseColor;
            }
            set
            {
                // Only stored; the colour changes on screen at the next overlay mouse move that
                // calls _applyHoverColor.
                this.baseColor = value;
            }
        }

        #endregion
        /// <summary>
        /// 호버 UI 색상
        /// </summary>
        #region public Color HoverColor

        public Color HoverColor
        {
            get
            {
                return this.hoverColor;
            }
            set
            {
                this.hoverColor = value;
            }
        }

        #endregion
        /// <summary>
        /// 호버 UI 이미지
        /// </summary>
        #region public Bitmap HoverImage

        public Bitmap HoverImage
        {
            get
            {
                return this.hoverImage;
            }
            set
            {
                // Takes ownership of the new bitmap and disposes the previous one unless the same
                // instance is assigned again. Exceptions from that Dispose are swallowed, so the
                // new image is kept and invoke_refresh still runs.
                Bitmap temp = this.hoverImage;
                this.hoverImage = value;
                try
                {
                    if (temp != null && temp != value)
                    {
                        temp.Dispose();
                    }
                }
                catch (Exception) { }
                invoke_refresh();
            }
        }

        #endregion
        /// <summary>
        /// 비밀번호 문자 사용?
        /// </summary>
        #region public bool UsePasswordChar

        public bool UsePasswordChar
        {
            get
            {
                return this.tb.UseSystemPasswordChar;
            }
            set
            {
                this.tb.UseSystemPasswordChar = value;
            }
        }
        #endregion
        /// <summary>
        /// HintText
        /// </summary>
        #region public string HintText

        public string HintText
        {
            get
            {
                return this.hintText;
            }
            set
            {
                // Does not change tb's visibility; the new hint is painted only while tb is
                // hidden, which is the case right after construction.
                this.hintText = value;
                invoke_refresh();
            }
        }
        #endregion


        #region "// 함수"
        /// <summary>
        /// 호버 상태에 따라 색상을 적용한다
        /// </summary>
        #region private void _applyHoverColor()

        private void _applyHoverColor()
        {
            // From another thread this reruns itself on the control's thread through a blocking
            // Invoke before touching any colours.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(_applyHoverColor));
                return;
            }
            // While disabled, the colours are left as they are, so hover changes are not shown.
            if (!this.IsToggleEnabled())
            {
                return;
            }
            // E.g. with the defaults, cursor inside gives (25,27,39) and outside gives (32,35,44),
            // set on both the control and tb so the box looks like one surface.
            Color tar_color = (this.isFormMouseActivate) ? this.HoverColor : this.BaseColor;
            this.BackColor = tar_color;
            this.tb.BackColor = tar_color;
        }

        #endregion

        /// <summary>
        /// 마우스 위치에 따라 호버 상태를 갱신한다
        /// </summary>
        #region private void _invokeUpdate()

        private void _invokeUpdate()
        {
            // Converts the screen cursor position to client coordinates. The flag is updated even
            // when disabled, so _paint's hover image still follows the cursor.
            this.isFormMouseActivate = this.ClientRectangle.Contains(this.PointToClient(Control.MousePosition));
            if (this.IsToggleEnabled())
            {
                this._applyHoverColor();
            }
        }

        #endregion
        #endregion

        #region "// 이벤트"
        #region private void _mouse_activate(object sender, MouseEventArgs e)

        /// <summary>
        /// Only the left button on an enabled control counts.
        /// </summary>
        private void _mouse_activate(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (!this.IsToggleEnabled())
            {
                return;
            }
            if (!this.tb.Visible)
            {
                this.tb.Visible = true;
            }
            // tb is made visible before Select, because a hidden control cannot take focus. Select
            // then raises GotFocus, which runs _begin.
            this.tb.Select();
        }

        #endregion
        #region private void _tb_keyDown(object sender, KeyEventArgs e)

        private void _tb_keyDown(object sender, KeyEventArgs e)
        {
            // 전체 선택 : ctrl + a
            bool isControlPressed = e.Control;
            // Only the Control modifier is tested, so Ctrl+Shift+A also selects all. The event is
            // not marked handled and is still forwarded below.
            if (isControlPressed)
            {
                Keys cur_key = e.KeyCode;
                if (cur_key == Keys.A)
                {
                    this.tb.SelectAll();
                }
            }
            // Re-raised with this control as sender, so handlers see the outer box rather than the
            // inner TextBox.
            if (this.tb_key != null)
            {
                this.tb_key(this, e);
            }
        }

        #endregion
        #region private void _tb_pkeyDown(object sender, PreviewKeyDownEventArgs e)

        private void _tb_pkeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Subscribers run first and may set IsInputKey themselves. Without any subscriber, Tab
            // keeps its default focus behaviour.
            if (this.tb_pkey != null)
            {
                this.tb_pkey(this, e);
                // A plain Tab, as judged by TextBoxKeyHelpers.IsPlainTabPreview, is made an input
                // key so it reaches KeyDown and the forwarded handlers instead of moving focus.
                if (TextBoxKeyHelpers.IsPlainTabPreview(e))
                {
                    e.IsInputKey = true;
                }
            }
        }

        #endregion
        #region private void _paint(object sender, PaintEventArgs e)

        private void _paint(object sender, PaintEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.hintText))
            {
                // The hint is drawn only where tb would be, and only while tb is hidden, so typed
                // text and hint never overlap.
                if (!this.tb.Visible)
                { 
                    using (Brush brush = new SolidBrush(AppResources.PrimaryColor))
                    using (StringFormat fStr = new StringFormat())
                    {
                        fStr.LineAlignment = StringAlignment.Center;
                        // The +1 accounts for the control's Padding of 1, so with the defaults the
                        // hint starts at (16,16), the same point as tb.Location.
                        e.Graphics.DrawString(this.hintText, this.tb.Font, brush, this.PaddingLeft+1, this.PaddingTop+1);
                    }
                }
            }
            // The hover image is drawn after the hint, at its own size from the top-left corner,
            // so it covers the hint where they overlap.
            if (!this.isFormMouseActivate)
            {
                return;
            }
            if (this.hoverImage == null)
            {
                return;
            }
            e.Graphics.DrawImage(
                this.hoverImage,
                0, 0,
                this.hoverImage.Width, this.hoverImage.Height
                );
        }
        #endregion
        #region private void _tb_focus(object sender, EventArgs e)

        private void _tb_focus(object sender, EventArgs e)
        {
            this._begin();
        }

        #endregion
        /// <summary>
        /// Losing focus calls _stop, which hides tb only when a hint is set and the text is empty.
        /// </summary>
        private void _tb_blur(object sender, EventArgs e)
        {
            this._stop();
        }
        #endregion

        #region "// 함수"
        /// <summary>
        /// 효과 사용
        /// </summary>
        #region private void _begin()

        private void _begin()
        {
            // 텍스트 커서가 보이지 않는다면 보이게 한다
            if (!this.tb.Visible)
            {
                this.tb.Visible = true;
            }
        }
        #endregion
        /// <summary>
        /// 효과 중단
        /// </summary>
        #region private void _stop()

        private void _stop()
        {
            // 힌트 텍스트가 비어있다면 종료
            if (string.IsNullOrEmpty(this.hintText))
            {
                // Without a hint there is nothing to paint in place of the TextBox, so tb stays
                // visible once shown.
                return;
            }
            if (string.IsNullOrEmpty(this.tb.Text))
            {
                // 텍스트 커서 보이지 않기
                this.tb.Visible = false;
                return;
            }
            // 텍스트 커서 보이게 하기
            this.tb.Visible = true;
        }
        #endregion

        #region internal void FocusInput()

        /// <summary>
        /// Unlike _mouse_activate, this checks neither the toggle state nor a mouse button; it just
        /// shows tb and selects it.
        /// </summary>
        internal void FocusInput()
        {
            this._begin();
            this.tb.Select();
        }
        #endregion
        #endregion
    }
}
