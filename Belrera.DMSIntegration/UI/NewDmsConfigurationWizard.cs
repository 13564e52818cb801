/*
 * Runs a three-step dialog where the user picks a DMS connection type, fills in settings in a view
 * supplied from outside, and names the connection. The constructor reveals the optional sections
 * from app settings, and Load then replaces the designer text with lexicon text and adjusts the
 * options for clients that connect through a service. The wizard makes no decisions itself: page
 * moves and Finish go to subscribers of ChangingPage and FinishClicked, whose boolean answers
 * allow or cancel them. Callers read the choice through ConnectionType and ConnectionName. They
 * put a settings view on the second page by assigning ConnectionDetailsView, which also sets that
 * page's headers.
 */
using Belrera.Common.Languages;
using System;
using System.Configuration;
using System.Windows.Forms;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Wizard with three pages: connection type, type-specific details and name. Page changes and
	/// Finish are passed out through events so a listener can accept or reject them.
	/// </summary>
	public class NewDmsConfigurationWizard : Form, INewDmsConfigurationView, IDisplayDmsSettingsView
	{
		/// <summary>
		/// Each entry pairs a lexicon number with default English text. translate() and
		/// updateHeaders() look the text up at run time, so the designer strings are replaced.
		/// </summary>
		private enum LexiconText
		{
			/// <summary>
			/// The three section headings come first: Keystroke, BatchFile and AdvancedIntegration.
			/// Mmp is an alternative heading for the third section, and translate() chooses between
			/// them.
			/// </summary>
			[LexiconDescription(4207, "Keystroke")]
			Keystroke,
			[LexiconDescription(6200, "Batch file")]
			BatchFile,
			[LexiconDescription(8428, "Advanced Integration")]
			AdvancedIntegration,
			[LexiconDescription(6338, "Microcat Messaging Protocol (MMP)")]
			Mmp,
			[LexiconDescription(6421, "Send line by line")]
			KeystrokeLineByLine,
			[LexiconDescription(6419, "Send in a batch")]
			KeystrokeBatch,
			[LexiconDescription(6492, "Write a file containing the list of parts, fields seperated by delimiters")]
			BatchFileDelimited,
			[LexiconDescription(6491, "Write a file containing the list of parts, each field having a fixed width")]
			BatchFileFixed,
			[LexiconDescription(6225, "Connect to an MMP server using TCP/IP")]
			MmpConnectToServer,
			[LexiconDescription(6327, "Listen for TCP/IP connections from an MMP server")]
			MmpListenForConnection,
			[LexiconDescription(6493, "Write files containing MMP messages to communicate with the DMS")]
			MmpFileTransfer,
			[LexiconDescription(8204, "Integrate with a web services based DMS")]
			WebServicesTransfer,
			/// <summary>
			/// Only the first-page pair is used by translate(). The Head* pairs after it are chosen
			/// in updateHeaders() from the hosted view's connection type, and both batch file
			/// formats share the HeadBatchFile pair.
			/// </summary>
			[LexiconDescription(6476, "Type of Connection")]
			HeadTypeOfConnection,
			[LexiconDescription(6413, "Select the connection type")]
			HeadDescriptionTypeOfConnection,
			[LexiconDescription(6319, "Keystroke Settings")]
			HeadKeystroke,
			[LexiconDescription(6386, "Please select your keystroke transfer settings")]
			HeadDescriptionKeystroke,
			[LexiconDescription(6205, "Batch Keystroke Settings")]
			HeadBatchKeystroke,
			[LexiconDescription(6385, "Please select your batch keystroke transfer settings")]
			HeadDescriptionBatchKeystroke,
			[LexiconDescription(6204, "Batch File Settings")]
			HeadBatchFile,
			[LexiconDescription(6384, "Please select your batch file transfer settings")]
			HeadDescriptionBatchFile,
			[LexiconDescription(6339, "Microcat Messaging Protocol (MMP) Settings")]
			HeadMmp,
			[LexiconDescription(6387, "Please select your MMP settings")]
			HeadDescriptionMmp,
			[LexiconDescription(8207, "Web Service Settings")]
			HeadWebService,
			[LexiconDescription(8208, "Please select your web service settings")]
			HeadDescriptionWebService,
			/// <summary>
			/// These five texts fill the labels of the last page, where the user types the
			/// connection name.
			/// </summary>
			[LexiconDescription(4010, "Finished")]
			Finished,
			[LexiconDescription(6224, "You have succesfully configured your new DMS connection.")]
			Congratulations,
			[LexiconDescription(6475, "Type a name you want for this connection:")]
			TypeName,
			[LexiconDescription(6466, "To edit this connection later, select the connection from the Selected DMS Connections list and click the Settings... button.")]
			ToEditLater,
			[LexiconDescription(6215, "Click Finish to add this configuration to your selected DMS connections.")]
			ClickFinish,
			/// <summary>
			/// These set the form caption and the captions of the wizard's four navigation buttons.
			/// </summary>
			[LexiconDescription(6363, "New DMS Configuration Wizard")]
			FormTitle,
			[LexiconDescription(593, "Back")]
			BackButton,
			[LexiconDescription(30, "Cancel")]
			CancelButton, 
			[LexiconDescription(1187, "Next")]
			NextButton,
			[LexiconDescription(95, "Finish")]
			FinishButton
	
		}

		/// <summary>
		/// Set only through ConnectionDetailsView. Its Control is hosted in panelConnectionDetails,
		/// and its ConnectionType, not the radio buttons, picks the second page's title and
		/// description.
		/// </summary>
		private IBaseConnectionDetailsView connectionDetailsView;

		#region Designer components
		/// <summary>
		/// The InitializeComponent shown never assigns this field, so it stays null and Dispose
		/// skips it through its null check.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Fills the whole form and holds the pages in the order type of connection, connection
		/// details, finished. It raises the page-changing and Finish events that the handlers below
		/// forward.
		/// </summary>
		private DevComponents.DotNetBar.Wizard wizard;
		private DevComponents.DotNetBar.WizardPage wizardPageTypeOfConnection;
		private DevComponents.DotNetBar.WizardPage wizardPageConnectionDetails;
		private DevComponents.DotNetBar.WizardPage wizardPageFinished;
		private Label labelToEditLater;
		private Label labelClickFinish;
		private Label labelFinished;
		private Label labelCongratulations;
		private TextBox textBoxConnectionName;
		private Label labelTypeName;
		/// <summary>
		/// label11, label13 and label18 hold only spaces and sit at the right end of the keystroke,
		/// batch file and MMP heading rows. label13 and label18 are shown together with their
		/// sections.
		/// </summary>
		private Label label18;
		private Label label13;
		private Label label11;
		private Label labelAdvancedIntegration;
		private Label labelBatchfile;
		private Label labelKeystroke;
		/// <summary>
		/// Each group box is 2 pixels tall and draws a horizontal rule under a heading: groupBox3
		/// under Keystroke, groupBox1 under Batch file and groupBox2 under the MMP heading.
		/// </summary>
		private GroupBox groupBox2;
		private Label label16;
		private GroupBox groupBox1;
		private Label label10;
		private GroupBox groupBox3;
		private Label label15;
		/// <summary>
		/// Has no text and a width of 0, so it shows nothing.
		/// </summary>
		private Label label1;
		/// <summary>
		/// All eight radio buttons are added directly to wizardPageTypeOfConnection, not to the
		/// group boxes, so they form one exclusive group across every section.
		/// </summary>
		private RadioButton radioButtonMmpFileTransfer;
		private RadioButton radioButtonMmpListenForConnection;
		private RadioButton radioButtonMmpConnectToServer;
		private RadioButton radioButtonBatchFileFixed;
		private RadioButton radioButtonBatchFileDelimited;
		private RadioButton radioButtonKeystrokeBatch;
		private RadioButton radioButtonKeystrokeLineByLine;
		/// <summary>
		/// The only child of the second page. updateControl() replaces its content each time a
		/// non-null view is assigned.
		/// </summary>
		private Panel panelConnectionDetails;
		private RadioButton radioButtonWebServices;
		#endregion

		/// <summary>
		/// A multicast delegate returns only the last subscriber's answer, so with several
		/// subscribers the last one decides whether the page changes.
		/// </summary>
		public event ChangingPageDelegate ChangingPage;
		/// <summary>
		/// The return value works the same way: true closes the dialog with OK, and false keeps it
		/// open.
		/// </summary>
		public event FinishClickedDelegate FinishClicked;

		/// <summary>
		/// InitializeComponent must run first, because the checks below change the visibility of
		/// controls it creates.
		/// </summary>
		public NewDmsConfigurationWizard()
		{
			InitializeComponent();

			// Stays null until a details view is assigned. Until then the details page keeps its
			// designer placeholder title and an empty panel.
			connectionDetailsView = null;

			// A missing key reads as null and never equals "true", so the section stays hidden.
			// The match ignores case, so "TRUE" also enables it.
			if (string.Compare(ConfigurationManager.AppSettings["EnableBatchFileTransfer"], "true", true) == 0)
			{
				// The constructor only ever makes these items visible. The batch file section
				// stays hidden unless EnableBatchFileTransfer is set, because the designer hides
				// it.
				label13.Visible = true;
				groupBox1.Visible = true;
				labelBatchfile.Visible = true;
				radioButtonBatchFileDelimited.Visible = true;
				radioButtonBatchFileFixed.Visible = true;
			}

			if (string.Compare(ConfigurationManager.AppSettings["EnableMMP"], "true", true) == 0)
			{
				// Only this EnableMMP check reveals the MMP heading, even though translate() may
				// relabel it as Advanced Integration for the web services option.
				label18.Visible = true;
				groupBox2.Visible = true;
				labelAdvancedIntegration.Visible = true;
				radioButtonMmpConnectToServer.Visible = true;
				radioButtonMmpListenForConnection.Visible = true;
				radioButtonMmpFileTransfer.Visible = true;
			}

			// Unlike the other sections, web services are set visible or hidden explicitly. The
			// keystroke section is always shown.
			if (string.Compare(ConfigurationManager.AppSettings["EnableWebServices"], "true", true) == 0)
			{
				this.radioButtonWebServices.Visible = true;
			}
			else
			{
				this.radioButtonWebServices.Visible = false;
			}
		}

		/// <summary>
		/// Load runs after the constructor and before the form first appears, so translate() sees
		/// the visibility that the app settings chose.
		/// </summary>
		private void NewDmsConfigurationWizard_Load(object sender, EventArgs e)
		{
			// Lexicon lookups and client configuration are skipped while the form is open in the
			// designer.
			if (!this.DesignMode)
			{
				this.translate();

				// When the client works through a service, the keystroke options are disabled and
				// delimited batch file becomes the default selection.
				if (ClientConfig.ConnectsToService)
				{
					this.radioButtonKeystrokeLineByLine.Enabled = false;
					this.radioButtonKeystrokeBatch.Enabled = false;
					// Checking this unchecks the keystroke default, so a disabled option is never
					// left as the selection.
					this.radioButtonBatchFileDelimited.Checked = true;
				}
			}
		}

		#region Translate
		/// <summary>
		/// Overwrites the designer text with lexicon text for the controls on the first and last
		/// pages. The second page's title and description are left to updateHeaders(), because they
		/// depend on the hosted view.
		/// </summary>
		private void translate()
		{
			// common
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle);
			// The DotNetBar wizard draws its navigation buttons with these caption properties.
			wizard.BackButtonText = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.BackButton);
			wizard.CancelButtonText = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.CancelButton);
			wizard.NextButtonText = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.NextButton);
			wizard.FinishButtonText = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FinishButton);

			// wizardPageTypeOfConnection
			labelKeystroke.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Keystroke);
			labelBatchfile.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.BatchFile);

			// The heading names the group "Advanced Integration" only when web services are
			// enabled, because the web services option then sits under it. This must run after the
			// constructor has set that visibility.
			if (this.radioButtonWebServices.Visible)
			{
				this.labelAdvancedIntegration.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.AdvancedIntegration);
			}
			else
			{
				this.labelAdvancedIntegration.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Mmp);
			}

			this.radioButtonKeystrokeLineByLine.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.KeystrokeLineByLine);
			this.radioButtonKeystrokeBatch.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.KeystrokeBatch);
			this.radioButtonBatchFileDelimited.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.BatchFileDelimited);
			this.radioButtonBatchFileFixed.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.BatchFileFixed);
			this.radioButtonMmpConnectToServer.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.MmpConnectToServer);
			this.radioButtonMmpListenForConnection.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.MmpListenForConnection);
			this.radioButtonMmpFileTransfer.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.MmpFileTransfer);
			this.radioButtonWebServices.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.WebServicesTransfer);

			wizardPageTypeOfConnection.PageTitle = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadTypeOfConnection);
			wizardPageTypeOfConnection.PageDescription = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadDescriptionTypeOfConnection);

			// wizardPageFinished
			this.labelFinished.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Finished);
			// The designer text starts with "Congratulations, ", which the lexicon default lacks.
			// This assignment replaces it when the form loads.
			this.labelCongratulations.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Congratulations);
			this.labelTypeName.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.TypeName);
			this.labelToEditLater.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.ToEditLater);
			this.labelClickFinish.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.ClickFinish);
		}
		#endregion

		#region Wizard event handlers
		/// <summary>
		/// Runs before the wizard leaves the current page. Setting e.Cancel to true keeps the user
		/// on that page.
		/// </summary>
		private void wizard_WizardPageChanging(object sender, DevComponents.DotNetBar.WizardCancelPageChangeEventArgs e)
		{
			// With no subscriber, every page change is allowed.
			if (ChangingPage != null)
			{
				// forward the event
				DmsWizardPages oldPage = this.getWizardPage(e.OldPage);
				// Example: pressing Next on the first page gives oldPage TypeOfConnection and
				// newPage ConnectionDetails.
				DmsWizardPages newPage = this.getWizardPage(e.NewPage);
				// The subscriber decides whether the move happens. Returning false keeps the
				// wizard on the old page.
				bool pageChangeOk = ChangingPage(oldPage, newPage);
				e.Cancel = !pageChangeOk;
			}
		}

		/// <summary>
		/// Maps a DotNetBar page to the wizard step enum. Any page other than the first two is
		/// treated as Finished.
		/// </summary>
		private DmsWizardPages getWizardPage(DevComponents.DotNetBar.WizardPage page)
		{
			DmsWizardPages result;

			// Pages are compared by reference with the three page fields. A page that matches
			// neither of the first two, including null, becomes Finished.
			if (page == wizardPageTypeOfConnection)
				result = DmsWizardPages.TypeOfConnection;
			else if (page == wizardPageConnectionDetails)
				result = DmsWizardPages.ConnectionDetails;
			else // wizardPageFinished
				result = DmsWizardPages.Finished;

			return result;
		}

		/// <summary>
		/// The handler does nothing to the form except set DialogResult. On a modal form, setting
		/// it to OK ends the ShowDialog call with that result.
		/// </summary>
		private void wizard_FinishButtonClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// With no subscriber, Finish neither sets DialogResult nor cancels.
			if (FinishClicked != null)
			{
				// forward the event
				bool finishOk = FinishClicked();
				// OK is set only when the subscriber accepts. Otherwise the dialog stays open so
				// the user can correct the input.
				if (finishOk)
					DialogResult = DialogResult.OK;
				else
					// Do not close the dialog
					e.Cancel = true;
			}
		}
		#endregion

		/// <summary>
		/// Handles the help button in the form's title bar. HelpFile.Show() is called with no
		/// topic.
		/// </summary>
		private void NewDmsConfigurationWizard_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling stops the form's built-in help handling, so only the application help
			// file is shown.
			e.Cancel = true;
			HelpFile.Show();
		}

		#region INewDmsConfigurationView Members

		/// <summary>
		/// Translates between the first page's radio buttons and a DmsConnectionTypes value in both
		/// directions.
		/// </summary>
		public DmsConnectionTypes ConnectionType
		{
			get
			{
				// Radio buttons sharing one parent are mutually exclusive, so at most one test
				// succeeds. If none is checked, the final branch still answers
				// MmpListenForConnection.
				if (radioButtonBatchFileDelimited.Checked)
					return DmsConnectionTypes.BatchFileDelimited;
				else if (radioButtonBatchFileFixed.Checked)
					return DmsConnectionTypes.BatchFileFixed;
				else if (radioButtonKeystrokeBatch.Checked)
					return DmsConnectionTypes.KeystrokeBatch;
				else if (radioButtonKeystrokeLineByLine.Checked)
					return DmsConnectionTypes.KeystrokeLineByLine;
				else if (radioButtonMmpConnectToServer.Checked)
					return DmsConnectionTypes.MmpConnectToServer;
				else if (radioButtonMmpFileTransfer.Checked)
					return DmsConnectionTypes.MmpFileTransfer;
				else if (radioButtonWebServices.Checked)
					return DmsConnectionTypes.WebServices;
				else // radioButtonMmpListenForConnection.Checked
					return DmsConnectionTypes.MmpListenForConnection;
			}
			// Checking one radio button clears the others on the page. Example: setting
			// MmpFileTransfer checks radioButtonMmpFileTransfer and clears the rest, so the getter
			// then reads back MmpFileTransfer.
			set
			{
				// Values not listed here leave the current selection as it was.
				switch (value)
				{
					case DmsConnectionTypes.BatchFileDelimited:
						radioButtonBatchFileDelimited.Checked = true;
						break;
					case DmsConnectionTypes.BatchFileFixed:
						radioButtonBatchFileFixed.Checked = true;
						break;
					case DmsConnectionTypes.KeystrokeBatch:
						radioButtonKeystrokeBatch.Checked = true;
						break;
					case DmsConnectionTypes.KeystrokeLineByLine:
						radioButtonKeystrokeLineByLine.Checked = true;
						break;
					case DmsConnectionTypes.MmpConnectToServer:
						radioButtonMmpConnectToServer.Checked = true;
						break;
					case DmsConnectionTypes.MmpFileTransfer:
						radioButtonMmpFileTransfer.Checked = true;
						break;
					case DmsConnectionTypes.MmpListenForConnection:
						radioButtonMmpListenForConnection.Checked = true;
						break;
					case DmsConnectionTypes.WebServices:
						radioButtonWebServices.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// The getter returns the stored view as it is. The setter stores the field before
		/// updating, because updateHeaders() and updateControl() both read the field, not the
		/// value.
		/// </summary>
		public IBaseConnectionDetailsView ConnectionDetailsView
		{
			get
			{
				return this.connectionDetailsView;
			}
			set
			{
				this.connectionDetailsView = value;
				// Headers come from the view's own ConnectionType, not from the radio buttons.
				// Setting null leaves the previous headers and panel content in place.
				this.updateHeaders();
				this.updateControl();
			}
		}

		/// <summary>
		/// Puts the view's Control in the details panel. A null view leaves the panel as it was.
		/// </summary>
		private void updateControl()
		{
			if (this.connectionDetailsView != null)
			{
				// Only one details control is hosted at a time. Clear detaches the old control
				// without disposing it.
				if (this.panelConnectionDetails.Controls.Count > 0)
				{
					this.panelConnectionDetails.Controls.Clear();
				}

				// Assigning the same view again also works: Clear removes its control, and this
				// line adds it back.
				this.panelConnectionDetails.Controls.Add(this.connectionDetailsView.Control);
				// Docking after the add makes the control fill the panel whatever its designed
				// size.
				this.connectionDetailsView.Control.Dock = DockStyle.Fill;
			}
		}

		/// <summary>
		/// Example: a view whose ConnectionType is KeystrokeBatch sets the title to
		/// HeadBatchKeystroke and the description to HeadDescriptionBatchKeystroke. Any of the
		/// three MMP types sets the HeadMmp pair.
		/// </summary>
		private void updateHeaders()
		{
			if (this.connectionDetailsView != null)
			{
				// Connection types not handled here keep the previous title and description.
				switch (this.connectionDetailsView.ConnectionType)
				{
					case DmsConnectionTypes.BatchFileFixed:
					case DmsConnectionTypes.BatchFileDelimited:
						this.wizardPageConnectionDetails.PageTitle = 
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadBatchFile);
						this.wizardPageConnectionDetails.PageDescription =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadDescriptionBatchFile);
						break;
					case DmsConnectionTypes.KeystrokeBatch:
						this.wizardPageConnectionDetails.PageTitle =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadBatchKeystroke);
						this.wizardPageConnectionDetails.PageDescription =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadDescriptionBatchKeystroke);
						break;
					case DmsConnectionTypes.KeystrokeLineByLine:
						this.wizardPageConnectionDetails.PageTitle =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadKeystroke);
						this.wizardPageConnectionDetails.PageDescription =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadDescriptionKeystroke);
						break;
					case DmsConnectionTypes.MmpConnectToServer:
					case DmsConnectionTypes.MmpListenForConnection:
					case DmsConnectionTypes.MmpFileTransfer:
						this.wizardPageConnectionDetails.PageTitle =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadMmp);
						this.wizardPageConnectionDetails.PageDescription =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadDescriptionMmp);
						break;
					case DmsConnectionTypes.WebServices:
						this.wizardPageConnectionDetails.PageTitle =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadWebService);
						this.wizardPageConnectionDetails.PageDescription =
							LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.HeadDescriptionWebService);
						break;
				}
			}
		}

		/// <summary>
		/// Example: the typed text "  Main DMS " reads back as "Main DMS".
		/// </summary>
		public string ConnectionName
		{
			// The name is trimmed on every read, so a name of only spaces reads as empty.
			// MaxLength limits typed input to 50 characters, and assignments through the setter
			// are not cut.
			get { return textBoxConnectionName.Text.Trim(); }
			// Stores the value exactly as given. Any surrounding spaces are removed only when the
			// name is read back.
			set	{ textBoxConnectionName.Text = value; }
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true when the call comes through Dispose() and false when it comes from
			// a finalizer. Managed components are released only in the first case.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// Runs in both cases. The Form base releases the window and its child controls, which
			// includes the wizard and the details control hosted at that moment.
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.wizard = new DevComponents.DotNetBar.Wizard();
			this.wizardPageTypeOfConnection = new DevComponents.DotNetBar.WizardPage();
			this.radioButtonWebServices = new System.Windows.Forms.RadioButton();
			this.label18 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.labelAdvancedIntegration = new System.Windows.Forms.Label();
			this.labelBatchfile = new System.Windows.Forms.Label();
			this.labelKeystroke = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label16 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label10 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label15 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.radioButtonMmpFileTransfer = new System.Windows.Forms.RadioButton();
			this.radioButtonMmpListenForConnection = new System.Windows.Forms.RadioButton();
			this.radioButtonMmpConnectToServer = new System.Windows.Forms.RadioButton();
			this.radioButtonBatchFileFixed = new System.Windows.Forms.RadioButton();
			this.radioButtonBatchFileDelimited = new System.Windows.Forms.RadioButton();
			this.radioButtonKeystrokeBatch = new System.Windows.Forms.RadioButton();
			this.radioButtonKeystrokeLineByLine = new System.Windows.Forms.RadioButton();
			this.wizardPageConnectionDetails = new DevComponents.DotNetBar.WizardPage();
			this.panelConnectionDetails = new System.Windows.Forms.Panel();
			this.wizardPageFinished = new DevComponents.DotNetBar.WizardPage();
			this.labelToEditLater = new System.Windows.Forms.Label();
			this.labelClickFinish = new System.Windows.Forms.Label();
			this.labelFinished = new System.Windows.Forms.Label();
			this.labelCongratulations = new System.Windows.Forms.Label();
			this.textBoxConnectionName = new System.Windows.Forms.TextBox();
			this.labelTypeName = new System.Windows.Forms.Label();
			this.wizard.SuspendLayout();
			this.wizardPageTypeOfConnection.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.wizardPageConnectionDetails.SuspendLayout();
			this.wizardPageFinished.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizard
			// 
			this.wizard.BackButtonWidth = 75;
			this.wizard.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.wizard.ButtonHeight = 23;
			this.wizard.CancelButtonWidth = 75;
			this.wizard.Cursor = System.Windows.Forms.Cursors.Default;
			this.wizard.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizard.FinishButtonTabIndex = 3;
			this.wizard.FinishButtonWidth = 75;
			this.wizard.FooterStyle.BackColor = System.Drawing.SystemColors.Control;
			this.wizard.FooterStyle.BackColorGradientAngle = 90;
			this.wizard.FooterStyle.BorderBottomWidth = 1;
			this.wizard.FooterStyle.BorderColor = System.Drawing.SystemColors.Control;
			this.wizard.FooterStyle.BorderLeftWidth = 1;
			this.wizard.FooterStyle.BorderRightWidth = 1;
			this.wizard.FooterStyle.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Etched;
			this.wizard.FooterStyle.BorderTopColor = System.Drawing.SystemColors.Control;
			this.wizard.FooterStyle.BorderTopWidth = 1;
			this.wizard.FooterStyle.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
			this.wizard.FooterStyle.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
			this.wizard.HeaderHeight = 86;
			this.wizard.HeaderImageSize = new System.Drawing.Size(64, 64);
			this.wizard.HeaderImageVisible = false;
			this.wizard.HeaderStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.wizard.HeaderStyle.BackColorGradientAngle = 90;
			this.wizard.HeaderStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Etched;
			this.wizard.HeaderStyle.BorderBottomWidth = 1;
			this.wizard.HeaderStyle.BorderColor = System.Drawing.SystemColors.Control;
			this.wizard.HeaderStyle.BorderLeftWidth = 1;
			this.wizard.HeaderStyle.BorderRightWidth = 1;
			this.wizard.HeaderStyle.BorderTopWidth = 1;
			this.wizard.HeaderStyle.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
			this.wizard.HeaderStyle.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
			this.wizard.HelpButtonVisible = false;
			this.wizard.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
			this.wizard.Location = new System.Drawing.Point(0, 0);
			this.wizard.Margin = new System.Windows.Forms.Padding(0);
			this.wizard.Name = "wizard";
			this.wizard.Size = new System.Drawing.Size(707, 529);
			this.wizard.TabIndex = 0;
			this.wizard.WizardPages.AddRange(new DevComponents.DotNetBar.WizardPage[] {
            this.wizardPageTypeOfConnection,
            this.wizardPageConnectionDetails,
            this.wizardPageFinished});
			this.wizard.FinishButtonClick += new System.ComponentModel.CancelEventHandler(this.wizard_FinishButtonClick);
			this.wizard.WizardPageChanging += new DevComponents.DotNetBar.WizardCancelPageChangeEventHandler(this.wizard_WizardPageChanging);
			// 
			// wizardPageTypeOfConnection
			// 
			this.wizardPageTypeOfConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.wizardPageTypeOfConnection.AntiAlias = false;
			this.wizardPageTypeOfConnection.Controls.Add(this.radioButtonWebServices);
			this.wizardPageTypeOfConnection.Controls.Add(this.label18);
			this.wizardPageTypeOfConnection.Controls.Add(this.label13);
			this.wizardPageTypeOfConnection.Controls.Add(this.label11);
			this.wizardPageTypeOfConnection.Controls.Add(this.labelAdvancedIntegration);
			this.wizardPageTypeOfConnection.Controls.Add(this.labelBatchfile);
			this.wizardPageTypeOfConnection.Controls.Add(this.labelKeystroke);
			this.wizardPageTypeOfConnection.Controls.Add(this.groupBox2);
			this.wizardPageTypeOfConnection.Controls.Add(this.groupBox1);
			this.wizardPageTypeOfConnection.Controls.Add(this.groupBox3);
			this.wizardPageTypeOfConnection.Controls.Add(this.label1);
			this.wizardPageTypeOfConnection.Controls.Add(this.radioButtonMmpFileTransfer);
			this.wizardPageTypeOfConnection.Controls.Add(this.radioButtonMmpListenForConnection);
			this.wizardPageTypeOfConnection.Controls.Add(this.radioButtonMmpConnectToServer);
			this.wizardPageTypeOfConnection.Controls.Add(this.radioButtonBatchFileFixed);
			this.wizardPageTypeOfConnection.Controls.Add(this.radioButtonBatchFileDelimited);
			this.wizardPageTypeOfConnection.Controls.Add(this.radioButtonKeystrokeBatch);
			this.wizardPageTypeOfConnection.Controls.Add(this.radioButtonKeystrokeLineByLine);
			this.wizardPageTypeOfConnection.Location = new System.Drawing.Point(7, 98);
			this.wizardPageTypeOfConnection.Name = "wizardPageTypeOfConnection";
			this.wizardPageTypeOfConnection.PageDescription = "Select the type of the connection";
			this.wizardPageTypeOfConnection.PageTitle = "Type of Connection";
			this.wizardPageTypeOfConnection.Style.BackgroundImagePosition = DevComponents.DotNetBar.eStyleBackgroundImage.TopLeft;
			this.wizardPageTypeOfConnection.Size = new System.Drawing.Size(693, 373);
			this.wizardPageTypeOfConnection.TabIndex = 7;
			// 
			// radioButtonWebServices
			// 
			this.radioButtonWebServices.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonWebServices.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonWebServices.Location = new System.Drawing.Point(102, 349);
			this.radioButtonWebServices.Name = "radioButtonWebServices";
			this.radioButtonWebServices.Size = new System.Drawing.Size(456, 34);
			this.radioButtonWebServices.TabIndex = 51;
			this.radioButtonWebServices.Text = "Integrate with a web services based DMS";
			this.radioButtonWebServices.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonWebServices.UseVisualStyleBackColor = true;
			this.radioButtonWebServices.Visible = false;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(602, 229);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(22, 13);
			this.label18.TabIndex = 62;
			this.label18.Text = "     ";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(602, 125);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(22, 13);
			this.label13.TabIndex = 63;
			this.label13.Text = "     ";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(602, 23);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(22, 13);
			this.label11.TabIndex = 64;
			this.label11.Text = "     ";
			// 
			// labelAdvancedIntegration
			// 
			this.labelAdvancedIntegration.AutoSize = true;
			this.labelAdvancedIntegration.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.labelAdvancedIntegration.Location = new System.Drawing.Point(88, 212);
			this.labelAdvancedIntegration.Name = "labelAdvancedIntegration";
			this.labelAdvancedIntegration.Size = new System.Drawing.Size(109, 13);
			this.labelAdvancedIntegration.TabIndex = 59;
			this.labelAdvancedIntegration.Text = "Advanced Integration";
			this.labelAdvancedIntegration.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelAdvancedIntegration.Visible = false;
			// 
			// labelBatchfile
			// 
			this.labelBatchfile.AutoSize = true;
			this.labelBatchfile.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.labelBatchfile.Location = new System.Drawing.Point(88, 108);
			this.labelBatchfile.Name = "labelBatchfile";
			this.labelBatchfile.Size = new System.Drawing.Size(51, 13);
			this.labelBatchfile.TabIndex = 60;
			this.labelBatchfile.Text = "Batch file";
			this.labelBatchfile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelBatchfile.Visible = false;
			// 
			// labelKeystroke
			// 
			this.labelKeystroke.AutoSize = true;
			this.labelKeystroke.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.labelKeystroke.Location = new System.Drawing.Point(88, 6);
			this.labelKeystroke.Name = "labelKeystroke";
			this.labelKeystroke.Size = new System.Drawing.Size(54, 13);
			this.labelKeystroke.TabIndex = 61;
			this.labelKeystroke.Text = "Keystroke";
			this.labelKeystroke.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label16);
			this.groupBox2.Location = new System.Drawing.Point(95, 219);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(515, 2);
			this.groupBox2.TabIndex = 57;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "groupBox3";
			this.groupBox2.Visible = false;
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(506, -7);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(22, 13);
			this.label16.TabIndex = 38;
			this.label16.Text = "     ";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Location = new System.Drawing.Point(95, 115);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(515, 2);
			this.groupBox1.TabIndex = 58;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "groupBox3";
			this.groupBox1.Visible = false;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(506, -7);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(22, 13);
			this.label10.TabIndex = 38;
			this.label10.Text = "     ";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label15);
			this.groupBox3.Location = new System.Drawing.Point(95, 13);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(515, 2);
			this.groupBox3.TabIndex = 56;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "groupBox3";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(506, -7);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(22, 13);
			this.label15.TabIndex = 38;
			this.label15.Text = "     ";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(137, 183);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(0, 13);
			this.label1.TabIndex = 55;
			// 
			// radioButtonMmpFileTransfer
			// 
			this.radioButtonMmpFileTransfer.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonMmpFileTransfer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonMmpFileTransfer.Location = new System.Drawing.Point(102, 312);
			this.radioButtonMmpFileTransfer.Name = "radioButtonMmpFileTransfer";
			this.radioButtonMmpFileTransfer.Size = new System.Drawing.Size(456, 34);
			this.radioButtonMmpFileTransfer.TabIndex = 50;
			this.radioButtonMmpFileTransfer.Text = "Write files containing MMP messages to communicate with the DMS";
			this.radioButtonMmpFileTransfer.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonMmpFileTransfer.UseVisualStyleBackColor = true;
			this.radioButtonMmpFileTransfer.Visible = false;
			// 
			// radioButtonMmpListenForConnection
			// 
			this.radioButtonMmpListenForConnection.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonMmpListenForConnection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonMmpListenForConnection.Location = new System.Drawing.Point(102, 275);
			this.radioButtonMmpListenForConnection.Name = "radioButtonMmpListenForConnection";
			this.radioButtonMmpListenForConnection.Size = new System.Drawing.Size(456, 34);
			this.radioButtonMmpListenForConnection.TabIndex = 49;
			this.radioButtonMmpListenForConnection.Text = "Listen for TCP/IP connections from an MMP server";
			this.radioButtonMmpListenForConnection.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonMmpListenForConnection.UseVisualStyleBackColor = true;
			this.radioButtonMmpListenForConnection.Visible = false;
			// 
			// radioButtonMmpConnectToServer
			// 
			this.radioButtonMmpConnectToServer.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonMmpConnectToServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonMmpConnectToServer.Location = new System.Drawing.Point(102, 238);
			this.radioButtonMmpConnectToServer.Name = "radioButtonMmpConnectToServer";
			this.radioButtonMmpConnectToServer.Size = new System.Drawing.Size(456, 34);
			this.radioButtonMmpConnectToServer.TabIndex = 48;
			this.radioButtonMmpConnectToServer.Text = "Connect to an MMP server using TCP/IP";
			this.radioButtonMmpConnectToServer.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonMmpConnectToServer.UseVisualStyleBackColor = true;
			this.radioButtonMmpConnectToServer.Visible = false;
			// 
			// radioButtonBatchFileFixed
			// 
			this.radioButtonBatchFileFixed.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonBatchFileFixed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonBatchFileFixed.Location = new System.Drawing.Point(102, 170);
			this.radioButtonBatchFileFixed.Name = "radioButtonBatchFileFixed";
			this.radioButtonBatchFileFixed.Size = new System.Drawing.Size(456, 34);
			this.radioButtonBatchFileFixed.TabIndex = 51;
			this.radioButtonBatchFileFixed.Text = "Write a file containing the list of parts, each field having a fixed width";
			this.radioButtonBatchFileFixed.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonBatchFileFixed.UseVisualStyleBackColor = true;
			this.radioButtonBatchFileFixed.Visible = false;
			// 
			// radioButtonBatchFileDelimited
			// 
			this.radioButtonBatchFileDelimited.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonBatchFileDelimited.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonBatchFileDelimited.Location = new System.Drawing.Point(102, 131);
			this.radioButtonBatchFileDelimited.Name = "radioButtonBatchFileDelimited";
			this.radioButtonBatchFileDelimited.Size = new System.Drawing.Size(498, 34);
			this.radioButtonBatchFileDelimited.TabIndex = 54;
			this.radioButtonBatchFileDelimited.Text = "Write a file containing the list of parts, fields seperated by delimiters";
			this.radioButtonBatchFileDelimited.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonBatchFileDelimited.UseVisualStyleBackColor = true;
			this.radioButtonBatchFileDelimited.Visible = false;
			// 
			// radioButtonKeystrokeBatch
			// 
			this.radioButtonKeystrokeBatch.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonKeystrokeBatch.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonKeystrokeBatch.Location = new System.Drawing.Point(102, 67);
			this.radioButtonKeystrokeBatch.Name = "radioButtonKeystrokeBatch";
			this.radioButtonKeystrokeBatch.Size = new System.Drawing.Size(456, 34);
			this.radioButtonKeystrokeBatch.TabIndex = 53;
			this.radioButtonKeystrokeBatch.Text = "Send in a batch";
			this.radioButtonKeystrokeBatch.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonKeystrokeBatch.UseVisualStyleBackColor = true;
			// 
			// radioButtonKeystrokeLineByLine
			// 
			this.radioButtonKeystrokeLineByLine.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonKeystrokeLineByLine.Checked = true;
			this.radioButtonKeystrokeLineByLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioButtonKeystrokeLineByLine.Location = new System.Drawing.Point(102, 30);
			this.radioButtonKeystrokeLineByLine.Name = "radioButtonKeystrokeLineByLine";
			this.radioButtonKeystrokeLineByLine.Size = new System.Drawing.Size(456, 34);
			this.radioButtonKeystrokeLineByLine.TabIndex = 52;
			this.radioButtonKeystrokeLineByLine.TabStop = true;
			this.radioButtonKeystrokeLineByLine.Text = "Send line by line";
			this.radioButtonKeystrokeLineByLine.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.radioButtonKeystrokeLineByLine.UseVisualStyleBackColor = true;
			// 
			// wizardPageConnectionDetails
			// 
			this.wizardPageConnectionDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.wizardPageConnectionDetails.AntiAlias = false;
			this.wizardPageConnectionDetails.Controls.Add(this.panelConnectionDetails);
			this.wizardPageConnectionDetails.Location = new System.Drawing.Point(7, 98);
			this.wizardPageConnectionDetails.Name = "wizardPageConnectionDetails";
			this.wizardPageConnectionDetails.PageDescription = "< Wizard step description >";
			this.wizardPageConnectionDetails.PageTitle = "< Wizard step title >";
			this.wizardPageConnectionDetails.Style.BackgroundImagePosition = DevComponents.DotNetBar.eStyleBackgroundImage.TopLeft;
			this.wizardPageConnectionDetails.Size = new System.Drawing.Size(693, 373);
			this.wizardPageConnectionDetails.TabIndex = 8;
			// 
			// panelConnectionDetails
			// 
			this.panelConnectionDetails.Location = new System.Drawing.Point(84, 0);
			this.panelConnectionDetails.Name = "panelConnectionDetails";
			this.panelConnectionDetails.Size = new System.Drawing.Size(527, 373);
			this.panelConnectionDetails.TabIndex = 0;
			// 
			// wizardPageFinished
			// 
			this.wizardPageFinished.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.wizardPageFinished.AntiAlias = false;
			this.wizardPageFinished.Controls.Add(this.labelToEditLater);
			this.wizardPageFinished.Controls.Add(this.labelClickFinish);
			this.wizardPageFinished.Controls.Add(this.labelFinished);
			this.wizardPageFinished.Controls.Add(this.labelCongratulations);
			this.wizardPageFinished.Controls.Add(this.textBoxConnectionName);
			this.wizardPageFinished.Controls.Add(this.labelTypeName);
			this.wizardPageFinished.Location = new System.Drawing.Point(7, 98);
			this.wizardPageFinished.Name = "wizardPageFinished";
			this.wizardPageFinished.Size = new System.Drawing.Size(693, 373);
			this.wizardPageFinished.TabIndex = 9;
			// 
			// labelToEditLater
			// 
			this.labelToEditLater.Location = new System.Drawing.Point(121, 186);
			this.labelToEditLater.Name = "labelToEditLater";
			this.labelToEditLater.Size = new System.Drawing.Size(451, 60);
			this.labelToEditLater.TabIndex = 5;
			this.labelToEditLater.Text = "To edit this connection later, select the connection from the Selected DMS Connec" +
    "tions list and click the Settings... button.";
			// 
			// labelClickFinish
			// 
			this.labelClickFinish.AutoSize = true;
			this.labelClickFinish.Location = new System.Drawing.Point(121, 300);
			this.labelClickFinish.Name = "labelClickFinish";
			this.labelClickFinish.Size = new System.Drawing.Size(345, 13);
			this.labelClickFinish.TabIndex = 7;
			this.labelClickFinish.Text = "Click Finish to add this configuration to your selected DMS connections.";
			// 
			// labelFinished
			// 
			this.labelFinished.AutoSize = true;
			this.labelFinished.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelFinished.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelFinished.Location = new System.Drawing.Point(121, 30);
			this.labelFinished.Name = "labelFinished";
			this.labelFinished.Size = new System.Drawing.Size(54, 13);
			this.labelFinished.TabIndex = 8;
			this.labelFinished.Text = "Finished";
			// 
			// labelCongratulations
			// 
			this.labelCongratulations.AutoSize = true;
			this.labelCongratulations.Location = new System.Drawing.Point(121, 61);
			this.labelCongratulations.Name = "labelCongratulations";
			this.labelCongratulations.Size = new System.Drawing.Size(370, 13);
			this.labelCongratulations.TabIndex = 6;
			this.labelCongratulations.Text = "Congratulations, you have succesfully configured your new DMS connection.";
			// 
			// textBoxConnectionName
			// 
			this.textBoxConnectionName.Location = new System.Drawing.Point(124, 112);
			this.textBoxConnectionName.MaxLength = 50;
			this.textBoxConnectionName.Name = "textBoxConnectionName";
			this.textBoxConnectionName.Size = new System.Drawing.Size(277, 20);
			this.textBoxConnectionName.TabIndex = 4;
			// 
			// labelTypeName
			// 
			this.labelTypeName.BackColor = System.Drawing.SystemColors.Control;
			this.labelTypeName.Location = new System.Drawing.Point(121, 91);
			this.labelTypeName.Name = "labelTypeName";
			this.labelTypeName.Size = new System.Drawing.Size(465, 17);
			this.labelTypeName.TabIndex = 3;
			this.labelTypeName.Text = "Type a name you want for this connection:";
			// 
			// NewDmsConfigurationWizard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(707, 529);
			this.Controls.Add(this.wizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewDmsConfigurationWizard";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New DMS Configuration Wizard";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.NewDmsConfigurationWizard_HelpButtonClicked);
			this.Load += new System.EventHandler(this.NewDmsConfigurationWizard_Load);
			this.wizard.ResumeLayout(false);
			this.wizardPageTypeOfConnection.ResumeLayout(false);
			this.wizardPageTypeOfConnection.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.wizardPageConnectionDetails.ResumeLayout(false);
			this.wizardPageFinished.ResumeLayout(false);
			this.wizardPageFinished.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
