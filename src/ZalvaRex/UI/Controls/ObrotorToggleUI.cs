/*
 * Base user control that keeps an enabled flag and gives derived controls two hooks:
 * on_toggle_action, called whenever the flag is set, and on_first_load, called once on the first
 * Load outside the designer.
 */
using System;

namespace ZalvaRex.UI.Controls
{
    public class ObrotorToggleUI : global::System.Windows.Forms.UserControl
    {
        private bool firstLoadPending;
        private bool toggleEnabled;
        private global::System.ComponentModel.IContainer components;

        /// <summary>
        /// Marshals to the UI thread, then stores the flag, lets the subclass react, and repaints,
        /// in that order.
        /// </summary>
        public virtual void toggle_ui(bool enabled)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<bool>(this.toggle_ui), new object[] { enabled });
                return;
            }
            this.toggleEnabled = enabled;
            this.on_toggle_action(enabled);
            this.invoke_refresh();
        }

        public ObrotorToggleUI()
        {
            InitializeComponent();
            this.DoubleBuffered = true;
            // Controls start enabled and waiting for their first load.
            this.toggleEnabled = true;
            this.firstLoadPending = true;
            this.Load += new global::System.EventHandler(this.OnControlLoad);
        }

        /// <summary>
        /// Clearing the flag before the hook runs means a later Load does not call on_first_load
        /// again.
        /// </summary>
        private void OnControlLoad(object sender, global::System.EventArgs e)
        {
            if (this.DesignMode || !this.firstLoadPending)
            {
                return;
            }
            this.firstLoadPending = false;
            this.on_first_load();
        }

        protected virtual void on_first_load()
        {
        }

        /// <summary>
        /// Refresh repaints at once; calls from other threads are marshalled to the UI thread
        /// first.
        /// </summary>
        protected void invoke_refresh()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.invoke_refresh));
                return;
            }
            base.Refresh();
        }

        protected virtual void on_toggle_action(bool enabled)
        {
        }

        internal bool IsToggleEnabled()
        {
            return this.toggleEnabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = global::System.Drawing.Color.Transparent;
            this.Font = new global::System.Drawing.Font(ResourceStringLoader.LookupString(45927), 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, (byte)129);
            this.Name = ResourceStringLoader.LookupString(45845);
            this.ResumeLayout(false);
        }
    }
}
