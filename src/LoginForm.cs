/*
 * Collects a user name, password and server, then starts a LoginRequest whose result comes back
 * through OnLoginResult. On success it hands a Document carrying the server name and session token
 * to a BrowserForm and hides itself. Input controls are disabled while a request runs and
 * re-enabled when the result arrives. The sign-up and saved-accounts dialogs only fill the text
 * boxes, and the saved store is written once the saved-accounts dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZalvaRex.UI.Controls;
using ZalvaRex.UI.Controls.ComboBox;

/// <summary>
/// The launcher's first window: user name, password and server, log-in, sign-up and the saved
/// accounts.
/// </summary>
internal class LoginForm : BusyForm
{
    private ObrotorTitleBar titleBar;
    private ObrotorEffectedTextBox userNameBox;
    private ObrotorEffectedTextBox passwordBox;
    private ObrotorComboBox serverComboBox;
    private ObrotorTextButton loginButton;
    private ObrotorTextButton signUpButton;
    private ObrotorTextButton savedAccountsButton;
    /// <summary>
    /// Index-aligned with the combo box items, which are added in the same order below.
    /// </summary>
    private List<Section> servers;
    private WaitDialog2 waitDialog;

    internal LoginForm()
    {
        InitializeComponent();
        servers = Section.Load();
        foreach (Section server in servers)
        {
            serverComboBox.AddItem(server.Name);
        }
        titleBar.on_close_click += new MouseEventHandler(OnCloseClick);
        titleBar.on_min_click += new MouseEventHandler(OnMinimizeClick);
        loginButton.MouseClick += new MouseEventHandler(OnLoginClick);
        signUpButton.MouseClick += new MouseEventHandler(OnSignUpClick);
        savedAccountsButton.MouseClick += new MouseEventHandler(OnSavedAccountsClick);
        passwordBox.TextKeyDown += new KeyEventHandler(OnPasswordKeyDown);
    }

    private void InitializeComponent()
    {
        titleBar = new ObrotorTitleBar();
        userNameBox = new ObrotorEffectedTextBox();
        passwordBox = new ObrotorEffectedTextBox();
        serverComboBox = new ObrotorComboBox();
        loginButton = new ObrotorTextButton();
        signUpButton = new ObrotorTextButton();
        savedAccountsButton = new ObrotorTextButton();
        SuspendLayout();
        titleBar.BackColor = Color.Transparent;
        titleBar.Dock = DockStyle.Top;
        titleBar.Location = new Point(0, 0);
        titleBar.CloseLeft = 777;
        titleBar.CloseTop = 16;
        titleBar.MinLeft = 755;
        titleBar.MinTop = 16;
        titleBar.Name = "titleBar";
        titleBar.Size = new Size(809, 49);
        titleBar.TabIndex = 0;
        userNameBox.HintText = "User name";
        userNameBox.Location = new Point(254, 150);
        userNameBox.Name = "userNameBox";
        userNameBox.Size = new Size(300, 50);
        userNameBox.TabIndex = 1;
        passwordBox.HintText = "Password";
        passwordBox.Location = new Point(254, 204);
        passwordBox.Name = "passwordBox";
        passwordBox.Size = new Size(300, 50);
        passwordBox.TabIndex = 2;
        passwordBox.UsePasswordChar = true;
        serverComboBox.ItemFont = new Font(Font.FontFamily, 9f, FontStyle.Bold);
        serverComboBox.Location = new Point(254, 258);
        serverComboBox.Name = "serverComboBox";
        serverComboBox.Size = new Size(300, 30);
        serverComboBox.TabIndex = 3;
        loginButton.Location = new Point(254, 300);
        loginButton.Message = "Log in";
        loginButton.MessageFont = new Font(Font.FontFamily, 12f, FontStyle.Bold);
        loginButton.MessageHoverFont = new Font(Font.FontFamily, 12f, FontStyle.Bold | FontStyle.Underline);
        loginButton.Name = "loginButton";
        loginButton.Size = new Size(300, 30);
        loginButton.TabIndex = 4;
        signUpButton.Location = new Point(254, 345);
        signUpButton.Message = "Sign up";
        signUpButton.Name = "signUpButton";
        signUpButton.Size = new Size(140, 20);
        signUpButton.TabIndex = 5;
        savedAccountsButton.Location = new Point(414, 345);
        savedAccountsButton.Message = "Saved accounts";
        savedAccountsButton.Name = "savedAccountsButton";
        savedAccountsButton.Size = new Size(140, 20);
        savedAccountsButton.TabIndex = 6;
        BackColor = Color.FromArgb(39, 43, 52);
        ClientSize = new Size(809, 503);
        Controls.Add(savedAccountsButton);
        Controls.Add(signUpButton);
        Controls.Add(loginButton);
        Controls.Add(serverComboBox);
        Controls.Add(passwordBox);
        Controls.Add(userNameBox);
        Controls.Add(titleBar);
        Name = "LoginForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Launcher";
        ResumeLayout(false);
    }

    /// <summary>
    /// Every input control follows the form's open state, so nothing can be edited or clicked while
    /// a request runs.
    /// </summary>
    protected override void OnInputOpenChanged(bool open)
    {
        base.OnInputOpenChanged(open);
        userNameBox.toggle_ui(open);
        passwordBox.toggle_ui(open);
        serverComboBox.toggle_ui(open);
        loginButton.toggle_ui(open);
        signUpButton.toggle_ui(open);
        savedAccountsButton.toggle_ui(open);
    }

    private void StartLogin()
    {
        // Guards against a second start from Enter and a click while a request is already running.
        if (!IsInputOpen())
        {
            return;
        }
        if (!LoginRequest.Create().WithUserName(userNameBox.Message).WithPassword(passwordBox.Message).WithServer(servers[serverComboBox.GetSelectedIndex()]).WithSyncTarget(this).WithResultCallback(new Action<LoginRequest.LoginResult, LoginRequest>(OnLoginResult)).Start())
        {
            // If Start refuses, input stays open and no wait dialog appears.
            return;
        }
        SetInputOpen(false);
        waitDialog = new WaitDialog2();
        waitDialog.StartPosition = FormStartPosition.Manual;
        // Centres the dialog on this form with integer halves: Left 100, Width 809 and a 300-wide
        // dialog give 100 + 254 = 354.
        waitDialog.Location = new Point(Left + (Width - waitDialog.Width) / 2, Top + (Height - waitDialog.Height) / 2);
        waitDialog.Show(this);
    }

    private void OnLoginResult(LoginRequest.LoginResult result, LoginRequest request)
    {
        // Both outcomes close the wait dialog and reopen input before anything else.
        waitDialog.Close();
        SetInputOpen(true);
        if (result != LoginRequest.LoginResult.Succeeded)
        {
            ProcessRegistry.GetInstance().ShowErrorOnForm("Log-in failed: " + result, this);
            return;
        }
        // Loaded fresh on each success; BrowserForm saves it after every update run.
        Document document = Document.Load();
        document.Server = request.GetServer().Name;
        document.SessionToken = request.GetSessionToken();
        BrowserForm browserForm = new BrowserForm(document);
        browserForm.FormClosed += new FormClosedEventHandler(OnBrowserFormClosed);
        browserForm.Show();
        // Hidden rather than closed; OnBrowserFormClosed closes this form when the browser window
        // goes away.
        Hide();
    }

    private void OnBrowserFormClosed(object sender, FormClosedEventArgs e)
    {
        Close();
    }

    private void OnLoginClick(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return;
        }
        StartLogin();
    }

    private void OnPasswordKeyDown(object sender, KeyEventArgs e)
    {
        if (TextBoxKeyHelpers.IsPlainEnter(e))
        {
            StartLogin();
        }
    }

    private void OnSignUpClick(object sender, MouseEventArgs e)
    {
        // Like the saved-accounts button, this is ignored while a request is running.
        if (e.Button != MouseButtons.Left || !IsInputOpen())
        {
            return;
        }
        using (LoginDialog dialog = new LoginDialog(this))
        {
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Only an OK result overwrites both boxes.
                userNameBox.Message = dialog.GetFirstValue();
                passwordBox.Message = dialog.GetSecondValue();
            }
        }
    }

    private void OnSavedAccountsClick(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left || !IsInputOpen())
        {
            return;
        }
        using (MessageSelectionDialog dialog = new MessageSelectionDialog(this))
        {
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                userNameBox.Message = dialog.SelectedMessage();
            }
        }
        // The dialog's inner buttons remove saved names; this keeps the removals.
        DataStore.GetInstance().Save();
    }

    private void OnCloseClick(object sender, MouseEventArgs e)
    {
        Close();
    }

    private void OnMinimizeClick(object sender, MouseEventArgs e)
    {
        WindowState = FormWindowState.Minimized;
    }
}
