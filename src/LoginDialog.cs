/*
 * A signup dialog shown over an owner form that collects a user name, password and phone number,
 * lets the user pick a server, and submits them as a SignupRequest. The constructor wires the
 * mouse and key handlers and fills the server combo box with a placeholder entry followed by every
 * loaded server. SubmitSignup closes input and starts the progress animation, and OnSignupResult
 * handles the finished request by closing the dialog or by showing a status message and reopening
 * input. Enter and Tab move focus from user name to password to phone number, and Enter in the
 * phone number box submits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRex.UI.Controls;
using ZalvaRex.UI.Controls.ComboBox;

internal class LoginDialog : OverlayForm
{
    private ObrotorButton createButton;
    private ObrotorEffectedTextBox phoneNumberBox;
    private ObrotorEffectedTextBox passwordBox;
    private ObrotorEffectedTextBox userNameBox;
    private Label label1;
    private ObrotorComboBox serverComboBox;
    private Label phoneNumberHelpLabel;
    private Label passwordHelpLabel;
    private Label statusLabel;
    private ObrotorWaitProgress waitProgress;
    private Panel contentPanel;
    /// <summary>
    /// Loaded once in the constructor, in the same order as the combo box items that follow the
    /// placeholder.
    /// </summary>
    private List<Section> servers;
    /// <summary>
    /// Set only when the request returns Success; until then this and password stay null.
    /// </summary>
    private string userName;
    private string password;

    internal LoginDialog(BusyForm owner) : base(owner)
    {
        InitializeComponent();
        // The owner may be null, and the dialog is registered with the overlay only when the owner
        // already has one.
        if (owner != null && owner.HasOverlay())
        {
            owner.EnsureOverlay().TrackForm(this);
        }
        createButton.MouseDown += new MouseEventHandler(createButton_MouseDown);
        userNameBox.TextKeyDown += new KeyEventHandler(userNameBox_KeyDown);
        userNameBox.TextPreviewKeyDown += new PreviewKeyDownEventHandler(userNameBox_PreviewKeyDown);
        passwordBox.TextKeyDown += new KeyEventHandler(passwordBox_KeyDown);
        passwordBox.TextPreviewKeyDown += new PreviewKeyDownEventHandler(passwordBox_PreviewKeyDown);
        phoneNumberBox.TextKeyDown += new KeyEventHandler(phoneNumberBox_KeyDown);
        servers = Section.Load();
        // This placeholder takes index 0, which SubmitSignup refuses as a selection.
        serverComboBox.AddItem("Server");
        foreach (Section section in servers)
        {
            serverComboBox.AddItem(section.Name);
        }
    }

    /// <summary>
    /// Layout is suspended on the overlay panel, the content panel and the form before the child
    /// controls are configured, and resumed at the end.
    /// </summary>
    private void InitializeComponent()
    {
        var componentResourceManager = new ComponentResourceManager(typeof (LoginDialog));
        contentPanel = new Panel();
        waitProgress = new ObrotorWaitProgress();
        statusLabel = new Label();
        phoneNumberHelpLabel = new Label();
        passwordHelpLabel = new Label();
        serverComboBox = new ObrotorComboBox();
        label1 = new Label();
        createButton = new ObrotorButton();
        phoneNumberBox = new ObrotorEffectedTextBox();
        passwordBox = new ObrotorEffectedTextBox();
        userNameBox = new ObrotorEffectedTextBox();
        OverlayPanel.SuspendLayout();
        contentPanel.SuspendLayout();
        SuspendLayout();
        OverlayPanel.Controls.Add(contentPanel);
        OverlayPanel.Size = new Size(809, 503);
        contentPanel.BackColor = Color.FromArgb(39, 43, 52);
        contentPanel.Controls.Add(waitProgress);
        contentPanel.Controls.Add(statusLabel);
        contentPanel.Controls.Add(phoneNumberHelpLabel);
        contentPanel.Controls.Add(passwordHelpLabel);
        contentPanel.Controls.Add(serverComboBox);
        contentPanel.Controls.Add(label1);
        contentPanel.Controls.Add(createButton);
        contentPanel.Controls.Add(phoneNumberBox);
        contentPanel.Controls.Add(passwordBox);
        contentPanel.Controls.Add(userNameBox);
        contentPanel.Location = new Point(254, 56);
        contentPanel.Name = ResourceStringLoader.LookupString(40122);
        contentPanel.Size = new Size(321, 408);
        contentPanel.TabIndex = 8;
        waitProgress.BackColor = Color.Transparent;
        waitProgress.Dock = DockStyle.Bottom;
        waitProgress.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        waitProgress.Location = new Point(0, 321);
        waitProgress.Name = ResourceStringLoader.LookupString(40143);
        waitProgress.ProcessImageLeft = 138;
        waitProgress.ProcessImageTop = 0;
        waitProgress.ProgressImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40184));
        waitProgress.ProgressSliceWidth = 43;
        waitProgress.ProgressUpdateInterval = 10;
        waitProgress.Size = new Size(321, 43);
        waitProgress.TabIndex = 18;
        statusLabel.BackColor = Color.Transparent;
        statusLabel.Dock = DockStyle.Bottom;
        statusLabel.Font = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        statusLabel.ForeColor = Color.FromArgb(215, 176, 165);
        statusLabel.Location = new Point(0, 364);
        statusLabel.Name = ResourceStringLoader.LookupString(39973);
        statusLabel.Size = new Size(321, 44);
        statusLabel.TabIndex = 17;
        statusLabel.Text = ResourceStringLoader.LookupString(40145);
        statusLabel.TextAlign = ContentAlignment.MiddleCenter;
        phoneNumberHelpLabel.Font = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        phoneNumberHelpLabel.ForeColor = Color.FromArgb(129, 144, 166);
        phoneNumberHelpLabel.Location = new Point(16, 238);
        phoneNumberHelpLabel.Name = ResourceStringLoader.LookupString(40908);
        phoneNumberHelpLabel.Size = new Size(294, 17);
        phoneNumberHelpLabel.TabIndex = 15;
        phoneNumberHelpLabel.Text = ResourceStringLoader.LookupString(40947);
        phoneNumberHelpLabel.TextAlign = ContentAlignment.MiddleLeft;
        passwordHelpLabel.Font = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        passwordHelpLabel.ForeColor = Color.FromArgb(129, 144, 166);
        passwordHelpLabel.Location = new Point(16, 213);
        passwordHelpLabel.Name = ResourceStringLoader.LookupString(40109);
        passwordHelpLabel.Size = new Size(294, 17);
        passwordHelpLabel.TabIndex = 14;
        passwordHelpLabel.Text = ResourceStringLoader.LookupString(40788);
        passwordHelpLabel.TextAlign = ContentAlignment.MiddleLeft;
        serverComboBox.ArrowDisabledImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40723));
        serverComboBox.ArrowImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40753));
        serverComboBox.ArrowLeft = 58;
        serverComboBox.ArrowSliceWidth = 9;
        serverComboBox.ArrowTop = 12;
        serverComboBox.ArrowUpdateInterval = 10;
        serverComboBox.BackColor = Color.Transparent;
        serverComboBox.Cursor = Cursors.Hand;
        serverComboBox.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        serverComboBox.ItemBackColor = Color.FromArgb(32, 35, 44);
        serverComboBox.ItemFont = new Font(ResourceStringLoader.LookupString(40011), 9f, FontStyle.Bold, GraphicsUnit.Point, 129);
        serverComboBox.ItemForeColor = Color.FromArgb(134, 152, 172);
        serverComboBox.ItemHeight = 30;
        serverComboBox.ItemSelectedForeColor = Color.FromArgb(77, 163, 207);
        serverComboBox.ItemShownInterval = 10;
        serverComboBox.LineColor = Color.FromArgb(57, 65, 79);
        serverComboBox.LineHeight = 1;
        serverComboBox.Location = new Point(172, 10);
        serverComboBox.Name = ResourceStringLoader.LookupString(40890);
        serverComboBox.Size = new Size(69, 30);
        serverComboBox.TabIndex = 13;
        label1.Font = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 129);
        label1.ForeColor = Color.White;
        label1.Location = new Point(10, 12);
        label1.Name = ResourceStringLoader.LookupString(39994);
        label1.Size = new Size(184, 30);
        label1.TabIndex = 12;
        label1.Text = ResourceStringLoader.LookupString(40022);
        label1.TextAlign = ContentAlignment.MiddleLeft;
        createButton.BackColor = Color.Transparent;
        createButton.BaseImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40046));
        createButton.Cursor = Cursors.Hand;
        createButton.DisabledImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(39938));
        createButton.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        createButton.HoverImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40057));
        createButton.ImageLeft = 0;
        createButton.ImageTop = 0;
        createButton.Location = new Point(10, 266);
        createButton.Name = ResourceStringLoader.LookupString(40089);
        createButton.Size = new Size(300, 50);
        createButton.TabIndex = 11;
        phoneNumberBox.BackColor = Color.FromArgb(32, 35, 44);
        phoneNumberBox.BaseColor = Color.FromArgb(32, 35, 44);
        phoneNumberBox.Cursor = Cursors.IBeam;
        phoneNumberBox.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        phoneNumberBox.HintText = ResourceStringLoader.LookupString(40067);
        phoneNumberBox.HoverColor = Color.FromArgb(25, 27, 39);
        phoneNumberBox.HoverImage = null;
        phoneNumberBox.Location = new Point(10, 154);
        phoneNumberBox.Message = "";
        phoneNumberBox.MessageColor = Color.White;
        phoneNumberBox.MessageFont = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        phoneNumberBox.Name = ResourceStringLoader.LookupString(40112);
        phoneNumberBox.Padding = new Padding(1);
        phoneNumberBox.PaddingBottom = 15;
        phoneNumberBox.PaddingLeft = 15;
        phoneNumberBox.PaddingRight = 15;
        phoneNumberBox.PaddingTop = 15;
        phoneNumberBox.Size = new Size(300, 50);
        phoneNumberBox.TabIndex = 10;
        phoneNumberBox.UsePasswordChar = false;
        passwordBox.BackColor = Color.FromArgb(32, 35, 44);
        passwordBox.BaseColor = Color.FromArgb(32, 35, 44);
        passwordBox.Cursor = Cursors.IBeam;
        passwordBox.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        passwordBox.HintText = ResourceStringLoader.LookupString(40845);
        passwordBox.HoverColor = Color.FromArgb(25, 27, 39);
        passwordBox.HoverImage = (Bitmap) componentResourceManager.GetObject(ResourceStringLoader.LookupString(40743));
        passwordBox.Location = new Point(10, 100);
        passwordBox.Message = "";
        passwordBox.MessageColor = Color.White;
        passwordBox.MessageFont = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        passwordBox.Name = ResourceStringLoader.LookupString(40927);
        passwordBox.Padding = new Padding(1);
        passwordBox.PaddingBottom = 15;
        passwordBox.PaddingLeft = 15;
        passwordBox.PaddingRight = 15;
        passwordBox.PaddingTop = 15;
        passwordBox.Size = new Size(300, 50);
        passwordBox.TabIndex = 9;
        passwordBox.UsePasswordChar = true;
        userNameBox.BackColor = Color.FromArgb(32, 35, 44);
        userNameBox.BaseColor = Color.FromArgb(32, 35, 44);
        userNameBox.Cursor = Cursors.IBeam;
        userNameBox.Font = new Font(ResourceStringLoader.LookupString(40011), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
        userNameBox.HintText = ResourceStringLoader.LookupString(40175);
        userNameBox.HoverColor = Color.FromArgb(25, 27, 39);
        userNameBox.HoverImage = null;
        userNameBox.Location = new Point(10, 46);
        userNameBox.Message = "";
        userNameBox.MessageColor = Color.White;
        userNameBox.MessageFont = new Font(ResourceStringLoader.LookupString(40011), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 129);
        userNameBox.Name = ResourceStringLoader.LookupString(40097);
        userNameBox.Padding = new Padding(1);
        userNameBox.PaddingBottom = 15;
        userNameBox.PaddingLeft = 15;
        userNameBox.PaddingRight = 15;
        userNameBox.PaddingTop = 15;
        userNameBox.Size = new Size(300, 50);
        userNameBox.TabIndex = 8;
        userNameBox.UsePasswordChar = false;
        ClientSize = new Size(809, 503);
        Name = ResourceStringLoader.LookupString(40869);
        OverlayPanel.ResumeLayout(false);
        contentPanel.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>
    /// Returns null unless a signup has succeeded.
    /// </summary>
    internal string GetFirstValue()
    {
        return userName;
    }

    internal string GetSecondValue()
    {
        return password;
    }

    /// <summary>
    /// Runs when the signup request finishes. Success, Failure and Locked leave without calling
    /// SetInputOpen(true), so the inputs stay closed while the form closes or the process exits.
    /// Every other result re-enables input so the user can correct the entry.
    /// </summary>
    private void OnSignupResult(SignupRequest.SubmitResult result, SignupRequest request)
    {
        // The animation is stopped before branching, so it ends whatever the result is.
        waitProgress.StopProgress();
        switch (result)
        {
            case SignupRequest.SubmitResult.Success:
                userName = request.GetUserName();
                password = request.GetPassword();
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
                // The process ends here, so neither the dialog result nor the input state is
                // restored.
                Application.ExitThread();
                Environment.Exit(0);
                return;
            case SignupRequest.SubmitResult.Invalid:
                SetStatus(ResourceStringLoader.LookupString(40457));
                break;
            case SignupRequest.SubmitResult.NotFound:
                SetStatus(ResourceStringLoader.LookupString(40697));
                break;
            case SignupRequest.SubmitResult.Expired:
                SetStatus(ResourceStringLoader.LookupString(40581));
                break;
            case SignupRequest.SubmitResult.Duplicate:
                SetStatus(ResourceStringLoader.LookupString(40612));
                break;
            case SignupRequest.SubmitResult.Unknown:
                SetStatus(ResourceStringLoader.LookupString(33143));
                break;
        }
        SetInputOpen(true);
    }

    /// <summary>
    /// The base handler runs first, then all four input controls are switched to match the new
    /// state.
    /// </summary>
    protected override void OnInputOpenChanged(bool open)
    {
        base.OnInputOpenChanged(open);
        createButton.toggle_ui(open);
        userNameBox.toggle_ui(open);
        passwordBox.toggle_ui(open);
        phoneNumberBox.toggle_ui(open);
    }

    private void createButton_MouseDown(object sender, MouseEventArgs e)
    {
        // Only the left button submits; other buttons are ignored.
        if (e.Button != MouseButtons.Left)
            return;
        SubmitSignup();
    }

    /// <summary>
    /// Index 0 of the combo box is not a server, so the server list is shifted by one. For example,
    /// selected index 2 sends servers[1].
    /// </summary>
    private void SubmitSignup()
    {
        int i = serverComboBox.GetSelectedIndex();
        // The placeholder is selected, so an error is shown and no request is built.
        if (i == 0)
        {
            ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(33077), this);
            return;
        }
        // If SendAsync returns false, no input is closed and no progress is started.
        if (!SignupRequest.Create().WithUserName(userNameBox.Message).WithPassword(passwordBox.Message).WithPhoneNumber(phoneNumberBox.Message).WithServer(servers[i - 1]).WithDispatcher(this).WithCallback(new Action<SignupRequest.SubmitResult, SignupRequest>(OnSignupResult)).SendAsync())
            return;
        // The key handlers act only while IsInputOpen() is true, so they ignore input during the
        // request.
        SetInputOpen(false);
        SetStatus(ResourceStringLoader.LookupString(33235));
        waitProgress.StartProgress();
    }

    private void SetStatus(string message)
    {
        // When called from a non-UI thread, the call is re-issued on the form's thread through
        // Invoke and the current call returns.
        if (InvokeRequired)
        {
            Invoke(new Action<string>(SetStatus), message);
            return;
        }
        statusLabel.Text = message;
    }

    private void userNameBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (!IsInputOpen())
            return;
        // Either Enter or Tab moves focus to the password box. Tab is also caught in the
        // PreviewKeyDown handler.
        if (TextBoxKeyHelpers.IsPlainEnter(e) || TextBoxKeyHelpers.IsPlainTab(e))
            passwordBox.FocusInput();
    }

    private void userNameBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        if (!IsInputOpen())
            return;
        if (TextBoxKeyHelpers.IsPlainTabPreview(e))
            passwordBox.FocusInput();
    }

    private void passwordBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (!IsInputOpen())
            return;
        // In the password box, Enter is handled here and Tab is handled in the PreviewKeyDown
        // handler, and both move focus to the phone number box.
        if (TextBoxKeyHelpers.IsPlainEnter(e))
            phoneNumberBox.FocusInput();
    }

    private void passwordBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        if (!IsInputOpen())
            return;
        if (TextBoxKeyHelpers.IsPlainTabPreview(e))
            phoneNumberBox.FocusInput();
    }

    private void phoneNumberBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (!IsInputOpen())
            return;
        // Pressing Enter here submits the same way as clicking the button, so the placeholder
        // check and the input closing in SubmitSignup apply.
        if (TextBoxKeyHelpers.IsPlainEnter(e))
            SubmitSignup();
    }
}
