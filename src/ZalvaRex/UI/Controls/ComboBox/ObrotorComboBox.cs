/*
 * Implements a combo-box-style control that paints the selected item's text and an arrow taken
 * from a horizontal strip of equal-width image slices. A left click opens a ComboDropDown form
 * below the control, and the drop-down's closing handler copies its selected index back. Items are
 * kept in a string list with a selected index. A shared timer advances the arrow frame while the
 * list is open and steps it back to frame zero after it closes, refreshing on every tick.
 */
using ZalvaRex.UI;
using ZalvaRex.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace ZalvaRex.UI.Controls.ComboBox
{
	public class ObrotorComboBox : ObrotorToggleUI
	{
		/// <summary>
		/// Width in pixels of one arrow frame; the frame count is the image width divided by this,
		/// so a 90-pixel strip with 9-pixel slices gives frames 0 to 9.
		/// </summary>
		private int _ArrowSliceWidth;
		/// <summary>
		/// Current arrow frame; timer_Tick keeps it between 0 and the last frame.
		/// </summary>
		private int ArrowFrameIndex;
		private int _ArrowUpdateInterval;
		private Bitmap _ArrowImage;
		private Bitmap _ArrowDisabledImage;
		private Point _ArrowPos;
		/// <summary>
		/// True from the click that opens the drop-down until it closes; it sets which way
		/// timer_Tick moves the frame.
		/// </summary>
		private bool ListVisibled;
		private int _LineHeight;
		private Color _LineColor;
		private int _ItemHeight;
		private Color _ItemBackColor;
		private Color _ItemForeColor;
		private Color _ItemSelectedForeColor;
		private Font _ItemFont;
		private int _ItemShownInterval;
		private List<string> ItemList;
		private Timer timer;
		private IContainer components;
		/// <summary>
		/// -1 means no item; AddItem moves it to 0 on the first add.
		/// </summary>
		private int __ItemIndex;
		public int LineHeight
		{
			get
			{
				return this._LineHeight;
			}
			set
			{
				this._LineHeight = value;
			}
		}
		public Color LineColor
		{
			get
			{
				return this._LineColor;
			}
			set
			{
				this._LineColor = value;
			}
		}
		public Bitmap ArrowImage
		{
			get
			{
				return this._ArrowImage;
			}
			set
			{
				// The previous bitmap is disposed when a different one is assigned, and any
				// exception from Dispose is ignored, so callers must not keep using the old
				// bitmap. Assigning the same instance again does not dispose it.
				Bitmap arrowImage = this._ArrowImage;
				if (arrowImage != null && arrowImage != value)
				{
					try
					{
						arrowImage.Dispose();
					}
					catch (Exception ex)
					{
					}
				}
				this._ArrowImage = value;
				base.invoke_refresh();
			}
		}
		public Bitmap ArrowDisabledImage
		{
			get
			{
				return this._ArrowDisabledImage;
			}
			set
			{
				Bitmap arrowDisabledImage = this._ArrowDisabledImage;
				if (arrowDisabledImage != null && arrowDisabledImage != value)
				{
					try
					{
						arrowDisabledImage.Dispose();
					}
					catch (Exception ex)
					{
					}
				}
				this._ArrowDisabledImage = value;
				base.invoke_refresh();
			}
		}
		public int ArrowLeft
		{
			get
			{
				return this._ArrowPos.X;
			}
			set
			{
				this._ArrowPos.X = value;
				base.invoke_refresh();
			}
		}
		public int ArrowTop
		{
			get
			{
				return this._ArrowPos.Y;
			}
			set
			{
				this._ArrowPos.Y = value;
				base.invoke_refresh();
			}
		}
		public int ArrowUpdateInterval
		{
			get
			{
				return this._ArrowUpdateInterval;
			}
			set
			{
				// Values below 10 ms become 10, so 5 is stored as 10. The value is copied to the
				// timer only when the drop-down opens or closes.
				this._ArrowUpdateInterval = Math.Max(value, 10);
			}
		}
		public int ArrowSliceWidth
		{
			get
			{
				return this._ArrowSliceWidth;
			}
			set
			{
				this._ArrowSliceWidth = value;
			}
		}
		public int ItemHeight
		{
			get
			{
				return this._ItemHeight;
			}
			set
			{
				this._ItemHeight = value;
			}
		}
		public Color ItemBackColor
		{
			get
			{
				return this._ItemBackColor;
			}
			set
			{
				this._ItemBackColor = value;
			}
		}
		public Color ItemForeColor
		{
			get
			{
				return this._ItemForeColor;
			}
			set
			{
				this._ItemForeColor = value;
			}
		}
		public Color ItemSelectedForeColor
		{
			get
			{
				return this._ItemSelectedForeColor;
			}
			set
			{
				this._ItemSelectedForeColor = value;
			}
		}
		public Font ItemFont
		{
			get
			{
				return this._ItemFont;
			}
			set
			{
				// The old font is disposed when it is replaced by a different one, so a font
				// assigned here is owned by the control.
				Font itemFont = this._ItemFont;
				if (itemFont != null && itemFont != value)
				{
					itemFont.Dispose();
				}
				this._ItemFont = value;
			}
		}
		public int ItemShownInterval
		{
			get
			{
				return this._ItemShownInterval;
			}
			set
			{
				this._ItemShownInterval = value;
			}
		}
		public ObrotorComboBox()
		{
			InitializeComponent();
			_ArrowSliceWidth = 9;
			_LineHeight = 1;
			_LineColor = Color.FromArgb(57, 65, 79);
			ItemList = new List<string>();
			ArrowFrameIndex = 0;
			_ArrowPos = new Point(0, 0);
			__ItemIndex = -1;
			_ArrowUpdateInterval = 10;
			_ItemHeight = 30;
			_ItemBackColor = Color.FromArgb(32, 35, 44);
			_ItemForeColor = Color.FromArgb(134, 152, 172);
			_ItemSelectedForeColor = Color.FromArgb(77, 163, 207);
			// A new Font is built from the control's font, so the ItemFont setter can dispose it
			// without disposing Font.
			_ItemFont = new Font(Font.FontFamily, Font.Size, Font.Style);
			_ItemShownInterval = 10;
			timer.Tick += new EventHandler(timer_Tick);
			Paint += new PaintEventHandler(ObrotorComboBox_Paint);
			MouseClick += new MouseEventHandler(ObrotorComboBox_MouseClick);
			Cursor = Cursors.Hand;
		}
		protected override void on_toggle_action(bool enabled)
		{
			// The hand cursor is shown only while the toggle is enabled.
			Cursor = ((!enabled) ? Cursors.Arrow : Cursors.Hand);
		}
		private void InitializeComponent()
		{
			components = new Container();
			timer = new Timer(components);
			base.SuspendLayout();
			Name = ResourceStringLoader.LookupString(45879);
			Size = new Size(150, 106);
			base.ResumeLayout(false);
		}
		internal void AddItem(string item)
		{
			ItemList.Add(item);
			// The first item added becomes selected. Only that first add refreshes, because later
			// adds do not change the painted text.
			if (__ItemIndex < 0)
			{
				__ItemIndex = 0;
			}
			if (ItemList.Count == 1)
			{
				invoke_refresh();
			}
		}
		internal List<string> GetItems()
		{
			// Returns a copy, so callers cannot change the internal list.
			return new List<string>(ItemList);
		}
		internal int GetItemCount()
		{
			return ItemList.Count;
		}
		internal string GetItem(int index)
		{
			return ItemList[index];
		}
		internal void SetSelectedIndex(int idx)
		{
			// Clamps to the valid range, so with 3 items 7 becomes 2 and -4 becomes 0. On an empty
			// list the result is 0, and GetSelectedText then returns empty because of its count
			// check.
			int value = Math.Max(Math.Min(idx, ItemList.Count - 1), 0);
			__ItemIndex = value;
			invoke_refresh();
		}
		internal int GetSelectedIndex()
		{
			return __ItemIndex;
		}
		internal string GetSelectedText()
		{
			int itemIndex = __ItemIndex;
			string result;
			if (itemIndex >= 0 && ItemList.Count > 0)
			{
				result = ItemList[__ItemIndex];
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}
		private void ObrotorComboBox_Paint(object sender, PaintEventArgs e)
		{
			string selected_data = GetSelectedText();
			if (!string.IsNullOrEmpty(selected_data))
			{
				Rectangle clientRectangle = this.ClientRectangle;
				if (clientRectangle.Width > 0)
				{
					// Enabled text uses _ItemSelectedForeColor and disabled text uses
					// AppResources.PrimaryColor.
					Brush brush = new SolidBrush(base.IsToggleEnabled() ? _ItemSelectedForeColor : AppResources.PrimaryColor);
					try
					{
						StringFormat stringFormat = new StringFormat();
						stringFormat.LineAlignment = StringAlignment.Center;
						// Text starts 4 pixels from the left and is centred vertically on half the
						// client height.
						e.Graphics.DrawString(selected_data, this.Font, brush, 4, this.ClientRectangle.Height / 2, stringFormat);
						stringFormat.Dispose();
					}
					finally
					{
						if (brush != null)
						{
							brush.Dispose();
						}
					}
				}
			}
			// When disabled, the disabled image is drawn at its own size if set; otherwise the
			// first slice of the arrow strip is drawn.
			if (!base.IsToggleEnabled())
			{
				if (ArrowDisabledImage != null)
				{
					e.Graphics.DrawImage(ArrowDisabledImage, ArrowLeft, ArrowTop, ArrowDisabledImage.Width, ArrowDisabledImage.Height);
				}
				else
				{
					if (ArrowImage != null)
					{
						Rectangle dstRect = new Rectangle(ArrowLeft, ArrowTop, _ArrowSliceWidth, ArrowImage.Height);
						Rectangle srcRect = new Rectangle(0, 0, _ArrowSliceWidth, ArrowImage.Height);
						e.Graphics.DrawImage(ArrowImage, dstRect, srcRect, GraphicsUnit.Pixel);
					}
				}
			}
			else
			{
				if (ArrowImage != null)
				{
					Rectangle dstRect2 = new Rectangle(ArrowLeft, ArrowTop, _ArrowSliceWidth, ArrowImage.Height);
					// The source x is the frame times the slice width, so frame 3 with 9-pixel
					// slices reads from x 27.
					Rectangle srcRect2 = new Rectangle(ArrowFrameIndex * _ArrowSliceWidth, 0, _ArrowSliceWidth, ArrowImage.Height);
					e.Graphics.DrawImage(ArrowImage, dstRect2, srcRect2, GraphicsUnit.Pixel);
				}
			}
		}
		private void ObrotorComboBox_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			if (!base.IsToggleEnabled())
			{
				return;
			}
			// The flag is set and the timer started before the drop-down is shown, so the arrow
			// animates forward while the list opens.
			ListVisibled = true;
			timer.Interval = _ArrowUpdateInterval;
			timer.Enabled = true;
			// The as cast passes null when the parent form is not a BusyForm.
			ComboDropDown dropDown = new ComboDropDown(base.ParentForm as BusyForm, this);
			Rectangle rectangle = this.RectangleToScreen(this.ClientRectangle);
			dropDown.FormClosing += new FormClosingEventHandler(DropDown_FormClosing);
			// The drop-down opens at the control's bottom edge in screen coordinates, shifted left
			// by the line height.
			dropDown.Left = rectangle.Left - _LineHeight;
			dropDown.Top = rectangle.Bottom;
			dropDown.Show();
		}
		private void DropDown_FormClosing(object sender, FormClosingEventArgs e)
		{
			ListVisibled = false;
			timer.Interval = _ArrowUpdateInterval;
			timer.Enabled = true;
			// The drop-down's index is stored as is, without the clamp SetSelectedIndex applies.
			__ItemIndex = (sender as ComboDropDown).GetSelectedIndex();
			invoke_refresh();
		}
		private void timer_Tick(object sender, EventArgs e)
		{
			if (ListVisibled)
			{
				// With no arrow image the frame count is 0, so the check below fails and the timer
				// stops on the first tick.
				int frameCount = (ArrowImage != null) ? ArrowImage.Width / _ArrowSliceWidth : 0;
				if (ArrowFrameIndex < frameCount - 1)
				{
					ArrowFrameIndex++;
				}
				else
				{
					timer.Enabled = false;
				}
			}
			else
			{
				if (ArrowFrameIndex != 0)
				{
					ArrowFrameIndex--;
				}
				else
				{
					timer.Enabled = false;
				}
			}
			// Refreshes on every tick, including the tick that stops the timer.
			invoke_refresh();
		}
	}
}
