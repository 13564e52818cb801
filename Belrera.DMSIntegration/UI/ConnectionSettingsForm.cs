using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// The Add/Edit connection dialog of DmsPreferencesControl. The control reads and writes the
	/// fields below through its IDmsPreferencesView properties, and every button or selection
	/// change is passed back through the control's connectionSettings_* methods, so the
	/// DmsPreferencesPresenter does the work. One instance serves every ShowDialog: PortMapping and
	/// EditMode are set before each one and the fields are loaded when the form becomes visible.
	/// </summary>
	public class ConnectionSettingsForm : Form
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Connection Settings")]
			FormTitle,
			[LexiconDescription(-1, "Franchise:")]
			Franchise,
			[LexiconDescription(-1, "Preconfigured connection:")]
			PreconfiguredConnection,
			[LexiconDescription(6183, "Add New")]
			AddNew,
			[LexiconDescription(-1, "Import...")]
			Import,
			[LexiconDescription(-1, "Connection name:")]
			ConnectionName,
			[LexiconDescription(-1, "DMS Settings...")]
			DmsSettings,
			[LexiconDescription(-1, "Microcat user:")]
			MicrocatUser,
			[LexiconDescription(-1, "Protocol:")]
			Protocol,
			[LexiconDescription(-1, "Port:")]
			Port,
			[LexiconDescription(-1, "IP address:")]
			IP,
			[LexiconDescription(-1, "OK")]
			OK,
			[LexiconDescription(30, "Cancel")]
			Cancel
		}

		/// <summary>
		/// Every user action is forwarded to this control, which passes it on to its presenter.
		/// </summary>
		private DmsPreferencesControl owner;
		private PortsMapping.MappingItem portMapping;
		private bool editMode;
		/// <summary>
		/// True while loadSettings fills the fields, so the SelectedIndexChanged handlers do not
		/// forward those changes to the presenter.
		/// </summary>
		private bool loading;

		/// <summary>
		/// Internal so the owning control can read and write these fields directly.
		/// </summary>
		internal ComboBox comboBoxFranchise;
		internal ComboBox comboBoxPreconfiguredConnections;
		internal Button buttonAddNew;
		internal Button buttonImport;
		internal TextBox textBoxConnectionName;
		internal Button buttonEditDms;
		internal TextBox textBoxMicrocatUser;
		internal ComboBox comboBoxProtocol;
		internal NumericUpDown numericMicrocatPort;
		internal TextBox textBoxIP;
		internal Button buttonOK;
		private Button buttonCancel;
		private Label labelFranchise;
		private Label labelPreconfiguredConnection;
		private Label labelConnectionName;
		private Label labelMicrocatUser;
		private Label labelProtocol;
		private Label labelPort;
		private Label labelIP;

		public ConnectionSettingsForm(DmsPreferencesControl owner)
		{
			this.owner = owner;
			InitializeComponent();
			translate();

			// Filled once here. loadSettings only selects from these lists, so a franchise missing
			// from Products.List shows as blank.
			this.comboBoxFranchise.Items.AddRange(Products.List);
			foreach (DMSiProtocol protocol in SupportedProtocols.List)
				this.comboBoxProtocol.Items.Add(protocol);
		}

		/// <summary>
		/// The ports-mapping entry whose franchise, user, protocol, port and IP are shown.
		/// </summary>
		public PortsMapping.MappingItem PortMapping
		{
			get { return this.portMapping; }
			set { this.portMapping = value; }
		}

		/// <summary>
		/// True to edit the selected connection (name and DMS settings), false to add one (preset,
		/// Add New or Import).
		/// </summary>
		public bool EditMode
		{
			get { return this.editMode; }
			set { this.editMode = value; }
		}

		private void translate()
		{
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle);
			this.labelFranchise.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Franchise);
			this.labelPreconfiguredConnection.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.PreconfiguredConnection);
			this.buttonAddNew.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.AddNew);
			this.buttonImport.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Import);
			this.labelConnectionName.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.ConnectionName);
			this.buttonEditDms.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.DmsSettings);
			this.labelMicrocatUser.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.MicrocatUser);
			this.labelProtocol.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Protocol);
			this.labelPort.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Port);
			this.labelIP.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.IP);
			this.buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.OK);
			this.buttonCancel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Cancel);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// Visible turns true on every ShowDialog, so the shared instance reloads each time it
			// opens. Loading runs before base raises VisibleChanged, so its handlers see filled
			// fields.
			if (this.Visible)
				loadSettings();
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// Shows the fields of the current mode and fills them from PortMapping. The presenter is
		/// not told about these changes: they only show what is already stored.
		/// </summary>
		private void loadSettings()
		{
			this.loading = true;
			try
			{
				this.labelPreconfiguredConnection.Visible = !editMode;
				this.comboBoxPreconfiguredConnections.Visible = !editMode;
				this.buttonAddNew.Visible = !editMode;
				this.buttonImport.Visible = !editMode;
				this.labelConnectionName.Visible = editMode;
				this.textBoxConnectionName.Visible = editMode;
				this.buttonEditDms.Visible = editMode;

				// A null PortMapping shows an empty entry.
				PortsMapping.MappingItem item = this.portMapping ?? new PortsMapping.MappingItem();
				if (item.franchise != null && this.comboBoxFranchise.Items.Contains(item.franchise))
					this.comboBoxFranchise.SelectedItem = item.franchise;
				else
				{
					this.comboBoxFranchise.SelectedIndex = -1;
					// No franchise, no presets (those of the last one chosen would be added without one).
					this.comboBoxPreconfiguredConnections.Items.Clear();
				}
				// Add New and Import name the new connection after the franchise, so they need one.
				this.buttonAddNew.Enabled = this.buttonImport.Enabled = this.comboBoxFranchise.SelectedIndex >= 0;
				this.textBoxMicrocatUser.Text = item.name ?? string.Empty;
				this.comboBoxProtocol.SelectedItem = SupportedProtocols.From(item.protocol);
				// A port that is missing, not a number or outside 0 to 65535 leaves the previous
				// value shown; for example, "70000" keeps the port from the last opening.
				// Assigning Value outside its range would throw.
				decimal port;
				if (decimal.TryParse(item.listeningPort, out port) && port >= this.numericMicrocatPort.Minimum && port <= this.numericMicrocatPort.Maximum)
					this.numericMicrocatPort.Value = port;
				this.textBoxIP.Text = item.ip ?? string.Empty;

				if (editMode)
				{
					// An existing connection can always be confirmed.
					this.buttonOK.Enabled = true;
				}
				else
				{
					// Add mode starts with no preset chosen, so OK stays off until the presenter
					// enables it.
					this.comboBoxPreconfiguredConnections.SelectedIndex = -1;
					this.comboBoxPreconfiguredConnections.Enabled = this.comboBoxPreconfiguredConnections.Items.Count > 0;
					this.buttonOK.Enabled = false;
				}
				// Called directly because assigning an unchanged protocol raises no
				// SelectedIndexChanged.
				updateProtocolFields();
			}
			finally
			{
				this.loading = false;
			}
		}

		/// <summary>
		/// WebSocket connections have no local port; only HTTPS uses the IP address.
		/// </summary>
		private void updateProtocolFields()
		{
			DMSiProtocol protocol = this.comboBoxProtocol.SelectedItem as DMSiProtocol;
			this.numericMicrocatPort.Enabled = !SupportedProtocols.Is(protocol, SupportedProtocols.WebSocket);
			this.textBoxIP.Enabled = SupportedProtocols.Is(protocol, SupportedProtocols.HTTPS);
		}

		private void comboBoxFranchise_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (loading)
				return;
			this.buttonAddNew.Enabled = this.buttonImport.Enabled = this.comboBoxFranchise.SelectedIndex >= 0;
			// The presenter casts the sender to ComboBox and refills the preconfigured list.
			owner.connectionSettings_FranchiseChanged(this.comboBoxFranchise, e);
			// Read after the presenter has refilled the preset list.
			this.comboBoxPreconfiguredConnections.Enabled = this.comboBoxPreconfiguredConnections.Items.Count > 0;
		}

		private void comboBoxPreconfiguredConnections_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (loading)
				return;
			owner.connectionSettings_SelectedPresetChanged(sender, e);
			// The presenter disables the list with the OK button when nothing is selected.
			this.comboBoxPreconfiguredConnections.Enabled = this.comboBoxPreconfiguredConnections.Items.Count > 0;
		}

		/// <summary>
		/// Not guarded by loading: it only updates this form's own fields and never reaches the
		/// presenter.
		/// </summary>
		private void comboBoxProtocol_SelectedIndexChanged(object sender, EventArgs e)
		{
			updateProtocolFields();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// OK has no DialogResult of its own, so the dialog closes only here, after the
			// presenter has added the connection. If that call throws, the dialog stays open.
			owner.connectionSettings_AddConnection(this.buttonOK, e);
			this.DialogResult = DialogResult.OK;
		}

		private void buttonAddNew_Click(object sender, EventArgs e)
		{
			// The presenter must run first: it flags the button through IsAccessible when
			// something was staged.
			owner.connectionSettings_AddNew(this.buttonAddNew, e);
			addStagedConnection(this.buttonAddNew, e);
		}

		private void buttonImport_Click(object sender, EventArgs e)
		{
			owner.connectionSettings_Import(this.buttonImport, e);
			addStagedConnection(this.buttonImport, e);
		}

		/// <summary>
		/// The presenter sets IsAccessible on the button once it has staged a new or imported
		/// connection; that connection is then added at once and the dialog closes.
		/// </summary>
		private void addStagedConnection(Button button, EventArgs e)
		{
			if (button.IsAccessible)
			{
				// Cleared before adding, so a later click that stages nothing does not add again.
				button.IsAccessible = false;
				owner.connectionSettings_AddConnection(button, e);
				this.DialogResult = DialogResult.OK;
			}
		}

		private void buttonEditDms_Click(object sender, EventArgs e)
		{
			// The dialog stays open; only the connection's DMS settings are edited.
			owner.connectionSettings_EditDMS(this.buttonEditDms, e);
		}

		private void InitializeComponent()
		{
			this.labelFranchise = new Label();
			this.comboBoxFranchise = new ComboBox();
			this.labelPreconfiguredConnection = new Label();
			this.comboBoxPreconfiguredConnections = new ComboBox();
			this.buttonAddNew = new Button();
			this.buttonImport = new Button();
			this.labelConnectionName = new Label();
			this.textBoxConnectionName = new TextBox();
			this.buttonEditDms = new Button();
			this.labelMicrocatUser = new Label();
			this.textBoxMicrocatUser = new TextBox();
			this.labelProtocol = new Label();
			this.comboBoxProtocol = new ComboBox();
			this.labelPort = new Label();
			this.numericMicrocatPort = new NumericUpDown();
			this.labelIP = new Label();
			this.textBoxIP = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.numericMicrocatPort)).BeginInit();
			this.SuspendLayout();
			//
			// labelFranchise
			//
			this.labelFranchise.Location = new System.Drawing.Point(12, 15);
			this.labelFranchise.Name = "labelFranchise";
			this.labelFranchise.Size = new System.Drawing.Size(150, 13);
			//
			// comboBoxFranchise
			//
			this.comboBoxFranchise.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxFranchise.Location = new System.Drawing.Point(168, 12);
			this.comboBoxFranchise.Name = "comboBoxFranchise";
			this.comboBoxFranchise.Size = new System.Drawing.Size(300, 21);
			this.comboBoxFranchise.TabIndex = 0;
			this.comboBoxFranchise.SelectedIndexChanged += new EventHandler(this.comboBoxFranchise_SelectedIndexChanged);
			//
			// labelPreconfiguredConnection
			//
			this.labelPreconfiguredConnection.Location = new System.Drawing.Point(12, 42);
			this.labelPreconfiguredConnection.Name = "labelPreconfiguredConnection";
			this.labelPreconfiguredConnection.Size = new System.Drawing.Size(150, 13);
			//
			// comboBoxPreconfiguredConnections
			//
			this.comboBoxPreconfiguredConnections.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxPreconfiguredConnections.Location = new System.Drawing.Point(168, 39);
			this.comboBoxPreconfiguredConnections.Name = "comboBoxPreconfiguredConnections";
			this.comboBoxPreconfiguredConnections.Size = new System.Drawing.Size(300, 21);
			this.comboBoxPreconfiguredConnections.TabIndex = 1;
			this.comboBoxPreconfiguredConnections.SelectedIndexChanged += new EventHandler(this.comboBoxPreconfiguredConnections_SelectedIndexChanged);
			//
			// buttonAddNew
			//
			this.buttonAddNew.Location = new System.Drawing.Point(168, 66);
			this.buttonAddNew.Name = "buttonAddNew";
			this.buttonAddNew.Size = new System.Drawing.Size(117, 23);
			this.buttonAddNew.TabIndex = 2;
			this.buttonAddNew.Click += new EventHandler(this.buttonAddNew_Click);
			//
			// buttonImport
			//
			this.buttonImport.Location = new System.Drawing.Point(291, 66);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(117, 23);
			this.buttonImport.TabIndex = 3;
			this.buttonImport.Click += new EventHandler(this.buttonImport_Click);
			//
			// labelConnectionName
			//
			this.labelConnectionName.Location = new System.Drawing.Point(12, 42);
			this.labelConnectionName.Name = "labelConnectionName";
			this.labelConnectionName.Size = new System.Drawing.Size(150, 13);
			//
			// textBoxConnectionName
			//
			this.textBoxConnectionName.Location = new System.Drawing.Point(168, 39);
			this.textBoxConnectionName.Name = "textBoxConnectionName";
			this.textBoxConnectionName.Size = new System.Drawing.Size(300, 20);
			this.textBoxConnectionName.TabIndex = 4;
			//
			// buttonEditDms
			//
			this.buttonEditDms.Location = new System.Drawing.Point(168, 66);
			this.buttonEditDms.Name = "buttonEditDms";
			this.buttonEditDms.Size = new System.Drawing.Size(117, 23);
			this.buttonEditDms.TabIndex = 5;
			this.buttonEditDms.Click += new EventHandler(this.buttonEditDms_Click);
			//
			// labelMicrocatUser
			//
			this.labelMicrocatUser.Location = new System.Drawing.Point(12, 104);
			this.labelMicrocatUser.Name = "labelMicrocatUser";
			this.labelMicrocatUser.Size = new System.Drawing.Size(150, 13);
			//
			// textBoxMicrocatUser
			//
			this.textBoxMicrocatUser.Location = new System.Drawing.Point(168, 101);
			this.textBoxMicrocatUser.Name = "textBoxMicrocatUser";
			this.textBoxMicrocatUser.Size = new System.Drawing.Size(300, 20);
			this.textBoxMicrocatUser.TabIndex = 6;
			//
			// labelProtocol
			//
			this.labelProtocol.Location = new System.Drawing.Point(12, 131);
			this.labelProtocol.Name = "labelProtocol";
			this.labelProtocol.Size = new System.Drawing.Size(150, 13);
			//
			// comboBoxProtocol
			//
			this.comboBoxProtocol.DisplayMember = "Description";
			this.comboBoxProtocol.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxProtocol.Location = new System.Drawing.Point(168, 128);
			this.comboBoxProtocol.Name = "comboBoxProtocol";
			this.comboBoxProtocol.Size = new System.Drawing.Size(300, 21);
			this.comboBoxProtocol.TabIndex = 7;
			this.comboBoxProtocol.SelectedIndexChanged += new EventHandler(this.comboBoxProtocol_SelectedIndexChanged);
			//
			// labelPort
			//
			this.labelPort.Location = new System.Drawing.Point(12, 158);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(150, 13);
			//
			// numericMicrocatPort
			//
			this.numericMicrocatPort.Location = new System.Drawing.Point(168, 155);
			this.numericMicrocatPort.Maximum = new decimal(65535);
			this.numericMicrocatPort.Minimum = new decimal(0);
			this.numericMicrocatPort.Name = "numericMicrocatPort";
			this.numericMicrocatPort.Size = new System.Drawing.Size(100, 20);
			this.numericMicrocatPort.TabIndex = 8;
			//
			// labelIP
			//
			this.labelIP.Location = new System.Drawing.Point(12, 184);
			this.labelIP.Name = "labelIP";
			this.labelIP.Size = new System.Drawing.Size(150, 13);
			//
			// textBoxIP
			//
			this.textBoxIP.Location = new System.Drawing.Point(168, 181);
			this.textBoxIP.Name = "textBoxIP";
			this.textBoxIP.Size = new System.Drawing.Size(300, 20);
			this.textBoxIP.TabIndex = 9;
			//
			// buttonOK
			//
			this.buttonOK.Location = new System.Drawing.Point(312, 219);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 10;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(393, 219);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 11;
			//
			// ConnectionSettingsForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(480, 254);
			this.Controls.Add(this.labelFranchise);
			this.Controls.Add(this.comboBoxFranchise);
			this.Controls.Add(this.labelPreconfiguredConnection);
			this.Controls.Add(this.comboBoxPreconfiguredConnections);
			this.Controls.Add(this.buttonAddNew);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.labelConnectionName);
			this.Controls.Add(this.textBoxConnectionName);
			this.Controls.Add(this.buttonEditDms);
			this.Controls.Add(this.labelMicrocatUser);
			this.Controls.Add(this.textBoxMicrocatUser);
			this.Controls.Add(this.labelProtocol);
			this.Controls.Add(this.comboBoxProtocol);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.numericMicrocatPort);
			this.Controls.Add(this.labelIP);
			this.Controls.Add(this.textBoxIP);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectionSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.numericMicrocatPort)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
