/*
 * Overlay dialog that shows up to five saved user names as buttons. Clicking a filled button
 * returns its name with an OK result. Clicking a button's inner button deletes that name from the
 * shared ListStore in memory and redraws the list.
 */
using ZalvaRex.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

class MessageSelectionDialog : OverlayForm
{
    ObrotorDualButton messageButton1;

    ObrotorDualButton messageButton2;

    ObrotorDualButton messageButton3;

    ObrotorDualButton messageButton4;

    ObrotorDualButton messageButton5;

    /// <summary>
    /// Button i shows the name at index i of ListStore, so the order here is the display order.
    /// </summary>
    List<ObrotorDualButton> messageButtons;

    /// <summary>
    /// Stays empty unless a filled button is clicked.
    /// </summary>
    string selectedMessage;

    internal MessageSelectionDialog(BusyForm busyForm) : base(busyForm)
    {
        this.InitializeComponent();
        this.messageButtons = new List<ObrotorDualButton>();
        this.messageButtons.Add(this.messageButton1);
        this.messageButtons.Add(this.messageButton2);
        this.messageButtons.Add(this.messageButton3);
        this.messageButtons.Add(this.messageButton4);
        this.messageButtons.Add(this.messageButton5);
        this.selectedMessage = string.Empty;
        if (busyForm != null && busyForm.HasOverlay())
        {
            // This dialog is registered with the owner's overlay only when the owner already has
            // one.
            busyForm.EnsureOverlay().TrackForm(this);
        }
        foreach (ObrotorDualButton button in this.messageButtons)
        {
            button.MouseClick += new MouseEventHandler(this.OnMessageButtonClick);
            button.InnerButtonClicked += new Action<ObrotorDualButton, ObrotorButton, MouseEventArgs>(this.OnInnerButtonClicked);
        }
        this.RefreshButtons();
    }

    void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(MessageSelectionDialog));
        this.messageButton1 = new ObrotorDualButton();
        this.messageButton2 = new ObrotorDualButton();
        this.messageButton3 = new ObrotorDualButton();
        this.messageButton4 = new ObrotorDualButton();
        this.messageButton5 = new ObrotorDualButton();
        this.OverlayPanel.SuspendLayout();
        this.SuspendLayout();
        this.OverlayPanel.Controls.Add(this.messageButton1);
        this.OverlayPanel.Controls.Add(this.messageButton2);
        this.OverlayPanel.Controls.Add(this.messageButton3);
        this.OverlayPanel.Controls.Add(this.messageButton4);
        this.OverlayPanel.Controls.Add(this.messageButton5);
        this.OverlayPanel.Size = new System.Drawing.Size(808, 503);
        this.messageButton1.BackColor = System.Drawing.Color.Black;
        this.messageButton1.BaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38192));
        this.messageButton1.Cursor = System.Windows.Forms.Cursors.Hand;
        this.messageButton1.DisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38176));
        this.messageButton1.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton1.HoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38356));
        this.messageButton1.ImageLeft = 0;
        this.messageButton1.ImageTop = 0;
        this.messageButton1.InnerBaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38341));
        this.messageButton1.InnerDisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38394));
        this.messageButton1.InnerHeight = 21;
        this.messageButton1.InnerHoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37543));
        this.messageButton1.InnerImageLeft = 0;
        this.messageButton1.InnerImageTop = 0;
        this.messageButton1.InnerLeft = 264;
        this.messageButton1.InnerTop = 18;
        this.messageButton1.InnerWidth = 21;
        this.messageButton1.Location = new System.Drawing.Point(258, 112);
        this.messageButton1.Message = "";
        this.messageButton1.MessageColor = System.Drawing.Color.White;
        this.messageButton1.MessageFont = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton1.MessageLeft = 48;
        this.messageButton1.MessageTop = 28;
        this.messageButton1.Name = ResourceStringLoader.LookupString(38291);
        this.messageButton1.Size = new System.Drawing.Size(300, 57);
        this.messageButton1.TabIndex = 17;
        this.messageButton2.BackColor = System.Drawing.Color.Black;
        this.messageButton2.BaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38297));
        this.messageButton2.Cursor = System.Windows.Forms.Cursors.Hand;
        this.messageButton2.DisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37452));
        this.messageButton2.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton2.HoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37472));
        this.messageButton2.ImageLeft = 0;
        this.messageButton2.ImageTop = 0;
        this.messageButton2.InnerBaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37393));
        this.messageButton2.InnerDisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38241));
        this.messageButton2.InnerHeight = 21;
        this.messageButton2.InnerHoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38170));
        this.messageButton2.InnerImageLeft = 0;
        this.messageButton2.InnerImageTop = 0;
        this.messageButton2.InnerLeft = 264;
        this.messageButton2.InnerTop = 18;
        this.messageButton2.InnerWidth = 21;
        this.messageButton2.Location = new System.Drawing.Point(258, 175);
        this.messageButton2.Message = "";
        this.messageButton2.MessageColor = System.Drawing.Color.White;
        this.messageButton2.MessageFont = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton2.MessageLeft = 48;
        this.messageButton2.MessageTop = 28;
        this.messageButton2.Name = ResourceStringLoader.LookupString(37446);
        this.messageButton2.Size = new System.Drawing.Size(300, 57);
        this.messageButton2.TabIndex = 18;
        this.messageButton3.BackColor = System.Drawing.Color.Black;
        this.messageButton3.BaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37628));
        this.messageButton3.Cursor = System.Windows.Forms.Cursors.Hand;
        this.messageButton3.DisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37612));
        this.messageButton3.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton3.HoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37504));
        this.messageButton3.ImageLeft = 0;
        this.messageButton3.ImageTop = 0;
        this.messageButton3.InnerBaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37917));
        this.messageButton3.InnerDisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37938));
        this.messageButton3.InnerHeight = 21;
        this.messageButton3.InnerHoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37931));
        this.messageButton3.InnerImageLeft = 0;
        this.messageButton3.InnerImageTop = 0;
        this.messageButton3.InnerLeft = 264;
        this.messageButton3.InnerTop = 18;
        this.messageButton3.InnerWidth = 21;
        this.messageButton3.Location = new System.Drawing.Point(258, 238);
        this.messageButton3.Message = "";
        this.messageButton3.MessageColor = System.Drawing.Color.White;
        this.messageButton3.MessageFont = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton3.MessageLeft = 48;
        this.messageButton3.MessageTop = 28;
        this.messageButton3.Name = ResourceStringLoader.LookupString(37382);
        this.messageButton3.Size = new System.Drawing.Size(300, 57);
        this.messageButton3.TabIndex = 19;
        this.messageButton4.BackColor = System.Drawing.Color.Black;
        this.messageButton4.BaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38237));
        this.messageButton4.Cursor = System.Windows.Forms.Cursors.Hand;
        this.messageButton4.DisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38221));
        this.messageButton4.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton4.HoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38281));
        this.messageButton4.ImageLeft = 0;
        this.messageButton4.ImageTop = 0;
        this.messageButton4.InnerBaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38330));
        this.messageButton4.InnerDisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(38319));
        this.messageButton4.InnerHeight = 21;
        this.messageButton4.InnerHoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37574));
        this.messageButton4.InnerImageLeft = 0;
        this.messageButton4.InnerImageTop = 0;
        this.messageButton4.InnerLeft = 264;
        this.messageButton4.InnerTop = 18;
        this.messageButton4.InnerWidth = 21;
        this.messageButton4.Location = new System.Drawing.Point(258, 301);
        this.messageButton4.Message = "";
        this.messageButton4.MessageColor = System.Drawing.Color.White;
        this.messageButton4.MessageFont = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton4.MessageLeft = 48;
        this.messageButton4.MessageTop = 28;
        this.messageButton4.Name = ResourceStringLoader.LookupString(37553);
        this.messageButton4.Size = new System.Drawing.Size(300, 57);
        this.messageButton4.TabIndex = 20;
        this.messageButton5.BackColor = System.Drawing.Color.Black;
        this.messageButton5.BaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37559));
        this.messageButton5.Cursor = System.Windows.Forms.Cursors.Hand;
        this.messageButton5.DisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37388));
        this.messageButton5.Font = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton5.HoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37408));
        this.messageButton5.ImageLeft = 0;
        this.messageButton5.ImageTop = 0;
        this.messageButton5.InnerBaseImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37585));
        this.messageButton5.InnerDisabledImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37966));
        this.messageButton5.InnerHeight = 21;
        this.messageButton5.InnerHoverImage = (System.Drawing.Bitmap)componentResourceManager.GetObject(ResourceStringLoader.LookupString(37991));
        this.messageButton5.InnerImageLeft = 0;
        this.messageButton5.InnerImageTop = 0;
        this.messageButton5.InnerLeft = 264;
        this.messageButton5.InnerTop = 18;
        this.messageButton5.InnerWidth = 21;
        this.messageButton5.Location = new System.Drawing.Point(258, 364);
        this.messageButton5.Message = "";
        this.messageButton5.MessageColor = System.Drawing.Color.White;
        this.messageButton5.MessageFont = new System.Drawing.Font(ResourceStringLoader.LookupString(37464), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 129);
        this.messageButton5.MessageLeft = 48;
        this.messageButton5.MessageTop = 28;
        this.messageButton5.Name = ResourceStringLoader.LookupString(37960);
        this.messageButton5.Size = new System.Drawing.Size(300, 57);
        this.messageButton5.TabIndex = 21;
        this.ClientSize = new System.Drawing.Size(808, 503);
        this.Name = ResourceStringLoader.LookupString(38081);
        this.OverlayPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    internal string SelectedMessage()
    {
        return this.selectedMessage;
    }

    void OnInnerButtonClicked(ObrotorDualButton button, ObrotorButton innerButton, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return;
        }
        // Changes memory only; the caller saves the store after the dialog closes.
        DataStore.GetInstance().Data().RemovePrimary(button.Message);
        // Remaining names shift up: removing b from [a,b,c] shows a and c and hides the third
        // button.
        this.RefreshButtons();
    }

    void OnMessageButtonClick(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return;
        }
        ObrotorDualButton button = sender as ObrotorDualButton;
        if (button == null)
        {
            return;
        }
        string message = button.Message;
        // Hidden buttons carry an empty message, so this check only passes for a shown name.
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        this.selectedMessage = message;
        // Setting DialogResult before Close makes ShowDialog return OK to the caller.
        this.DialogResult = DialogResult.OK;
        this.Close();
    }

    void RefreshButtons()
    {
        ListStore listStore = DataStore.GetInstance().Data();
        for (int i = 0; i < 5; i++)
        {
            string s = listStore.GetPrimaryAt(i);
            if (!string.IsNullOrEmpty(s))
            {
                this.messageButtons[i].Message = s;
                this.messageButtons[i].Visible = true;
            }
            else
            {
                this.messageButtons[i].Message = string.Empty;
                this.messageButtons[i].Visible = false;
            }
        }
    }
}
