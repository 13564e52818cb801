/*
 * A modal dialog that edits a DmsConnection in place, using only its first connection entry and
 * first MMP settings entry. The constructor fills the encoding, mode and version lists, then
 * copies stored values into the controls through the wrapper properties. OK maps the mode index to
 * a DmsConnectionTypes value, checks the fields that mode needs, writes everything back and
 * closes. The version list handler and the Customize dialog write into the settings object as soon
 * as they act, so those changes stay even if the dialog is later cancelled. The two delay values
 * are never written to settings; the caller reads them from DelayMessages and DelayMessageBy.
 */
namespace MMPTest
{
	using System;
	using Belrera.DMSIntegration.MMP;
	using Belrera.DMSIntegration.Data;
	using Belrera.Common;
	using System.Windows.Forms;
	using System.IO;
	using System.Text;

	public class AdvancedSettingsForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NumericUpDown numericUpDownTimeout;
		private System.Windows.Forms.ComboBox comboBoxTextEncoding;
		private System.Windows.Forms.NumericUpDown numericUpDownMaxResults;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelMaxResults;
		private System.Windows.Forms.Label labelTimeout;
		private System.Windows.Forms.Label labelTextEncoding;
		private System.Windows.Forms.CheckBox checkBoxDelayMessages;
		private System.Windows.Forms.NumericUpDown numericUpDownDelay;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.NumericUpDown numericUpDownUserPort;
		private System.Windows.Forms.Button buttonSelectServer;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.Button buttonSelectImportFolderLocation;
		private System.Windows.Forms.TextBox textBoxImportFileName;
		private System.Windows.Forms.TextBox textBoxImportFolderLocation;
		private System.Windows.Forms.Label labelImportFileName;
		private System.Windows.Forms.Label labelImportFolderLocation;
		private System.Windows.Forms.Button buttonSelectExportFolderLocation;
		private System.Windows.Forms.TextBox textBoxExportFolderLocation;
		private System.Windows.Forms.TextBox textBoxExportFileName;
		private System.Windows.Forms.Label labelExportFileName;
		private System.Windows.Forms.Label labelExportFolderLocation;
		private System.Windows.Forms.Label labelMMPType;
		private System.Windows.Forms.ComboBox comboBoxMmpType;
		private System.Windows.Forms.Button buttonReset;
		/// <summary>
		/// The caller's object, changed in place rather than copied; Settings returns this same
		/// instance.
		/// </summary>
		private Belrera.DMSIntegration.Data.DmsConnection settings;
		private System.Windows.Forms.Label labelMMPVersion;
		private System.Windows.Forms.ComboBox comboBoxMMPVersion;
		private System.Windows.Forms.Button buttonDelimiters;
		private System.Windows.Forms.Label label1;

		public AdvancedSettingsForm(DmsConnection settings, bool delayMessages, int delayMessagesBy)
		{
			InitializeComponent();
			this.settings = settings;

			// Text Encoding  
			EncodingInfo[] ei = Encoding.GetEncodings();
			// Sorts the encodings alphabetically by display name so the list is easy to scan;
			// SelectedValue then matches entries by CodePage.
			Array.Sort(ei,new Comparison<EncodingInfo>(compareEncodings));
			comboBoxTextEncoding.DataSource = ei;
			comboBoxTextEncoding.DisplayMember = "DisplayName";
			comboBoxTextEncoding.ValueMember ="CodePage";

			// MMP Type  
			comboBoxMmpType.Items.AddRange(new object[]{"MMP listen for connections", 
														   "MMP connect to server", 
														   "MMP write files"});
			comboBoxMMPVersion.Items.AddRange(MicrocatMessagingProtocol.GetMmpVersions().ToArray());
			// Selecting the stored version raises SelectedIndexChanged, which enables or disables
			// Customize. Because the versions match, the handler keeps the stored delimiters. If
			// no version matches, nothing is selected and the button keeps its designer state.
			foreach (MmpVersionInfo mmpVersion in comboBoxMMPVersion.Items)
			{
				if (mmpVersion.Version == settings.MmpSettings[0].Version)
				{
					comboBoxMMPVersion.SelectedItem = mmpVersion;
				}
			}
			// If delayMessages is true, the CheckedChanged handler enables the delay box. If it is
			// false, Checked does not change, no event fires, and the box stays disabled from the
			// designer.
			DelayMessages = delayMessages;
			DelayMessageBy = delayMessagesBy;
			EncodingCodePage = settings.MmpSettings[0].TextEncoding;
			// The NumericUpDown setters throw ArgumentOutOfRangeException outside the designer
			// ranges. Max results must be 1–999, timeout 10–600, delay 0–100000 and port 1–65535,
			// so stored values must already lie within them.
			InquiryMaxResults = settings.MmpSettings[0].InquiryResultsLimit;
			InquiryTimeout = settings.MmpSettings[0].InquiryTimeout;
			ServerName = settings.MmpSettings[0].Server;
			PortNumber =  settings.MmpSettings[0].ServerPort;
			OutFileName = settings.MmpSettings[0].ExportFileName;
			OutFolder = settings.MmpSettings[0].ExportFolderLocation;
			InFileName = settings.MmpSettings[0].ImportFileName;
			InFolder = settings.MmpSettings[0].ImportFolderLocation;
			DmsConnectionTypes connType = EnumHelper.StringToEnum(settings.ConnectionSettings[0].ConnectionType, DmsConnectionTypes.MmpListenForConnection);
			// Any other connection type leaves SelectedIndex at -1, which buttonOK_Click treats as
			// listen.
			switch (connType)
			{
				case DmsConnectionTypes.MmpListenForConnection:
					comboBoxMmpType.SelectedIndex = 0;
					break;
				case DmsConnectionTypes.MmpConnectToServer:
					comboBoxMmpType.SelectedIndex = 1;
					break;
				case DmsConnectionTypes.MmpFileTransfer:
					comboBoxMmpType.SelectedIndex = 2;
					break;
			}
		}

		/// <summary>
		/// Culture-sensitive comparison of display names, used only by the Array.Sort above.
		/// </summary>
		private int compareEncodings(EncodingInfo encoding1, EncodingInfo encoding2)
		{
			return string.Compare(encoding1.DisplayName, encoding2.DisplayName);
		}

		public DmsConnection Settings
		{
			get { return settings;}
		}

		public bool DelayMessages
		{
			get { return checkBoxDelayMessages.Checked;}
			set { checkBoxDelayMessages.Checked = value;}
		}

		public int DelayMessageBy
		{
			get { return (int)numericUpDownDelay.Value;}
			set { numericUpDownDelay.Value = value;}
		}

		public int InquiryMaxResults
		{
			get { return (int)numericUpDownMaxResults.Value;}
			set { numericUpDownMaxResults.Value = value;}
		}

		public int InquiryTimeout
		{
			get { return (int)numericUpDownTimeout.Value;}
			set { numericUpDownTimeout.Value = value;}
		}

		/// <summary>
		/// 0 stands for the system default code page in both directions. For example, if the
		/// default were 1252, choosing that entry reads back as 0, and setting 0 selects it again.
		/// A null selection also reads as 0.
		/// </summary>
		public int EncodingCodePage
		{
			get 
			{ 
				EncodingInfo ei = this.comboBoxTextEncoding.SelectedItem as EncodingInfo;
				if (ei == null || ei.CodePage == Encoding.Default.CodePage)
				{
					return 0;
				}
				return ei.CodePage;
			}
			set
			{
				if (value == 0)
				{
					this.comboBoxTextEncoding.SelectedValue = Encoding.Default.CodePage;
				}
				else
				{
					this.comboBoxTextEncoding.SelectedValue = value;
				}
			}
		}
		/// <summary>
		/// Exposed as a string because the settings store ports as strings. 1998 becomes "1998".
		/// The setter uses Convert.ToDecimal, so the text must be numeric and within 1–65535.
		/// </summary>
		public string PortNumber
		{
			get { return (numericUpDownUserPort.Value.ToString()); }
			set { numericUpDownUserPort.Value = System.Convert.ToDecimal(value); }
		}

		public string ServerName
		{
			get { return textBoxServer.Text;}
			set { textBoxServer.Text = value;}
		}
		
		public string InFolder
		{
			get { return textBoxImportFolderLocation.Text; }
			set { textBoxImportFolderLocation.Text = value; }
		}
				
		public string InFileName
		{
			get { return textBoxImportFileName.Text; }
			set { textBoxImportFileName.Text = value; }
		}
		
		public string OutFolder
		{
			get { return textBoxExportFolderLocation.Text; }
			set { textBoxExportFolderLocation.Text = value; }
		}
        
		public string OutFileName
		{
			get { return textBoxExportFileName.Text; }
			set { textBoxExportFileName.Text = value; }
		}

		/// <summary>
		/// Keeps the delay box editable only while delaying is switched on.
		/// </summary>
		private void checkBoxDelayMessages_CheckedChanged(object sender, System.EventArgs e)
		{
			numericUpDownDelay.Enabled = checkBoxDelayMessages.Checked;
            
		}

        
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			DmsConnectionTypes connType = DmsConnectionTypes.MmpListenForConnection;
			// Mirrors the constructor mapping; any unexpected index, including -1, falls back to
			// listen.
			switch (comboBoxMmpType.SelectedIndex)
			{
				case 2:
					connType = DmsConnectionTypes.MmpFileTransfer;
					break;
				case 1:
					connType = DmsConnectionTypes.MmpConnectToServer;
					break;
				case 0:
				default:
					connType = DmsConnectionTypes.MmpListenForConnection;
					break;
			}
			if (connType == DmsConnectionTypes.MmpConnectToServer)
			{
				if (ServerName == null || ServerName == string.Empty)
				{
					MessageBox.Show(this, "Server name must be specified", "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return ;
				}
			}	
			// File mode needs all four fields, since reading and writing both use them.
			if (connType == DmsConnectionTypes.MmpFileTransfer)
			{
				if (InFileName == null || InFileName == string.Empty || OutFileName == null || OutFileName == string.Empty 
					|| InFolder == null || InFolder == string.Empty ||OutFolder == null || OutFolder == string.Empty)
				{
					MessageBox.Show(this, "Import and Export folders and file names must be specified", "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return ;
				}
			}
			// Runs in every mode and uses exact string equality. The same folder and file name for
			// both sides is refused even when files are not in use.
			if (InFileName == OutFileName
				&& InFolder == OutFolder )
            	{
                		MessageBox.Show(this, "Import and Export file cannot be the same.", "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    		return ;
            	}
			//first set the correct type
			settings.ConnectionSettings[0].ConnectionType = connType.ToString();
			// Only reached after validation passes. Up to here an invalid form leaves these fields
			// of settings untouched.
			settings.MmpSettings[0].TextEncoding = EncodingCodePage;
			settings.MmpSettings[0].InquiryResultsLimit = InquiryMaxResults;
			settings.MmpSettings[0].InquiryTimeout = InquiryTimeout;
			settings.MmpSettings[0].Server = ServerName;
			settings.MmpSettings[0].ServerPort = PortNumber ;
			// A single port control feeds both the client and listening port, so the two are
			// always stored equal here.
			settings.MmpSettings[0].ListeningPort = PortNumber ;
			settings.MmpSettings[0].ExportFileName = OutFileName;
    			settings.MmpSettings[0].ExportFolderLocation = OutFolder;
    			settings.MmpSettings[0].ImportFileName = InFileName;
    			settings.MmpSettings[0].ImportFolderLocation = InFolder;
			// The version is written only when an MmpVersionInfo is selected; otherwise the stored
			// version is kept.
			MmpVersionInfo mmpVersion = comboBoxMMPVersion.SelectedItem as MmpVersionInfo;
			if (mmpVersion != null)
			{
				settings.MmpSettings[0].Version = mmpVersion.Version;
			}

			// Setting DialogResult tells a ShowDialog caller that OK was accepted; it should then
			// read Settings and the delay properties.
			DialogResult = DialogResult.OK;
			Close();
		}

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void buttonSelectImportFolderLocation_Click(object sender, System.EventArgs e)
        {
            this.setFolderPath(textBoxImportFolderLocation);
        }

        private void buttonSelectExportFolderLocation_Click(object sender, System.EventArgs e)
        {

            this.setFolderPath(textBoxExportFolderLocation);
        }

        private void buttonSelectServer_Click(object sender, System.EventArgs e)
        {
            this.setComputerPath(textBoxServer);
        }


        /// <summary>
        /// The text box changes only when ChooseFolder returns true, so dismissing the picker keeps
        /// the typed path. The search starts at My Computer.
        /// </summary>
        private void setFolderPath(TextBox destination)
        {

            FileManager submit = new FileManager();
            string newPath = string.Empty;
            if (submit.ChooseFolder(this, Environment.SpecialFolder.MyComputer, out newPath))
                destination.Text = newPath;
        }


        private void setComputerPath(TextBox destination)
        {
            FileManager submit = new FileManager();
            string newPath = string.Empty;
            // As with folders, the server box changes only when a computer was actually chosen.
            if (submit.ChooseComputer(this, out newPath))
                destination.Text = newPath;

        }

        /// <summary>
        /// Resets only the controls; nothing reaches settings until OK. The version changes below
        /// are the exception, because they raise the version handler, which can overwrite the
        /// stored delimiters with that version's defaults.
        /// </summary>
        private void buttonReset_Click(object sender, System.EventArgs e)
        {
			comboBoxMmpType.SelectedIndex = 0;
			numericUpDownUserPort.Value = 1998;
			textBoxServer.Text ="localhost";
			textBoxImportFileName.Text = "in.txt";
            // The folder is "mmp" under the root of the current directory's drive, e.g. a current
            // directory of D:\work\app gives D:\mmp.
            textBoxImportFolderLocation.Text = Path.Combine(Directory.GetDirectoryRoot(Directory.GetCurrentDirectory()), "mmp");
			textBoxExportFileName.Text = "out.txt";
			textBoxExportFolderLocation.Text = Path.Combine(Directory.GetDirectoryRoot(Directory.GetCurrentDirectory()), "mmp");
			numericUpDownTimeout.Value = 10;
			EncodingCodePage = Encoding.Default.CodePage;
			numericUpDownMaxResults.Value = 100;
			numericUpDownDelay.Value = 1000;
			checkBoxDelayMessages.Checked = false;
			// Index 0 is chosen first so there is a selection even if no version is marked
			// default; the loop then moves to the default one, the last if several.
			comboBoxMMPVersion.SelectedIndex = 0;
			foreach (MmpVersionInfo mmpVersion in comboBoxMMPVersion.Items)
			{
				if (mmpVersion.IsDefault)
				{
					comboBoxMMPVersion.SelectedItem = mmpVersion;
				}
			}
        }

        /// <summary>
        /// Edits the six delimiter sequences straight on settings, not on the controls, and only
        /// when the nested dialog returns OK. The using block disposes the nested dialog on every
        /// path.
        /// </summary>
        private void buttonDelimiters_Click(object sender, System.EventArgs e)
        {
			if (comboBoxMMPVersion.SelectedItem is MmpVersionInfo)
			{
				using (DelimitersForm delimitersForm = new DelimitersForm())
				{
			  		delimitersForm.StartDelimiter = settings.MmpSettings[0].StartSequence;
			  		delimitersForm.EndDelimiter = settings.MmpSettings[0].EndSequence;
			  		delimitersForm.FieldDelimiter = settings.MmpSettings[0].FieldSequence;
			  		delimitersForm.RecordDelimiter = settings.MmpSettings[0].RecordSequence;
			  		delimitersForm.RepeatingFieldDelimiter = settings.MmpSettings[0].RepeatingFieldSequence;
			  		delimitersForm.RepeatingRecordDelimiter = settings.MmpSettings[0].RepeatingRecordSequence;
			  		if (delimitersForm.ShowDialog(this) == DialogResult.OK)
			  		{
			  			settings.MmpSettings[0].StartSequence = delimitersForm.StartDelimiter;
			  			settings.MmpSettings[0].EndSequence = delimitersForm.EndDelimiter;
			  			settings.MmpSettings[0].FieldSequence = delimitersForm.FieldDelimiter;
			  			settings.MmpSettings[0].RecordSequence = delimitersForm.RecordDelimiter;
			  			settings.MmpSettings[0].RepeatingFieldSequence = delimitersForm.RepeatingFieldDelimiter;
			  			settings.MmpSettings[0].RepeatingRecordSequence = delimitersForm.RepeatingRecordDelimiter;
			  		}
			  

				}
			}
        }

		private void comboBoxMMPVersion_SelectedIndexChanged(object sender, EventArgs e)
		{

			MmpVersionInfo mmpVersion = comboBoxMMPVersion.SelectedItem as MmpVersionInfo;
			// Customize is available only for delimited formats.
			buttonDelimiters.Enabled = (mmpVersion.MmpFormat == MmpFormat.Delimited);
			// Changing to a different version resets all six delimiter sequences to that version's
			// defaults, so any custom delimiters are discarded. Reselecting the current version
			// leaves them alone.
			if (mmpVersion != null && settings.MmpSettings[0].Version != mmpVersion.Version)
			{
				settings.MmpSettings[0].Version = mmpVersion.Version; 	
				settings.MmpSettings[0].StartSequence = mmpVersion.DefaultStartSequence;
				settings.MmpSettings[0].EndSequence = mmpVersion.DefaultEndSequence;
				settings.MmpSettings[0].FieldSequence = mmpVersion.DefaultFieldSequence;
				settings.MmpSettings[0].RecordSequence = mmpVersion.DefaultRecordSequence;
				settings.MmpSettings[0].RepeatingFieldSequence = mmpVersion.DefaultRepeatFieldSequence;
				settings.MmpSettings[0].RepeatingRecordSequence = mmpVersion.DefaultRepeatRecordSequence;
			}
		}
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Runs whether or not disposing is true, so the base form releases its handle and
            // child controls in both cases.
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.numericUpDownTimeout = new System.Windows.Forms.NumericUpDown();
			this.comboBoxTextEncoding = new System.Windows.Forms.ComboBox();
			this.numericUpDownMaxResults = new System.Windows.Forms.NumericUpDown();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelMaxResults = new System.Windows.Forms.Label();
			this.labelTimeout = new System.Windows.Forms.Label();
			this.labelTextEncoding = new System.Windows.Forms.Label();
			this.checkBoxDelayMessages = new System.Windows.Forms.CheckBox();
			this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
			this.labelPort = new System.Windows.Forms.Label();
			this.numericUpDownUserPort = new System.Windows.Forms.NumericUpDown();
			this.buttonSelectServer = new System.Windows.Forms.Button();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.labelServer = new System.Windows.Forms.Label();
			this.buttonSelectImportFolderLocation = new System.Windows.Forms.Button();
			this.textBoxImportFileName = new System.Windows.Forms.TextBox();
			this.textBoxImportFolderLocation = new System.Windows.Forms.TextBox();
			this.labelImportFileName = new System.Windows.Forms.Label();
			this.labelImportFolderLocation = new System.Windows.Forms.Label();
			this.buttonSelectExportFolderLocation = new System.Windows.Forms.Button();
			this.textBoxExportFolderLocation = new System.Windows.Forms.TextBox();
			this.textBoxExportFileName = new System.Windows.Forms.TextBox();
			this.labelExportFileName = new System.Windows.Forms.Label();
			this.labelExportFolderLocation = new System.Windows.Forms.Label();
			this.labelMMPType = new System.Windows.Forms.Label();
			this.comboBoxMmpType = new System.Windows.Forms.ComboBox();
			this.buttonReset = new System.Windows.Forms.Button();
			this.labelMMPVersion = new System.Windows.Forms.Label();
			this.comboBoxMMPVersion = new System.Windows.Forms.ComboBox();
			this.buttonDelimiters = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeout)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxResults)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownUserPort)).BeginInit();
			this.SuspendLayout();
			// 
			// numericUpDownTimeout
			// 
			this.numericUpDownTimeout.Location = new System.Drawing.Point(302, 251);
			this.numericUpDownTimeout.Maximum = new System.Decimal(new int[] {
            600,
            0,
            0,
            0});
			this.numericUpDownTimeout.Minimum = new System.Decimal(new int[] {
            10,
            0,
            0,
            0});
			this.numericUpDownTimeout.Name = "numericUpDownTimeout";
			this.numericUpDownTimeout.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownTimeout.TabIndex = 3;
			this.numericUpDownTimeout.Value = new System.Decimal(new int[] {
            30,
            0,
            0,
            0});
			// 
			// comboBoxTextEncoding
			// 
			this.comboBoxTextEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTextEncoding.FormattingEnabled = true;
			this.comboBoxTextEncoding.Location = new System.Drawing.Point(168, 277);
			this.comboBoxTextEncoding.Name = "comboBoxTextEncoding";
			this.comboBoxTextEncoding.Size = new System.Drawing.Size(206, 21);
			this.comboBoxTextEncoding.TabIndex = 5;
			// 
			// numericUpDownMaxResults
			// 
			this.numericUpDownMaxResults.Location = new System.Drawing.Point(301, 304);
			this.numericUpDownMaxResults.Maximum = new System.Decimal(new int[] {
            999,
            0,
            0,
            0});
			this.numericUpDownMaxResults.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownMaxResults.Name = "numericUpDownMaxResults";
			this.numericUpDownMaxResults.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownMaxResults.TabIndex = 1;
			this.numericUpDownMaxResults.Value = new System.Decimal(new int[] {
            100,
            0,
            0,
            0});
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(261, 371);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(100, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(156, 371);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(100, 23);
			this.buttonOK.TabIndex = 8;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// labelMaxResults
			// 
			this.labelMaxResults.AutoSize = true;
			this.labelMaxResults.Location = new System.Drawing.Point(36, 306);
			this.labelMaxResults.Name = "labelMaxResults";
			this.labelMaxResults.Size = new System.Drawing.Size(121, 13);
			this.labelMaxResults.TabIndex = 0;
			this.labelMaxResults.Text = "Maximum Inquiry results:";
			// 
			// labelTimeout
			// 
			this.labelTimeout.AutoSize = true;
			this.labelTimeout.Location = new System.Drawing.Point(37, 253);
			this.labelTimeout.Name = "labelTimeout";
			this.labelTimeout.Size = new System.Drawing.Size(127, 13);
			this.labelTimeout.TabIndex = 2;
			this.labelTimeout.Text = "Inquiry timeout (seconds):";
			// 
			// labelTextEncoding
			// 
			this.labelTextEncoding.AutoSize = true;
			this.labelTextEncoding.Location = new System.Drawing.Point(37, 280);
			this.labelTextEncoding.Name = "labelTextEncoding";
			this.labelTextEncoding.Size = new System.Drawing.Size(79, 13);
			this.labelTextEncoding.TabIndex = 4;
			this.labelTextEncoding.Text = "Text Encoding:";
			// 
			// checkBoxDelayMessages
			// 
			this.checkBoxDelayMessages.AutoSize = true;
			this.checkBoxDelayMessages.Location = new System.Drawing.Point(40, 334);
			this.checkBoxDelayMessages.Name = "checkBoxDelayMessages";
			this.checkBoxDelayMessages.Size = new System.Drawing.Size(185, 17);
			this.checkBoxDelayMessages.TabIndex = 6;
			this.checkBoxDelayMessages.Text = "Delay messages by (milliseconds):";
			this.checkBoxDelayMessages.UseVisualStyleBackColor = true;
			this.checkBoxDelayMessages.CheckedChanged += new System.EventHandler(this.checkBoxDelayMessages_CheckedChanged);
			// 
			// numericUpDownDelay
			// 
			this.numericUpDownDelay.Enabled = false;
			this.numericUpDownDelay.Increment = new System.Decimal(new int[] {
            100,
            0,
            0,
            0});
			this.numericUpDownDelay.Location = new System.Drawing.Point(301, 331);
			this.numericUpDownDelay.Maximum = new System.Decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.numericUpDownDelay.Name = "numericUpDownDelay";
			this.numericUpDownDelay.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownDelay.TabIndex = 7;
			this.numericUpDownDelay.Value = new System.Decimal(new int[] {
            1000,
            0,
            0,
            0});
			// 
			// labelPort
			// 
			this.labelPort.Location = new System.Drawing.Point(57, 95);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(38, 18);
			this.labelPort.TabIndex = 1;
			this.labelPort.Text = "Port:";
			this.labelPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// numericUpDownUserPort
			// 
			this.numericUpDownUserPort.Location = new System.Drawing.Point(101, 95);
			this.numericUpDownUserPort.Maximum = new System.Decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numericUpDownUserPort.Minimum = new System.Decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownUserPort.Name = "numericUpDownUserPort";
			this.numericUpDownUserPort.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownUserPort.TabIndex = 4;
			this.numericUpDownUserPort.Value = new System.Decimal(new int[] {
            1998,
            0,
            0,
            0});
			// 
			// buttonSelectServer
			// 
			this.buttonSelectServer.Location = new System.Drawing.Point(348, 120);
			this.buttonSelectServer.Name = "buttonSelectServer";
			this.buttonSelectServer.Size = new System.Drawing.Size(25, 20);
			this.buttonSelectServer.TabIndex = 3;
			this.buttonSelectServer.Text = "...";
			this.buttonSelectServer.UseVisualStyleBackColor = true;
			this.buttonSelectServer.Click += new System.EventHandler(this.buttonSelectServer_Click);
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(103, 121);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(241, 20);
			this.textBoxServer.TabIndex = 2;
			this.textBoxServer.Text = "localhost";
			// 
			// labelServer
			// 
			this.labelServer.Location = new System.Drawing.Point(51, 123);
			this.labelServer.Name = "labelServer";
			this.labelServer.Size = new System.Drawing.Size(44, 18);
			this.labelServer.TabIndex = 82;
			this.labelServer.Text = "Server:";
			this.labelServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// buttonSelectImportFolderLocation
			// 
			this.buttonSelectImportFolderLocation.Location = new System.Drawing.Point(348, 146);
			this.buttonSelectImportFolderLocation.Name = "buttonSelectImportFolderLocation";
			this.buttonSelectImportFolderLocation.Size = new System.Drawing.Size(25, 20);
			this.buttonSelectImportFolderLocation.TabIndex = 1;
			this.buttonSelectImportFolderLocation.Text = "...";
			this.buttonSelectImportFolderLocation.UseVisualStyleBackColor = true;
			this.buttonSelectImportFolderLocation.Click += new System.EventHandler(this.buttonSelectImportFolderLocation_Click);
			// 
			// textBoxImportFileName
			// 
			this.textBoxImportFileName.Location = new System.Drawing.Point(102, 173);
			this.textBoxImportFileName.Name = "textBoxImportFileName";
			this.textBoxImportFileName.Size = new System.Drawing.Size(271, 20);
			this.textBoxImportFileName.TabIndex = 7;
			this.textBoxImportFileName.Text = "in.txt";
			// 
			// textBoxImportFolderLocation
			// 
			this.textBoxImportFolderLocation.Location = new System.Drawing.Point(103, 147);
			this.textBoxImportFolderLocation.Name = "textBoxImportFolderLocation";
			this.textBoxImportFolderLocation.Size = new System.Drawing.Size(241, 20);
			this.textBoxImportFolderLocation.TabIndex = 5;
			this.textBoxImportFolderLocation.Text = "C:\\mmp";
			// 
			// labelImportFileName
			// 
			this.labelImportFileName.AutoSize = true;
			this.labelImportFileName.Location = new System.Drawing.Point(60, 179);
			this.labelImportFileName.Name = "labelImportFileName";
			this.labelImportFileName.Size = new System.Drawing.Size(35, 13);
			this.labelImportFileName.TabIndex = 78;
			this.labelImportFileName.Text = "In file:";
			this.labelImportFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelImportFolderLocation
			// 
			this.labelImportFolderLocation.AutoSize = true;
			this.labelImportFolderLocation.Location = new System.Drawing.Point(47, 150);
			this.labelImportFolderLocation.Name = "labelImportFolderLocation";
			this.labelImportFolderLocation.Size = new System.Drawing.Size(48, 13);
			this.labelImportFolderLocation.TabIndex = 75;
			this.labelImportFolderLocation.Text = "In folder:";
			this.labelImportFolderLocation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// buttonSelectExportFolderLocation
			// 
			this.buttonSelectExportFolderLocation.Location = new System.Drawing.Point(348, 198);
			this.buttonSelectExportFolderLocation.Name = "buttonSelectExportFolderLocation";
			this.buttonSelectExportFolderLocation.Size = new System.Drawing.Size(25, 20);
			this.buttonSelectExportFolderLocation.TabIndex = 85;
			this.buttonSelectExportFolderLocation.Text = "...";
			this.buttonSelectExportFolderLocation.UseVisualStyleBackColor = true;
			this.buttonSelectExportFolderLocation.Click += new System.EventHandler(this.buttonSelectExportFolderLocation_Click);
			// 
			// textBoxExportFolderLocation
			// 
			this.textBoxExportFolderLocation.Location = new System.Drawing.Point(102, 199);
			this.textBoxExportFolderLocation.Name = "textBoxExportFolderLocation";
			this.textBoxExportFolderLocation.Size = new System.Drawing.Size(242, 20);
			this.textBoxExportFolderLocation.TabIndex = 84;
			this.textBoxExportFolderLocation.Text = "C:\\mmp";
			// 
			// textBoxExportFileName
			// 
			this.textBoxExportFileName.Location = new System.Drawing.Point(102, 225);
			this.textBoxExportFileName.Name = "textBoxExportFileName";
			this.textBoxExportFileName.Size = new System.Drawing.Size(271, 20);
			this.textBoxExportFileName.TabIndex = 86;
			this.textBoxExportFileName.Text = "out.txt";
			// 
			// labelExportFileName
			// 
			this.labelExportFileName.AutoSize = true;
			this.labelExportFileName.Location = new System.Drawing.Point(52, 228);
			this.labelExportFileName.Name = "labelExportFileName";
			this.labelExportFileName.Size = new System.Drawing.Size(43, 13);
			this.labelExportFileName.TabIndex = 88;
			this.labelExportFileName.Text = "Out file:";
			this.labelExportFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelExportFolderLocation
			// 
			this.labelExportFolderLocation.AutoSize = true;
			this.labelExportFolderLocation.Location = new System.Drawing.Point(39, 202);
			this.labelExportFolderLocation.Name = "labelExportFolderLocation";
			this.labelExportFolderLocation.Size = new System.Drawing.Size(56, 13);
			this.labelExportFolderLocation.TabIndex = 87;
			this.labelExportFolderLocation.Text = "Out folder:";
			this.labelExportFolderLocation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelMMPType
			// 
			this.labelMMPType.AutoSize = true;
			this.labelMMPType.Location = new System.Drawing.Point(58, 73);
			this.labelMMPType.Name = "labelMMPType";
			this.labelMMPType.Size = new System.Drawing.Size(37, 13);
			this.labelMMPType.TabIndex = 90;
			this.labelMMPType.Text = "Mode:";
			this.labelMMPType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// comboBoxMmpType
			// 
			this.comboBoxMmpType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMmpType.FormattingEnabled = true;
			this.comboBoxMmpType.Location = new System.Drawing.Point(101, 68);
			this.comboBoxMmpType.Name = "comboBoxMmpType";
			this.comboBoxMmpType.Size = new System.Drawing.Size(271, 21);
			this.comboBoxMmpType.TabIndex = 89;
			// 
			// buttonReset
			// 
			this.buttonReset.Location = new System.Drawing.Point(50, 371);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.Size = new System.Drawing.Size(100, 23);
			this.buttonReset.TabIndex = 91;
			this.buttonReset.Text = "Reset";
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// labelMMPVersion
			// 
			this.labelMMPVersion.Location = new System.Drawing.Point(15, 12);
			this.labelMMPVersion.Name = "labelMMPVersion";
			this.labelMMPVersion.Size = new System.Drawing.Size(80, 23);
			this.labelMMPVersion.TabIndex = 93;
			this.labelMMPVersion.Text = "MMP Version:";
			this.labelMMPVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// comboBoxMMPVersion
			// 
			this.comboBoxMMPVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMMPVersion.Location = new System.Drawing.Point(101, 12);
			this.comboBoxMMPVersion.Name = "comboBoxMMPVersion";
			this.comboBoxMMPVersion.Size = new System.Drawing.Size(270, 21);
			this.comboBoxMMPVersion.TabIndex = 92;
			this.comboBoxMMPVersion.SelectedIndexChanged += new System.EventHandler(this.comboBoxMMPVersion_SelectedIndexChanged);
			// 
			// buttonDelimiters
			// 
			this.buttonDelimiters.Location = new System.Drawing.Point(101, 39);
			this.buttonDelimiters.Name = "buttonDelimiters";
			this.buttonDelimiters.Size = new System.Drawing.Size(131, 23);
			this.buttonDelimiters.TabIndex = 94;
			this.buttonDelimiters.Text = "Customize...";
			this.buttonDelimiters.Click += new System.EventHandler(this.buttonDelimiters_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(40, 44);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 13);
			this.label1.TabIndex = 95;
			this.label1.Text = "Delimiters:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// AdvancedSettingsForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(386, 406);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonDelimiters);
			this.Controls.Add(this.labelMMPVersion);
			this.Controls.Add(this.comboBoxMMPVersion);
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.labelMMPType);
			this.Controls.Add(this.comboBoxMmpType);
			this.Controls.Add(this.buttonSelectServer);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.numericUpDownUserPort);
			this.Controls.Add(this.textBoxServer);
			this.Controls.Add(this.buttonSelectImportFolderLocation);
			this.Controls.Add(this.labelServer);
			this.Controls.Add(this.buttonSelectExportFolderLocation);
			this.Controls.Add(this.textBoxImportFolderLocation);
			this.Controls.Add(this.textBoxImportFileName);
			this.Controls.Add(this.labelImportFolderLocation);
			this.Controls.Add(this.textBoxExportFolderLocation);
			this.Controls.Add(this.labelImportFileName);
			this.Controls.Add(this.textBoxExportFileName);
			this.Controls.Add(this.labelExportFileName);
			this.Controls.Add(this.labelExportFolderLocation);
			this.Controls.Add(this.checkBoxDelayMessages);
			this.Controls.Add(this.numericUpDownDelay);
			this.Controls.Add(this.labelTextEncoding);
			this.Controls.Add(this.labelTimeout);
			this.Controls.Add(this.labelMaxResults);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.numericUpDownMaxResults);
			this.Controls.Add(this.comboBoxTextEncoding);
			this.Controls.Add(this.numericUpDownTimeout);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdvancedSettingsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Settings";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxResults)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownUserPort)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
    }
}
