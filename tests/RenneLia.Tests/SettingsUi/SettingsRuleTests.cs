using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belrera.Common;
using Belrera.Common.UI;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.UI;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.SettingsUi
{
	/// <summary>
	/// The rules under the settings window: the connection list's names, defaults and deletes, the
	/// import checks, the wizard's page checks and the sequence editor.
	/// </summary>
	public class SettingsRuleTests
	{
		/// <summary>
		/// For example, the name ends " - jo" for user jo.
		/// </summary>
		static string presetName(string user) => SettingsProgram.FranchiseName + ": " + SettingsProgram.PresetName + " - " + user;

		static void addPreset(IntegrationPreferencesForm settings, int port)
		{
			WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonAddConnectionSettings"), form =>
			{
				SettingsProgram.FillConnectionSettings(form, port);
				var presets = Ui.Find<ComboBox>(form, "comboBoxPreconfiguredConnections");
				presets.SelectedItem = presets.Items.Cast<DmsPreferencesPresenter.ConnectionBinder>().Single(p => p.Name == SettingsProgram.PresetName);
				Ui.Click(form, "buttonOK");
			});
		}

		/// <summary>
		/// A preset added twice takes the "franchise: name - user" form and a " (2)" suffix; Start on
		/// another port leaves the first port's default; a cancelled Delete keeps the connection, and
		/// deleting a default gives its port up (shutdown) and leaves the other connection default.
		/// </summary>
		[Fact]
		public void PresetNamesDefaultsPerPortAndDeletes()
		{
			using (var program = new SettingsProgram())
			{
				Ui.Run(() => program.Settings(settings =>
				{
					// The two presets are on different ports, so each can be the default for its
					// own port.
					addPreset(settings, 16151);
					var first = program.Added().Single();
					addPreset(settings, 16152);
					var second = program.Added().Single(c => c != first);
					Assert.Equal(presetName("jo"), SettingsProgram.Saved(first.UniqueId).Name);
					// The same preset added again gets a " (2)" suffix and a new id.
					Assert.Equal(presetName("jo") + " (2)", SettingsProgram.Saved(second.UniqueId).Name);
					Assert.NotEqual(first.UniqueId, second.UniqueId);

					SettingsProgram.Select(settings, second.UniqueId);
					Ui.Click(settings, "buttonSetAsDefault");
					// Set as Default on another port leaves the first port's default in place.
					Assert.True(SettingsProgram.Saved(first.UniqueId).ConnectionSettings[0].IsDefault);
					Assert.True(SettingsProgram.Saved(second.UniqueId).ConnectionSettings[0].IsDefault);

					SettingsProgram.Select(settings, first.UniqueId);
					WithDialog<MessageBoxTranslated>(() => Ui.Click(settings, "buttonDelete"), box => Ui.Click(box, "buttonCancel"));
					Assert.NotNull(SettingsProgram.Row(settings, first.UniqueId));

					WithDialog<MessageBoxTranslated>(() => Ui.Click(settings, "buttonDelete"), box => Ui.Click(box, "buttonOK"));
					Assert.Null(SettingsProgram.Saved(first.UniqueId));
					// Deleting the default records its port as shut down.
					Assert.Equal("16151 shutdown", program.ActiveConnectionChanges.Last());
					Assert.True(SettingsProgram.Saved(second.UniqueId).ConnectionSettings[0].IsDefault);
				}));
			}
		}

		/// <summary>
		/// Import... refuses Microcat's TERMPREF.DAT with the read-failure message and adds nothing;
		/// the Add dialog stays open.
		/// </summary>
		[Fact]
		public void ImportOfTerminalPreferencesIsReportedAndAddsNothing()
		{
			var folder = Path.Combine(Path.GetTempPath(), "RenneLia.SettingsUi." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var termPref = Path.Combine(folder, "TERMPREF.DAT");
			// The file name is what makes this TERMPREF.DAT; the test expects a read failure for
			// it.
			File.WriteAllText(termPref, "DMS=1");
			string message = null;
			bool stillOpen = false;
			using (var program = new SettingsProgram())
			{
				Ui.Run(() => program.Settings(settings =>
				{
					WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonAddConnectionSettings"), form =>
					{
						SettingsProgram.FillConnectionSettings(form, 16153);
						// The message box appears only after Open in the file dialog, so the file
						// dialog runs inside the wait for the box.
						WithDialog<MessageBoxTranslated>(() =>
							Ui.WithForm(f => f.GetType().Name == "DialogForm", () => Ui.Click(form, "buttonImport"), dialog =>
							{
								// The file dialog's first editable combo box takes the path to
								// open.
								Ui.All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = termPref;
								Ui.Button(dialog, "Open").PerformClick();
							}),
							box =>
							{
								message = box.LabelMessage;
								Ui.Click(box, "buttonOK");
							});
						// Read while the Add dialog is still inside its own scope.
						stillOpen = form.Visible && form.DialogResult == DialogResult.None;
					});
					Assert.Empty(program.Added());
				}));
			}
			Assert.Equal("Unable to import connection from '" + termPref + "'. Failed reading from disk.", message);
			Assert.True(stillOpen);
		}

		static string pageTitle(NewDmsConfigurationWizard wizard)
		{
			return Ui.All(wizard).OfType<DevComponents.DotNetBar.Wizard>().Single().SelectedPage.PageTitle;
		}

		/// <summary>
		/// The wizard stays on the details page while a batch file has no line item sequence, and on
		/// an MMP listen port another listen connection has; going Back to another type replaces the
		/// details page and clears what the first type put in the connection; Finish with a blank
		/// name stays open.
		/// </summary>
		[Fact]
		public void WizardKeepsIncompleteDetailsAndNamelessConnectionsBack()
		{
			using (var program = new SettingsProgram())
			{
				Ui.Run(() => program.Settings(settings =>
				{
					// This first listen connection takes port 16195, so the second wizard's 16195
					// clashes with it.
					SettingsProgram.AddWithWizard(settings, 16161, DmsConnectionTypes.MmpListenForConnection, wizard =>
						((MmpListenSettingsControl)wizard.ConnectionDetailsView).Port = "16195");

					WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonAddConnectionSettings"), form =>
					{
						SettingsProgram.FillConnectionSettings(form, 16162);
						WithDialog<NewDmsConfigurationWizard>(() => Ui.Click(form, "buttonAddNew"), wizard =>
						{
							var next = Ui.Button(wizard, "Next");
							Ui.Find<RadioButton>(wizard, "radioButtonBatchFileDelimited").Checked = true;
							next.PerformClick();
							var details = pageTitle(wizard);
							var batch = (BatchFileSettingsControl)wizard.ConnectionDetailsView;
							batch.FolderLocation = Path.GetTempPath();
							batch.FileName = "order.txt";
							// No line item sequence was set, so Next stays on the details page.
							next.PerformClick();
							Assert.Equal(details, pageTitle(wizard));

							Ui.Button(wizard, "Back").PerformClick();
							Ui.Find<RadioButton>(wizard, "radioButtonMmpListenForConnection").Checked = true;
							next.PerformClick();
							Assert.NotEqual(details, pageTitle(wizard));
							var listen = (MmpListenSettingsControl)wizard.ConnectionDetailsView;
							listen.Port = "16195";
							next.PerformClick();
							// 16195 is taken, so the wizard stays on the details page and Finish
							// is disabled.
							Assert.IsType<MmpListenSettingsControl>(wizard.ConnectionDetailsView);
							Assert.False(Ui.Button(wizard, "Finish").Enabled);
							listen.Port = "16194";
							next.PerformClick();

							var name = Ui.All(wizard).OfType<TextBox>().Single(t => t.Name == "textBoxConnectionName");
							Assert.False(string.IsNullOrEmpty(name.Text));
							// A name of only spaces counts as blank.
							name.Text = "  ";
							Ui.Button(wizard, "Finish").PerformClick();
							Assert.Equal(DialogResult.None, wizard.DialogResult);
							name.Text = "Listener";
							Ui.Button(wizard, "Finish").PerformClick();
							Assert.Equal(DialogResult.OK, wizard.DialogResult);
						});
					});
					var added = program.Added().Last();
					var saved = SettingsProgram.Saved(added.UniqueId);
					Assert.Equal(DmsConnectionTypes.MmpListenForConnection, saved.GetConnectionType());
					Assert.Equal("16194", saved.MmpSettings[0].ListeningPort);
					// The batch file settings from the abandoned type are gone.
					Assert.Equal(0, saved.BatchFileSettings.Count);
					Assert.EndsWith(": Listener - jo", saved.Name);
				}));
			}
		}

		/// <summary>
		/// In a connection's DMS Settings... the keystroke line item sequence: Move Up swaps two
		/// fields, Edit opens Add Field with the field's values and keeps the change, Clear removes
		/// one; OK on the settings writes the sequence back and the edit dialog's OK saves it.
		/// </summary>
		[Fact]
		public void SequenceEditorMovesEditsAndClearsFields()
		{
			using (var program = new SettingsProgram())
			{
				var connection = SettingsProgram.NewConnection(DmsConnectionTypes.KeystrokeLineByLine, "Keystroke");
				connection.KeystrokeSettings.AddKeystrokeSettingsRow(typeof(object).Assembly.Location, "", "Parts - DMS", false, false, false,
					"", false, 100, false, false, false, WindowMode.Portrait.ToString(), false, null, false);
				foreach (var type in new[] { "ItemNumber", "Tab", "QuantityToOrder", "Return" })
				{
					var field = connection.Field.NewFieldRow();
					// Numbered 0 to 3 in the order they are added.
					field.SequenceNumber = connection.Field.Count;
					field.Group = "LineItem";
					field.FieldType = type;
					connection.Field.AddFieldRow(field);
				}
				Belrera.DMSIntegration.ConnectionSerializer.ResetDBNullFields(connection);
				program.Seed(connection, "16171");

				Ui.Run(() => program.Settings(settings =>
				{
					SettingsProgram.Select(settings, connection.UniqueId);
					WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonSettings"), form =>
					{
						WithDialog<DmsSettingsForm>(() => Ui.Click(form, "buttonEditDms"), dmsSettings =>
						{
							var page = (KeystrokeBatchSettingsControl)dmsSettings.ConnectionDetailsView;
							var sequence = (Control)page.TransferLineItemSequenceControl;
							SettingsProgram.ShowTab(sequence);
							var list = Ui.Find<ListBox>(sequence, "listBoxSequence");
							Assert.Equal(4, list.Items.Count);

							// Worked order: [ItemNumber, Tab, QuantityToOrder, Return]. Move Up on
							// index 2 gives [ItemNumber, QuantityToOrder, Tab, Return], and Clear
							// on index 3 drops Return.
							list.SelectedIndex = 2;
							Ui.Click(sequence, "buttonMoveUp");
							list.SelectedIndex = 0;
							WithDialog<AddField>(() => Ui.Click(sequence, "buttonEdit"), field =>
							{
								Assert.Equal("ItemNumber", field.FieldTypeSelectedComboItem.EnumStringValue);
								field.ChangeCaseToSelected = true;
								Ui.Click(field, "buttonOK");
							});
							list.SelectedIndex = 3;
							Ui.Click(sequence, "buttonClear");
							Ui.Click(dmsSettings, "buttonOK");
						});
						Ui.Click(form, "buttonOK");
					});
				}));

				var saved = SettingsProgram.Saved(connection.UniqueId).Field.Cast<DmsConnection.FieldRow>()
					.Where(f => f.Group == "LineItem" && !f.IsInquiry).OrderBy(f => f.SequenceNumber).ToList();
				Assert.Equal(new[] { "ItemNumber", "QuantityToOrder", "Tab" }, saved.Select(f => f.FieldType));
				Assert.True(saved[0].IsChangeCase);
			}
		}

		/// <summary>
		/// A connection added with the Web Socket protocol becomes the default at once, with no
		/// listening port in its ports-mapping entry.
		/// </summary>
		[Fact]
		public void WebSocketConnectionIsDefaultWithoutAPort()
		{
			using (var program = new SettingsProgram())
			{
				Ui.Run(() => program.Settings(settings =>
				{
					addPreset(settings, 16191);
					var tcp = program.Added().Single();
					WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonAddConnectionSettings"), form =>
					{
						// Same port as the TCP preset, yet both connections end up default.
						SettingsProgram.FillConnectionSettings(form, 16191);
						Ui.Find<ComboBox>(form, "comboBoxProtocol").SelectedItem = SupportedProtocols.WebSocket;
						// Web Socket takes no Microcat port.
						Assert.False(Ui.Find<NumericUpDown>(form, "numericMicrocatPort").Enabled);
						var presets = Ui.Find<ComboBox>(form, "comboBoxPreconfiguredConnections");
						presets.SelectedItem = presets.Items.Cast<DmsPreferencesPresenter.ConnectionBinder>().Single(p => p.Name == SettingsProgram.PresetName);
						Ui.Click(form, "buttonOK");
					});
					var webSocket = program.Added().Single(c => c != tcp);
					Assert.True(SettingsProgram.Saved(webSocket.UniqueId).ConnectionSettings[0].IsDefault);
					Assert.True(SettingsProgram.Saved(tcp.UniqueId).ConnectionSettings[0].IsDefault);
					var mapping = SettingsProgram.SavedMapping(webSocket.UniqueId);
					Assert.Equal(("WS", ""), (mapping.protocol, mapping.listeningPort));
					Assert.Equal("", program.ActiveConnectionChanges.Last());
				}));
			}
		}

		/// <summary>
		/// With ConnectToService (the tray drives the service), Superservice Menus' SSM file preset is
		/// added and renamed, and Settings opens again listing it.
		/// </summary>
		[Fact]
		public void ServiceClientAddsAndEditsAConnectionAndReopensSettings()
		{
			// The ConnectToService switch is set through the private settings collection. The
			// finally removes it so other tests run without it.
			var appSettings = (NameValueCollection)typeof(ApplicationConfigSettings).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ApplicationConfigSettings.Instance);
			appSettings["ConnectToService"] = "true";
			try
			{
				using (var program = new SettingsProgram())
				{
					Ui.Run(() => program.Settings(settings =>
					{
						WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonAddConnectionSettings"), form =>
						{
							SettingsProgram.FillConnectionSettings(form, 16196);
							Ui.Find<ComboBox>(form, "comboBoxFranchise").SelectedItem = Products.SuperserviceMenusAllFranchises;
							var presets = Ui.Find<ComboBox>(form, "comboBoxPreconfiguredConnections");
							presets.SelectedItem = presets.Items.Cast<DmsPreferencesPresenter.ConnectionBinder>().Single(p => p.Name == "SSM file");
							Ui.Click(form, "buttonOK");
						});
						var ssm = program.Added().Single();
						Assert.Equal(DmsConnectionTypes.SsmFileTransfer, SettingsProgram.Saved(ssm.UniqueId).GetConnectionType());
						SettingsProgram.Select(settings, ssm.UniqueId);
						WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonSettings"), form =>
						{
							Ui.Find<TextBox>(form, "textBoxConnectionName").Text = "Menus";
							Ui.Click(form, "buttonOK");
						});
						Assert.Equal("Menus", SettingsProgram.Saved(ssm.UniqueId).Name);
					}));
					// A new Settings window still lists the connection, so the edit was stored.
					Ui.Run(() => program.Settings(settings => Assert.NotNull(SettingsProgram.Row(settings, program.Added().Single().UniqueId))));
				}
			}
			finally
			{
				appSettings.Remove("ConnectToService");
			}
		}

		/// <summary>
		/// DMS Settings... of saved connections shows what was stored and writes what is changed:
		/// the MMP logon password (stored encrypted) comes back as typed; the web-service URL is
		/// shown and a new one stored.
		/// </summary>
		[Fact]
		public void DmsSettingsShowTheSavedDetailsAndStoreChanges()
		{
			using (var program = new SettingsProgram())
			{
				Ui.Run(() => program.Settings(settings =>
				{
					SettingsProgram.AddWithWizard(settings, 16185, DmsConnectionTypes.MmpConnectToServer, wizard =>
					{
						var page = (MmpConnectSettingsControl)wizard.ConnectionDetailsView;
						page.Server = "127.0.0.1";
						page.Port = "16184";
						page.Username = "parts";
						page.Password = "s3cret";
					});
					var mmp = program.Added().Single();
					SettingsProgram.AddWithWizard(settings, 16186, DmsConnectionTypes.WebServices, wizard =>
					{
						var page = (Belrera.DMSIntegration.UI.SetupWizard.WebServiceSettingsControl)wizard.ConnectionDetailsView;
						page.DMSName = "Parts DMS";
						Ui.Find<TextBox>(page, "URL").Text = "http://127.0.0.1:1/DMSServer";
					});
					var web = program.Added().Single(c => c != mmp);
					Assert.NotEqual("s3cret", SettingsProgram.Saved(mmp.UniqueId).MmpSettings[0].Password);

					// Opens DMS Settings from the connection's settings and confirms the outer
					// dialog with OK, which stores the changes.
					void dmsSettings(string uniqueId, Action<DmsSettingsForm> act)
					{
						SettingsProgram.Select(settings, uniqueId);
						WithDialog<ConnectionSettingsForm>(() => Ui.Click(settings, "buttonSettings"), form =>
						{
							WithDialog<DmsSettingsForm>(() => Ui.Click(form, "buttonEditDms"), act);
							Ui.Click(form, "buttonOK");
						});
					}
					dmsSettings(mmp.UniqueId, form =>
					{
						var page = (MmpConnectSettingsControl)form.ConnectionDetailsView;
						Assert.Equal(("127.0.0.1", "16184", "parts", "s3cret"), (page.Server, page.Port, page.Username, page.Password));
						Ui.Click(form, "buttonOK");
					});
					dmsSettings(web.UniqueId, form =>
					{
						var page = (Belrera.DMSIntegration.UI.SetupWizard.WebServiceSettingsControl)form.ConnectionDetailsView;
						Assert.Equal(("FCSD-E", "Parts DMS"), (page.Provider, page.DMSName));
						var url = Ui.Find<TextBox>(page, "URL");
						Assert.Equal("http://127.0.0.1:1/DMSServer", url.Text);
						url.Text = "http://127.0.0.1:2/DMSServer";
						Ui.Click(form, "buttonOK");
					});
					Assert.Contains("http://127.0.0.1:2/DMSServer", SettingsProgram.Saved(web.UniqueId).WebServiceSettings[0].ProviderSetting);
					Assert.Equal("s3cret", PasswordSettingHelper.DecryptPassword(SettingsProgram.Saved(mmp.UniqueId).MmpSettings[0].Password));
				}));
			}
		}

		/// <summary>
		/// Add Field (Advanced...) of a keystroke footer: the chosen type shows its own values, so
		/// a special key keeps its key and Ctrl, a delay its milliseconds.
		/// </summary>
		[Fact]
		public void AddFieldKeepsTheValuesOfTheChosenFieldType()
		{
			// Kept outside the program's scope so the footer is checked after the program is
			// disposed.
			DmsConnection saved = null;
			using (var program = new SettingsProgram())
			{
				Ui.Run(() => program.Settings(settings =>
				{
					SettingsProgram.AddWithWizard(settings, 16175, DmsConnectionTypes.KeystrokeBatch, wizard =>
					{
						var page = (KeystrokeBatchSettingsControl)wizard.ConnectionDetailsView;
						page.ApplicationPath = typeof(object).Assembly.Location;
						page.WindowTitle = "DMS";
						void advanced(string type, Action<AddField> set)
						{
							WithDialog<AddField>(() => SettingsProgram.AddField(page.TransferFooterSequenceControl, "buttonAdvanced"), field =>
							{
								var list = Ui.Find<ListBox>(field, "listBoxFieldType");
								list.SelectedItem = list.Items.Cast<Belrera.DMSIntegration.Core.AddField.ComboItem>().Single(i => i.EnumStringValue == type);
								Assert.Equal(type, field.FieldTypeSelectedComboItem.EnumStringValue);
								set(field);
								Ui.Click(field, "buttonOK");
							});
						}
						advanced("SpecialKey", field =>
						{
							Assert.True(Ui.Find<Panel>(field, "panelSpecialKey").Visible);
							field.SpecialKey = "F5";
							field.SpecialKeyCtrl = true;
						});
						advanced("Delay", field =>
						{
							// Delay hides the special key panel; only its milliseconds apply.
							Assert.False(Ui.Find<Panel>(field, "panelSpecialKey").Visible);
							field.Delay = 500;
						});
					});
					saved = SettingsProgram.Saved(program.Added().Single().UniqueId);
				}));
			}
			var footer = saved.Field.Cast<DmsConnection.FieldRow>().Where(f => f.Group == "Footer").OrderBy(f => f.SequenceNumber).ToList();
			Assert.Equal(new[] { "SpecialKey", "Delay" }, footer.Select(f => f.FieldType));
			// Only Ctrl was set, so Shift stays false.
			Assert.Equal(("F5", true, false), (footer[0].SpecialKeyOption, footer[0].IsSpecialKeyCtrl, footer[0].IsSpecialKeyShift));
			Assert.Equal(500, footer[1].Delay);
		}
	}
}
