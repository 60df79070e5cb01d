using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRex.UI.Controls;
using ZalvaRex.UI.Controls.ComboBox;

internal class LoginDialog : OverlayForm
{
    private ObrotorButton stv_follow_create;
    private ObrotorEffectedTextBox stv_follow_token;
    private ObrotorEffectedTextBox stv_follow_id;
    private ObrotorEffectedTextBox stv_follow_name;
    private Label label1;
    private ObrotorComboBox stv_follow_lang;
    private Label stv_follow_faq_token;
    private Label stv_follow_faq_id;
    private Label stv_follow_info;
    private ObrotorWaitProgress stv_follow_progress;
    private Panel stv_follow_panel;
    private List<Section> stv_follow_langs;
    private string haizi;
    private string t_uid;

    internal LoginDialog(BusyForm owner) : base(owner)
    {
        InitializeComponent();
        if (owner != null && owner.HasOverlay())
        {
            owner.EnsureOverlay().TrackForm(this);
        }
        stv_follow_create.MouseDown += new MouseEventHandler(on_evt_MouseDown);
        stv_follow_name.TextKeyDown += new KeyEventHandler(stv_follow_name_KeyDown);
        stv_follow_name.TextPreviewKeyDown += new PreviewKeyDownEventHandler(stv_follow_name_PreviewKeyDown);
        stv_follow_id.TextKeyDown += new KeyEventHandler(stv_follow_id_KeyDown);
        stv_follow_id.TextPreviewKeyDown += new PreviewKeyDownEventHandler(stv_follow_id_PreviewKeyDown);
        stv_follow_token.TextKeyDown += new KeyEventHandler(stv_follow_token_KeyDown);
        stv_follow_langs = Section.Load();
        stv_follow_lang.AddItem("Server");
        foreach (Section section in stv_follow_langs)
        {
            stv_follow_lang.AddItem(section.Name);
        }
    }

    private void InitializeComponent()
    {
        var componentResourceManager = new ComponentResourceManager(typeof (LoginDialog));
        stv_follow_panel = new Panel();
        stv_follow_progress = new ObrotorWaitProgress();
        stv_follow_info = new Label();
        stv_follow_faq_token = new Label();
        stv_follow_faq_id = new Label();
        stv_follow_lang = new ObrotorComboBox();
        label1 = new Label();
        stv_follow_create = new ObrotorButton();
        stv_follow_token = new ObrotorEffectedTextBox();
        stv_follow_id = new ObrotorEffectedTextBox();
        stv_follow_name = new ObrotorEffectedTextBox();
        OverlayPanel.SuspendLayout();
        stv_follow_panel.SuspendLayout();
        SuspendLayout();
        OverlayPanel.Controls.Add(stv_follow_panel);
        OverlayPanel.Size = new Size(809, 503);
        stv_follow_panel.BackColor = Color.FromArgb(39, 43, 52);
        stv_follow_panel.Controls.Add(stv_follow_progress);
        stv_follow_panel.Controls.Add(stv_follow_info);
        stv_follow_panel.Controls.Add(stv_follow_faq_token);
        stv_follow_panel.Controls.Add(stv_follow_faq_id);
        stv_follow_panel.Controls.Add(stv_follow_lang);
        stv_follow_panel.Controls.Add(label1);
        stv_follow_panel.Controls.Add(stv_follow_create);
        stv_follow_panel.Controls.Add(stv_follow_token);
        stv_follow_panel.Controls.Add(stv_follow_id);
        stv_follow_panel.Controls.Add(stv_follow_name);
        stv_follow_panel.Location = new Point(254, 56);
        stv_follow_panel.Name = ResourceStringLoader.LookupString(40122);
        stv_follow_panel.Size = new Size(321, 408);
        stv_follow_panel.TabIndex = 8;
        stv_follow_progress.BackColor = Color.Transparent;
        stv_follow_progress.Dock = DockStyle.Bottom;
        stv_follow_progress.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_progress.Location = new Point(0, 321);
        stv_follow_progress.Name = ResourceStringLoader.LookupString(40143);
        stv_follow_progress.ProcessImageLeft = 138;
        stv_follow_progress.ProcessImageTop = 0;
        stv_follow_progress.ProgressImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40184));
        stv_follow_progress.ProgressSliceWidth = 43;
        stv_follow_progress.ProgressUpdateInterval = 10;
        stv_follow_progress.Size = new Size(321, 43);
        stv_follow_progress.TabIndex = 18;
        stv_follow_info.BackColor = Color.Transparent;
        stv_follow_info.Dock = DockStyle.Bottom;
        stv_follow_info.Font = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_info.ForeColor = Color.FromArgb(215, 176, 165);
        stv_follow_info.Location = new Point(0, 364);
        stv_follow_info.Name = ResourceStringLoader.LookupString(39973);
        stv_follow_info.Size = new Size(321, 44);
        stv_follow_info.TabIndex = 17;
        stv_follow_info.Text = ResourceStringLoader.LookupString(40145);
        stv_follow_info.TextAlign = ContentAlignment.MiddleCenter;
        stv_follow_faq_token.Font = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_faq_token.ForeColor = Color.FromArgb(129, 144, 166);
        stv_follow_faq_token.Location = new Point(16, 238);
        stv_follow_faq_token.Name = ResourceStringLoader.LookupString(40908);
        stv_follow_faq_token.Size = new Size(294, 17);
        stv_follow_faq_token.TabIndex = 15;
        stv_follow_faq_token.Text = ResourceStringLoader.LookupString(40947);
        stv_follow_faq_token.TextAlign = ContentAlignment.MiddleLeft;
        stv_follow_faq_id.Font = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_faq_id.ForeColor = Color.FromArgb(129, 144, 166);
        stv_follow_faq_id.Location = new Point(16, 213);
        stv_follow_faq_id.Name = ResourceStringLoader.LookupString(40109);
        stv_follow_faq_id.Size = new Size(294, 17);
        stv_follow_faq_id.TabIndex = 14;
        stv_follow_faq_id.Text = ResourceStringLoader.LookupString(40788);
        stv_follow_faq_id.TextAlign = ContentAlignment.MiddleLeft;
        stv_follow_lang.ArrowDisabledImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40723));
        stv_follow_lang.ArrowImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40753));
        stv_follow_lang.ArrowLeft = 58;
        stv_follow_lang.ArrowSliceWidth = 9;
        stv_follow_lang.ArrowTop = 12;
        stv_follow_lang.ArrowUpdateInterval = 10;
        stv_follow_lang.BackColor = Color.Transparent;
        stv_follow_lang.Cursor = Cursors.Hand;
        stv_follow_lang.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_lang.ItemBackColor = Color.FromArgb(32, 35, 44);
        stv_follow_lang.ItemFont = new Font(ResourceStringLoader.LookupString(40011), 9f, FontStyle.Bold, GraphicsUnit.Point, 129);
        stv_follow_lang.ItemForeColor = Color.FromArgb(134, 152, 172);
        stv_follow_lang.ItemHeight = 30;
        stv_follow_lang.ItemSelectedForeColor = Color.FromArgb(77, 163, 207);
        stv_follow_lang.ItemShownInterval = 10;
        stv_follow_lang.LineColor = Color.FromArgb(57, 65, 79);
        stv_follow_lang.LineHeight = 1;
        stv_follow_lang.Location = new Point(172, 10);
        stv_follow_lang.Name = ResourceStringLoader.LookupString(40890);
        stv_follow_lang.Size = new Size(69, 30);
        stv_follow_lang.TabIndex = 13;
        label1.Font = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 129);
        label1.ForeColor = Color.White;
        label1.Location = new Point(10, 12);
        label1.Name = ResourceStringLoader.LookupString(39994);
        label1.Size = new Size(184, 30);
        label1.TabIndex = 12;
        label1.Text = ResourceStringLoader.LookupString(40022);
        label1.TextAlign = ContentAlignment.MiddleLeft;
        stv_follow_create.BackColor = Color.Transparent;
        stv_follow_create.BaseImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40046));
        stv_follow_create.Cursor = Cursors.Hand;
        stv_follow_create.DisabledImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(39938));
        stv_follow_create.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_create.HoverImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40057));
        stv_follow_create.ImageLeft = 0;
        stv_follow_create.ImageTop = 0;
        stv_follow_create.Location = new Point(10, 266);
        stv_follow_create.Name = ResourceStringLoader.LookupString(40089);
        stv_follow_create.Size = new Size(300, 50);
        stv_follow_create.TabIndex = 11;
        stv_follow_token.BackColor = Color.FromArgb(32, 35, 44);
        stv_follow_token.BaseColor = Color.FromArgb(32, 35, 44);
        stv_follow_token.Cursor = Cursors.IBeam;
        stv_follow_token.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_token.HintText = ResourceStringLoader.LookupString(40067);
        stv_follow_token.HoverColor = Color.FromArgb(25, 27, 39);
        stv_follow_token.HoverImage = null;
        stv_follow_token.Location = new Point(10, 154);
        stv_follow_token.Message = "";
        stv_follow_token.MessageColor = Color.White;
        stv_follow_token.MessageFont = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_token.Name = ResourceStringLoader.LookupString(40112);
        stv_follow_token.Padding = new Padding(1);
        stv_follow_token.PaddingBottom = 15;
        stv_follow_token.PaddingLeft = 15;
        stv_follow_token.PaddingRight = 15;
        stv_follow_token.PaddingTop = 15;
        stv_follow_token.Size = new Size(300, 50);
        stv_follow_token.TabIndex = 10;
        stv_follow_token.UsePasswordChar = false;
        stv_follow_id.BackColor = Color.FromArgb(32, 35, 44);
        stv_follow_id.BaseColor = Color.FromArgb(32, 35, 44);
        stv_follow_id.Cursor = Cursors.IBeam;
        stv_follow_id.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_id.HintText = ResourceStringLoader.LookupString(40845);
        stv_follow_id.HoverColor = Color.FromArgb(25, 27, 39);
        stv_follow_id.HoverImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40743));
        stv_follow_id.Location = new Point(10, 100);
        stv_follow_id.Message = "";
        stv_follow_id.MessageColor = Color.White;
        stv_follow_id.MessageFont = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_id.Name = ResourceStringLoader.LookupString(40927);
        stv_follow_id.Padding = new Padding(1);
        stv_follow_id.PaddingBottom = 15;
        stv_follow_id.PaddingLeft = 15;
        stv_follow_id.PaddingRight = 15;
        stv_follow_id.PaddingTop = 15;
        stv_follow_id.Size = new Size(300, 50);
        stv_follow_id.TabIndex = 9;
        stv_follow_id.UsePasswordChar = true;
        stv_follow_name.BackColor = Color.FromArgb(32, 35, 44);
        stv_follow_name.BaseColor = Color.FromArgb(32, 35, 44);
        stv_follow_name.Cursor = Cursors.IBeam;
        stv_follow_name.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_name.HintText = ResourceStringLoader.LookupString(40175);
        stv_follow_name.HoverColor = Color.FromArgb(25, 27, 39);
        stv_follow_name.HoverImage = null;
        stv_follow_name.Location = new Point(10, 46);
        stv_follow_name.Message = "";
        stv_follow_name.MessageColor = Color.White;
        stv_follow_name.MessageFont = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        stv_follow_name.Name = ResourceStringLoader.LookupString(40097);
        stv_follow_name.Padding = new Padding(1);
        stv_follow_name.PaddingBottom = 15;
        stv_follow_name.PaddingLeft = 15;
        stv_follow_name.PaddingRight = 15;
        stv_follow_name.PaddingTop = 15;
        stv_follow_name.Size = new Size(300, 50);
        stv_follow_name.TabIndex = 8;
        stv_follow_name.UsePasswordChar = false;
        ClientSize = new Size(809, 503);
        Name = ResourceStringLoader.LookupString(40869);
        OverlayPanel.ResumeLayout(false);
        stv_follow_panel.ResumeLayout(false);
        ResumeLayout(false);
    }

    internal string GetFirstValue()
    {
        return haizi;
    }

    internal string GetSecondValue()
    {
        return t_uid;
    }

    /// <summary>
    /// Runs when the signup request finishes. Success, Failure and Locked leave without calling
    /// SetLocked(true), so the inputs stay locked while the form closes or the process exits. Every
    /// other result re-enables input so the user can correct the entry.
    /// </summary>
    private void blur_back(SignupRequest.SubmitResult a, SignupRequest m)
    {
        stv_follow_progress.StopProgress();
        switch (a)
        {
            case SignupRequest.SubmitResult.Success:
                // These values are set only on Success. Until then GetFirstValue and
                // GetSecondValue return null.
                haizi = m.GetUserName();
                t_uid = m.GetPassword();
                ProcessRegistry.GetInstance().ShowInfoOnForm(ResourceStringLoader.LookupString(40534), this);
                DialogResult = DialogResult.OK;
                Close();
                return;
            case SignupRequest.SubmitResult.Failure:
                ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(40574), this);
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            case SignupRequest.SubmitResult.Locked:
                ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(40574), this);
                // A blocked result ends the whole process with exit code 0 once the error has been
                // shown.
                Application.ExitThread();
                Environment.Exit(0);
                return;
            case SignupRequest.SubmitResult.Invalid:
                status_update(ResourceStringLoader.LookupString(40457));
                break;
            case SignupRequest.SubmitResult.NotFound:
                status_update(ResourceStringLoader.LookupString(40697));
                break;
            case SignupRequest.SubmitResult.Expired:
                status_update(ResourceStringLoader.LookupString(40581));
                break;
            case SignupRequest.SubmitResult.Duplicate:
                status_update(ResourceStringLoader.LookupString(40612));
                break;
            case SignupRequest.SubmitResult.Unknown:
                status_update(ResourceStringLoader.LookupString(33143));
                break;
        }
        // A result not listed in the switch also reaches this line, with no status text.
        SetLocked(true);
    }

    protected override void OnLockChanged(bool nightmode)
    {
        base.OnLockChanged(nightmode);
        stv_follow_create.toggle_ui(nightmode);
        stv_follow_name.toggle_ui(nightmode);
        stv_follow_id.toggle_ui(nightmode);
        stv_follow_token.toggle_ui(nightmode);
    }

    private void on_evt_MouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
            return;
        follow_create();
    }

    /// <summary>
    /// Index 0 of the combo box is not a server, so the server list is shifted by one. For example,
    /// selected index 2 sends stv_follow_langs[1].
    /// </summary>
    private void follow_create()
    {
        int i = stv_follow_lang.GetSelectedIndex();
        if (i == 0)
        {
            ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(33077), this);
            return;
        }
        // If SendAsync returns false, nothing is locked and no progress is started.
        if (!SignupRequest.Create().WithUserName(stv_follow_name.Message).WithPassword(stv_follow_id.Message).WithPhoneNumber(stv_follow_token.Message).WithServer(stv_follow_langs[i - 1]).WithDispatcher(this).WithCallback(new Action<SignupRequest.SubmitResult, SignupRequest>(blur_back)).SendAsync())
            return;
        // The key handlers act only while IsLocked() is true, so they ignore input during the
        // request.
        SetLocked(false);
        status_update(ResourceStringLoader.LookupString(33235));
        stv_follow_progress.StartProgress();
    }

    /// <summary>
    /// May be reached off the UI thread, so Invoke reruns it on the form's thread before the label
    /// is touched.
    /// </summary>
    private void status_update(string message)
    {
        if (InvokeRequired)
        {
            Invoke(new Action<string>(status_update), message);
            return;
        }
        stv_follow_info.Text = message;
    }

    private void stv_follow_name_KeyDown(object sender, KeyEventArgs e)
    {
        if (!IsLocked())
            return;
        if (TextBoxKeyHelpers.IsPlainEnter(e) || TextBoxKeyHelpers.IsPlainTab(e))
            stv_follow_id.FocusInput();
    }

    private void stv_follow_name_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        if (!IsLocked())
            return;
        if (TextBoxKeyHelpers.IsPlainTabPreview(e))
            stv_follow_id.FocusInput();
    }

    private void stv_follow_id_KeyDown(object sender, KeyEventArgs e)
    {
        if (!IsLocked())
            return;
        if (TextBoxKeyHelpers.IsPlainEnter(e))
            stv_follow_token.FocusInput();
    }

    private void stv_follow_id_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        if (!IsLocked())
            return;
        if (TextBoxKeyHelpers.IsPlainTabPreview(e))
            stv_follow_token.FocusInput();
    }

    private void stv_follow_token_KeyDown(object sender, KeyEventArgs e)
    {
        if (!IsLocked())
            return;
        // Enter in the last field submits, just as a left click on the create button does.
        if (TextBoxKeyHelpers.IsPlainEnter(e))
            follow_create();
    }
}
