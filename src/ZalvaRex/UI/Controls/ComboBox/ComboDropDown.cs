using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ZalvaRex.UI.Controls.ComboBox
{
    /// <summary>
    /// The combo box's pop-up: one row per item, shown one by one. A left click on a row selects
    /// it and closes; losing focus closes and keeps the old selection.
    /// </summary>
    internal class ComboDropDown : Form
    {
        private readonly ObrotorComboBox combo;
        private readonly List<string> items;
        private readonly Timer showTimer;
        private int shownCount;
        private int selectedIndex;
        private bool closing;

        internal ComboDropDown(BusyForm owner, ObrotorComboBox combo)
        {
            this.combo = combo;
            items = combo.GetItems();
            selectedIndex = combo.GetSelectedIndex();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            DoubleBuffered = true;
            BackColor = combo.LineColor;
            Owner = owner;
            // Mono's X11 driver hands activation back to the top modal form when the newly active
            // form has the same ApplicationContext. A modal box shown and closed over the owner
            // leaves the owner with none, as this pop-up has, so the pop-up takes its own.
            typeof(Form).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(this, new ApplicationContext());
            ClientSize = new Size(combo.Width + 2 * combo.LineHeight, combo.LineHeight);
            showTimer = new Timer();
            showTimer.Interval = Math.Max(combo.ItemShownInterval, 1);
            showTimer.Tick += new EventHandler(ShowTimer_Tick);
            Shown += new EventHandler(ComboDropDown_Shown);
            Paint += new PaintEventHandler(ComboDropDown_Paint);
            MouseClick += new MouseEventHandler(ComboDropDown_MouseClick);
            Deactivate += new EventHandler(ComboDropDown_Deactivate);
        }

        internal int GetSelectedIndex()
        {
            return selectedIndex;
        }

        private int RowPitch()
        {
            return combo.ItemHeight + combo.LineHeight;
        }

        private void ComboDropDown_Shown(object sender, EventArgs e)
        {
            // Show() activates the pop-up on Windows but not under Mono on X11, where only an
            // active pop-up is deactivated by a click elsewhere.
            Activate();
            showTimer.Start();
        }

        private void ShowTimer_Tick(object sender, EventArgs e)
        {
            if (shownCount >= items.Count)
            {
                showTimer.Stop();
                return;
            }
            shownCount++;
            ClientSize = new Size(ClientSize.Width, combo.LineHeight + shownCount * RowPitch());
            Invalidate();
        }

        private void ComboDropDown_Paint(object sender, PaintEventArgs e)
        {
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            for (int i = 0; i < shownCount; i++)
            {
                Rectangle row = new Rectangle(combo.LineHeight, combo.LineHeight + i * RowPitch(), combo.Width, combo.ItemHeight);
                using (Brush back = new SolidBrush(combo.ItemBackColor))
                using (Brush fore = new SolidBrush(i == selectedIndex ? combo.ItemSelectedForeColor : combo.ItemForeColor))
                {
                    e.Graphics.FillRectangle(back, row);
                    e.Graphics.DrawString(items[i], combo.ItemFont, fore, new RectangleF(row.X + 4, row.Y, row.Width - 4, row.Height), format);
                }
            }
            format.Dispose();
        }

        private void ComboDropDown_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            int index = (e.Y - combo.LineHeight) / RowPitch();
            if (e.Y < combo.LineHeight || index >= shownCount)
            {
                return;
            }
            selectedIndex = index;
            CloseOnce();
        }

        private void ComboDropDown_Deactivate(object sender, EventArgs e)
        {
            CloseOnce();
        }

        private void CloseOnce()
        {
            if (closing)
            {
                return;
            }
            closing = true;
            showTimer.Dispose();
            Close();
            if (!IsDisposed)
            {
                // Mono refuses Close() while another form is shown modally, so the pop-up raises
                // its closing event itself and goes.
                OnFormClosing(new FormClosingEventArgs(CloseReason.UserClosing, false));
                Dispose();
            }
        }
    }
}
