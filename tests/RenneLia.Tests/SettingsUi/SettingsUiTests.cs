using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Belrera.Common;
using Belrera.Common.UI;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.UI;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.SettingsUi
{
	public class SettingsWindowTests
	{
		/// <summary>
		/// Each call gives a folder with a new GUID in its name, so batch and export files from
		/// different tests never collide.
		/// </summary>
		static string newFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "RenneLia.SettingsUi." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Chooses a file in Mono's file dialog: the path into the file-name box, then the button.
		/// </summary>
		static void chooseFile(Form dialog, string path, string button)
		{
			// The file-name box is found as the first editable (DropDown-style) combo box. First
			// throws if the dialog has none, so a changed dialog layout fails here and not at the
			// click.
			Ui.All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
			Ui.Button(dialog, button).PerformClick();
		}

		/// <summary>
		/// Settings: Add New (Add dialog, then the wizard) lists a batch-file connection; Settings...
		/// renames it and moves its port; Export... writes it to XML and Import... adds it back as a
		/// new connection; Start makes the import the default; Delete (confirmed) removes the first.
		/// Each step is in the connections and ports-mapping files at once.
		/// </summary>
		[Fact]
		public void ConnectionsAreAddedEditedExportedImportedMadeDefaultAndDeleted()
		{
			var folder = newFolder();
			var export = Path.Combine(folder, "exported.xml");
			using (var program = new SettingsProgram())
			{
				Ui.Run(() => program.Settings(settings =>
				{
					// Checked on the fresh window before anything is clicked. The later steps
					// click buttons by name and would not notice one laid out beyond its parent's
					// client area.
					Assert.All(Ui.All(settings).OfType<Button>(), b => Assert.True(b.Parent.ClientRectangle.Contains(b.Bounds), b.Name + " is out of sight"));
					// The wizard's port is saved twice: on the connection, and in the
					// ports-mapping file as the text "16101" with protocol TCP, as asserted below.
					SettingsProgram.AddWithWizard(settings, 16101, DmsConnectionTypes.BatchFileDelimited, wizard =>
					{
						var details = (BatchFileSettingsControl)wizard.ConnectionDetailsView;
						details.FolderLocation = folder;
						details.FileName = "order.txt";
						// The Number button adds the line-item field that is saved with FieldType
						// ItemNumber in the LineItem group.
						SettingsProgram.AddField(details.LineItemSequenceView, "buttonNumber");
					});
					// Added() must hold exactly this one connection here; Single throws on none or
					// more.
					var first = program.Added().Single();
					Assert.NotNull(SettingsProgram.Row(settings, first.UniqueId));
					var saved = SettingsProgram.Saved(first.UniqueId);
					Assert.Equal(DmsConnectionTypes.BatchFileDelimited, saved.GetConnectionType());
					Assert.Equal(folder, saved.BatchFileSettings[0].FolderLocation);
					Assert.Equal("ItemNumber", saved.Field.Cast<DmsConnection.FieldRow>().Single(f => f.Group == "LineItem").FieldType);
					// The first connection added becomes the default. The import below is added as
					// non-default until Start is used.
					Assert.True(saved.ConnectionSettings[0].IsDefault);
					Assert.Equal("16101", SettingsProgram.SavedMapping(first.UniqueId).listeningPort);
					Assert.Equal("TCP", SettingsProgram.SavedMapping(first.UniqueId).protocol);

					// The Settings, Set As Default and Delete buttons act on the selected row, so
					// each use is preceded by a Select.
					SettingsProgram.Select(settings, first.UniqueId);
					WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonSettings"), form =>
					{
						Assert.Equal(16101, Ui.Find<NumericUpDown>(form, "numericMicrocatPort").Value);
						Ui.Find<TextBox>(form, "textBoxConnectionName").Text = "Parts counter";
						// Changing the port from 16101 to 16102 must rewrite the mapping file's
						// listeningPort as well as the connection.
						Ui.Find<NumericUpDown>(form, "numericMicrocatPort").Value = 16102;
						Ui.Click(form, "buttonOK");
					});
					Assert.Equal("Parts counter", SettingsProgram.Saved(first.UniqueId).Name);
					Assert.Equal("16102", SettingsProgram.SavedMapping(first.UniqueId).listeningPort);

					Ui.WithForm(f => f.GetType().Name == "DialogForm", () => Ui.Click(settings, "buttonExport"),
						dialog => chooseFile(dialog, export, "Save"));
					var exported = new DmsConnection();
					exported.ReadXml(export);
					// The export keeps the connection's UniqueId, so the import has to give itself
					// a new one to live beside the first.
					Assert.Equal(first.UniqueId, exported.UniqueId);

					WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonAddConnectionSettings"), form =>
					{
						// Port 16102 matches the edited first connection's port.
						SettingsProgram.FillConnectionSettings(form, 16102);
						Ui.WithForm(f => f.GetType().Name == "DialogForm", () => Ui.Click(form, "buttonImport"),
							dialog => chooseFile(dialog, export, "Open"));
					});
					var imported = program.Added().Single(c => c != first);
					Assert.NotEqual(first.UniqueId, imported.UniqueId);
					Assert.Equal(folder, SettingsProgram.Saved(imported.UniqueId).BatchFileSettings[0].FolderLocation);
					// With the first connection still the default, the imported one must not also
					// be marked default.
					Assert.False(SettingsProgram.Saved(imported.UniqueId).ConnectionSettings[0].IsDefault);

					SettingsProgram.Select(settings, imported.UniqueId);
					Ui.Click(settings, "buttonSetAsDefault");
					Assert.True(SettingsProgram.Saved(imported.UniqueId).ConnectionSettings[0].IsDefault);
					Assert.False(SettingsProgram.Saved(first.UniqueId).ConnectionSettings[0].IsDefault);
					// Start reports the new default's port as the active connection change.
					Assert.Equal("16102", program.ActiveConnectionChanges.Last());

					SettingsProgram.Select(settings, first.UniqueId);
					// Delete removes nothing until the confirmation box is answered with OK.
					WithDialog<MessageBoxTranslated>(() => Ui.Click(settings, "buttonDelete"), box => Ui.Click(box, "buttonOK"));
					// The removal has to reach the grid, the connections file and the mapping
					// file, and leave the other connection untouched.
					Assert.Null(SettingsProgram.Row(settings, first.UniqueId));
					Assert.Null(SettingsProgram.Saved(first.UniqueId));
					Assert.Null(SettingsProgram.SavedMapping(first.UniqueId));
					Assert.NotNull(SettingsProgram.Saved(imported.UniqueId));
				}));
			}
		}


		/// <summary>
		/// Sorted by SequenceNumber, so the assertions on a sequence check its order as well as its
		/// contents.
		/// </summary>
		static DmsConnection.FieldRow[] fields(DmsConnection connection, string group, bool inquiry = false)
		{
			return connection.Field.Cast<DmsConnection.FieldRow>().Where(f => f.Group == group && f.IsInquiry == inquiry).OrderBy(f => f.SequenceNumber).ToArray();
		}

		/// <summary>
		/// The wizard's details page of each connection type (batch file delimited is in the test
		/// above, web services with its provider page) writes what is typed into the new
		/// DmsConnection. The fixed-width line item is made in the sequence editor with Advanced
		/// (Add Field) and its Layout (Field Layout); the keystroke header gets a Text field.
		/// </summary>
		[Fact]
		public void EachConnectionTypesDetailsPageWritesItsValuesAndSequences()
		{
			var folder = newFolder();
			// Any existing file serves as the DMS program path; the core library's location is
			// used.
			var dmsProgram = typeof(object).Assembly.Location;
			var added = new Dictionary<DmsConnectionTypes, DmsConnection>();
			using (var program = new SettingsProgram())
			{
				Ui.Run(() => program.Settings(settings =>
				{
					// The port is pre-incremented, so the first connection gets 16111 and each
					// later one the next port.
					int port = 16110;
					void add<TPage>(DmsConnectionTypes type, Action<TPage> details)
					{
						SettingsProgram.AddWithWizard(settings, ++port, type, wizard => details((TPage)wizard.ConnectionDetailsView));
						// The new connection is the one added that is not yet recorded. Single
						// fails if an add produced none or more than one.
						var uniqueId = program.Added().Single(c => !added.Values.Any(a => a.UniqueId == c.UniqueId)).UniqueId;
						added[type] = SettingsProgram.Saved(uniqueId);
					}

					add<KeystrokeBatchSettingsControl>(DmsConnectionTypes.KeystrokeLineByLine, page =>
					{
						page.ApplicationPath = dmsProgram;
						page.WindowTitle = "Parts - DMS";
					});
					add<KeystrokeBatchSettingsControl>(DmsConnectionTypes.KeystrokeBatch, page =>
					{
						page.ApplicationPath = dmsProgram;
						page.WindowTitle = "Batch - DMS";
						page.DelayKeystrokesBy = true;
						page.DelayKeystrokesByAmount = 250;
						// The Text button opens the Add Field dialog; its custom text is stored as
						// a Text field in the Header group.
						WithDialog<AddField>(() => SettingsProgram.AddField(page.TransferHeaderSequenceControl, "buttonText"), field =>
						{
							field.CustomText = "HDR";
							Ui.Click(field, "buttonOK");
						});
					});
					add<BatchFileSettingsControl>(DmsConnectionTypes.BatchFileFixed, page =>
					{
						page.FolderLocation = folder;
						page.FileName = "fixed.txt";
						WithDialog<AddField>(() => SettingsProgram.AddField(page.LineItemSequenceView, "buttonAdvanced"), field =>
						{
							Ui.Find<NumericUpDown>(field, "numericFieldWidth").Value = 18;
							WithDialog<AddFieldLayout>(() => Ui.Click(field, "buttonLayout"), layout =>
							{
								// On a fixed-width batch file the layout starts with fixed width
								// chosen, and the choice cannot be turned off.
								Assert.True(layout.FixedWidthSelected);
								Assert.False(layout.FixedWidthEnabled);
								layout.AlignToOption = "Right";
								layout.PadWithOption = "Zero";
								Ui.Click(layout, "buttonOK");
							});
							Ui.Click(field, "buttonOK");
						});
					});
					add<MmpConnectSettingsControl>(DmsConnectionTypes.MmpConnectToServer, page =>
					{
						page.Server = "127.0.0.1";
						page.Port = "16199";
						page.Username = "parts";
					});
					add<MmpListenSettingsControl>(DmsConnectionTypes.MmpListenForConnection, page => page.Port = "16198");
					add<MmpFileSettingsControl>(DmsConnectionTypes.MmpFileTransfer, page =>
					{
						page.ImportFolderLocation = folder;
						page.ImportFileName = "in.txt";
						page.ExportFolderLocation = folder;
						page.ExportFileName = "out.txt";
					});
				}));
			}

			var lineByLine = added[DmsConnectionTypes.KeystrokeLineByLine];
			Assert.Equal(DmsConnectionTypes.KeystrokeLineByLine, lineByLine.GetConnectionType());
			Assert.Equal(dmsProgram, lineByLine.KeystrokeSettings[0].ApplicationPath);
			Assert.Equal("Parts - DMS", lineByLine.KeystrokeSettings[0].WindowTitle);
			// No fields were added on the line-by-line page, so this is its default sequence: item
			// number, Return, quantity, Return.
			Assert.Equal(new[] { "ItemNumber", "Return", "QuantityToOrder", "Return" }, fields(lineByLine, "LineItem").Select(f => f.FieldType));

			var batch = added[DmsConnectionTypes.KeystrokeBatch];
			Assert.Equal("Batch - DMS", batch.KeystrokeSettings[0].WindowTitle);
			Assert.True(batch.KeystrokeSettings[0].DelayKeystrokesBy);
			Assert.Equal(250, batch.KeystrokeSettings[0].DelayKeystrokesByAmount);
			var header = fields(batch, "Header").Single();
			Assert.Equal(("Text", "HDR"), (header.FieldType, header.CustomText));

			var fixedWidth = added[DmsConnectionTypes.BatchFileFixed];
			Assert.Equal("fixed.txt", fixedWidth.BatchFileSettings[0].FileName);
			var item = fields(fixedWidth, "LineItem").Single();
			Assert.Equal(("ItemNumber", true, true, 18, "Right", "Zero"), (item.FieldType, item.IsFixedWidth, item.IsFixedWidthLayout, item.FixedWidthSize, item.LayoutAlignTo, item.LayoutPadWith));

			var connect = added[DmsConnectionTypes.MmpConnectToServer].MmpSettings[0];
			Assert.Equal(("127.0.0.1", "16199", "parts"), (connect.Server, connect.ServerPort, connect.Username));
			Assert.Equal("16198", added[DmsConnectionTypes.MmpListenForConnection].MmpSettings[0].ListeningPort);
			var file = added[DmsConnectionTypes.MmpFileTransfer].MmpSettings[0];
			Assert.Equal((folder, "in.txt", folder, "out.txt"), (file.ImportFolderLocation, file.ImportFileName, file.ExportFolderLocation, file.ExportFileName));
		}

		/// <summary>
		/// The answer of the MMP Test Connection button (the message box it shows), closed with OK.
		/// </summary>
		static string testConnection(Control page)
		{
			// message stays null unless the message box appears.
			string message = null;
			WithDialog<MessageBoxTranslated>(() => Ui.Button(page, "Test Connection").PerformClick(), box =>
			{
				message = box.LabelMessage;
				Ui.Click(box, "buttonOK");
			});
			return message;
		}

		/// <summary>
		/// MMP pages: Customise... shows the version's delimiters and takes a salesman id per user;
		/// Assign User Ports... numbers the users' ports from 1998; Test Connection (from the
		/// connection's DMS Settings...) reports a DMS listening at Server:Port and one that is not.
		/// </summary>
		[Fact]
		public void MmpPagesCustomiseTheVersionAssignUserPortsAndTestTheConnection()
		{
			// Port 0 lets the system pick a free loopback port, which is read back from
			// LocalEndpoint.
			var dms = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			dms.Start();
			var dmsPort = ((System.Net.IPEndPoint)dms.LocalEndpoint).Port.ToString();
			var answers = new List<string>();
			DmsConnection connect = null, listen = null;
			try
			{
				using (var program = new SettingsProgram())
				{
					Ui.Run(() => program.Settings(settings =>
					{
						SettingsProgram.AddWithWizard(settings, 16131, DmsConnectionTypes.MmpConnectToServer, wizard =>
						{
							var page = (MmpConnectSettingsControl)wizard.ConnectionDetailsView;
							page.Server = "127.0.0.1";
							page.Port = dmsPort;
							WithDialog<CustomizeMMPVersionForm>(() => Ui.Button(page, "Customise...").PerformClick(), customise =>
							{
								Assert.False(customise.DelimitersEnabled);
								Assert.Equal("|", customise.FieldDelimiter);
								var grid = Ui.All(Ui.Find<Control>(customise, "salesmanGridEx")).OfType<DataGridView>().Single();
								// Single requires exactly one salesman row for the current user.
								var admin = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["User"].Value == TemporaryStaticClass.Instance.CurrentUserName);
								admin.Cells["SalesmanId"].Value = "S42";
								Ui.Click(customise, "okButton");
							});
						});
						connect = program.Added().Single();

						SettingsProgram.AddWithWizard(settings, 16132, DmsConnectionTypes.MmpListenForConnection, wizard =>
						{
							var page = (MmpListenSettingsControl)wizard.ConnectionDetailsView;
							page.Port = "16197";
							WithDialog<AssignUserPortsForm>(() => Ui.Button(page, "Assign User Ports...").PerformClick(), ports =>
							{
								// Unique Port Per User is checked first, then Auto Complete
								// numbers the ports. The current user's port comes out as 1998, as
								// asserted below.
								Ui.Find<CheckBox>(ports, "checkBoxUniquePortPerUser").Checked = true;
								Ui.Click(ports, "buttonAutoComplete");
								Ui.Click(ports, "buttonOK");
							});
						});
						listen = program.Added().Single(c => c != connect);

						SettingsProgram.Select(settings, connect.UniqueId);
						WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonSettings"), form =>
						{
							WithDialog<DmsSettingsForm>(() => Ui.Click(form, "buttonEditDms"), dmsSettings =>
							{
								var page = (MmpConnectSettingsControl)dmsSettings.ConnectionDetailsView;
								Assert.Equal(dmsPort, page.Port);
								answers.Add(testConnection(page));
								// Stopping the listener between the two clicks gives one success
								// and one failure from the same page.
								dms.Stop();
								answers.Add(testConnection(page));
								Ui.Click(dmsSettings, "buttonOK");
							});
							Ui.Click(form, "buttonOK");
						});
						// Both connections are read back from the saved file, so the assertions
						// see what was stored and not the in-memory objects.
						connect = SettingsProgram.Saved(connect.UniqueId);
						listen = SettingsProgram.Saved(listen.UniqueId);
					}));
				}
			}
			finally
			{
				// Stopped again here so the port is released even when an assertion fails before
				// the first Stop. Stop on a stopped TcpListener does nothing.
				dms.Stop();
			}

			var user = TemporaryStaticClass.Instance.CurrentUserName;
			Assert.Equal("S42", connect.MmpUserSettings.Cast<DmsConnection.MmpUserSettingsRow>().Single(r => r.User == user).SalesmanId);
			Assert.True(listen.MmpSettings[0].UniquePortPerUser);
			Assert.Equal((ushort)1998, listen.MmpUserSettings.Cast<DmsConnection.MmpUserSettingsRow>().Single(r => r.User == user).PortNumber);
			Assert.Equal(new[] { "Connection Successful.", "Connection to DMS failed." }, answers);
		}

		/// <summary>
		/// Web services page in the wizard: the franchise's providers, each provider's settings rows
		/// (DealerTrack's, then FCSD-E's URL, URN and Encoding); Test Connection answers from the FCSD-E stand-in, then fails once it has
		/// stopped; Finish names the connection "franchise: DMS name (provider) - user" and stores the settings.
		/// </summary>
		[Fact]
		public void WebServicePageListsProvidersTestsTheConnectionAndStoresTheSettings()
		{
			var states = new List<string>();
			DmsConnection saved = null;
			string url = null;
			using (var server = new FcsdEServer.FcsdEService(FreePort()))
			using (var program = new SettingsProgram())
			{
				server.Start();
				url = server.Url;
				Ui.Run(() => program.Settings(settings =>
				{
					SettingsProgram.AddWithWizard(settings, 16141, DmsConnectionTypes.WebServices, wizard =>
					{
						var page = (Belrera.DMSIntegration.UI.SetupWizard.WebServiceSettingsControl)wizard.ConnectionDetailsView;
						// Sorted first, so the check does not depend on the order the page lists
						// providers in.
						Assert.Equal(new[] { "DealerTrack", "FCSD-E" }, page.Providers.OrderBy(p => p));
						Assert.Equal("FCSD-E", page.Provider);
						page.Provider = "DealerTrack";
						// Controls.Find with true searches all nested controls. Each provider's
						// settings rows are rebuilt on a switch, so the other provider's fields
						// must vanish.
						Assert.Empty(page.Controls.Find("URL", true));
						Assert.NotEmpty(page.Controls.Find("Enterprise Code", true));
						page.Provider = "FCSD-E";
						Assert.Empty(page.Controls.Find("Enterprise Code", true));
						Assert.False(string.IsNullOrEmpty(page.ManufacturerCode));
						Ui.Find<TextBox>(page, "URL").Text = server.Url;
						Assert.Equal("CDATA", Ui.Find<ComboBox>(page, "Encoding").SelectedItem);
						page.DMSName = "Parts DMS";

						var test = Ui.Button(page, "Test Connection");
						// The status label is taken to be the control listed right after the Test
						// Connection button in the same parent.
						var state = Ui.All(page).OfType<Label>().Single(l => l.Parent == test.Parent && Ui.All(l.Parent).ToList().IndexOf(l) == Ui.All(l.Parent).ToList().IndexOf(test) + 1);
						foreach (var running in new[] { true, false })
						{
							// The second pass disposes the server before clicking, so the same
							// button must report a failure.
							if (!running)
								server.Dispose();
							// The click runs on the window thread and the answer arrives later.
							// WaitFor with pump: true keeps messages flowing until the label no
							// longer reads "Trying".
							Ui.OnWindowThread(test.PerformClick);
							Assert.True(WaitFor(() => !state.Text.StartsWith("Trying"), pump: true), (running ? "running: " : "stopped: ") + state.Text);
							states.Add(state.Text);
						}
					});
					saved = SettingsProgram.Saved(program.Added().Single().UniqueId);
				}));
			}

			Assert.Equal("Connection successful", states[0]);
			Assert.StartsWith("Unable to connect", states[1]);
			// The saved name is built as franchise, then the DMS name, the provider in brackets,
			// then the current user's name.
			Assert.Equal(SettingsProgram.FranchiseName + ": Parts DMS (FCSD-E) - jo", saved.Name);
			var row = saved.WebServiceSettings[0];
			Assert.Equal(("FCSD-E", "Parts DMS"), (row.Provider, row.DMSName));
			Assert.Contains(url, row.ProviderSetting);
		}

		/// <summary>
		/// The first part number holds a space and a hyphen, and must reach the transfer list
		/// unchanged.
		/// </summary>
		const string orderXml = @"<order>
  <header><client name='Jo Smith' accountNumber='A100' type='Invoice' /></header>
  <parts>
    <part number='F2WY 1007-A' qty='2' price='12.5' description='Oil filter' />
    <part number='P2' qty='12' price='4' description='Seal' />
  </parts>
</order>";

		/// <summary>
		/// A keystroke transfer (what KeystrokeConnection.Transfer does once the DMS window is
		/// activated): the main window's IntegrationViewManager disables the main window and shows
		/// the transfer list with the order's lines; closing the list enables the main window. Two
		/// steps need user32, which Mono lacks: placing the list beside the DMS window when it loads
		/// (Win32APIHelper.FindWindow; the error goes to the tray program's ThreadException handler,
		/// which logs it, as MicrocatLIVEIntegration Program does) and SetForegroundWindow after Show.
		/// </summary>
		[Fact]
		public void TransferListWindowOpensWithTheOrderLinesForAKeystrokeTransfer()
		{
			var connection = SettingsProgram.NewConnection(DmsConnectionTypes.KeystrokeLineByLine, "Keystroke");
			connection.KeystrokeSettings.AddKeystrokeSettingsRow(typeof(object).Assembly.Location, "", "Parts - DMS", false, false, false,
				"", false, 100, false, false, false, WindowMode.Portrait.ToString(), false, null, false);
			var order = Order.Create(new System.Xml.XPath.XPathDocument(new StringReader(orderXml)).CreateNavigator(), SettingsProgram.Franchise);
			var items = new TransferItemElementCollection();
			foreach (OrderItem item in order.OrderItems)
				items.Add(new TransferItem(item));
			var logged = new List<Exception>();
			System.Threading.ThreadExceptionEventHandler log = (sender, e) => logged.Add(e.Exception);
			using (var program = new SettingsProgram())
			{
				Ui.Run(() =>
				{
					// The handler collects the load-time error. It is removed in the finally block
					// so later tests do not add to this list.
					Application.ThreadException += log;
					try
					{
						// The throw comes after Show, so the list is already open and the host
						// disabled when the assertions below run.
						var foreground = Assert.Throws<EntryPointNotFoundException>(() => program.Manager.ShowTransferWindow(connection, order,
							new TransferElement(FieldGroup.Header, order), items, new TransferElement(FieldGroup.Footer, order)));
						Assert.Contains("SetForegroundWindow", foreground.Message);

						var window = Application.OpenForms.OfType<TransferListForm>().Single();
						Assert.True(window.Visible);
						Assert.Equal(new[] { "F2WY 1007-A", "P2" }, window.DataSource.Select(i => i.Number));
						Assert.False(Ui.Host.Enabled);
						window.Close();
						// Closing the list must re-enable the main window.
						Assert.True(Ui.Host.Enabled);
					}
					finally
					{
						Application.ThreadException -= log;
						// Any list windows are closed and the shared host is re-enabled even after
						// a failed assertion, so later tests start from a usable window.
						foreach (var window in Application.OpenForms.OfType<TransferListForm>().ToList())
							window.Close();
						Ui.Host.Enabled = true;
					}
				});
			}
			// The error from placing the window during load goes to ThreadException and is not
			// thrown to the caller; exactly one must be logged.
			Assert.Contains("Win32APIHelper.FindWindow", Assert.IsType<EntryPointNotFoundException>(logged.Single()).StackTrace);
		}
	}
}
