/*
 * Tests the launcher's UI layer under a real Windows Forms message loop: busy-form jobs, message
 * dialogs, the combo box pop-up, small controls, key helpers, frame rendering and the retry
 * policy. Controls are driven by invoking their protected handlers through TestSupport. PumpUntil
 * then pumps messages until the expected state appears. The two modal combo tests also talk to the
 * X server through libX11. They set the root window's _NET_ACTIVE_WINDOW themselves, and one of
 * them answers activation requests as a window manager would, so focus handling does not depend on
 * whatever window manager hosts the run.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;
using ZalvaRex.UI.Controls;
using ZalvaRex.UI.Controls.ComboBox;

public class CoreTests
{
    [Fact]
    public void AJobRunThroughTryShowJobLocksTheFormWhileItRunsAndThenRunsTheDoneAction()
    {
        using (var form = new BusyForm())
        {
            // Starts true, so the Assert.False below passes only if the job really ran and saw
            // input locked.
            bool openWhileRunning = true;
            object[] seenArguments = null;
            bool done = false;
            form.TryShowJob(host => { openWhileRunning = host.Host.IsInputOpen(); seenArguments = host.Arguments; }, new object[] { 7 }, () => done = true, 5, 500);
            // Pumps messages until the done action has run, so a completion that reaches the form
            // through its message loop can arrive.
            TestSupport.PumpUntil(() => done);
            Assert.False(openWhileRunning);
            Assert.Equal(new object[] { 7 }, seenArguments);
            Assert.True(form.IsInputOpen());
        }
    }

    [Fact]
    public void AFailingJobStillReopensTheFormAndRunsTheDoneAction()
    {
        using (var form = new BusyForm())
        {
            bool done = false;
            // The job throws; unless TryShowJob still calls the done action, PumpUntil fails with
            // a timeout after 15 seconds.
            form.TryShowJob(host => { throw new InvalidOperationException(); }, null, () => done = true, 5, 500);
            TestSupport.PumpUntil(() => done);
            Assert.True(form.IsInputOpen());
        }
    }

    [Fact]
    public void ErrorAndInfoMessagesOpenOverAFormAndCloseWithTheirOkButton()
    {
        // DialogCloser's timer clicks OK on each dialog while it is shown, so both calls return
        // and Messages holds their texts in order.
        using (var form = new BusyForm())
        using (var closer = new DialogCloser())
        {
            form.Show();
            ProcessRegistry.GetInstance().ShowErrorOnForm("error text", form);
            ProcessRegistry.GetInstance().ShowInfoOnForm("info text", form);
            Assert.Equal(new[] { "error text", "info text" }, closer.Messages);
            Assert.Empty(Application.OpenForms.OfType<MessageDialog>());
        }
    }

    [Fact]
    public void TheComboBoxPopUpSelectsTheClickedRowAndKeepsTheSelectionWhenItLosesFocus()
    {
        using (var form = new BusyForm())
        {
            var combo = new ObrotorComboBox();
            combo.Size = new Size(100, 30);
            form.Controls.Add(combo);
            combo.AddItem("first");
            combo.AddItem("second");
            combo.AddItem("third");
            form.Show();

            TestSupport.Click(combo);
            ComboDropDown dropDown = Application.OpenForms.OfType<ComboDropDown>().Single();
            // Rows are taken as 31 pixels high below a 1-pixel offset. Waiting for Height 3 * 31 +
            // 1 = 94 lets all three rows show, and y = 1 + 31 + 15 = 47 hits the middle of the
            // second row, index 1.
            TestSupport.PumpUntil(() => dropDown.Height >= 3 * 31 + 1);
            TestSupport.Click(dropDown, MouseButtons.Left, 10, 1 + 31 + 15);
            TestSupport.PumpUntil(() => dropDown.IsDisposed);
            Assert.Equal(1, combo.GetSelectedIndex());
            Assert.Equal("second", combo.GetSelectedText());

            TestSupport.Click(combo);
            dropDown = Application.OpenForms.OfType<ComboDropDown>().Single();
            // A right click on the first row (y = 1 + 15 = 16) must not select it. OnDeactivate is
            // then raised by reflection, as losing focus would, and it must close the pop-up while
            // index 1 stays selected.
            TestSupport.Click(dropDown, MouseButtons.Right, 10, 1 + 15);
            typeof(Form).GetMethod("OnDeactivate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(dropDown, new object[] { EventArgs.Empty });
            TestSupport.PumpUntil(() => dropDown.IsDisposed);
            Assert.Equal(1, combo.GetSelectedIndex());
        }
    }

    [Fact]
    public void TheComboBoxPopUpClosesOnAPickWhileAModallyShownFormIsActive()
    {
        using (var dialog = new BusyForm())
        {
            var combo = new ObrotorComboBox();
            combo.Size = new Size(100, 30);
            dialog.Controls.Add(combo);
            combo.AddItem("first");
            combo.AddItem("second");
            // Assertions fail inside ShowDialog's modal loop, so the handler stores the exception
            // here and it is checked once ShowDialog returns.
            Exception failure = null;
            dialog.Shown += (sender, e) =>
            {
                try
                {
                    TestSupport.Click(combo);
                    ComboDropDown dropDown = Application.OpenForms.OfType<ComboDropDown>().Single();
                    TestSupport.PumpUntil(() => dropDown.Height >= 2 * 31 + 1);
                    // As a window manager does when the click comes before it activates the pop-up.
                    SetActiveWindow(dialog.Handle);
                    Assert.Same(dialog, Form.ActiveForm);
                    TestSupport.Click(dropDown, MouseButtons.Left, 10, 1 + 31 + 15);
                    TestSupport.PumpUntil(() => dropDown.IsDisposed, 3000);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                // Runs even after a failure: it clears the root's _NET_ACTIVE_WINDOW for later
                // tests and closes the dialog so that ShowDialog returns.
                SetActiveWindow(IntPtr.Zero);
                dialog.Close();
            };
            dialog.ShowDialog();
            Assert.Null(failure);
            Assert.Equal(1, combo.GetSelectedIndex());
        }
    }

    [Fact]
    public void TheComboBoxPopUpStaysOpenAfterAModalBoxWasClosedOverTheModallyShownForm()
    {
        // After an error box has opened and closed over the modal dialog, a new pop-up must
        // outlast a second of simulated window-manager activity and end up as the active form.
        using (var dialog = new BusyForm())
        using (var closer = new DialogCloser())
        {
            var combo = new ObrotorComboBox();
            combo.Size = new Size(100, 30);
            dialog.Controls.Add(combo);
            combo.AddItem("first");
            Exception failure = null;
            // Posted from Shown, so that it runs once the dialog's modal loop has begun.
            dialog.Shown += (sender, e) => dialog.BeginInvoke(new Action(() =>
            {
                IntPtr display = XOpenDisplay(IntPtr.Zero);
                try
                {
                    ProcessRegistry.GetInstance().ShowErrorOnForm("error text", dialog);
                    // Selecting SubstructureNotify on the root lets this connection receive the
                    // _NET_ACTIVE_WINDOW client messages that EWMH clients send to the root with
                    // that mask. XSync applies the selection before the click, so no request from
                    // the pop-up is missed.
                    XSelectInput(display, XDefaultRootWindow(display), (IntPtr)SubstructureNotifyMask);
                    XSync(display, false);
                    TestSupport.Click(combo);
                    ComboDropDown dropDown = Application.OpenForms.OfType<ComboDropDown>().Single();
                    // For one second, every activation request the program sends is granted while
                    // its messages keep being pumped.
                    ActAsWindowManager(display, 1000);
                    Assert.False(dropDown.IsDisposed);
                    Assert.Same(dropDown, Form.ActiveForm);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                // Closed outside the try, so the connection is released even when an assertion
                // failed.
                XCloseDisplay(display);
                SetActiveWindow(IntPtr.Zero);
                dialog.Close();
            }));
            dialog.ShowDialog();
            Assert.Null(failure);
        }
    }

    private const int SubstructureNotifyMask = 1 << 19;

    private const int ClientMessage = 33;

    [DllImport("libX11.so.6")]
    private static extern int XSelectInput(IntPtr display, IntPtr window, IntPtr eventMask);

    [DllImport("libX11.so.6")]
    private static extern int XSync(IntPtr display, bool discard);

    [DllImport("libX11.so.6")]
    private static extern int XPending(IntPtr display);

    [DllImport("libX11.so.6")]
    private static extern int XNextEvent(IntPtr display, IntPtr xevent);

    /// <summary>
    /// Pumps the program's messages for a while and, as a window manager does, activates each
    /// window that the program asks to activate (a _NET_ACTIVE_WINDOW client message to the root).
    /// </summary>
    private static void ActAsWindowManager(IntPtr display, int milliseconds)
    {
        // Interned once so each event's message_type can be compared with it; with onlyIfExists
        // false the server creates the atom if it lacks it.
        IntPtr activeWindow = XInternAtom(display, "_NET_ACTIVE_WINDOW", false);
        // Buffer for one event, refilled by each XNextEvent call.
        IntPtr xevent = Marshal.AllocHGlobal(192);
        DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
        while (DateTime.Now < end)
        {
            Application.DoEvents();
            // Drains every queued event between pumps; anything that is not an activation request
            // is read and dropped.
            while (XPending(display) > 0)
            {
                XNextEvent(display, xevent);
                // XClientMessageEvent: type at 0, window at 32 and message_type at 40 on 64 bits.
                if (Marshal.ReadInt32(xevent) == ClientMessage && Marshal.ReadIntPtr(xevent, 40) == activeWindow)
                {
                    SetActiveWindow(Marshal.ReadIntPtr(xevent, 32));
                }
            }
            System.Threading.Thread.Sleep(10);
        }
        Marshal.FreeHGlobal(xevent);
    }

    [DllImport("libX11.so.6")]
    private static extern IntPtr XOpenDisplay(IntPtr name);

    [DllImport("libX11.so.6")]
    private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

    [DllImport("libX11.so.6")]
    private static extern IntPtr XDefaultRootWindow(IntPtr display);

    [DllImport("libX11.so.6")]
    private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int count);

    [DllImport("libX11.so.6")]
    private static extern int XCloseDisplay(IntPtr display);

    /// <summary>
    /// Sets the root window's _NET_ACTIVE_WINDOW, which Mono reads as Form.ActiveForm.
    /// </summary>
    private static void SetActiveWindow(IntPtr window)
    {
        // Uses a connection of its own for each call; XCloseDisplay flushes the property change to
        // the server before returning.
        IntPtr display = XOpenDisplay(IntPtr.Zero);
        XChangeProperty(display, XDefaultRootWindow(display), XInternAtom(display, "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, ref window, 1);
        XCloseDisplay(display);
    }

    /// <summary>
    /// The check state changes only on the middle left click; the last click, after
    /// toggle_ui(false), leaves it set.
    /// </summary>
    [Fact]
    public void TheCheckBoxFlipsOnlyOnAnEnabledLeftClick()
    {
        var box = new ObrotorCheckBox();
        TestSupport.Click(box, MouseButtons.Right);
        Assert.False(box.Checked);
        TestSupport.Click(box);
        Assert.True(box.Checked);
        box.toggle_ui(false);
        TestSupport.Click(box);
        Assert.True(box.Checked);
    }

    [Fact]
    public void TheDualButtonReportsOnlyEnabledLeftClicksOnItsInnerButton()
    {
        var button = new ObrotorDualButton();
        var inner = TestSupport.Field<ObrotorButton>(button, "innerButton");
        int reported = 0;
        // The handler also checks that it receives the outer control and the private inner button;
        // only the first of the three clicks may reach it.
        button.InnerButtonClicked += (outer, clicked, e) => { Assert.Same(button, outer); Assert.Same(inner, clicked); reported++; };
        TestSupport.Click(inner);
        TestSupport.Click(inner, MouseButtons.Right);
        button.toggle_ui(false);
        TestSupport.Click(inner);
        Assert.Equal(1, reported);
    }

    [Fact]
    public void TheWaitProgressRunsBetweenStartAndStop()
    {
        var progress = new ObrotorWaitProgress();
        Assert.False(progress.IsRunning());
        progress.StartProgress();
        Assert.True(progress.IsRunning());
        progress.StopProgress();
        Assert.False(progress.IsRunning());

        progress.StartProgress();
        progress.Dispose();
        // Disposing while running must also stop the private tProgress timer.
        Assert.False(TestSupport.Field<Timer>(progress, "tProgress").Enabled);
    }

    [Fact]
    public void TheTitleBarKeepsAnImageAssignedAgainAndAButtonsOtherCoordinate()
    {
        var bar = new ObrotorTitleBar();
        var icon = new Bitmap(4, 4);
        var background = new Bitmap(8, 8);
        bar.IconImage = icon;
        bar.IconImage = icon;
        bar.BaseImage = background;
        bar.BaseImage = background;
        using (var target = new Bitmap(bar.Width, bar.Height))
        {
            bar.DrawToBitmap(target, new Rectangle(Point.Empty, bar.Size));
        }
        // Reading Width of a disposed Bitmap throws, so these fail if assigning the same image
        // again or drawing disposed it.
        Assert.Equal(4, icon.Width);
        Assert.Equal(8, background.Width);

        bar.CloseLeft = 340;
        bar.MinTop = 20;
        // CloseLeft moves only closeButton's X, so its Y stays 16; MinTop moves only minButton's
        // Y, so its X stays 326.
        Assert.Equal(new Point(340, 16), TestSupport.Field<ObrotorButton>(bar, "closeButton").Location);
        Assert.Equal(new Point(326, 20), TestSupport.Field<ObrotorButton>(bar, "minButton").Location);
    }

    [Fact]
    public void KeyHelpersAcceptOnlyUnmodifiedKeysAndDigits()
    {
        Assert.True(TextBoxKeyHelpers.IsPlainEnter(new KeyEventArgs(Keys.Return)));
        Assert.False(TextBoxKeyHelpers.IsPlainEnter(new KeyEventArgs(Keys.Return | Keys.Shift)));
        Assert.True(TextBoxKeyHelpers.IsPlainTab(new KeyEventArgs(Keys.Tab)));
        Assert.False(TextBoxKeyHelpers.IsPlainTab(new KeyEventArgs(Keys.Tab | Keys.Control)));
        Assert.False(TextBoxKeyHelpers.IsPlainTabPreview(new PreviewKeyDownEventArgs(Keys.Tab | Keys.Alt)));
        Assert.True(TextBoxKeyHelpers.IsPlainTabPreview(new PreviewKeyDownEventArgs(Keys.Tab)));

        var textBox = new TextBox();
        // After HookKeyPress, letters are marked handled, so the text box drops them, while
        // backspace and digits pass through. OnKeyPress is invoked by reflection to raise KeyPress
        // as typing would.
        TextBoxKeyHelpers.HookKeyPress(textBox);
        var letter = new KeyPressEventArgs('a');
        var backspace = new KeyPressEventArgs('\b');
        var digit = new KeyPressEventArgs('7');
        foreach (var e in new[] { letter, backspace, digit })
        {
            typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(textBox, new object[] { e });
        }
        Assert.True(letter.Handled);
        Assert.False(backspace.Handled);
        Assert.False(digit.Handled);
    }

    [Fact]
    public void FrameRendererDrawsEachFrameOnBlackIntoANewBitmap()
    {
        using (var image = new Bitmap(4, 3))
        {
            image.SetPixel(1, 1, Color.Red);
            FrameRenderer renderer = FrameRenderer.Create(image);
            using (Image first = renderer.RenderCurrentFrame())
            using (Image second = renderer.RenderCurrentFrame())
            {
                Assert.NotSame(first, second);
                Assert.Equal(new Size(4, 3), first.Size);
                // A new Bitmap starts fully transparent, so the source's unset (0, 0) comes out
                // opaque black on the black ground while (1, 1) stays red; each call yields a
                // separate image.
                Assert.Equal(Color.Black.ToArgb(), ((Bitmap)first).GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)second).GetPixel(1, 1).ToArgb());
            }
        }
    }

    [Fact]
    public void RetriesStopAfterSixtyAttemptsBeforeReceiveStageFive()
    {
        var policy = new RetryPolicy2();
        // Stage 0 waits before any attempt. After 60 recorded attempts, stage 4 no longer waits
        // but stage 5 still does.
        Assert.True(policy.WaitBeforeRetry((Protocol.ReceiveState)0));
        for (int i = 0; i < 60; i++)
        {
            policy.RecordAttempt();
        }
        Assert.False(policy.WaitBeforeRetry((Protocol.ReceiveState)4));
        Assert.True(policy.WaitBeforeRetry((Protocol.ReceiveState)5));
    }
}
