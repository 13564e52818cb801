using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Two-page wizard that finds the DMS program for a keystroke connection. Page 1: is the DMS
	/// running, and if so which of the running programs it is. Page 2: the program path, its
	/// arguments and its window title, with a button that launches the program to read the title.
	/// SelectDmsApplicationPresenter validates Next and Finish and fills page 2 from the choice.
	/// </summary>
	public class SelectDmsApplicationWizard : Form, ISelectDmsApplicationView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Select DMS Application")]
			FormTitle,
			[LexiconDescription(-1, "Is your DMS application running?")]
			IsRunning,
			[LexiconDescription(-1, "Yes")]
			Yes,
			[LexiconDescription(-1, "No")]
			No,
			[LexiconDescription(-1, "Running applications:")]
			RunningApplications,
			[LexiconDescription(-1, "Application path:")]
			ApplicationPath,
			[LexiconDescription(-1, "Browse...")]
			Browse,
			[LexiconDescription(-1, "Command line arguments:")]
			CommandLineArgs,
			[LexiconDescription(-1, "Launch DMS")]
			LaunchDms,
			[LexiconDescription(-1, "Window title:")]
			WindowTitle,
			[LexiconDescription(593, "Back")]
			Back,
			[LexiconDescription(1187, "Next")]
			Next,
			[LexiconDescription(95, "Finish")]
			Finish,
			[LexiconDescription(30, "Cancel")]
			Cancel
		}

		private Panel panelRunning;
		private Label labelIsRunning;
		private RadioButton radioButtonYes;
		private RadioButton radioButtonNo;
		private Label labelRunningApplications;
		private ListBox listBoxApplications;
		private Panel panelApplication;
		private Label labelApplicationPath;
		private TextBox textBoxApplicationPath;
		private Button buttonBrowse;
		private Label labelCommandLineArgs;
		private TextBox textBoxCommandLineArgs;
		private Button buttonLaunchDms;
		private Label labelWindowTitle;
		private TextBox textBoxWindowTitle;
		private Button buttonBack;
		private Button buttonNext;
		private Button buttonFinish;
		private Button buttonCancel;
		private ErrorProvider errorProvider;

		/// <summary>
		/// InitializeComponent must run first, because translate and showPage both touch controls
		/// it creates. The wizard opens on page 1.
		/// </summary>
		public SelectDmsApplicationWizard()
		{
			InitializeComponent();
			translate();
			showPage(false);
		}

		private void translate()
		{
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle);
			this.labelIsRunning.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.IsRunning);
			this.radioButtonYes.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Yes);
			this.radioButtonNo.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.No);
			this.labelRunningApplications.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.RunningApplications);
			this.labelApplicationPath.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.ApplicationPath);
			this.buttonBrowse.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Browse);
			this.labelCommandLineArgs.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.CommandLineArgs);
			this.buttonLaunchDms.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.LaunchDms);
			this.labelWindowTitle.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.WindowTitle);
			this.buttonBack.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Back);
			this.buttonNext.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Next);
			this.buttonFinish.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Finish);
			this.buttonCancel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Cancel);
		}

		/// <summary>
		/// False shows page 1 (is the DMS running), true page 2 (application details).
		/// </summary>
		private void showPage(bool applicationPage)
		{
			// Both panels share position and size, so visibility alone decides which page shows.
			// Enter presses Next on page 1 and Finish on page 2.
			this.panelRunning.Visible = !applicationPage;
			this.panelApplication.Visible = applicationPage;
			this.buttonBack.Enabled = applicationPage;
			this.buttonNext.Enabled = !applicationPage;
			this.buttonFinish.Enabled = applicationPage;
			this.AcceptButton = applicationPage ? this.buttonFinish : this.buttonNext;
		}

		#region ISelectDmsApplicationView Members

		public event EventHandler LaunchDMSClicked;

		/// <summary>
		/// A handler sets Cancel to keep the wizard open. Otherwise Finish closes it with OK.
		/// </summary>
		public event CancelEventHandler FinishedClicked;

		public event CancelEventHandler NextClicked;

		/// <summary>
		/// This is null until one radio button is picked, since neither starts checked.
		/// </summary>
		public bool? DmsIsRunning
		{
			get
			{
				if (this.radioButtonYes.Checked)
					return true;
				if (this.radioButtonNo.Checked)
					return false;
				return null;
			}
		}

		/// <summary>
		/// This is -1 when nothing is picked.
		/// </summary>
		public int ListSelectedIndex
		{
			get { return this.listBoxApplications.SelectedIndex; }
		}

		public string ApplicationWindowTitle
		{
			get { return this.textBoxWindowTitle.Text; }
			set { this.textBoxWindowTitle.Text = value; }
		}

		public string ApplicationPath
		{
			get { return this.textBoxApplicationPath.Text; }
			set { this.textBoxApplicationPath.Text = value; }
		}

		public string ApplicationCommandLineArgs
		{
			get { return this.textBoxCommandLineArgs.Text; }
			set { this.textBoxCommandLineArgs.Text = value; }
		}

		public void SetListData(IList<ApplicationInfo> dataSource, string displayMember)
		{
			// DisplayMember is set before binding so the items show that member from the start.
			// Binding selects the first item, so the selection is reset to -1 and the user must
			// choose.
			this.listBoxApplications.DisplayMember = displayMember;
			this.listBoxApplications.DataSource = dataSource;
			this.listBoxApplications.SelectedIndex = -1;
		}

		/// <summary>
		/// YesOrNoNotSelected goes on the No button, the right-hand radio at x 130, so the icon
		/// appears after both choices. Any other value, including None, sets nothing and leaves
		/// earlier errors in place.
		/// </summary>
		public void SetValidationError(KeystrokeValidationErrors validationError)
		{
			Control control;
			switch (validationError)
			{
				case KeystrokeValidationErrors.PathEmpty:
				case KeystrokeValidationErrors.PathLocationInvalid:
				case KeystrokeValidationErrors.PathInvalid:
					control = this.textBoxApplicationPath;
					break;
				case KeystrokeValidationErrors.WindowTitleEmpty:
					control = this.textBoxWindowTitle;
					break;
				case KeystrokeValidationErrors.YesOrNoNotSelected:
					control = this.radioButtonNo;
					break;
				case KeystrokeValidationErrors.ApplicationNotSelected:
					control = this.listBoxApplications;
					break;
				default:
					return;
			}
			this.errorProvider.SetError(control, validationError.GetLexiconizedDescription());
		}

		public void ClearValidationErrors()
		{
			this.errorProvider.Clear();
		}

		#endregion

		/// <summary>
		/// Both radio buttons share this handler. The list starts disabled and is usable only while
		/// Yes is checked.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.listBoxApplications.Enabled = this.radioButtonYes.Checked;
		}

		/// <summary>
		/// A handler sets Cancel to stay on page 1. With no handler, Next always advances.
		/// </summary>
		private void buttonNext_Click(object sender, EventArgs e)
		{
			CancelEventArgs args = new CancelEventArgs();
			if (NextClicked != null)
				NextClicked(this, args);
			if (!args.Cancel)
				showPage(true);
		}

		private void buttonBack_Click(object sender, EventArgs e)
		{
			// Errors set on page 2 are cleared so they do not reappear when the user returns to
			// it.
			this.errorProvider.Clear();
			showPage(false);
		}

		private void buttonFinish_Click(object sender, EventArgs e)
		{
			CancelEventArgs args = new CancelEventArgs();
			if (FinishedClicked != null)
				FinishedClicked(this, args);
			if (!args.Cancel)
				this.DialogResult = DialogResult.OK;
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			string path;
			// The current path is passed in, and the box changes only when OpenProgramFile returns
			// true.
			if (new FileManager().OpenProgramFile(this, this.textBoxApplicationPath.Text, out path))
				this.textBoxApplicationPath.Text = path;
		}

		/// <summary>
		/// This only raises LaunchDMSClicked. Nothing is launched here.
		/// </summary>
		private void buttonLaunchDms_Click(object sender, EventArgs e)
		{
			if (LaunchDMSClicked != null)
				LaunchDMSClicked(this, e);
		}

		/// <summary>
		/// panelApplication is added after panelRunning at the same place, so they overlap. The
		/// Cancel button's DialogResult closes the form without a handler, and CancelButton maps
		/// Escape to it.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelRunning = new Panel();
			this.labelIsRunning = new Label();
			this.radioButtonYes = new RadioButton();
			this.radioButtonNo = new RadioButton();
			this.labelRunningApplications = new Label();
			this.listBoxApplications = new ListBox();
			this.panelApplication = new Panel();
			this.labelApplicationPath = new Label();
			this.textBoxApplicationPath = new TextBox();
			this.buttonBrowse = new Button();
			this.labelCommandLineArgs = new Label();
			this.textBoxCommandLineArgs = new TextBox();
			this.buttonLaunchDms = new Button();
			this.labelWindowTitle = new Label();
			this.textBoxWindowTitle = new TextBox();
			this.buttonBack = new Button();
			this.buttonNext = new Button();
			this.buttonFinish = new Button();
			this.buttonCancel = new Button();
			this.errorProvider = new ErrorProvider();
			this.panelRunning.SuspendLayout();
			this.panelApplication.SuspendLayout();
			this.SuspendLayout();
			//
			// panelRunning
			//
			this.panelRunning.Controls.Add(this.labelIsRunning);
			this.panelRunning.Controls.Add(this.radioButtonYes);
			this.panelRunning.Controls.Add(this.radioButtonNo);
			this.panelRunning.Controls.Add(this.labelRunningApplications);
			this.panelRunning.Controls.Add(this.listBoxApplications);
			this.panelRunning.Location = new System.Drawing.Point(0, 0);
			this.panelRunning.Name = "panelRunning";
			this.panelRunning.Size = new System.Drawing.Size(484, 270);
			this.panelRunning.TabIndex = 0;
			this.labelIsRunning.Location = new System.Drawing.Point(12, 12);
			this.labelIsRunning.Name = "labelIsRunning";
			this.labelIsRunning.Size = new System.Drawing.Size(440, 13);
			this.radioButtonYes.Location = new System.Drawing.Point(24, 32);
			this.radioButtonYes.Name = "radioButtonYes";
			this.radioButtonYes.Size = new System.Drawing.Size(100, 24);
			this.radioButtonYes.TabIndex = 0;
			this.radioButtonYes.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
			this.radioButtonNo.Location = new System.Drawing.Point(130, 32);
			this.radioButtonNo.Name = "radioButtonNo";
			this.radioButtonNo.Size = new System.Drawing.Size(100, 24);
			this.radioButtonNo.TabIndex = 1;
			this.radioButtonNo.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
			this.labelRunningApplications.Location = new System.Drawing.Point(12, 68);
			this.labelRunningApplications.Name = "labelRunningApplications";
			this.labelRunningApplications.Size = new System.Drawing.Size(440, 13);
			this.listBoxApplications.Enabled = false;
			this.listBoxApplications.IntegralHeight = false;
			this.listBoxApplications.Location = new System.Drawing.Point(12, 86);
			this.listBoxApplications.Name = "listBoxApplications";
			this.listBoxApplications.Size = new System.Drawing.Size(440, 170);
			this.listBoxApplications.TabIndex = 2;
			//
			// panelApplication
			//
			this.panelApplication.Controls.Add(this.labelApplicationPath);
			this.panelApplication.Controls.Add(this.textBoxApplicationPath);
			this.panelApplication.Controls.Add(this.buttonBrowse);
			this.panelApplication.Controls.Add(this.labelCommandLineArgs);
			this.panelApplication.Controls.Add(this.textBoxCommandLineArgs);
			this.panelApplication.Controls.Add(this.buttonLaunchDms);
			this.panelApplication.Controls.Add(this.labelWindowTitle);
			this.panelApplication.Controls.Add(this.textBoxWindowTitle);
			this.panelApplication.Location = new System.Drawing.Point(0, 0);
			this.panelApplication.Name = "panelApplication";
			this.panelApplication.Size = new System.Drawing.Size(484, 270);
			this.panelApplication.TabIndex = 1;
			this.labelApplicationPath.Location = new System.Drawing.Point(12, 12);
			this.labelApplicationPath.Name = "labelApplicationPath";
			this.labelApplicationPath.Size = new System.Drawing.Size(440, 13);
			this.textBoxApplicationPath.Location = new System.Drawing.Point(12, 30);
			this.textBoxApplicationPath.Name = "textBoxApplicationPath";
			this.textBoxApplicationPath.Size = new System.Drawing.Size(350, 20);
			this.textBoxApplicationPath.TabIndex = 0;
			this.buttonBrowse.Location = new System.Drawing.Point(372, 28);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(80, 23);
			this.buttonBrowse.TabIndex = 1;
			this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
			this.labelCommandLineArgs.Location = new System.Drawing.Point(12, 62);
			this.labelCommandLineArgs.Name = "labelCommandLineArgs";
			this.labelCommandLineArgs.Size = new System.Drawing.Size(440, 13);
			this.textBoxCommandLineArgs.Location = new System.Drawing.Point(12, 80);
			this.textBoxCommandLineArgs.Name = "textBoxCommandLineArgs";
			this.textBoxCommandLineArgs.Size = new System.Drawing.Size(350, 20);
			this.textBoxCommandLineArgs.TabIndex = 2;
			this.buttonLaunchDms.Location = new System.Drawing.Point(12, 112);
			this.buttonLaunchDms.Name = "buttonLaunchDms";
			this.buttonLaunchDms.Size = new System.Drawing.Size(120, 23);
			this.buttonLaunchDms.TabIndex = 3;
			this.buttonLaunchDms.Click += new EventHandler(this.buttonLaunchDms_Click);
			this.labelWindowTitle.Location = new System.Drawing.Point(12, 150);
			this.labelWindowTitle.Name = "labelWindowTitle";
			this.labelWindowTitle.Size = new System.Drawing.Size(440, 13);
			this.textBoxWindowTitle.Location = new System.Drawing.Point(12, 168);
			this.textBoxWindowTitle.Name = "textBoxWindowTitle";
			this.textBoxWindowTitle.Size = new System.Drawing.Size(350, 20);
			this.textBoxWindowTitle.TabIndex = 4;
			//
			// buttonBack
			//
			this.buttonBack.Location = new System.Drawing.Point(154, 280);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.Size = new System.Drawing.Size(75, 23);
			this.buttonBack.TabIndex = 2;
			this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
			//
			// buttonNext
			//
			this.buttonNext.Location = new System.Drawing.Point(235, 280);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(75, 23);
			this.buttonNext.TabIndex = 3;
			this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
			//
			// buttonFinish
			//
			this.buttonFinish.Location = new System.Drawing.Point(316, 280);
			this.buttonFinish.Name = "buttonFinish";
			this.buttonFinish.Size = new System.Drawing.Size(75, 23);
			this.buttonFinish.TabIndex = 4;
			this.buttonFinish.Click += new EventHandler(this.buttonFinish_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(397, 280);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			//
			// errorProvider
			//
			this.errorProvider.ContainerControl = this;
			//
			// SelectDmsApplicationWizard
			//
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(484, 315);
			this.Controls.Add(this.panelRunning);
			this.Controls.Add(this.panelApplication);
			this.Controls.Add(this.buttonBack);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonFinish);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectDmsApplicationWizard";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.panelRunning.ResumeLayout(false);
			this.panelApplication.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
