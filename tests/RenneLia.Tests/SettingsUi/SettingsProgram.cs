using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belrera.Common;
using Belrera.DMSIntegration;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;
using Belrera.DMSIntegration.UI;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.SettingsUi
{
	/// <summary>
	/// The program's side of the settings, as MicrocatLIVEIntegration MainForm joins it: an IntegrationViewManager over
	/// the main window and a PortsMapping read from the settings folder, with the franchise and
	/// active-connection events answered. Connections the test adds are removed again on Dispose.
	/// </summary>
	sealed class SettingsProgram : IDisposable
	{
		public const string Franchise = "FEU";
		public static string FranchiseName => Products.CodesAndProducts[Franchise];

		readonly HashSet<string> before = new HashSet<string>(ConnectionSettings.Instance.Connections.Select(c => c.UniqueId));

		public PortsMapping PortsMapping { get; } = new PortsMapping();
		public IntegrationViewManager Manager { get; }
		public List<string> ActiveConnectionChanges { get; } = new List<string>();

		/// <summary>
		/// The franchise's preset that the program ships (DMS Connection Presets/FEU).
		/// </summary>
		public const string PresetName = "Batch file";

		public SettingsProgram()
		{
			Manager = new IntegrationViewManager(Ui.Host, PortsMapping);
			Manager.FranchiseCode = Franchise;
			Manager.ChangeFranchise += (view, franchise) => view.FranchiseCode = franchise;
			Manager.ChangeActiveConnection += (port, shutdown) =>
			{
				ActiveConnectionChanges.Add(port + (shutdown ? " shutdown" : ""));
				return true;
			};
		}

		/// <summary>
		/// A connection already saved before the window opens (as the program finds it at start).
		/// </summary>
		public DmsConnection Seed(DmsConnection connection, string port, string protocol = "TCP")
		{
			ConnectionSettings.Instance.Connections.Add(connection);
			PortsMapping.Add(FranchiseName, "jo", port, connection.UniqueId, protocol, "", ClientConfig.key.ToString());
			PortsMapping.Save();
			ConnectionSettings.Instance.SaveConnections(PortsMapping.GetClientKeys());
			return connection;
		}

		public static DmsConnection NewConnection(DmsConnectionTypes type, string name)
		{
			var connection = new DmsConnection();
			connection.ConnectionSettings.AddConnectionSettingsRow(name, false, type.ToString(), Guid.NewGuid().ToString("P"));
			return connection;
		}

		/// <summary>
		/// Opens Settings (MicrocatLIVEIntegration MainForm's showSettings) and lets act work in the window.
		/// </summary>
		public void Settings(Action<IntegrationPreferencesForm> act)
		{
			WithDialog(() => Manager.ShowIntegrationPreferences(), act);
		}

		/// <summary>
		/// The connections file of this client, as saved.
		/// </summary>
		public static List<DmsConnection> SavedConnections()
		{
			var file = Path.Combine(Paths.BelreraApplicationData, ConnectionSettings.DmsConnectionFileNamePrefix + ClientConfig.key + ".xml");
			return ConnectionSerializer.Deserialize<DmsConnection>(File.ReadAllText(file));
		}

		public static DmsConnection Saved(string uniqueId)
		{
			return SavedConnections().SingleOrDefault(c => c.UniqueId == uniqueId);
		}

		/// <summary>
		/// The ports-mapping entry of a connection, as saved.
		/// </summary>
		public static PortsMapping.MappingItem SavedMapping(string uniqueId)
		{
			return new PortsMapping().FindByUID(uniqueId);
		}

		public List<DmsConnection> Added()
		{
			return ConnectionSettings.Instance.Connections.Where(c => !before.Contains(c.UniqueId)).ToList();
		}

		public void Dispose()
		{
			try
			{
				foreach (var connection in Added())
				{
					ConnectionSettings.Instance.Connections.Remove(connection);
					PortsMapping.Remove(connection.UniqueId);
				}
				PortsMapping.Save();
				ConnectionSettings.Instance.SaveConnections(PortsMapping.GetClientKeys());
			}
			finally
			{
				TCPIPPool.Instance.ShutdownAll();
			}
		}

		#region The connection list

		public static DataGridView Grid(IntegrationPreferencesForm settings)
		{
			return Ui.Find<DataGridView>(settings, "gridViewConnectionsList");
		}

		public static DataGridViewRow Row(IntegrationPreferencesForm settings, string uniqueId)
		{
			return Grid(settings).Rows.Cast<DataGridViewRow>().SingleOrDefault(r => (string)r.Cells["ID"].Value == uniqueId);
		}

		/// <summary>
		/// Selects the row as a click does, and lets the window handle it.
		/// </summary>
		public static void Select(IntegrationPreferencesForm settings, string uniqueId)
		{
			Grid(settings).ClearSelection();
			Row(settings, uniqueId).Selected = true;
			Application.DoEvents();
		}

		#endregion

		#region The wizard and details pages

		/// <summary>
		/// In the Add dialog: franchise, user, TCP and port, then Add New opens the wizard.
		/// </summary>
		public static void FillConnectionSettings(ConnectionSettingsForm form, int port)
		{
			Ui.Find<ComboBox>(form, "comboBoxFranchise").SelectedItem = FranchiseName;
			Ui.Find<TextBox>(form, "textBoxMicrocatUser").Text = "jo";
			Ui.Find<ComboBox>(form, "comboBoxProtocol").SelectedItem = SupportedProtocols.TCP;
			Ui.Find<NumericUpDown>(form, "numericMicrocatPort").Value = port;
		}

		/// <summary>
		/// Settings, Add New, the Add dialog's Add New, the wizard: type, Next, details, Next, Finish.
		/// </summary>
		public static void AddWithWizard(IntegrationPreferencesForm settings, int port, DmsConnectionTypes type, Action<NewDmsConfigurationWizard> details)
		{
			WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonAddConnectionSettings"), form =>
			{
				Assert.False(Ui.Find<Button>(form, "buttonAddNew").Enabled, "Add New acts without a franchise");
				FillConnectionSettings(form, port);
				WithDialog<NewDmsConfigurationWizard>(() => Ui.Click(form, "buttonAddNew"), wizard =>
				{
					Ui.Find<RadioButton>(wizard, "radioButton" + type).Checked = true;
					Ui.Button(wizard, "Next").PerformClick();
					Assert.Equal(type, wizard.ConnectionDetailsView.ConnectionType);
					details(wizard);
					Ui.Button(wizard, "Next").PerformClick();
					Assert.True(Ui.Button(wizard, "Finish").Enabled, "the details page did not validate");
					Ui.Button(wizard, "Finish").PerformClick();
				});
				Assert.Equal(DialogResult.OK, form.DialogResult);
			});
		}

		/// <summary>
		/// Brings the tab holding control forward (a hidden button cannot be clicked).
		/// </summary>
		public static void ShowTab(Control control)
		{
			for (Control parent = control.Parent; parent != null; parent = parent.Parent)
			{
				if (parent is TabPage page)
					((TabControl)page.Parent).SelectedTab = page;
			}
		}

		public static void AddField(ITransferSequenceView sequence, string button)
		{
			var control = (Control)sequence;
			ShowTab(control);
			Ui.Click(control, button);
		}

		#endregion
	}
}
