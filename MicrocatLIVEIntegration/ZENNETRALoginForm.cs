using System;
using System.Threading.Tasks;
using System.Windows.Forms;

using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.DMSiStompMessaging;

namespace MicrocatLIVEIntegration
{
  /// <summary>
  /// The ZENNETRA log-in: a user name and password, or an access code. The form closes with OK only
  /// after ZENNETRAAuth.Login succeeded; a refusal shows its message and the form stays open. With
  /// auto-login the saved details (StompConfig) are sent as soon as the form is shown.
  /// </summary>
  public class ZENNETRALoginForm : Form
  {
    private readonly bool autoLoginWhenPossible;
    private readonly bool updateRefreshToken;

    public ZENNETRALoginForm(bool autoLoginWhenPossible, bool updateRefreshToken)
    {
      this.autoLoginWhenPossible = autoLoginWhenPossible;
      this.updateRefreshToken = updateRefreshToken;
      InitializeComponent();
      this.Text = LexiconText.Title.GetLexiconizedDescription();
      this.labelUserName.Text = LexiconText.UserName.GetLexiconizedDescription();
      this.labelPassword.Text = LexiconText.Password.GetLexiconizedDescription();
      this.labelAccessCode.Text = LexiconText.AccessCode.GetLexiconizedDescription();
      this.checkBoxSaveLoginDetails.Text = LexiconText.SaveLoginDetails.GetLexiconizedDescription();
      this.buttonOK.Text = LexiconText.LogIn.GetLexiconizedDescription();
      this.buttonCancel.Text = LexiconText.Cancel.GetLexiconizedDescription();

      this.textBoxUserName.Text = StompConfig.ZENNETRAUserName;
      this.textBoxPassword.Text = StompConfig.ZENNETRAPassword;
      this.textBoxAccessCode.Text = StompConfig.ZENNETRAAccessCode;
      this.checkBoxSaveLoginDetails.Checked = StompConfig.SaveLoginDetails;
    }

    protected override async void OnShown(EventArgs e)
    {
      base.OnShown(e);
      // Auto-login waits until the form is shown, so a refusal message is visible. It runs only
      // with saved details that are complete for one kind of login: an access code alone, or both
      // a user name and a password.
      if (this.autoLoginWhenPossible && StompConfig.SaveLoginDetails &&
          (this.textBoxAccessCode.Text.Length > 0 || (this.textBoxUserName.Text.Length > 0 && this.textBoxPassword.Text.Length > 0)))
      {
        await login();
      }
    }

    private async void buttonOK_Click(object sender, EventArgs e)
    {
      await login();
    }

    /// <summary>
    /// An access code, when given, is used instead of the user name and password. The details are
    /// kept in StompConfig and saved (the password and code only with "save login details"; the
    /// refresh token of the service is saved with them).
    /// </summary>
    private async Task login()
    {
      // Disabled while the request runs, so Enter or a second click cannot start another login.
      this.buttonOK.Enabled = false;
      this.labelMessage.Text = "";
      var (success, message) = this.textBoxAccessCode.Text.Length > 0
        ? await ZENNETRAAuth.Login(this.textBoxAccessCode.Text, this.updateRefreshToken)
        : await ZENNETRAAuth.Login(this.textBoxUserName.Text, this.textBoxPassword.Text, this.updateRefreshToken);
      // The form may be cancelled and disposed while the login is awaited. Touching its controls
      // then would throw.
      if (IsDisposed)
      {
        return;
      }
      this.buttonOK.Enabled = true;
      if (!success)
      {
        this.labelMessage.Text = message;
        return;
      }
      // Stored only after a success, so a refused attempt leaves the earlier details in
      // StompConfig.
      StompConfig.ZENNETRAUserName = this.textBoxUserName.Text;
      StompConfig.ZENNETRAPassword = this.textBoxPassword.Text;
      StompConfig.ZENNETRAAccessCode = this.textBoxAccessCode.Text;
      StompConfig.SaveLoginDetails = this.checkBoxSaveLoginDetails.Checked;
      StompConfig.Save();
      // buttonOK has no DialogResult of its own, so only this line closes the modal form with OK.
      this.DialogResult = DialogResult.OK;
    }

    private void InitializeComponent()
    {
      this.labelUserName = new System.Windows.Forms.Label();
      this.textBoxUserName = new System.Windows.Forms.TextBox();
      this.labelPassword = new System.Windows.Forms.Label();
      this.textBoxPassword = new System.Windows.Forms.TextBox();
      this.labelAccessCode = new System.Windows.Forms.Label();
      this.textBoxAccessCode = new System.Windows.Forms.TextBox();
      this.checkBoxSaveLoginDetails = new System.Windows.Forms.CheckBox();
      this.labelMessage = new System.Windows.Forms.Label();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // labelUserName
      // 
      this.labelUserName.Location = new System.Drawing.Point(12, 15);
      this.labelUserName.Name = "labelUserName";
      this.labelUserName.Size = new System.Drawing.Size(100, 20);
      // 
      // textBoxUserName
      // 
      this.textBoxUserName.Location = new System.Drawing.Point(118, 12);
      this.textBoxUserName.Name = "textBoxUserName";
      this.textBoxUserName.Size = new System.Drawing.Size(200, 20);
      this.textBoxUserName.TabIndex = 0;
      // 
      // labelPassword
      // 
      this.labelPassword.Location = new System.Drawing.Point(12, 41);
      this.labelPassword.Name = "labelPassword";
      this.labelPassword.Size = new System.Drawing.Size(100, 20);
      // 
      // textBoxPassword
      // 
      this.textBoxPassword.Location = new System.Drawing.Point(118, 38);
      this.textBoxPassword.Name = "textBoxPassword";
      this.textBoxPassword.Size = new System.Drawing.Size(200, 20);
      this.textBoxPassword.TabIndex = 1;
      this.textBoxPassword.UseSystemPasswordChar = true;
      // 
      // labelAccessCode
      // 
      this.labelAccessCode.Location = new System.Drawing.Point(12, 67);
      this.labelAccessCode.Name = "labelAccessCode";
      this.labelAccessCode.Size = new System.Drawing.Size(100, 20);
      // 
      // textBoxAccessCode
      // 
      this.textBoxAccessCode.Location = new System.Drawing.Point(118, 64);
      this.textBoxAccessCode.Name = "textBoxAccessCode";
      this.textBoxAccessCode.Size = new System.Drawing.Size(200, 20);
      this.textBoxAccessCode.TabIndex = 2;
      this.textBoxAccessCode.UseSystemPasswordChar = true;
      // 
      // checkBoxSaveLoginDetails
      // 
      this.checkBoxSaveLoginDetails.Location = new System.Drawing.Point(118, 90);
      this.checkBoxSaveLoginDetails.Name = "checkBoxSaveLoginDetails";
      this.checkBoxSaveLoginDetails.Size = new System.Drawing.Size(200, 20);
      this.checkBoxSaveLoginDetails.TabIndex = 3;
      // 
      // labelMessage
      // 
      this.labelMessage.ForeColor = System.Drawing.Color.Red;
      this.labelMessage.Location = new System.Drawing.Point(12, 116);
      this.labelMessage.Name = "labelMessage";
      this.labelMessage.Size = new System.Drawing.Size(306, 32);
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(162, 154);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 4;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(243, 154);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 5;
      // 
      // ZENNETRALoginForm
      // 
      this.AcceptButton = this.buttonOK;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(330, 189);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.labelUserName, this.textBoxUserName, this.labelPassword, this.textBoxPassword,
            this.labelAccessCode, this.textBoxAccessCode, this.checkBoxSaveLoginDetails, this.labelMessage,
            this.buttonOK, this.buttonCancel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ZENNETRALoginForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.TopMost = true;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Label labelUserName;
    private System.Windows.Forms.TextBox textBoxUserName;
    private System.Windows.Forms.Label labelPassword;
    private System.Windows.Forms.TextBox textBoxPassword;
    private System.Windows.Forms.Label labelAccessCode;
    private System.Windows.Forms.TextBox textBoxAccessCode;
    private System.Windows.Forms.CheckBox checkBoxSaveLoginDetails;
    private System.Windows.Forms.Label labelMessage;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;

    private enum LexiconText
    {
      [LexiconDescription(7591, "Log In")]
      Title,
      [LexiconDescription(-1, "User name")]
      UserName,
      [LexiconDescription(-1, "Password")]
      Password,
      [LexiconDescription(-1, "Access code")]
      AccessCode,
      [LexiconDescription(-1, "Save login details")]
      SaveLoginDetails,
      [LexiconDescription(7591, "Log In")]
      LogIn,
      [LexiconDescription(-1, "Cancel")]
      Cancel
    }
  }
}
