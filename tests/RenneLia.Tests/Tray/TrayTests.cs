/*
 * Runs the tray program's MainForm end to end on the test thread and checks what it does at start,
 * through its menu, and in client mode. Tray prepares saved login details, closes and records any
 * message box through a timer, shows the form, and reaches its private menu items and tray icon by
 * reflection. Most tests make a listener setup in a fresh folder with PortSetup, start the tray,
 * act through menu items or dialogs handled by WithDialog, and then check files, sockets, the
 * cloud connection and the icon colour. Shared global settings that a test changes are put back in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Belrera.Common;
using Belrera.Common.UI;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.DMSiStompMessaging;
using Belrera.DMSIntegration.UI;
using RenneLia.Tests.Cloud;
using RenneLia.Tests.Core;
using MicrocatLIVEIntegration;
using CloudFixture = RenneLia.Tests.Cloud.Cloud;
using RenneLia.Tests.Messaging;
using RenneLia.Tests.Mmp;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.Tray
{
	/// <summary>
	/// The tray program's MainForm as Program.Main makes it, against the cloud stand-in, with the
	/// ZENNETRA login details saved (so the login dialog signs in by itself). Its menu is reached
	/// through the form's own items; dialogs it opens are handled by a timer on this thread.
	/// </summary>
	sealed class Tray : IDisposable
	{
		/// <summary>
		/// Field initialisers run before the constructor body, so the cloud fixture is up before
		/// Start. It is disposed last, in Dispose.
		/// </summary>
		public readonly CloudFixture Cloud = new CloudFixture();
		public MainForm Form;
		/// <summary>
		/// The messages the program showed (each closed at once, so a failure can't hold the test).
		/// </summary>
		public readonly List<string> Messages = new List<string>();
		/// <summary>
		/// The value held when the Tray is made is put back in Dispose, so the next test starts
		/// from that same value.
		/// </summary>
		readonly Form parentForm = StompClient.ParentForm;
		/// <summary>
		/// A Windows Forms timer ticks only while this thread pumps messages, through WaitFor with
		/// pump, Application.Run or a modal dialog's loop.
		/// </summary>
		readonly System.Windows.Forms.Timer messageTimer = new System.Windows.Forms.Timer { Interval = 50 };

		public Tray()
		{
			messageTimer.Tick += (sender, e) =>
			{
				// ToList takes a snapshot because closing a box changes Application.OpenForms
				// during the loop. Each message is recorded before its box is closed.
				foreach (var box in Application.OpenForms.OfType<MessageBoxTranslated>().Where(f => f.Visible).ToList())
				{
					Messages.Add(box.LabelMessage);
					box.Close();
				}
			};
			messageTimer.Start();
			// These static settings stay set for later tests. Tests that need other values, such
			// as a wrong password, overwrite them after the Tray is made.
			StompConfig.ZENNETRAUserName = CloudFixture.User;
			StompConfig.ZENNETRAPassword = CloudFixture.Password;
			StompConfig.ZENNETRAAccessCode = "";
			StompConfig.SaveLoginDetails = true;
		}

		public MainForm Start(bool connectToDmSiService = false)
		{
			// The form is kept in Form so that Field, Item, IconIsGreen and Dispose all work on
			// this same instance.
			Form = new MainForm(new List<string>(), connectToDmSiService);
			Form.Show();
			return Form;
		}

		public T Field<T>(string name)
		{
			// GetField returns null for a name MainForm lacks, and GetValue then throws
			// NullReferenceException. So a field name that no longer matches shows up as that
			// exception, not as a failed assertion.
			return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}

		public ToolStripMenuItem Item(string name) => Field<ToolStripMenuItem>(name);

		/// <summary>
		/// The tray icon's colour: green when the cloud link (or, in client mode, the service) runs.
		/// </summary>
		public bool IconIsGreen
		{
			get
			{
				// One pixel at (8,8) decides the colour. For example, (0,200,0) counts as green,
				// while red (200,0,0) or amber (255,191,0) do not, because G must be greater than
				// R.
				Color pixel = Field<NotifyIcon>("notifyIcon").Icon.ToBitmap().GetPixel(8, 8);
				return pixel.G > pixel.R;
			}
		}

		/// <summary>
		/// Opens the context menu as a right click does (the Test Settings entries are rebuilt then).
		/// </summary>
		public void OpenMenu()
		{
			var menu = Field<ContextMenuStrip>("contextMenuStrip");
			// Showing the strip raises its opening handling, and closing it at once leaves no
			// popup open for later steps.
			menu.Show(Point.Empty);
			menu.Close();
		}

		public void Dispose()
		{
			// The message timer goes first. The try/finally makes sure StompClient.ParentForm is
			// restored and the cloud is disposed even if disposing the form throws.
			messageTimer.Dispose();
			try
			{
				if (Form != null && !Form.IsDisposed)
					Form.Dispose();
			}
			finally
			{
				StompClient.ParentForm = parentForm;
				Cloud.Dispose();
			}
		}
	}

	public class TrayStartTests
	{
		[Fact]
		public void LocalStartOpensTheSavedConnectionsListenersLinksToTheCloudAndTurnsTheIconGreen()
		{
			string folder = PortSetup.NewFolder();
			using (var tcp = new PortSetup(PortSetup.BatchFile(folder), "TCP"))
			using (var http = new PortSetup(PortSetup.BatchFile(folder), "HTTP"))
			using (var tray = new Tray())
			{
				// An FEU preset that the manifest does not list is deleted at start; the shipped one stays.
				string presets = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DMS Connection Presets", "FEU");
				// Overwrite is true so that an Old.xml left by an earlier run does not make the
				// copy fail.
				File.Copy(Path.Combine(presets, "Batch file.xml"), Path.Combine(presets, "Old.xml"), true);
				try
				{
					tray.Start();

					// Pumping lets work the form queued for this thread run while the test waits
					// for the unlisted preset to go.
					Assert.True(WaitFor(() => !File.Exists(Path.Combine(presets, "Old.xml")), pump: true));
					Assert.True(File.Exists(Path.Combine(presets, "Batch file.xml")));
					Assert.Empty(tray.Messages);
					Assert.True(StompClient.Instance.IsConnected);
					using (var remote = new RemoteClient())
						Assert.Equal(ClientConfig.key.ToString(), (string)remote.Search()?["installationId"]);
					Assert.True(tray.IconIsGreen);
					using (var client = new XmlSocketClient(tcp.Port))
						Assert.Equal("OK", (string)client.Request("getdmscapabilities").Attribute("status"));
					using (var web = new WebClient())
						Assert.Contains("DMSi is configured correctly", web.DownloadString($"http://127.0.0.1:{http.Port}/TestDMSi"));
				}
				finally
				{
					PortSetup.DeleteFolder(folder);
				}
			}
		}

		[Fact]
		public void WithoutDmsiOrdersOnTheOrderSocketAreTransferredToTheDefaultConnection()
		{
			string folder = PortSetup.NewFolder();
			// The setting as Mono's configuration holds it (ConfigurationManager.AppSettings is a read-only copy).
			var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// The setting is written into the live configuration object, and it is removed in the
			// finally block so other tests see the default again.
			var appSettings = ((Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system)).AppSettings.Settings;
			appSettings.Add("DMSiEnabled", "false");
			using (var setup = new PortSetup(PortSetup.BatchFile(folder), "TCP"))
			using (var tray = new Tray())
			{
				try
				{
					tray.Start();
					using (var client = new XmlSocketClient(setup.Port))
					{
						// The socket answers a policy-file request with an allow-all policy before
						// any order is sent.
						client.Send("<policy-file-request/>");
						Assert.Contains("<allow-access-from domain=\"*\" to-ports=\"*\"/>", client.Receive());
						client.Send(Dms.OrderXml);
						Assert.Equal("<ok />", client.Receive());
						// The file holds the part number line and then the P2 line. The second
						// order, with K9 in place of the part number, must leave only K9 and P2 in
						// it, so each transfer rewrites the file.
						Assert.Equal("F2WY 1007-A\nP2\n", setup.TransferredFile);
						client.Send(Dms.OrderXml.Replace("F2WY 1007-A", "K9"));
						Assert.Equal("<ok />", client.Receive());
						Assert.Equal("K9\nP2\n", setup.TransferredFile);
					}
				}
				finally
				{
					appSettings.Remove("DMSiEnabled");
					PortSetup.DeleteFolder(folder);
				}
			}
		}

		[Fact]
		public void WithNoSavedConnectionTheSettingsOpenAtStart()
		{
			// ToList copies the connections before Clear empties the live list, and AddRange
			// restores them in the finally block.
			var saved = ConnectionSettings.Instance.Connections.ToList();
			ConnectionSettings.Instance.Connections.Clear();
			try
			{
				using (var tray = new Tray())
				{
					// Start itself is the action given to WithDialog, so the settings window shown
					// during start-up is caught.
					WithDialog<IntegrationPreferencesForm>(() => tray.Start(), form => form.Close());
				}
			}
			finally
			{
				ConnectionSettings.Instance.Connections.AddRange(saved);
			}
		}

		/// <summary>
		/// The tray started by its own Program.Main, on this thread (which makes RenneLia the entry assembly that
		/// names the single-instance lock); a second start, a process of its own, asks it to open its Settings and ends.
		/// </summary>
		[Fact]
		public void ASecondStartOpensTheSettingsOfTheRunningOne()
		{
			string folder = PortSetup.NewFolder();
			using (var setup = new PortSetup(PortSetup.BatchFile(folder), "TCP"))
			using (var tray = new Tray())
			using (var timer = new System.Windows.Forms.Timer { Interval = 500 })
			{
				// Writes the login settings set in the Tray constructor to the configuration file
				// before the program starts from its own entry point.
				StompConfig.Save();
				string exe = typeof(MainForm).Assembly.Location;
				var seconds = new List<Process>();
				bool settingsOpened = false;
				var watch = Stopwatch.StartNew();
				// Starting at -5000 lets the first tick that finds the form start a second process
				// at once. For example, at 300 ms, 300 - (-5000) = 5300, which is more than 5000.
				long asked = -5000;
				timer.Tick += (sender, e) =>
				{
					// The form is made inside ExecuteAssembly, so it is looked up again on each
					// tick. Storing it also lets Dispose clean it up.
					tray.Form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
					var settings = Application.OpenForms.OfType<IntegrationPreferencesForm>().FirstOrDefault(f => f.Visible);
					if (settings != null)
					{
						settingsOpened = true;
						Close(settings);
					}
					else if (tray.Form != null && (settingsOpened || watch.ElapsedMilliseconds > 60000))
						tray.Item("exitToolStripMenuItem").PerformClick();
					else if (tray.Form != null && watch.ElapsedMilliseconds - asked > 5000)
					{
						// Until the first start has its form, the signal finds nothing to show: the second start is made again.
						asked = watch.ElapsedMilliseconds;
						// Each attempt is kept so every second process can later be checked for
						// its exit.
						seconds.Add(Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }));
					}
				};
				timer.Start();

				// Blocks this thread in Program.Main's message loop, where the timer ticks. It
				// returns once the Exit item ends the loop, after the settings opened or after 60
				// s.
				AppDomain.CurrentDomain.ExecuteAssembly(exe);

				Assert.True(settingsOpened);
				foreach (var second in seconds)
				{
					// Each second start gets 30 s to end on its own and is killed if it has not.
					// It must have ended with exit code 0.
					bool ended = second.WaitForExit(30000);
					if (!ended)
						second.Kill();
					Assert.True(ended && second.ExitCode == 0, "the second start did not end");
				}
				PortSetup.DeleteFolder(folder);
			}
		}
	}

	public class TrayMenuTests
	{
		[Fact]
		public void SettingsCompanyAccountsAndAboutOpenTheirWindows()
		{
			string folder = PortSetup.NewFolder();
			using (var tcp = new PortSetup(PortSetup.BatchFile(folder), "TCP"))
			using (var tray = new Tray())
			{
				try
				{
					tray.Start();

					// PerformClick is passed as a method group, so WithDialog makes the click
					// while its timer is running.
					WithDialog<IntegrationPreferencesForm>(tray.Item("showSettingsToolStripMenuItem").PerformClick, form => form.Close());

					tray.Item("companyAccountsToolStripMenuItem").PerformClick();
					// The company accounts window opens without a modal loop, so the test can read
					// it straight after the click. It must no longer be CurrentInstance once it is
					// closed.
					var accounts = CompanyAccountsForm.CurrentInstance;
					Assert.True(accounts.Visible);
					var list = (ListView)accounts.Controls["listViewCompanies"];
					// The list's text is the company name, and its second column holds the topic.
					Assert.Contains(list.Items.Cast<ListViewItem>(), item => item.SubItems[1].Text == CloudFixture.CompanyTopic && item.Text == CloudFixture.CompanyName);
					accounts.Close();
					Assert.NotSame(accounts, CompanyAccountsForm.CurrentInstance);

					string aboutText = null;
					WithDialog<About>(tray.Item("toolStripMenuItemAbout").PerformClick, form =>
					{
						aboutText = form.Controls["labelDetails"].Text;
						form.Close();
					});
					Assert.StartsWith("RenneLia\r\n", aboutText);
				}
				finally
				{
					PortSetup.DeleteFolder(folder);
				}
			}
		}

		[Fact]
		public void TestSettingsOnASavedBatchFileConnectionWritesTheSampleOrderToItsFile()
		{
			string folder = PortSetup.NewFolder();
			using (var setup = new PortSetup(PortSetup.BatchFile(folder), "TCP"))
			using (var tray = new Tray())
			{
				try
				{
					tray.Start();
					tray.OpenMenu();
					var test = tray.Item("toolStripMenuItemTestOrder");
					// Single fails if the menu lists the connection's name zero times or more than
					// once.
					var item = test.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == setup.Connection.Name);
					Assert.True(item.Enabled);

					item.PerformClick();

					// The sample order's one part, its number replaced by the franchise's example.
					string franchise = tray.Field<IntegrationViewManager>("mainIntegrationViewManager").FranchiseCode;
					string example = FieldDisplay.GetFieldExample(Belrera.DMSIntegration.Core.AddField.FieldType.PartNumber, franchise);
					Assert.Equal(example + "\n", setup.TransferredFile);
				}
				finally
				{
					PortSetup.DeleteFolder(folder);
				}
			}
		}

		/// <summary>
		/// A connection in use by a cloud client app is listed under its name; an MMP one transfers as it
		/// is, logged on to its DMS.
		/// </summary>
		[Fact]
		public void TestSettingsOnAnMmpConnectionInUseSendsTheSampleOrderToTheDmsPeer()
		{
			using (var link = new MmpLink(DmsConnectionTypes.MmpConnectToServer))
			using (var tray = new Tray())
			{
				string id = link.Settings.UniqueId;
				// The mapping ties a free port and this connection's id to this installation's
				// key. It is removed and saved again in the finally block so the mapping file goes
				// back to how it was.
				link.Settings.ConnectionSettings[0].IsDefault = true;
				var mapping = new PortsMapping();
				mapping.Add(Products.MicrocatEPCToyota, "jo", FreePort().ToString(), id, "WS", "127.0.0.1", ClientConfig.key.ToString());
				mapping.Save();
				try
				{
					tray.Start();
					using (var remote = new RemoteClient())
					{
						// The connect and then the logon must each be answered OK before the test
						// order, so the order is sent to a logged-on DMS.
						remote.SendDmsiMessage(id, "<dmsimessage type='connect' version='1.4' number='1'/>");
						Assert.Equal("OK", (string)XElement.Parse((string)remote.Receive().body["content"]).Attribute("status"));
						remote.SendDmsiMessage(id, "<dmsimessage type='logon' version='1.4' number='2'><username>bob</username><password>pw</password></dmsimessage>");
						Assert.Equal("OK", (string)XElement.Parse((string)remote.Receive().body["content"]).Attribute("status"));

						tray.OpenMenu();
						var item = tray.Item("toolStripMenuItemTestOrder").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == link.Settings.Name);
						Assert.True(item.Enabled);
						item.PerformClick();

						// The order counts as delivered once the DMS peer has an ORDER_TRA
						// message.
						Assert.True(WaitFor(() => link.Dms.Last("ORDER_TRA") != null));

						// The app lets its DMS go before the peer stops, and its state change (sent a second after the
						// last) reaches the client while the link is up.
						remote.SendDmsiMessage(id, "<dmsimessage type='logoff' version='1.4' number='3'/>");
						Assert.Equal("OK", (string)XElement.Parse((string)remote.Receive().body["content"]).Attribute("status"));
						remote.SendDmsiMessage(id, "<dmsimessage type='disconnect' version='1.4' number='4'/>");
						Assert.Equal("OK", (string)XElement.Parse((string)remote.Receive().body["content"]).Attribute("status"));
						// The state update is the third answer, and it arrives after both OK
						// replies.
						Assert.Equal("stateupdate", (string)XElement.Parse((string)remote.Receive().body["content"]).Attribute("type"));
					}
				}
				finally
				{
					mapping.Remove(id);
					mapping.Save();
				}
			}
		}

		[Fact]
		public void LogOutDropsTheCloudLinkAndLogInAsksForTheLoginOnTheMenusThread()
		{
			string folder = PortSetup.NewFolder();
			using (var setup = new PortSetup(PortSetup.BatchFile(folder), "TCP"))
			using (var tray = new Tray())
			{
				try
				{
					tray.Start();
					tray.OpenMenu();
					Assert.True(tray.Item("logOutToolStripMenuItem").Enabled);

					tray.Item("logOutToolStripMenuItem").PerformClick();

					// The link and the token are already gone when the click returns. Only the
					// icon change is waited for, with pumping.
					Assert.False(StompClient.Instance.IsConnected);
					Assert.Null(ApplicationConfigSettings.ZENNETRAToken);
					Assert.True(WaitFor(() => !tray.IconIsGreen, 15000, pump: true));
					tray.OpenMenu();
					Assert.True(tray.Item("logInToolStripMenuItem").Enabled);

					// Log In waits for the user (no auto-login): here the saved details are sent with OK.
					bool onMenusThread = false;
					WithDialog<ZENNETRALoginForm>(tray.Item("logInToolStripMenuItem").PerformClick, form =>
					{
						// InvokeRequired is false only if the dialog's handle belongs to this
						// thread, the one that clicked the menu.
						onMenusThread = !form.InvokeRequired;
						form.AcceptButton.PerformClick();
						// Waiting inside act lets the sign-in finish with OK. Otherwise WithDialog
						// would close the dialog while its DialogResult is still None.
						WaitFor(() => form.DialogResult == DialogResult.OK, 15000, pump: true);
					});

					Assert.True(WaitFor(() => StompClient.Instance.IsConnected && tray.IconIsGreen, 15000, pump: true));
					Assert.True(onMenusThread);
				}
				finally
				{
					PortSetup.DeleteFolder(folder);
				}
			}
		}

		[Fact]
		public void ALoginRefusedShowsItsMessageAndKeepsTheDialogOpen()
		{
			string folder = PortSetup.NewFolder();
			using (var setup = new PortSetup(PortSetup.BatchFile(folder), "WS"))
			using (var tray = new Tray())
			{
				try
				{
					// Set after the Tray constructor so the saved password is refused at start-up.
					StompConfig.ZENNETRAPassword = "wrong";
					string message = null;
					bool stayedOpen = false;
					WithDialog<ZENNETRALoginForm>(() => tray.Start(), form =>
					{
						// The refusal arrives later, so the test pumps until the label shows it,
						// then records whether the dialog is still visible.
						WaitFor(() => form.Controls["labelMessage"].Text.Length > 0, 15000, pump: true);
						message = form.Controls["labelMessage"].Text;
						stayedOpen = form.Visible;
						form.Close();
					});

					Assert.StartsWith("Invalid user name or password", message);
					Assert.True(stayedOpen);
					Assert.False(StompClient.Instance.IsConnected);
				}
				finally
				{
					PortSetup.DeleteFolder(folder);
				}
			}
		}

		[Fact]
		public void ExitClosesTheListenersAndEndsTheMessageLoop()
		{
			string folder = PortSetup.NewFolder();
			using (var setup = new PortSetup(PortSetup.BatchFile(folder), "TCP"))
			using (var tray = new Tray())
			{
				try
				{
					// Not shown here: Application.Run shows the form. The timer stops itself
					// before clicking so Exit is clicked only once.
					var form = new MainForm(new List<string>(), false);
					tray.Form = form;
					var timer = new System.Windows.Forms.Timer { Interval = 200 };
					timer.Tick += (sender, e) =>
					{
						timer.Stop();
						tray.Item("exitToolStripMenuItem").PerformClick();
					};
					timer.Start();

					Application.Run(form);

					Assert.True(form.IsDisposed);
					Assert.False(StompClient.Instance.IsConnected);
					// A refused connection to the listener's port shows that the listener was
					// closed.
					Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", setup.Port).Dispose());
				}
				finally
				{
					PortSetup.DeleteFolder(folder);
				}
			}
		}
	}

	public class TrayClientModeTests
	{
		[Fact]
		public void TheServiceStateFileSetsIconAndMenuAndStartStopFailIntoTheirPathWithoutAServiceManager()
		{
			string ragFile = Path.Combine(Path.GetDirectoryName(StompConfig.ConfigFilePath), "servicestate.rag");
			// Deleting the state file first means the tray starts with no state file, and it is
			// deleted again after the test.
			File.Delete(ragFile);
			using (var tray = new Tray())
			{
				tray.Start(connectToDmSiService: true);
				var start = tray.Item("startToolStripMenuItem");
				var stop = tray.Item("stopToolStripMenuItem");

				Assert.True(tray.Field<ContextMenuStrip>("contextMenuStrip").Enabled);
				Assert.False(tray.Item("logInToolStripMenuItem").Available);
				Assert.True(start.Available && stop.Available && tray.Item("refreshToolStripMenuItem").Available);
				// No state file yet: Amber, so Start is offered.
				Assert.True(start.Enabled);
				Assert.False(stop.Enabled);

				// The tray notices the state file change while the test pumps messages, so the
				// menu and icon are polled until they follow it.
				new RAGState(ragFile).Write(RAGState.State.Green);
				Assert.True(WaitFor(() => stop.Enabled && !start.Enabled && tray.IconIsGreen, 15000, pump: true));

				// Mono has no service manager: the request fails, is logged, and the item waits for the state file.
				stop.PerformClick();
				// Straight after the click the item is disabled. It waits for the state file, not
				// for the failed service request.
				Assert.False(stop.Enabled);

				new RAGState(ragFile).Write(RAGState.State.Red);
				Assert.True(WaitFor(() => start.Enabled && !stop.Enabled && !tray.IconIsGreen, 15000, pump: true));

				start.PerformClick();
				Assert.False(start.Enabled);
			}
			File.Delete(ragFile);
		}

		/// <summary>
		/// Refresh Server Authentication (client mode, as Program starts it with ConnectToService=true) asks for the
		/// login and leaves a new refresh token for the service in the shared StompConfig.xml.
		/// </summary>
		[Fact]
		public void RefreshServerAuthenticationLeavesANewRefreshTokenForTheService()
		{
			// The setting is reset to null in the finally block so later trays start outside
			// client mode.
			CloudFixture.SetSetting("ConnectToService", "true");
			try
			{
				using (var tray = new Tray())
				{
					tray.Start(ClientConfig.ConnectsToService);
					string before = ApplicationConfigSettings.ZENNETRARefreshToken;

					WithDialog<ZENNETRALoginForm>(tray.Item("refreshToolStripMenuItem").PerformClick, form =>
					{
						form.AcceptButton.PerformClick();
						WaitFor(() => form.DialogResult == DialogResult.OK, 15000, pump: true);
					});

					string refreshed = ApplicationConfigSettings.ZENNETRARefreshToken;
					Assert.NotEqual(before, refreshed);
					// Clearing the in-memory token and loading StompConfig again proves the new
					// token was written to the file, not only kept in memory.
					ApplicationConfigSettings.ZENNETRARefreshToken = null;
					StompConfig.Load();
					Assert.Equal(refreshed, ApplicationConfigSettings.ZENNETRARefreshToken);
				}
			}
			finally
			{
				CloudFixture.SetSetting("ConnectToService", null);
			}
		}
	}
}
