namespace Belrera.Common.UI
{
    using System;
    using System.Windows.Forms;
    using Belrera.Common.Languages;
    using System.Drawing;

    /// <summary>The translated message box window.</summary>
    /// <remarks>Works almost exactly like the .NET MessageBox, but handles lexicons.</remarks>
    public class MessageBoxTranslated : Form
    {
        /// <summary>The possible buttons on the form.</summary>
        public enum ButtonModeEnum
        {
            /// <summary>Only an OK button.</summary>
            OK = 0,
            /// <summary>An OK and a Cancel button.</summary>
            OK_Cancel = 1,
            /// <summary>Only a Done button.</summary>
            Done = 2,
            /// <summary>A Yes and a No button.</summary>
            Yes_No = 3
        }
        /// <summary>The lexicons used in the form.</summary>
        public enum FormLexicons
        {
            /// <summary>The "OK" button text.</summary>
            [LexiconDescription(168, "OK")]
            OK        = 0,
            /// <summary>The "Cancel" button text.</summary>
            [LexiconDescription(30, "Cancel")]
            Cancel      = 1,
            /// <summary>The "Done" button text.</summary>
            [LexiconDescription(840, "Done")]
            Done        = 2,
            /// <summary>The "Yes" button text.</summary>
            [LexiconDescription(305, "Yes")]
            Yes         = 3,
            /// <summary>The "No" button text.</summary>
            [LexiconDescription(199, "No")]
            No          = 4,
            /// <summary>The window title when nothing else is passed as an argument.</summary>
            [LexiconDescription(-1, "Belrera DMSi")]
            DefaultTitle = 5,
        }

        /// <summary>How far the buttons should be placed from the edge of the form.</summary>
        private const int defaultRightGap = 10;
        /// <summary>How far the buttons should be placed from the bottom of the form.</summary>
        private const int defaultBottomGap = 10;
        /// <summary>How far the buttons should be placed from each other.</summary>
        private const int defaultButtonGap = 10;

        /// <summary>How far the buttons should be placed from the edge of the form.</summary>
        private int _rightGap;
        /// <summary>How far the buttons should be placed from the bottom of the form.</summary>
        private int _bottomGap;
        /// <summary>How far the buttons should be placed from each other.</summary>
        private int _buttonGap;

        /// <summary>The type of buttons to show on the form.</summary>
        private ButtonModeEnum buttonMode;

        /// <summary>The icon seen to the left of the message.</summary>
        private Icon iconImage;

        /// <summary>The base instance of this form.</summary>
        private static MessageBoxTranslated baseInstance;

        /// <summary>The "No"/"Cancel" button on the form.</summary>
        protected System.Windows.Forms.Button buttonNo;
        /// <summary>The "Yes"/"OK" button on the form.</summary>
        protected System.Windows.Forms.Button buttonOK;
        /// <summary>The "Cancel" button on the form.</summary>
        protected System.Windows.Forms.Button buttonCancel;
        /// <summary>The message on the form.</summary>
        private System.Windows.Forms.Label labelMessage;

        /// <summary>The delegate used to invoke showing the form on a different thread.</summary>
        /// <param name="window">The owner window of the form.</param>
        /// <param name="message">The message to show on the form.</param>
        /// <param name="title">The title of the form.</param>
        /// <param name="buttonMode">The type of buttons to show on the form.</param>
        /// <param name="messageBoxIcon">The icon to show next to the message.</param>
        /// <param name="topMost">If the form should be top most.</param>
        /// <returns>The value of the pressed button.</returns>
        private delegate DialogResult ShowDialogDelegate(IWin32Window window, string message, string title, ButtonModeEnum buttonMode, MessageBoxIcon messageBoxIcon, bool topMost);

        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;
        private Panel panelIcon;

        public MessageBoxTranslated()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            if(!DesignMode)
            {
                // Replaces the designer placeholder title with the translated default.
                Text = LexiconDescriptionAttribute.GetLexiconizedDescription(FormLexicons.DefaultTitle);

                _rightGap = defaultRightGap;
                _bottomGap = defaultBottomGap;
                _buttonGap = defaultButtonGap;

                buttonMode = ButtonModeEnum.OK;

                // Called directly because buttonMode already equals OK here, so assigning
                // ButtonMode = OK would not trigger a layout.
                updateButtons();
            }
        }

        /// <summary>The base instance of this form. Can be used to change the properties globally before showing.</summary>
        /// <remarks>User should use ShowDialog to show the form.</remarks>
        public static MessageBoxTranslated BaseInstance
        {
            // Created lazily on first access. The thread that first touches it owns its handle,
            // and ShowDialog marshals to that thread. Settings made on this instance persist
            // across every ShowDialog on it, because each call only overwrites what it is given.
            get
            {
                // If the instance hasn't been created yet
                if(baseInstance == null)
                {
                    // Create it
                    baseInstance = new MessageBoxTranslated();
                }

                // Return the instance
                return baseInstance;
            }
        }

        /// <summary>The message shown on the form.</summary>
        public string LabelMessage
        {
            get
            {
                // Return the text
                return labelMessage.Text;
            }
            // The comparison skips the redraw when the same text is set again.
            set
            {
                // If the text has changed
                if(value != labelMessage.Text)
                {
                    // Set the text of the message label
                    labelMessage.Text = value;

                    // Invalidate the form, meaning it will redraw soon
                    Invalidate();
                }
            }
        }

        #region Public Properties

        /// <summary>The title of the form.</summary>
        [System.ComponentModel.DefaultValue("Belrera DMSi"), System.ComponentModel.Description("The title of the form."), System.ComponentModel.Category("Appearance")]
        public string Title
        {
            get
            {
                // Return the text
                return base.Text;
            }
            set
            {
                // If the value has changed
                if(Text != value)
                {
                    // Set the text
                    Text = value;

                    // Invalidate the form, meaning it will redraw soon
                    Invalidate();
                }
            }
        }

        /// <summary>The buttons mode of the form.</summary>
        [System.ComponentModel.DefaultValue(ButtonModeEnum.OK), System.ComponentModel.Description("The buttons mode of the form."), System.ComponentModel.Category("Appearance")]
        public ButtonModeEnum ButtonMode
        {
            get
            {
                return buttonMode;
            }
            set
            {
                if(buttonMode != value)
                {
                    buttonMode = value;

                    updateButtons();
                }
            }
        }

        /// <summary>How far the buttons should be placed from the bottom of the form.</summary>
        [System.ComponentModel.DefaultValue(defaultBottomGap), System.ComponentModel.Description("The gap below the buttons on the form."), System.ComponentModel.Category("Appearance")]
        public int BottomGap
        {
            get
            {
                return _bottomGap;
            }
            set
            {
                if(_bottomGap != value)
                {
                    _bottomGap = value;

                    updateButtons();
                }
            }
        }

        /// <summary>How far the buttons should be placed from each other.</summary>
        [System.ComponentModel.DefaultValue(defaultButtonGap), System.ComponentModel.Description("The gap between the buttons on the form."), System.ComponentModel.Category("Appearance")]
        public int ButtonGap
        {
            get
            {
                return _buttonGap;
            }
            set
            {
                if(_buttonGap != value)
                {
                    _buttonGap = value;

                    updateButtons();
                }
            }
        }

        /// <summary>How far the buttons should be placed from the edge of the form.</summary>
        [System.ComponentModel.DefaultValue(defaultRightGap), System.ComponentModel.Description("The gap to the right of the buttons on the form."), System.ComponentModel.Category("Appearance")]
        public int RightGap
        {
            get
            {
                return _rightGap;
            }
            set
            {
                if(_rightGap != value)
                {
                    _rightGap = value;

                    updateButtons();
                }
            }
        }

        #endregion

        #region Public Methods

        public virtual DialogResult ShowDialog(string message, ButtonModeEnum buttonMode)
        {
            // Return ShowDialog without the title parameter, uses default title
            return ShowDialog(message, null, buttonMode);
        }
        /// <summary>
        /// A null title here selects the translated default title.
        /// </summary>
        public virtual DialogResult ShowDialog(string message, ButtonModeEnum buttonMode, bool topMost)
        {
            // Return ShowDialog without the window and title parameters
            return ShowDialog(message, null, buttonMode, MessageBoxIcon.None, topMost);
        }
        public virtual DialogResult ShowDialog(string message, ButtonModeEnum buttonMode, MessageBoxIcon messageBoxIcon)
        {
            // Return ShowDialog without the window and title parameters
            return ShowDialog(message, null, buttonMode, messageBoxIcon);
        }

        public virtual DialogResult ShowDialog(string message, string title, ButtonModeEnum buttonMode)
        {
            // Return ShowDialog without an icon
            return ShowDialog(message, title, buttonMode, MessageBoxIcon.None);
        }
        /// <summary>
        /// No owner window is passed, so the dialog centres on the screen.
        /// </summary>
        public virtual DialogResult ShowDialog(string message, string title, ButtonModeEnum buttonMode, MessageBoxIcon messageBoxIcon)
        {
            // Return ShowDialog without the window parameter, topmost defaults to false
            return ShowDialog(null, message, title, buttonMode, messageBoxIcon, false);
        }


        public virtual DialogResult ShowDialog(string message, string title, ButtonModeEnum buttonMode, MessageBoxIcon messageBoxIcon, bool topMost)
        {
            // Return ShowDialog without the window parameter
            return ShowDialog(null, message, title, buttonMode, messageBoxIcon, topMost);
        }
        /// <summary>
        /// Runs on the thread that owns this form's handle. When called from another thread, the
        /// same overload is re-entered through Invoke, so the rest of the method always runs on
        /// that thread and the caller blocks until the dialog closes.
        /// </summary>
        public virtual DialogResult ShowDialog(IWin32Window window, string message, string title, ButtonModeEnum buttonMode, MessageBoxIcon messageBoxIcon, bool topMost)
        {
            // If this instance isn't on the main thread
            if(this.InvokeRequired)
            {
                // Invoke this call to the main thread
                return (DialogResult)Invoke(new ShowDialogDelegate(ShowDialog), new object[] { window, message, title, buttonMode, messageBoxIcon, topMost });
            }

            // If a window was passed and it is a form
            if(window != null && window is Form && ((Form)window).InvokeRequired)
            {
                // When the owner form lives on a different thread from the caller, the call is
                // marshalled to the owner's thread so the owner is used from the thread that
                // created it.
                return (DialogResult)((Form)window).Invoke(new ShowDialogDelegate(ShowDialog), new object[] { window, message, title, buttonMode, messageBoxIcon, topMost });
            }

            // Without an icon, the label moves left onto the icon's place and widens by the same
            // amount. With the designer values, the width becomes 384 + (46 - 6) = 424 and X
            // becomes 6. Running this again adds nothing, because once the label sits at the
            // panel's X the difference is zero.
            if(messageBoxIcon == MessageBoxIcon.None)
            {
                // Without an icon, let the message take up the space of the icon
                int labelWidth = labelMessage.Size.Width + (labelMessage.Location.X - panelIcon.Location.X);
                labelMessage.Location = new Point(panelIcon.Location.X, labelMessage.Location.Y);
                labelMessage.Size = new Size(labelWidth, labelMessage.Size.Height);
            }
            else
            {
                // MessageBoxIcon.Information, Error, Stop and Warning share values with Asterisk,
                // Hand, Hand and Exclamation, so these four cases also cover them.
                switch(messageBoxIcon)
                {
                    case MessageBoxIcon.Asterisk:
                        iconImage = SystemIcons.Asterisk;
                        break;
                    case MessageBoxIcon.Hand:
                        iconImage = SystemIcons.Error;
                        break;
                    case MessageBoxIcon.Exclamation:
                        iconImage = SystemIcons.Exclamation;
                        break;
                    case MessageBoxIcon.Question:
                        iconImage = SystemIcons.Question;
                        break;
                }
            }

            // If the title is null, use the default
            if(title == null)
            {
                // A null title falls back to the translated default. An empty string matches
                // neither branch and leaves the current Title as it was, which on the shared
                // BaseInstance is whatever the previous call set.
                Title = LexiconDescriptionAttribute.GetLexiconizedDescription(FormLexicons.DefaultTitle);
            }
            // If the title isn't null and isn't empty, use what is passed
            else if(title != null && title.Length > 0)
            {
                Title = title;
            }

            // Set the values of the form
            LabelMessage = message;
            // The setter only re-lays out the buttons when the mode actually changes. The layout
            // for the current mode is already in place from the constructor or an earlier call.
            ButtonMode = buttonMode;

            

            // Set the show on top
            TopMost = true;

            // ShowDialog(window) and ShowDialog() below resolve to the base Form overloads, not to
            // this class's overloads. They block until a button sets DialogResult.
            DialogResult dialogResult;
            // If the parent window is a form
            if(window != null && window is Form)
            {
                Form windowForm = (Form)window;
                // The dialog centres on the owner only when the owner is visible and its left edge
                // is right of zero. A minimized owner reports a large negative position, and an
                // owner at X <= 0 also gets the dialog centred on the screen.
                if(windowForm.Visible && windowForm.Location.X > 0)
                {
                    // Center on the form
                    StartPosition = FormStartPosition.CenterParent;
                }
                else
                {
                    // Center on the monitor
                    StartPosition = FormStartPosition.CenterScreen;
                }

                // Show dialog on window and get return result
                dialogResult = ShowDialog(window);
            }
            // If the parent window is a non-form WIN32-window
            else if(window != null)
            {
                // Center on the parent window
                StartPosition = FormStartPosition.CenterParent;

                // Show dialog on window and get return result
                dialogResult = ShowDialog(window);
            }
            // If no window was passed
            else
            {
                // Center on the monitor
                StartPosition = FormStartPosition.CenterScreen;

                // Show dialog
                dialogResult = ShowDialog();
            }

            return dialogResult;
        }

        #endregion

        #region Event Listeners

        protected override void OnPaint(PaintEventArgs e)
        {
            // Call to on paint
            base.OnPaint(e);

            // The panel is hidden and only marks where the 32x32 icon is painted. The icon is
            // drawn straight onto the form at the panel's location.
            if(iconImage!=null)
                e.Graphics.DrawIcon(iconImage, new Rectangle(panelIcon.Location, new System.Drawing.Size(32, 32)));
        }

        #endregion

        #region Private Methods

        /// <summary>Updates the buttons on the form.</summary>
        private void updateButtons()
        {
            // Buttons are anchored to nothing, so they are placed by hand from the bottom-right
            // corner of the client area. With a client size of 442x112, 100x23 buttons and gaps of
            // 10, a single button lands at (332, 79). With two buttons, the left one lands at 442
            // - 100 - 10 - 100 - 10 = 222 and the right one at 332.
            switch(buttonMode)
            {
                case ButtonModeEnum.OK:
                    buttonOK.Visible = true;
                    buttonNo.Visible = false;
                    buttonCancel.Visible = false;

                    buttonOK.Location = new System.Drawing.Point(ClientSize.Width - buttonOK.Width - _rightGap, ClientSize.Height - buttonOK.Height - _bottomGap);

                    // Captions are set on every layout so the same buttonOK reads OK, Done or Yes
                    // depending on the mode.
                    buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(FormLexicons.OK);

                    break;
                case ButtonModeEnum.OK_Cancel:
                    buttonOK.Visible = true;
                    buttonNo.Visible = false;
                    buttonCancel.Visible = true;

                    buttonOK.Location = new System.Drawing.Point(ClientSize.Width - buttonOK.Width - _rightGap - buttonCancel.Width - _buttonGap, ClientSize.Height - buttonOK.Height - _bottomGap);
                    buttonCancel.Location = new System.Drawing.Point(ClientSize.Width - buttonCancel.Width - _rightGap, ClientSize.Height - buttonCancel.Height - _bottomGap);

                    buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(FormLexicons.OK);
                    buttonCancel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(FormLexicons.Cancel);
                    break;
                case ButtonModeEnum.Done:
                    buttonOK.Visible = true;
                    buttonNo.Visible = false;
                    buttonCancel.Visible = false;

                    buttonOK.Location = new System.Drawing.Point(ClientSize.Width - buttonOK.Width - _rightGap, ClientSize.Height - buttonOK.Height - _bottomGap);

                    buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(FormLexicons.Done);
                    break;
                case ButtonModeEnum.Yes_No:
                    buttonOK.Visible = true;
                    buttonNo.Visible = true;
                    buttonCancel.Visible = false;

                    buttonOK.Location = new System.Drawing.Point(ClientSize.Width - buttonOK.Width - _rightGap - buttonNo.Width - _buttonGap, ClientSize.Height - buttonOK.Height - _bottomGap);
                    buttonNo.Location = new System.Drawing.Point(ClientSize.Width - buttonNo.Width - _rightGap, ClientSize.Height - buttonNo.Height - _bottomGap);

                    buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(FormLexicons.Yes);
                    buttonNo.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(FormLexicons.No);
                    break;
            }
        }

        #endregion

        #region Event Listeners

        protected void buttonOK_Click(object sender, EventArgs e)
        {
            switch(buttonMode)
            {
                // buttonOK stands for OK in the OK, OK_Cancel and Done modes, so every mode except
                // Yes_No returns OK.
                default:
                    // OK
                    DialogResult = DialogResult.OK;
                    break;
                // In Yes_No mode the same button is captioned Yes and returns Yes.
                case ButtonModeEnum.Yes_No:
                    // Yes
                    DialogResult = DialogResult.Yes;
                    break;
            }
        }
        /// <summary>
        /// Setting DialogResult on a modal form closes it and makes ShowDialog return this value.
        /// </summary>
        protected void buttonNo_Click(object sender, EventArgs e)
        {
            // No
            DialogResult = DialogResult.No;
        }
        /// <summary>
        /// The designer also gives this button DialogResult.Cancel, so the form closes with Cancel
        /// either way.
        /// </summary>
        protected void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancel
            DialogResult = DialogResult.Cancel;
        }

        #endregion

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here. iconImage holds one of the shared
            // SystemIcons.
            if(disposing)
            {
                if(components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelMessage = new System.Windows.Forms.Label();
            this.panelIcon = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // buttonNo
            // 
            this.buttonNo.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNo.Location = new System.Drawing.Point(224, 80);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(100, 23);
            this.buttonNo.TabIndex = 6;
            this.buttonNo.Text = "No";
            this.buttonNo.Click += new System.EventHandler(this.buttonNo_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.Location = new System.Drawing.Point(118, 80);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(100, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(330, 80);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelMessage
            // 
            this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMessage.AutoEllipsis = true;
            this.labelMessage.Location = new System.Drawing.Point(46, 6);
            this.labelMessage.MaximumSize = new System.Drawing.Size(384, 96);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(384, 64);
            this.labelMessage.TabIndex = 18;
            // 
            // panelIcon
            // 
            this.panelIcon.Location = new System.Drawing.Point(6, 6);
            this.panelIcon.Name = "panelIcon";
            this.panelIcon.Size = new System.Drawing.Size(32, 32);
            this.panelIcon.TabIndex = 19;
            this.panelIcon.Visible = false;
            // 
            // MessageBoxTranslated
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 112);
            this.ControlBox = false;
            this.Controls.Add(this.panelIcon);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximumSize = new System.Drawing.Size(458, 151);
            this.Name = "MessageBoxTranslated";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BaseButtonForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
