/*
 * A control that animates a horizontal strip bitmap by drawing one fixed-width slice at a time at
 * a set offset. StartProgress resets the slice index and enables the timer, and each tick calls
 * Refresh while rolling. The Paint handler draws the current slice, then advances the index,
 * wrapping at the number of whole slices in the image. StopProgress clears the flag and disables
 * the timer, and both start and stop move to the UI thread when called from another thread. In
 * design mode the leftmost slice is drawn without animation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRex.UI.Controls
{
	/// <summary>
	/// 带动画的进度条
	/// </summary>
	public class ObrotorWaitProgress : ObrotorToggleUI
	{
		#region 变量
		private int _ProgressSliceWidth;	//进度条块状宽度
		/// <summary>
		/// Index of the slice drawn next; Paint advances it, not the timer.
		/// </summary>
		private int _Step;	//绘部位置
		private Bitmap _ProcessImage;	//进度条图片
		private Point PsMiddle;	//图片基准位置不变
		private Timer tProgress;
		private IContainer components;
		private bool IsRolling = false;	//状态标识，如果正在滚动，则为true,否则为FALSE
		private int _UpdateInterval = 0; //计时器更新间隔(毫秒)
		#endregion 变量

		/// <summary>
		/// 构造函数
		/// </summary>
		public ObrotorWaitProgress()
		{
			InitializeComponent();
			this.tProgress.Tick += new System.EventHandler(this.tProgress_Tick);
			this.IsRolling = false;
			this.ProgressSliceWidth = 44;
			this._Step = 0;
			this.PsMiddle = new Point(0, 0);
			this.Paint += new PaintEventHandler(this.ObrotorWaitProgress_Paint);
			// Set through the property, so the 10 ms lower bound applies; 50 passes unchanged.
			this.ProgressUpdateInterval = 50;
			this.tProgress.Enabled = false;
		}

		#region 初始化
		/// <summary>
		/// Component Designer generated code
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tProgress = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// ObrotorWaitProgress
			// 
			this.Size = new System.Drawing.Size(168, 150);
            this.Name = "";
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			// This container holds the animation timer, so disposing it stops the timer.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion 初始化

		#region 属性
		/// <summary>
		/// 获取或设置进度条使用的进度动画图片
		/// </summary>
		public Bitmap ProgressImage
		{
			get
			{
				return _ProcessImage;
			}
			set
			{
				// The replaced bitmap is disposed unless the same instance is assigned again, so
				// the control takes ownership of assigned images; errors from Dispose are
				// swallowed.
				var TmpValue = this._ProcessImage;
				this._ProcessImage = value;
				{
					try
					{
						if (TmpValue != null && TmpValue != value) TmpValue.Dispose();
					}
					catch
					{}
				}
				this.invoke_refresh();
			}
		}
		/// <summary>
		/// 获取或设置ProcessImage左上角 的X坐标
		/// </summary>
		public int ProcessImageLeft
		{
			get
			{
				return this.PsMiddle.X;
			}
			set
			{
				this.PsMiddle.X = value;
				this.invoke_refresh();
			}
		}
		/// <summary>
		/// 获取或设置ProcessImage左上角的Y坐标
		/// </summary>
		public int ProcessImageTop
		{
			get
			{
				return this.PsMiddle.Y;
			}
			set
			{
				this.PsMiddle.Y = value;
				this.invoke_refresh();
			}
		}
		/// <summary>
		/// 获取或设置两次进度更新间隔毫秒数
		/// </summary>
		public int ProgressUpdateInterval
		{
			get
			{
				return _UpdateInterval;
			}
			set
			{
				// For example, 5 becomes 10. StartProgress reads this value only when starting, so
				// a change while rolling applies from the next start.
				this._UpdateInterval = Math.Max(value, 10);
			}
		}

		/// <summary>
		/// 进度条块宽度
		/// </summary>
		public int ProgressSliceWidth
		{
			get
			{
				return this._ProgressSliceWidth;
			}
			set
			{
				this._ProgressSliceWidth = value;
			}
		}
		#endregion 属性

		#region 事件方法


		/// <summary>
		/// 画图
		/// </summary>
		private void ObrotorWaitProgress_Paint(object sender, PaintEventArgs e)
		{
			if (this.DesignMode)
			{
				if (this._ProcessImage != null)
				{
					// The first slice is drawn at its natural size, clipped to the slice width.
					e.Graphics.DrawImageUnscaledAndClipped(_ProcessImage, new Rectangle(PsMiddle.X, PsMiddle.Y, this._ProgressSliceWidth, this._ProcessImage.Height));
				}
				return;
			}
			if (this._ProcessImage == null || !this.IsRolling)
			{
				return;
			}
			// Example: slice width 44 on a 220-pixel image gives 5 slices; step 3 reads source x
			// 132, then step becomes 4, and after step 4 it wraps to 0.
			int StartX = this._Step * this._ProgressSliceWidth;
			int h = this._ProcessImage.Height;

			Rectangle SRect = new Rectangle(StartX, 0, this._ProgressSliceWidth, h);
			Rectangle DRect = new Rectangle(this.PsMiddle.X, this.PsMiddle.Y, this._ProgressSliceWidth, h);

			e.Graphics.DrawImage(_ProcessImage, DRect, SRect, GraphicsUnit.Pixel);
			int SliceCount = this._ProcessImage.Width / this._ProgressSliceWidth;
			// Every paint advances the step, so repaints from other causes such as resizing also
			// move the animation forward.
			this._Step = (this._Step + 1) % SliceCount;
		}

		/// <summary>
		/// 计时器更新
		/// </summary>
		private void tProgress_Tick(object sender, System.EventArgs eventArgs)
		{
			if (this._ProcessImage == null || !this.IsRolling)
			{
				return;
			}
			// Refresh paints immediately, so each tick normally advances exactly one slice.
			this.Refresh();
		}
		#endregion 事件方法

		/// <summary>
		/// 是否已启动
		/// </summary>
		internal bool IsRunning()
		{
			return this.IsRolling;
		}
		/// <summary>
		/// 启动进度条
		/// </summary>
		internal void StartProgress()
		{
			if (this.InvokeRequired)
			{
				// Invoke blocks until the UI thread has run the call.
				this.Invoke(new Action(this.StartProgress));
				return;
			}
			else
			{
				if (this.IsRolling)
				{
					// A repeated start is ignored, so the animation does not jump back to the
					// first slice.
					return;
				}
				this._Step = 0;
				this.tProgress.Enabled = true;
				this.IsRolling = true;
				this.tProgress.Interval = this._UpdateInterval;
			}
		}

		/// <summary>
		/// 停止进度条滚动
		/// </summary>
		internal void StopProgress()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new Action(this.StopProgress));
				return;
			}
			else
			{
				// With the flag cleared, Paint draws no slice.
				this.IsRolling = false;
				this.tProgress.Enabled = false;
				this.invoke_refresh();
			}
		}


	}
}
