using System.Windows.Forms;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Asks the user for the DMS user name and password when the MMP connection logs on with the
    /// "ask every time" logon details.
    /// </summary>
    public class Logon : Form
    {
        /// <summary>
        /// Each caption is looked up through its lexicon attribute, so wording changes belong in
        /// the attribute and not in the designer code.
        /// </summary>
        private enum LexiconText
        {
            [LexiconDescription(141, "Log On")]
            LogOn,
            [LexiconDescription(290, "User name")]
            UserName,
            [LexiconDescription(189, "Password")]
            Password,
            [LexiconDescription(168, "OK")]
            OK,
            [LexiconDescription(30, "Cancel")]
            Cancel,
        }

        private Label userNameLabel;
        private TextBox userNameTextBox;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Button okButton;
        private Button cancelButton;

        public Logon()
        {
            InitializeComponent();

            // Captions are set after InitializeComponent, because that creates the controls and
            // sets no text on them.
            this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.LogOn);
            userNameLabel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UserName);
            passwordLabel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Password);
            okButton.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.OK);
            cancelButton.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Cancel);
        }

        /// <summary>
        /// The DMS user name entered.
        /// </summary>
        public string UserName
        {
            get { return userNameTextBox.Text; }
            set { userNameTextBox.Text = value; }
        }

        /// <summary>
        /// The DMS password entered.
        /// </summary>
        public string Password
        {
            get { return passwordTextBox.Text; }
            set { passwordTextBox.Text = value; }
        }

        /// <summary>
        /// AcceptButton and CancelButton make Enter and Escape act as OK and Cancel. Each button's
        /// DialogResult closes the modal dialog with that result. The password box masks what is
        /// typed.
        /// </summary>
        private void InitializeComponent()
        {
            this.userNameLabel = new Label();
            this.userNameTextBox = new TextBox();
            this.passwordLabel = new Label();
            this.passwordTextBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            //
            // userNameLabel
            //
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.Location = new System.Drawing.Point(12, 15);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.TabIndex = 0;
            //
            // userNameTextBox
            //
            this.userNameTextBox.Location = new System.Drawing.Point(100, 12);
            this.userNameTextBox.Name = "userNameTextBox";
            this.userNameTextBox.Size = new System.Drawing.Size(180, 20);
            this.userNameTextBox.TabIndex = 1;
            //
            // passwordLabel
            //
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(12, 41);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.TabIndex = 2;
            //
            // passwordTextBox
            //
            this.passwordTextBox.Location = new System.Drawing.Point(100, 38);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(180, 20);
            this.passwordTextBox.TabIndex = 3;
            this.passwordTextBox.UseSystemPasswordChar = true;
            //
            // okButton
            //
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(124, 72);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(205, 72);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            //
            // Logon
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(292, 107);
            this.Controls.Add(this.userNameLabel);
            this.Controls.Add(this.userNameTextBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Logon";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
