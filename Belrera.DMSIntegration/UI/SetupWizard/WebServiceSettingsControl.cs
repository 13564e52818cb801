/*
 * A settings page for a web-service DMS connection, with a provider dropdown, a grid of connection
 * rows, proxy fields on a second tab and an optional test-connection button. The host fills the
 * dropdowns through the public properties, and each assignment to ProviderSettings,
 * ShowOrderTransferConnection, OrderTransferConnections or OrderTransferConnection, or a change of
 * provider, rebuilds the grid through updateProviderSettings. The shared ProviderSettings object
 * is the link between the two directions: the rebuild turns its items into controls, and reading
 * the property copies the typed values back into the same items. Assigning Markets does not
 * rebuild, so whether the market row shows depends on the markets present at the last rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.WebServices;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.UI.SetupWizard
{
	public class WebServiceSettingsControl : UserControl, IWebServiceView
	{
		/// <summary>
		/// Holds the caller's object by reference and is null until the ProviderSettings setter
		/// runs. The getter writes into its items in place and returns this same instance.
		/// </summary>
		ProviderSettings mProviderSettings;
		/// <summary>
		/// Read only by TryAddTransferConnectionDropDown, so a change takes effect only on the next
		/// rebuild.
		/// </summary>
		bool showOrderTransferConnection;
		/// <summary>
		/// These four controls are created in code by InitializeDynamicControls. They sit outside
		/// the grid until a rebuild places them.
		/// </summary>
		ComboBox comboBoxConnections;
		Label labelConnections;
		Label labelConnectionState;
		Button buttonTestConnection;

		/// <summary>
		/// Win32 redraw message: a wParam of false stops the window repainting, and true lets it
		/// repaint again.
		/// </summary>
		const int WM_SETREDRAW = 0x000B;

        /// <summary>
        /// Declared with a bool wParam so the redraw flag can be passed directly.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

		/// <summary>
		/// InitializeDynamicControls must run before translate, which sets text on the label and
		/// button it creates.
		/// </summary>
		public WebServiceSettingsControl(bool newConnection, string franchiseCode)
		{
			// Creates the designer controls, which every later step in the constructor uses.
			InitializeComponent();
			// A getter-only auto-property, so it can be set only here.
			CurrentFranchiseCode = franchiseCode;
			mProviderSettings = null;
			showOrderTransferConnection = false;
			InitializeDynamicControls();
			ResetTableLayoutPanelStyles();
			translate();
		}

		/// <summary>
		/// Overwrites the designer's literal texts with lexicon texts from the LexiconText members
		/// below.
		/// </summary>
		private void translate()
		{
			labelSelectProvider.Text = LexiconText.LabelSelectProvider.GetLexiconizedDescription();
			labelProviderSettings.Text = LexiconText.LabelProviderSettings.GetLexiconizedDescription();
			labelConnections.Text = LexiconText.LabelOrderTransferConnection.GetLexiconizedDescription();
			tabPageGeneral.Text = LexiconText.General.GetLexiconizedDescription();
			tabPageAdvanced.Text = LexiconText.Advanced.GetLexiconizedDescription();
			label6.Text = LexiconText.ProxySettings.GetLexiconizedDescription();
			checkBoxUseProxy.Text = LexiconText.UseProxyServer.GetLexiconizedDescription();
			labelServer.Text = LexiconText.Server.GetLexiconizedDescription();
			// Only this label gets a colon appended; the DMS name text already ends with one.
			labelPort.Text = LexiconText.Port.GetLexiconizedDescription() + ":";
			labelProxyUsername.Text = LexiconText.Username.GetLexiconizedDescription();
			labelProxyPassword.Text = LexiconText.Password.GetLexiconizedDescription();
			labelSelectMarket.Text = LexiconText.Market.GetLexiconizedDescription();
			labelDMSName.Text = LexiconText.DMSName.GetLexiconizedDescription();
			buttonTestConnection.Text = LexiconText.TestConnection.GetLexiconizedDescription();
		}

		/// <summary>
		/// Invoke runs the message on this control's UI thread. The grid then stops repainting
		/// until ResumeDrawing is called.
		/// </summary>
		void SuspendDrawing(Control parent)
		{
			// Nothing is sent before the window handle exists, so calls made during construction
			// have no effect.
			if (parent == null || !parent.IsHandleCreated)
				return;

			Invoke(new Action(() =>
			{
				SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
			}));
		}

		/// <summary>
		/// Refresh is needed because nothing drawn while redraw was off gets repainted on its own.
		/// </summary>
		void ResumeDrawing(Control parent)
		{
			if (parent == null || !parent.IsHandleCreated)
				return;

			Invoke(new Action(() =>
			{
				SendMessage(parent.Handle, WM_SETREDRAW, true, 0);

				// Repaints the grid and its children in one pass now that redraw is back on.
				parent.Refresh();
			}));
		}

		#region IWebServiceView Members

		/// <summary>
		/// Raised only by AcceptChanges; ValidateViewCalled is raised only by ValidateView, which
		/// returns its result.
		/// </summary>
		public event EventHandler AcceptChangesCalled;
		public event ValidateViewCalledDelegate ValidateViewCalled;
		/// <summary>
		/// Each attribute pairs a lexicon number with default English text. The last three members
		/// are the status messages of the test button.
		/// </summary>
		enum LexiconText
		{
			[LexiconDescription(8178, "Select Provider")]
			LabelSelectProvider,
			[LexiconDescription(8179, "Provider Settings")]
			LabelProviderSettings,
			[LexiconDescription(8180, "Order Transfer Connection")]
			LabelOrderTransferConnection,
			[LexiconDescription(2203, "General")]
			General,
			[LexiconDescription(6186, "Advanced")]
			Advanced,
			[LexiconDescription(8183, "Proxy Settings")]
			ProxySettings,
			[LexiconDescription(3862, "Use a proxy server")]
			UseProxyServer,
			[LexiconDescription(2021, "Server")]
			Server,
			[LexiconDescription(2583, "Port")]
			Port,
			[LexiconDescription(290, "User name")]
			Username,
			[LexiconDescription(189, "Password")]
			Password,
			[LexiconDescription(6949, "Market")]
			Market,
			[LexiconDescription(13139, "DMS Name:")]
			DMSName,
			[LexiconDescription(4698, "Test Connection")]
			TestConnection,
			[LexiconDescription(13119, "Trying to connect to the DMS...")]
			TryingToConnect,
			[LexiconDescription(7952, "Connection successful")]
			ConnectionSuccessful,
			[LexiconDescription(13120, "Unable to connect to the DMS. Check the parameters and ensure that the DMS is running.")]
			UnableToConnect
		}

		public DmsConnectionTypes ConnectionType
		{
			get { return DmsConnectionTypes.WebServices; }
		}

		public string CurrentFranchiseCode { get; }

		public Control Control
		{
			get { return this; }
		}

		/// <summary>
		/// Passes validation when nothing is subscribed.
		/// </summary>
		public bool ValidateView()
		{
			// With more than one subscriber, only the last handler's return value is used.
			if (ValidateViewCalled != null)
				return ValidateViewCalled();
			else
				return true;
		}

		public void AcceptChanges()
		{
			if (AcceptChangesCalled != null)
				AcceptChangesCalled(this, EventArgs.Empty);
		}

		#region Provider
		public event EventHandler ProviderChanged;

		/// <summary>
		/// The getter copies the items into a new list, so changing that list does not change the
		/// dropdown. Its foreach cast requires every item to be a string.
		/// </summary>
		public List<string> Providers
		{
			get
			{
				List<string> stringList = new List<string>();
				foreach (string sString in comboBoxProvider.Items)
				{
					stringList.Add(sString);
				}
				return stringList;
			}
			set
			{
				comboBoxProvider.Items.Clear();
				foreach (string sString in value)
				{
					// Add the provider to the dropdown.
					comboBoxProvider.Items.Add(sString);
				}
			}
		}

		public string DMSName
		{
			get { return textBoxDMSName.Text; }
			set { textBoxDMSName.Text = value; }
		}

		public string Provider
		{
			// Null when nothing is selected.
			get { return comboBoxProvider.SelectedItem as string; }
			// Selecting a different provider raises SelectedIndexChanged, which rebuilds the grid
			// and raises ProviderChanged.
			set { comboBoxProvider.SelectedItem = value; }
		}

		/// <summary>
		/// Keys are manufacturer codes and values are display texts, matching the designer's
		/// ValueMember and DisplayMember. Each read builds a new dictionary from the dropdown.
		/// </summary>
		public Dictionary<string, string> Markets
		{
			get 
			{
				Dictionary<string, string> markets = new Dictionary<string, string>();
				foreach (KeyValuePair<string, string> item in comboBoxMarket.Items)
				{
					markets.Add(item.Key, item.Value);
				}
				return markets;
			}
			set 
			{
				comboBoxMarket.Items.Clear();
				foreach (KeyValuePair<string, string> market in value)
				{
					// Add the market to the dropdown.
					comboBoxMarket.Items.Add(market);
				}
				// The first market is selected whenever any markets exist.
				if (comboBoxMarket.Items.Count > 0)
					comboBoxMarket.SelectedIndex = 0;
			}
		}

		public string ManufacturerCode
		{
			// Unboxes the selected pair, so a market must be selected.
			get { return ((KeyValuePair<string, string>)comboBoxMarket.SelectedItem).Key; }
			set 
			{ 
				// Each non-matching entry before a match resets the selection to the first market.
				// With no match, the first market stays selected; with no markets, nothing
				// changes.
				foreach (KeyValuePair<string, string> item in comboBoxMarket.Items)
				{
					// For keys A, B and C with value B: A resets the selection to index 0, then B
					// is selected and the loop stops.
					if (item.Key == value)
					{
						comboBoxMarket.SelectedItem = item;
						break;
					}
					else
					{
						comboBoxMarket.SelectedIndex = 0;
					}
				}
			}
		}

		public bool ShowMarkets
		{
			get { return comboBoxMarket.Visible; }
			// The label and dropdown always share visibility; the getter reads the dropdown.
			set { labelSelectMarket.Visible = comboBoxMarket.Visible = value; }
		}

		public ProviderSettings ProviderSettings
		{
			// Typed values are copied back into the shared settings items before returning, so
			// each read overwrites Value from the panel. Controls are matched by Name, which the
			// rebuild sets to the setting's Label; Find searches nested controls and only the
			// first match is read.
			get 
			{
				// Save all provider settings before returning them.
				foreach (ProviderSetting providerSetting in mProviderSettings.Items)
				{
					// Find the appropriate control on the provider settings table panel.
					Control[] foundControls = tableLayoutPanelProviderSettings.Controls.Find(providerSetting.Label, true);

					// If a control is found then update the providerSetting value.
					if ((foundControls != null) && (foundControls.Length > 0))
					{
						if (foundControls[0] is TextBox)
						{
							providerSetting.Value = ((TextBox)foundControls[0]).Text;
						}
						else if (foundControls[0] is ComboBox)
						{
							// A list combo from AddProviderSettings always has a selection,
							// because its valid values are non-empty and its index is clamped to
							// at least 0.
							providerSetting.Value = ((ComboBox)foundControls[0]).SelectedItem.ToString();
						}
					}
				}

				// Returns the stored instance itself, with its items already updated from the
				// grid.
				return mProviderSettings;
			}
			set 
			{ 
				// The rebuild reads from this object at once, so it must not be null.
				mProviderSettings = value;
				updateProviderSettings();
			}
		}
		#endregion

		/// <summary>
		/// Rebuilds every row from scratch in a fixed order: market, DMS name, transfer connection,
		/// provider settings, test button. Each step takes the next free row and returns the one
		/// after it. ProviderSettings must have been assigned first, because the rows are built
		/// from it.
		/// </summary>
		private void updateProviderSettings()
		{
			// Painting and layout are held off during the rebuild. The finally block turns both
			// back on even if a step throws.
			SuspendDrawing(tableLayoutPanelProviderSettings);
			tableLayoutPanelProviderSettings.SuspendLayout();

			try
			{
				// Clear any current panel items.
				tableLayoutPanelProviderSettings.Controls.Clear();

				// Example: two markets, no transfer row, three text settings and a supported test
				// button. The market row is 0, the DMS name row is 1, the settings fill rows 2–4
				// and the button goes in row 5, so the method ends with 6.
				int currentRow = 0;

				// Add a market row unless exactly one named market is specified.
				currentRow = TryAddMarketDropDown(currentRow);
				
				// The DMS name row is always added.
				currentRow = AddDMSiNameTextBox(currentRow);

				// Add a Order Connection row if required.
				currentRow = TryAddTransferConnectionDropDown(currentRow);

				// Add the rows for all Provider settings.
				currentRow = AddProviderSettings(currentRow);

				// Add a test connection button if the provider supports it.
				currentRow = TryAddTestConnectionButton(currentRow);
			}
			finally
			{
				// Applies the layout that was held off during the rebuild before painting resumes.
				tableLayoutPanelProviderSettings.ResumeLayout();

				ResumeDrawing(tableLayoutPanelProviderSettings);
			}
		}

		private int TryAddTestConnectionButton(int currentRow)
		{
			// With no provider selected, no service is created and there is no button row.
			if (!string.IsNullOrEmpty(Provider))
			{
				// A service is built from the current settings only to ask whether it can connect.
				// The button row appears only when its state reports SupportConnect.
				IWebService service = CreateWebServiceProvider();

				// If State does not implement the interface, the cast gives null and the ?? false
				// leaves the button out.
				IDmsCapabilities dmsCapabilities = service.State as Core.IDmsCapabilities;

				if (dmsCapabilities?.SupportConnect ?? false)
				{
					// The same button and state label instances are moved back into the grid on
					// every rebuild, so the last status text is kept.
					tableLayoutPanelProviderSettings.Controls.Add(buttonTestConnection, 0, currentRow);
					tableLayoutPanelProviderSettings.Controls.Add(labelConnectionState, 1, currentRow);

					currentRow++;
				}
			}

			return currentRow;
		}

		private IWebService CreateWebServiceProvider()
		{
			// ProviderSettings is read here, so the values currently typed in the grid are copied
			// into the settings before the service is built. The proxy fields are passed whatever
			// the checkbox state is.
			return WebServices.Providers.CreateWebServiceProvider(Provider, "TEST CONNECTION", ProviderSettings, ProxyServerURI, ProxyServerPort, ProxyServerUsername, ProxyServerPassword);
		}

		private int AddProviderSettings(int currentRow)
		{
			// The grid was just cleared, so this getter finds none of the setting controls and
			// leaves the stored values unchanged.
			foreach (ProviderSetting providerSetting in ProviderSettings.Items)
			{
				int lexiconItemID;

				try
				{
					// A missing or non-numeric lexicon ID becomes -1. The setting's own label is
					// still passed as the text.
					lexiconItemID = int.Parse(providerSetting.LexiconID);
				}
				catch
				{
					lexiconItemID = -1;
				}

				var providerSettingLabel = new Label();

				providerSettingLabel.Text = TranslationManager.Instance.Translate(lexiconItemID, providerSetting.Label);
				providerSettingLabel.TextAlign = ContentAlignment.MiddleRight;
				providerSettingLabel.Dock = DockStyle.Fill;

				// List controls
				if (providerSetting.SettingType == "list")
				{
					// A list setting without valid values gets no row at all, so its stored value
					// is never overwritten by the getter.
					if ((providerSetting.ValidValues != null) && (providerSetting.ValidValues.Length > 0))
					{
						tableLayoutPanelProviderSettings.Controls.Add(providerSettingLabel, 0, currentRow);

						var comboBox = new ComboBox();
						comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
						// The Name is the key the getter uses with Find. Two settings with the
						// same Label would both read the first matching control.
						comboBox.Name = providerSetting.Label;
						// Split keeps empty entries, so "A||B" gives three items, one of them
						// empty.
						comboBox.Items.AddRange(providerSetting.ValidValues.Split('|'));

						// A stored value not among the valid values falls back to the first entry.
						// For "A|B|C" with a stored "D", "A" is selected, and the next read of
						// ProviderSettings stores "A".
						int index = comboBox.Items.IndexOf(providerSetting.Value);
						if (index < 0)
							index = 0;

						comboBox.SelectedIndex = index;

						tableLayoutPanelProviderSettings.Controls.Add(comboBox, 1, currentRow);
						currentRow++;
					}
				}
				// Other controls
				else
				{
					tableLayoutPanelProviderSettings.Controls.Add(providerSettingLabel, 0, currentRow);

					// Create a new textbox.
					var textBox = new TextBox();
					// A fixed width; the label cell fills its space and right-aligns the text.
					textBox.Width = 300;
					textBox.Text = providerSetting.Value;
					textBox.Name = providerSetting.Label;
					tableLayoutPanelProviderSettings.Controls.Add(textBox, 1, currentRow);
					currentRow++;
				}
			}
			return currentRow;
		}

		private int TryAddTransferConnectionDropDown(int currentRow)
		{
			// The row needs both the show flag and at least one connection.
			if (showOrderTransferConnection && OrderTransferConnections != null && OrderTransferConnections.Count > 0)
			{
				tableLayoutPanelProviderSettings.Controls.Add(labelConnections, 0, currentRow);
				tableLayoutPanelProviderSettings.Controls.Add(comboBoxConnections, 1, currentRow);
				currentRow++;
			}
			return currentRow;
		}

		private int AddDMSiNameTextBox(int currentRow)
		{
			tableLayoutPanelProviderSettings.Controls.Add(labelDMSName, 0, currentRow);
			tableLayoutPanelProviderSettings.Controls.Add(textBoxDMSName, 1, currentRow);
			currentRow++;
			return currentRow;
		}

		/// <summary>
		/// One market keyed "X" hides the row, because that market is already chosen. Two markets,
		/// or none, show it.
		/// </summary>
		private int TryAddMarketDropDown(int currentRow)
		{
			// With zero markets the row is still shown, with an empty dropdown.
			if (Markets.Count != 1 || Markets.ContainsKey(""))
			{
				tableLayoutPanelProviderSettings.Controls.Add(labelSelectMarket, 0, currentRow);
				tableLayoutPanelProviderSettings.Controls.Add(comboBoxMarket, 1, currentRow);
				currentRow++;
			}

			return currentRow;
		}
		#region Order Transfer Connection

		/// <summary>
		/// Rebuilds at once, so ProviderSettings must already be assigned.
		/// </summary>
		public bool ShowOrderTransferConnection
		{
			get { return showOrderTransferConnection; }
			set
			{
				showOrderTransferConnection = value;
				updateProviderSettings();
			}
		}

		/// <summary>
		/// The getter returns a new list each time, so adding to that list does not add to the
		/// dropdown.
		/// </summary>
		public List<OrderTransferConnection> OrderTransferConnections
		{
			get
			{
				List<OrderTransferConnection> orderSenderConnections = new List<OrderTransferConnection>();
				foreach (OrderTransferConnection orderSenderConnection in comboBoxConnections.Items)
				{
					orderSenderConnections.Add(orderSenderConnection);
				}
				return orderSenderConnections;
			}
			set
			{
				// New connections are appended to those already in the dropdown.
				foreach (OrderTransferConnection orderTransferConnection in value)
				{
					// Add the connection to the dropdown.
					comboBoxConnections.Items.Add(orderTransferConnection);
				}
				updateProviderSettings();
			}
		}

		public OrderTransferConnection OrderTransferConnection
		{
			get { return comboBoxConnections.SelectedItem as OrderTransferConnection; }
			set {
				// The rebuild afterwards re-places the dropdown, which keeps this selection.
				comboBoxConnections.SelectedItem = value;
				updateProviderSettings();
			}
		}
		#endregion

		/// <summary>
		/// The panel is rebuilt for the new provider before subscribers are notified.
		/// </summary>
		private void comboBoxProvider_SelectedIndexChanged(object sender, EventArgs e)
		{
			updateProviderSettings();
			ProviderChanged?.Invoke(this, EventArgs.Empty);
		}
		#region Proxy Server

		/// <summary>
		/// The setter calls updateProxyEnabled itself because CheckedChanged fires only when the
		/// value changes. Setting false at startup would otherwise leave the designer-enabled boxes
		/// enabled.
		/// </summary>
		public bool UseProxyServer
		{
			get { return checkBoxUseProxy.Checked; }
			set { 
				checkBoxUseProxy.Checked = value;
				updateProxyEnabled();
			}
		}

		private void checkBoxUseProxy_CheckedChanged(object sender, EventArgs e)
		{
			updateProxyEnabled();
		}

		/// <summary>
		/// Disabling keeps the typed values, and the proxy getters still return them.
		/// </summary>
		private void updateProxyEnabled()
		{
			if (checkBoxUseProxy.Checked)
			{
				textBoxProxyServer.Enabled = true;
				textBoxProxyPort.Enabled = true;
				textBoxProxyUsername.Enabled = true;
				textBoxProxyPassword.Enabled = true;
			}
			else
			{
				textBoxProxyServer.Enabled = false;
				textBoxProxyPort.Enabled = false;
				textBoxProxyUsername.Enabled = false;
				textBoxProxyPassword.Enabled = false;
			}
		}

		public string ProxyServerURI
		{
			// Raw text with no validation; the port is kept as a string too.
			get { return textBoxProxyServer.Text; }
			set { textBoxProxyServer.Text = value; }
		}

		public string ProxyServerPort
		{
			get { return textBoxProxyPort.Text; }
			set { textBoxProxyPort.Text = value; }
		}

		public string ProxyServerUsername
		{
			get { return textBoxProxyUsername.Text; }
			set { textBoxProxyUsername.Text = value; }
		}

		public string ProxyServerPassword
		{
			get { return textBoxProxyPassword.Text; }
			set { textBoxProxyPassword.Text = value; }
		}
		#endregion
		/// <summary>
		/// Only MarketEmpty is shown. The error icon goes next to the market dropdown and the
		/// General tab is brought forward; other values are ignored.
		/// </summary>
		public void SetValidationError(WebServiceConnectionValidationErrors validationError)
		{
			if (validationError == WebServiceConnectionValidationErrors.MarketEmpty)
			{
				// The error text comes from the enum value's lexicon description.
				errorProvider.SetError(comboBoxMarket, validationError.GetLexiconizedDescription());
				tabControl.SelectedTab = tabPageGeneral;
			}
		}

        #endregion

        /// <summary>
        /// Replaces the eleven designer row styles with AutoSize rows, so each row takes the height
        /// of its control.
        /// </summary>
        private void ResetTableLayoutPanelStyles()
        {
			// The designer declares eleven plain rows; these AutoSize styles replace them one for
			// one.
			tableLayoutPanelProviderSettings.RowStyles.Clear();
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			tableLayoutPanelProviderSettings.Padding = new Padding(1);
		}

		/// <summary>
		/// These controls are placed in the panel only by the Try* helpers during a rebuild.
		/// </summary>
		private void InitializeDynamicControls()
		{
			// The width matches the provider and market dropdowns in the designer.
			comboBoxConnections = new ComboBox();
			comboBoxConnections.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxConnections.Width = 253;

			labelConnections = new Label();
			labelConnections.TextAlign = ContentAlignment.MiddleRight;
			labelConnections.Dock = DockStyle.Fill;

			buttonTestConnection = new Button();
			buttonTestConnection.Width = 100;
			// The handler is attached only here, once, so rebuilds that reuse the button never add
			// it twice.
			buttonTestConnection.Click += ButtonTestConnection_Click;

			labelConnectionState = new Label();
			labelConnectionState.TextAlign = ContentAlignment.MiddleLeft;
			labelConnectionState.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// The settings are read at click time. A second click while waiting starts another
		/// attempt, and the label shows whichever attempt finishes last.
		/// </summary>
		private async void ButtonTestConnection_Click(object sender, EventArgs e)
		{
			// A new service is built on each click from the provider, settings and proxy fields as
			// they are at that moment.
			var service = CreateWebServiceProvider();

			labelConnectionState.Text = LexiconText.TryingToConnect.GetLexiconizedDescription();
			labelConnectionState.ForeColor = Color.Black;

			// The await resumes on the UI thread through the Windows Forms context, so the label
			// updates below run on the control's thread.
			IntegrationResult result = await service.ConnectAsync();

			// Any result code other than Success shows the failure message.
			if (result.Code == IntegrationReturnCodes.Success)
			{
				labelConnectionState.Text = LexiconText.ConnectionSuccessful.GetLexiconizedDescription();
				labelConnectionState.ForeColor = Color.Green;
			}
			else
			{
				labelConnectionState.Text = LexiconText.UnableToConnect.GetLexiconizedDescription();
				labelConnectionState.ForeColor = Color.Red;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// components holds the error provider created in InitializeComponent.
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Builds the General tab with the provider dropdown and settings grid, and the Advanced
		/// tab with the proxy fields. The grid positions set here for the market and DMS name are
		/// discarded by the first rebuild, which clears the grid.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.tabControl = new TabControl();
			this.tabPageGeneral = new TabPage();
			this.label4 = new Label();
			this.label2 = new Label();
			this.labelProviderSettings = new Label();
			this.groupBox1 = new GroupBox();
			this.comboBoxProvider = new ComboBox();
			this.labelSelectProvider = new Label();
			this.groupBox3 = new GroupBox();
			this.label3 = new Label();
			this.tableLayoutPanelProviderSettings = new TableLayoutPanel();
			this.textBoxDMSName = new TextBox();
			this.labelDMSName = new Label();
			this.labelSelectMarket = new Label();
			this.comboBoxMarket = new ComboBox();
			this.tabPageAdvanced = new TabPage();
			this.textBoxProxyPassword = new TextBox();
			this.labelProxyPassword = new Label();
			this.textBoxProxyUsername = new TextBox();
			this.labelProxyUsername = new Label();
			this.textBoxProxyPort = new TextBox();
			this.textBoxProxyServer = new TextBox();
			this.labelPort = new Label();
			this.labelServer = new Label();
			this.checkBoxUseProxy = new CheckBox();
			this.label5 = new Label();
			this.label6 = new Label();
			this.groupBox2 = new GroupBox();
			this.errorProvider = new ErrorProvider(this.components);
			this.tabControl.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.tableLayoutPanelProviderSettings.SuspendLayout();
			this.tabPageAdvanced.SuspendLayout();
			((ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageGeneral);
			this.tabControl.Controls.Add(this.tabPageAdvanced);
			this.tabControl.Dock = DockStyle.Fill;
			this.tabControl.Location = new Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new Size(507, 373);
			this.tabControl.TabIndex = 0;
			// 
			// tabPageGeneral
			// 
			this.tabPageGeneral.Controls.Add(this.label4);
			this.tabPageGeneral.Controls.Add(this.label2);
			this.tabPageGeneral.Controls.Add(this.labelProviderSettings);
			this.tabPageGeneral.Controls.Add(this.groupBox1);
			this.tabPageGeneral.Controls.Add(this.comboBoxProvider);
			this.tabPageGeneral.Controls.Add(this.labelSelectProvider);
			this.tabPageGeneral.Controls.Add(this.groupBox3);
			this.tabPageGeneral.Controls.Add(this.tableLayoutPanelProviderSettings);
			this.tabPageGeneral.Location = new Point(4, 22);
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.Padding = new Padding(3);
			this.tabPageGeneral.Size = new Size(499, 347);
			this.tabPageGeneral.TabIndex = 0;
			this.tabPageGeneral.Text = "General";
			this.tabPageGeneral.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.label4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.label4.AutoSize = true;
			this.label4.Location = new Point(491, 24);
			this.label4.Name = "label4";
			this.label4.Size = new Size(22, 13);
			this.label4.TabIndex = 72;
			this.label4.Text = "     ";
			// 
			// label2
			// 
			this.label2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.label2.AutoSize = true;
			this.label2.Location = new Point(491, 94);
			this.label2.Name = "label2";
			this.label2.Size = new Size(22, 13);
			this.label2.TabIndex = 71;
			this.label2.Text = "     ";
			// 
			// labelProviderSettings
			// 
			this.labelProviderSettings.AutoSize = true;
			this.labelProviderSettings.ForeColor = SystemColors.ActiveCaption;
			this.labelProviderSettings.Location = new Point(12, 84);
			this.labelProviderSettings.Name = "labelProviderSettings";
			this.labelProviderSettings.Size = new Size(85, 13);
			this.labelProviderSettings.TabIndex = 5;
			this.labelProviderSettings.Text = "Provider settings";
			this.labelProviderSettings.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox1.Location = new Point(19, 91);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(474, 2);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "groupBox1";
			// 
			// comboBoxProvider
			// 
			this.comboBoxProvider.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxProvider.FormattingEnabled = true;
			this.comboBoxProvider.Location = new Point(22, 51);
			this.comboBoxProvider.Name = "comboBoxProvider";
			this.comboBoxProvider.Size = new Size(253, 21);
			this.comboBoxProvider.TabIndex = 4;
			this.comboBoxProvider.SelectedIndexChanged += new EventHandler(this.comboBoxProvider_SelectedIndexChanged);
			// 
			// labelSelectProvider
			// 
			this.labelSelectProvider.AutoSize = true;
			this.labelSelectProvider.ForeColor = SystemColors.ActiveCaption;
			this.labelSelectProvider.Location = new Point(12, 24);
			this.labelSelectProvider.Name = "labelSelectProvider";
			this.labelSelectProvider.Size = new Size(78, 13);
			this.labelSelectProvider.TabIndex = 2;
			this.labelSelectProvider.Text = "Select provider";
			this.labelSelectProvider.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Location = new Point(19, 31);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new Size(479, 2);
			this.groupBox3.TabIndex = 3;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "groupBox3";
			// 
			// label3
			// 
			this.label3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.label3.AutoSize = true;
			this.label3.Location = new Point(472, -7);
			this.label3.Name = "label3";
			this.label3.Size = new Size(22, 13);
			this.label3.TabIndex = 71;
			this.label3.Text = "     ";
			// 
			// tableLayoutPanelProviderSettings
			// 
			this.tableLayoutPanelProviderSettings.ColumnCount = 2;
			this.tableLayoutPanelProviderSettings.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelProviderSettings.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanelProviderSettings.Controls.Add(this.textBoxDMSName, 1, 1);
			this.tableLayoutPanelProviderSettings.Controls.Add(this.labelDMSName, 0, 1);
			this.tableLayoutPanelProviderSettings.Controls.Add(this.labelSelectMarket, 0, 0);
			this.tableLayoutPanelProviderSettings.Controls.Add(this.comboBoxMarket, 1, 0);
			this.tableLayoutPanelProviderSettings.Location = new Point(19, 99);
			this.tableLayoutPanelProviderSettings.Name = "tableLayoutPanelProviderSettings";
			this.tableLayoutPanelProviderSettings.RowCount = 11;
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.RowStyles.Add(new RowStyle());
			this.tableLayoutPanelProviderSettings.Size = new Size(462, 244);
			this.tableLayoutPanelProviderSettings.TabIndex = 73;
			// 
			// textBoxDMSName
			// 
			this.textBoxDMSName.Location = new Point(74, 30);
			this.textBoxDMSName.Name = "textBoxDMSName";
			this.textBoxDMSName.Size = new Size(253, 20);
			this.textBoxDMSName.TabIndex = 1;
			// 
			// labelDMSName
			// 
			this.labelDMSName.AutoSize = true;
			this.labelDMSName.Dock = DockStyle.Fill;
			this.labelDMSName.Location = new Point(3, 27);
			this.labelDMSName.Name = "labelDMSName";
			this.labelDMSName.Size = new Size(65, 26);
			this.labelDMSName.TabIndex = 0;
			this.labelDMSName.Text = "DMS Name:";
			this.labelDMSName.TextAlign = ContentAlignment.MiddleRight;
			// 
			// labelSelectMarket
			// 
			this.labelSelectMarket.AutoSize = true;
			this.labelSelectMarket.Dock = DockStyle.Fill;
			this.labelSelectMarket.Location = new Point(3, 0);
			this.labelSelectMarket.Name = "labelSelectMarket";
			this.labelSelectMarket.Size = new Size(65, 27);
			this.labelSelectMarket.TabIndex = 75;
			this.labelSelectMarket.Text = "Market:";
			this.labelSelectMarket.TextAlign = ContentAlignment.MiddleRight;
			// 
			// comboBoxMarket
			// 
			this.comboBoxMarket.DisplayMember = "Value";
			this.comboBoxMarket.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxMarket.FormattingEnabled = true;
			this.comboBoxMarket.Location = new Point(74, 3);
			this.comboBoxMarket.Name = "comboBoxMarket";
			this.comboBoxMarket.Size = new Size(253, 21);
			this.comboBoxMarket.TabIndex = 74;
			this.comboBoxMarket.ValueMember = "Key";
			// 
			// tabPageAdvanced
			// 
			this.tabPageAdvanced.Controls.Add(this.textBoxProxyPassword);
			this.tabPageAdvanced.Controls.Add(this.labelProxyPassword);
			this.tabPageAdvanced.Controls.Add(this.textBoxProxyUsername);
			this.tabPageAdvanced.Controls.Add(this.labelProxyUsername);
			this.tabPageAdvanced.Controls.Add(this.textBoxProxyPort);
			this.tabPageAdvanced.Controls.Add(this.textBoxProxyServer);
			this.tabPageAdvanced.Controls.Add(this.labelPort);
			this.tabPageAdvanced.Controls.Add(this.labelServer);
			this.tabPageAdvanced.Controls.Add(this.checkBoxUseProxy);
			this.tabPageAdvanced.Controls.Add(this.label5);
			this.tabPageAdvanced.Controls.Add(this.label6);
			this.tabPageAdvanced.Controls.Add(this.groupBox2);
			this.tabPageAdvanced.Location = new Point(4, 22);
			this.tabPageAdvanced.Name = "tabPageAdvanced";
			this.tabPageAdvanced.Size = new Size(499, 347);
			this.tabPageAdvanced.TabIndex = 1;
			this.tabPageAdvanced.Text = "Advanced";
			this.tabPageAdvanced.UseVisualStyleBackColor = true;
			// 
			// textBoxProxyPassword
			// 
			this.textBoxProxyPassword.Location = new Point(25, 238);
			this.textBoxProxyPassword.Name = "textBoxProxyPassword";
			this.textBoxProxyPassword.PasswordChar = '*';
			this.textBoxProxyPassword.Size = new Size(135, 20);
			this.textBoxProxyPassword.TabIndex = 83;
			// 
			// labelProxyPassword
			// 
			this.labelProxyPassword.AutoSize = true;
			this.labelProxyPassword.Location = new Point(25, 222);
			this.labelProxyPassword.Name = "labelProxyPassword";
			this.labelProxyPassword.Size = new Size(56, 13);
			this.labelProxyPassword.TabIndex = 82;
			this.labelProxyPassword.Text = "Password:";
			this.labelProxyPassword.TextAlign = ContentAlignment.BottomLeft;
			// 
			// textBoxProxyUsername
			// 
			this.textBoxProxyUsername.Location = new Point(25, 190);
			this.textBoxProxyUsername.Name = "textBoxProxyUsername";
			this.textBoxProxyUsername.Size = new Size(135, 20);
			this.textBoxProxyUsername.TabIndex = 81;
			// 
			// labelProxyUsername
			// 
			this.labelProxyUsername.AutoSize = true;
			this.labelProxyUsername.Location = new Point(25, 174);
			this.labelProxyUsername.Name = "labelProxyUsername";
			this.labelProxyUsername.Size = new Size(58, 13);
			this.labelProxyUsername.TabIndex = 80;
			this.labelProxyUsername.Text = "Username:";
			this.labelProxyUsername.TextAlign = ContentAlignment.BottomLeft;
			// 
			// textBoxProxyPort
			// 
			this.textBoxProxyPort.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxProxyPort.Location = new Point(25, 142);
			this.textBoxProxyPort.Name = "textBoxProxyPort";
			this.textBoxProxyPort.Size = new Size(68, 20);
			this.textBoxProxyPort.TabIndex = 79;
			// 
			// textBoxProxyServer
			// 
			this.textBoxProxyServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxProxyServer.Location = new Point(25, 94);
			this.textBoxProxyServer.Name = "textBoxProxyServer";
			this.textBoxProxyServer.Size = new Size(278, 20);
			this.textBoxProxyServer.TabIndex = 77;
			// 
			// labelPort
			// 
			this.labelPort.AutoSize = true;
			this.labelPort.Location = new Point(25, 126);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new Size(29, 13);
			this.labelPort.TabIndex = 78;
			this.labelPort.Text = "Port:";
			this.labelPort.TextAlign = ContentAlignment.BottomLeft;
			// 
			// labelServer
			// 
			this.labelServer.AutoSize = true;
			this.labelServer.Location = new Point(25, 78);
			this.labelServer.Name = "labelServer";
			this.labelServer.Size = new Size(41, 13);
			this.labelServer.TabIndex = 76;
			this.labelServer.Text = "Server:";
			this.labelServer.TextAlign = ContentAlignment.BottomLeft;
			// 
			// checkBoxUseProxy
			// 
			this.checkBoxUseProxy.AutoSize = true;
			this.checkBoxUseProxy.Location = new Point(25, 52);
			this.checkBoxUseProxy.Name = "checkBoxUseProxy";
			this.checkBoxUseProxy.Size = new Size(114, 17);
			this.checkBoxUseProxy.TabIndex = 75;
			this.checkBoxUseProxy.Text = "Use a proxy server";
			this.checkBoxUseProxy.UseVisualStyleBackColor = true;
			this.checkBoxUseProxy.CheckedChanged += new EventHandler(this.checkBoxUseProxy_CheckedChanged);
			// 
			// label5
			// 
			this.label5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.label5.AutoSize = true;
			this.label5.Location = new Point(491, 24);
			this.label5.Name = "label5";
			this.label5.Size = new Size(22, 13);
			this.label5.TabIndex = 74;
			this.label5.Text = "     ";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.ForeColor = SystemColors.ActiveCaption;
			this.label6.Location = new Point(12, 24);
			this.label6.Name = "label6";
			this.label6.Size = new Size(72, 13);
			this.label6.TabIndex = 72;
			this.label6.Text = "Proxy settings";
			this.label6.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox2.Location = new Point(19, 31);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(479, 2);
			this.groupBox2.TabIndex = 73;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "groupBox2";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// WebServiceSettingsControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tabControl);
			this.Name = "WebServiceSettingsControl";
			this.Size = new Size(507, 373);
			this.tabControl.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageGeneral.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.tableLayoutPanelProviderSettings.ResumeLayout(false);
			this.tableLayoutPanelProviderSettings.PerformLayout();
			this.tabPageAdvanced.ResumeLayout(false);
			this.tabPageAdvanced.PerformLayout();
			((ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Container passed to the ErrorProvider constructor and disposed in Dispose.
		/// </summary>
		private IContainer components = null;
		private TabControl tabControl;
		private TabPage tabPageGeneral;
		private Label labelSelectProvider;
		private GroupBox groupBox3;
		private ComboBox comboBoxProvider;
		private Label labelProviderSettings;
		private GroupBox groupBox1;
		private Label label2;
		private Label label4;
		private Label label3;
		private TabPage tabPageAdvanced;
		private TableLayoutPanel tableLayoutPanelProviderSettings;
		private CheckBox checkBoxUseProxy;
		private Label label5;
		private Label label6;
		private GroupBox groupBox2;
		private TextBox textBoxProxyPort;
		private TextBox textBoxProxyServer;
		private Label labelPort;
		private Label labelServer;
		private TextBox textBoxProxyPassword;
		private Label labelProxyPassword;
		private TextBox textBoxProxyUsername;
		private Label labelProxyUsername;
		private ComboBox comboBoxMarket;
		private Label labelSelectMarket;
		private ErrorProvider errorProvider;
		private TextBox textBoxDMSName;
		private Label labelDMSName;
	}
}
