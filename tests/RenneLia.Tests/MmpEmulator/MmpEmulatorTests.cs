using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;
using MMPTest;
using MMPTest.Data;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.MmpEmulator
{
	/// <summary>
	/// The MMPTest main window (the emulator, with its own data folder) and the product's MMP
	/// connection, built as the product builds it: the settings are in the connection store and
	/// DmsManager makes the MmpConnection from them. Both run in this process on 127.0.0.1, or on
	/// crossed exchange files. Dispose stops the emulator, the listeners and the watchers.
	/// </summary>
	class EmulatorLink : IDisposable
	{
		public readonly MainForm Emulator;
		public readonly DmsConnection Product;
		public DmsManager Manager;
		public readonly List<string> Events = new List<string>();
		public string UserAnswer = "answer";
		public readonly int Port = FreePort();
		public readonly string EmulatorFolder;
		readonly string folder;

		public EmulatorLink(DmsConnectionTypes emulatorType)
		{
			// Each link gets its own temporary folder, so the exchange files and the emulator's
			// saved settings never collide between tests. Dispose deletes it.
			folder = Path.Combine(Path.GetTempPath(), "mmptest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			EmulatorFolder = Path.Combine(folder, "emulator");
			Emulator = new MainForm(EmulatorFolder);
			Emulator.Show();
			// The emulator imports in.txt and exports out.txt. The product is given the crossed
			// names, so each side reads the file the other writes.
			setUp(Emulator.Settings, emulatorType, "in.txt", "out.txt");
			fillData(Emulator.DmsData);

			// Socket types are swapped so that one side listens and the other connects.
			// MmpFileTransfer keeps the same type on both sides.
			DmsConnectionTypes productType = emulatorType == DmsConnectionTypes.MmpListenForConnection ? DmsConnectionTypes.MmpConnectToServer
				: emulatorType == DmsConnectionTypes.MmpConnectToServer ? DmsConnectionTypes.MmpListenForConnection : emulatorType;
			Product = new DmsConnection();
			// setUp reads row 0 of ConnectionSettings and MmpSettings, so both rows must exist
			// before it is called.
			Product.ConnectionSettings.AddConnectionSettingsRow("MMP emulator test", false, productType.ToString(), Guid.NewGuid().ToString());
			Product.MmpSettings.AddMmpSettingsRow(Product.MmpSettings.NewMmpSettingsRow());
			setUp(Product, productType, "out.txt", "in.txt");
			Product.MmpSettings[0].LogonDetails = LogonDetails.UseMicrocatDetails.ToString();
			// Sales id "S42" matches bob's SalesId in the emulator data. The transfer test reads
			// it back from the ORDER_TRA request.
			Product.MmpUserSettings.AddMmpUserSettingsRow(TemporaryStaticClass.Instance.CurrentUserName, "S42", "host1", 0);
		}

		/// <summary>
		/// Starts the emulator and activates the product's connection, each in the order its
		/// socket role needs (the listener first).
		/// </summary>
		public EmulatorLink Start()
		{
			try
			{
				// Whoever listens must be up before the other side connects. Here the emulator
				// listens first and the product connects at once, so Connect is asserted.
				if (Product.GetConnectionType() == DmsConnectionTypes.MmpConnectToServer)
				{
					Emulator.StartEmulator();
					activateProduct();
					Assert.Equal(IntegrationReturnCodes.Successful, Manager.Connect().Code);
				}
				else
				{
					// The product's listener is pooled by activateProduct, so it has to exist
					// before the emulator dials in. The connection then arrives later and is
					// awaited by the test.
					activateProduct();
					Emulator.StartEmulator();
				}
				return this;
			}
			catch
			{
				// When Start throws, the caller's using block never receives the link, so it is
				// disposed here instead.
				Dispose();
				throw;
			}
		}

		void activateProduct()
		{
			// Connections is a shared store, so Dispose removes this connection again.
			ConnectionSettings.Instance.Connections.Add(Product);
			// The listening server is pooled when the store loads, before any connection is active.
			TCPIPPool.Instance.Reload(ConnectionSettings.Instance.Connections, TemporaryStaticClass.Instance.CurrentUserName, MMPDirections.Microcat);
			Manager = new DmsManager(new TestView { FranchiseCode = "TMC", Yes = true });
			// The handlers append to Events in the order they fire, and the tests compare that
			// order.
			Manager.AskUserToStartNewOrder += (s, e) => { Events.Add("ask"); return true; };
			Manager.StartNewOrderRequest += (s, e) => Events.Add(string.Format("start {0} {1} {2}/{3} {4}", e.Customer.Name, e.Customer.AccountNumber, e.OrderActionData.DmsReferenceNumber, e.OrderActionData.DmsNumber, e.Customer.VIN));
			Manager.UserRequest += e => { Events.Add("question " + e.Title); return UserAnswer; };
			Manager.SetActiveConnection(Product.UniqueId);
		}

		void setUp(DmsConnection settings, DmsConnectionTypes type, string importFile, string exportFile)
		{
			settings.ConnectionSettings[0].ConnectionType = type.ToString();
			var m = settings.MmpSettings[0];
			// Both sides take their delimiters from the default MMP version, so their messages
			// split the same way.
			var info = MicrocatMessagingProtocol.GetMmpVersions().Find(v => v.IsDefault);
			m.Version = info.Version;
			m.StartSequence = info.DefaultStartSequence;
			m.EndSequence = info.DefaultEndSequence;
			m.FieldSequence = info.DefaultFieldSequence;
			m.RecordSequence = info.DefaultRecordSequence;
			m.RepeatingFieldSequence = info.DefaultRepeatFieldSequence;
			m.RepeatingRecordSequence = info.DefaultRepeatRecordSequence;
			// Both ports hold the same free port; the connection type decides which of the two is
			// used.
			m.ListeningPort = Port.ToString();
			m.ServerPort = Port.ToString();
			m.Server = "127.0.0.1";
			m.InquiryTimeout = 10;
			m.InquiryResultsLimit = 100;
			m.ImportFolderLocation = folder;
			m.ImportFileName = importFile;
			m.ExportFolderLocation = folder;
			m.ExportFileName = exportFile;
		}

		/// <summary>
		/// These are the data the tests assert against. Bob logs on with "pw" as S42. ACC1 has an
		/// address and the VIN of the only vehicle. ACC2 is on open invoice. ORD1 is open and
		/// CLOSED1 is closed.
		/// </summary>
		static void fillData(DmsData data)
		{
			var user = data.Users.NewUsersRow();
			user.Name = "bob";
			user.Password = "pw";
			user.SalesId = "S42";
			data.Users.AddUsersRow(user);

			var customer = data.Customers.NewCustomersRow();
			customer.AccountNumber = "ACC1";
			customer.Name = "Jane Smith";
			customer.VIN = "VIN0001";
			customer.Email = "jane@example.com";
			data.Customers.AddCustomersRow(customer);
			var address = data.Addresses.NewAddressesRow();
			address.CustomerAccountNumber = "ACC1";
			address.Type = "postal";
			address.Street1 = "1 Main St";
			address.SuburbCity = "Springfield";
			data.Addresses.AddAddressesRow(address);
			var openInvoice = data.Customers.NewCustomersRow();
			openInvoice.AccountNumber = "ACC2";
			openInvoice.Name = "Owing Ltd";
			openInvoice.OpenInvoice = true;
			data.Customers.AddCustomersRow(openInvoice);

			var vehicle = data.Vehicles.NewVehiclesRow();
			vehicle.VIN = "VIN0001";
			vehicle.RegistrationNumber = "ABC123";
			vehicle.ModelCode = "ZZE122";
			// A part inquiry on the VIN returns this build date cut to "2019-05".
			vehicle.BuildDate = "2019-05-01";
			data.Vehicles.AddVehiclesRow(vehicle);

			var part = data.Items.NewItemsRow();
			part.Number = "90915-YZZD1";
			part.Description = "Oil filter";
			part.StockBin1 = "3";
			part.StockBin2 = "2";
			// Worked price: 100 adjusted by -10 % gives 90 excluding tax, and 10 % tax on that
			// gives 99. Stock is 3 + 2 = 5.
			part.Price = 100;
			part.AdjustmentPercentage = -10;
			part.TaxPercentage = 10;
			data.Items.AddItemsRow(part);

			foreach (string number in new[] { "ORD1", "CLOSED1" })
			{
				var order = data.Orders.NewOrdersRow();
				order.Number = number;
				order.Closed = number == "CLOSED1";
				data.Orders.AddOrdersRow(order);
			}
		}

		public T Find<T>(string name) where T : Control
		{
			// Single throws when the name is found in none, or in more than one, of the nested
			// controls.
			return (T)Emulator.Controls.Find(name, true).Single();
		}

		public static void Click(Form form, string button)
		{
			((Button)form.Controls.Find(button, true).Single()).PerformClick();
		}

		public IMMPMessage LastRequest(string verb)
		{
			// Returns the latest request with this verb, or null if none was sent.
			return Emulator.Handler.MessageHistory.Cast<MessageHistoryRecord>().Select(r => r.Request).LastOrDefault(r => r.Verb == verb);
		}

		/// <summary>
		/// Close the emulator, deactivate the product, then release the pooled sockets.
		/// </summary>
		public void Dispose()
		{
			try
			{
				Emulator.Close();
				Manager?.SetActiveConnection(null);
				TCPIPPool.Instance.ShutdownAll();
			}
			finally
			{
				// This runs even if shutdown throws, so the shared store does not keep this
				// connection into the next test.
				ConnectionSettings.Instance.Connections.Remove(Product);
				Emulator.Dispose();
				// A file still held open leaves the folder behind rather than failing the test.
				try { Directory.Delete(folder, true); } catch (IOException) { }
			}
		}
	}

	public class MmpEmulatorTests
	{
		/// <summary>
		/// The description a result carries for a return code; the assertions compare result
		/// descriptions with it.
		/// </summary>
		static string text(Enum code)
		{
			return Belrera.Common.Languages.LexiconDescriptionAttribute.GetLexiconizedDescription(code);
		}

		/// <summary>
		/// Brings a tab of the DMS Data dialog to the front, as the user does before typing in it.
		/// </summary>
		static void showTab(Form dataForm, string tabPage)
		{
			var page = (TabPage)dataForm.Controls.Find(tabPage, true).Single();
			((TabControl)page.Parent).SelectedTab = page;
		}

		static Order order(DmsManager manager, string number, DMSOrderTypeValue type, string account, params string[] partNumbers)
		{
			var order = new Order();
			// The name is set only for ACC1, matching the emulator's customer. Every part goes out
			// with quantity 2 at 12.5.
			order.Customer = new Customer { Name = account == "ACC1" ? "Jane Smith" : "", AccountNumber = account };
			order.DmsReferenceNumber = number;
			order.DmsNumber = "PS1";
			order.DmsOrderType = manager.ActiveConnection.DmsOrderTypes.FindByValue((int)type);
			foreach (string partNumber in partNumbers)
				order.OrderItems.Add(new OrderItem(partNumber, "Item " + partNumber, 2, 12.5, OrderItemType.Part));
			return order;
		}

		[Fact]
		public void ListeningEmulatorServesTheProductsConnectTypeConnection()
		{
			using (var link = new EmulatorLink(DmsConnectionTypes.MmpListenForConnection).Start())
			{
				var manager = link.Manager;
				Assert.True(manager.DmsState.IsConnected);
				Assert.Equal(IntegrationReturnCodes.Successful, manager.LogOn("bob", "pw").Code);
				Assert.True(manager.IsLoggedOn);

				// Prices from the DMS data: 100 adjusted by -10 %, then 10 % tax.
				var part = manager.PartInquiry("s", "ACC1", Parts("90915-YZZD1"));
				Assert.Equal(IntegrationReturnCodes.OK, part.Code);
				var row = part.Data.Rows[0];
				Assert.Equal("Oil filter", row["Description"]);
				Assert.Equal(90.0, Convert.ToDouble(row["PriceExcTax1"]), 3);
				Assert.Equal(99.0, Convert.ToDouble(row["PriceIncTax1"]), 3);
				// 3 in StockBin1 plus 2 in StockBin2.
				Assert.Equal(5.0, Convert.ToDouble(row["TotalStockAvailable"]), 3);

				var customers = manager.CustomerInquiry("s", "", "Smith", "", "", "", "");
				Assert.Equal(IntegrationReturnCodes.OK, customers.Code);
				Assert.Single(customers.Data.Rows.Cast<System.Data.DataRow>());
				Assert.Equal("ACC1", customers.Data.Rows[0]["CustomerAccountNumber"]);
				Assert.Equal("ABC123", customers.Data.Rows[0]["RegistrationNumber"]);
				Assert.Equal("1 Main St", customers.Data.Rows[0]["AddressStreet1"]);

				var vehicles = manager.VehicleInquiry("", "VIN0001", "", "");
				Assert.Equal(IntegrationReturnCodes.OK, vehicles.Code);
				Assert.Equal("ABC123", vehicles.Data.Rows[0]["RegistrationNumber"]);
				Assert.Equal("2019-05", vehicles.Data.Rows[0]["BuildDate"]);

				var transfer = manager.Transfer(order(manager, "ORD1", DMSOrderTypeValue.Invoice, "ACC1", "90915-YZZD1", "UNKNOWN-1"));
				Assert.Equal(IntegrationReturnCodes.OK, transfer.Code);
				Assert.Equal(2, transfer.Data.Rows.Count);
				Assert.Equal("90915-YZZD1", transfer.Data.Rows[0]["PartNumber"]);
				// The price comes from the DMS item (100), not from the 12.5 sent in the order.
				Assert.Equal(100.0, Convert.ToDouble(transfer.Data.Rows[0]["CustomerPrice"]), 3);
				Assert.Equal(2.0, Convert.ToDouble(transfer.Data.Rows[0]["ConfirmedQuantity"]), 3);
				// An unknown part still comes back as a row of its own.
				Assert.Equal("UNKNOWN-1", transfer.Data.Rows[1]["PartNumber"]);
				Assert.Equal("S42", link.LastRequest("ORDER_TRA")["salesmanidnumber"].Value);

				Assert.Equal(IntegrationReturnCodes.Successful, manager.Finalise(true).Code);
				// Six history entries, one for each request this test makes: log on, three
				// inquiries, transfer and finalise.
				Assert.True(WaitFor(() => link.Find<ListBox>("listBoxHistory").Items.Count == 6, pump: true));
			}
		}

		[Fact]
		public void EmulatorConnectsToTheProductsListenTypeConnection()
		{
			using (var link = new EmulatorLink(DmsConnectionTypes.MmpConnectToServer).Start())
			{
				Assert.True(WaitFor(() => link.Manager.DmsState.IsConnected, pump: true));
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.LogOn("bob", "pw").Code);
				Assert.Equal("Oil filter", link.Manager.PartInquiry("s", "ACC1", Parts("90915-YZZD1")).Data.Rows[0]["Description"]);
			}
		}

		[Fact]
		public void EmulatorAndProductExchangeCrossedFiles()
		{
			using (var link = new EmulatorLink(DmsConnectionTypes.MmpFileTransfer).Start())
			{
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.LogOn("bob", "pw").Code);
				Assert.Equal("Oil filter", link.Manager.PartInquiry("s", "ACC1", Parts("90915-YZZD1")).Data.Rows[0]["Description"]);
			}
		}

		[Fact]
		public void SendHeaderStartsANewOrderAndSendUserRequestIsAnsweredByTheProduct()
		{
			using (var link = new EmulatorLink(DmsConnectionTypes.MmpListenForConnection).Start())
			{
				var customer = link.Find<ComboBox>("comboBoxCustomer");
				customer.SelectedItem = "ACC1";
				Assert.Equal("VIN0001", link.Find<TextBox>("textBoxVin").Text);
				Assert.Equal("ABC123", link.Find<TextBox>("textBoxRego").Text);
				link.Find<TextBox>("textBoxSalesmanId").Text = "S42";
				link.Find<TextBox>("textBoxOrderNumber").Text = "ORD7";
				link.Find<TextBox>("textBoxPickingSlipNumber").Text = "PS7";
				link.Find<Button>("buttonSendHeader").PerformClick();
				var headerResult = link.Find<Label>("labelHeaderResult");
				Assert.True(WaitFor(() => headerResult.Text != "Sending...", pump: true));
				Assert.Equal(ReceiveHeaderReturnCodes.NoErrors.ToString(), headerResult.Text);
				// The question to start a new order comes before the start request. The start line
				// shows customer, account, reference/DMS number and VIN.
				Assert.Equal(new[] { "ask", "start Jane Smith ACC1 ORD7/PS7 VIN0001" }, link.Events);

				link.Find<TextBox>("textBoxQuestionTitle").Text = "Print the invoice?";
				link.Find<TextBox>("textBoxOption1").Text = "Yes";
				link.Find<TextBox>("textBoxOption2").Text = "No";
				link.Find<NumericUpDown>("numericUpDownMaximumLength").Value = 3;
				link.UserAnswer = "answer";
				link.Find<Button>("buttonSendUserRequest").PerformClick();
				var requestResult = link.Find<Label>("labelUserRequestResult");
				Assert.True(WaitFor(() => requestResult.Text != "Sending...", pump: true));
				// The product cuts its answer to the maximum length the DMS asked for.
				Assert.Equal("ans", requestResult.Text);
				Assert.Equal("question Print the invoice?", link.Events.Last());
			}
		}

		/// <summary>
		/// With Auto-respond off a request waits for Respond; with the user request on order
		/// transfer, a declined question gives the ORCA status instead of the transfer.
		/// </summary>
		[Fact]
		public void RespondReleasesHeldRepliesAndADeclinedOrderQuestionStopsTheTransfer()
		{
			using (var link = new EmulatorLink(DmsConnectionTypes.MmpListenForConnection).Start())
			{
				link.Find<CheckBox>("checkBoxAutoRespond").Checked = false;
				Assert.True(link.Find<Button>("buttonRespond").Enabled);
				IntegrationResult logOn = null;
				// LogOn blocks until Respond is clicked, so it runs off this thread while WaitFor
				// keeps the UI pumping.
				var thread = new Thread(() => logOn = link.Manager.LogOn("bob", "pw"));
				thread.Start();
				Assert.True(WaitFor(() => link.Find<Label>("labelStatus").Text.StartsWith("USR_LOGON"), pump: true));
				// Still null, so the reply is being held while the request is already shown.
				Assert.Null(logOn);
				link.Find<Button>("buttonRespond").PerformClick();
				Assert.True(thread.Join(10000));
				Assert.Equal(IntegrationReturnCodes.Successful, logOn.Code);
				// Auto-respond goes back on so the transfers below are answered without Respond.
				link.Find<CheckBox>("checkBoxAutoRespond").Checked = true;

				link.Find<CheckBox>("checkBoxUserRequestOnOrderTransfer").Checked = true;
				// Answering "CANCEL" declines the emulator's question, and the transfer fails.
				link.UserAnswer = "CANCEL";
				var declined = link.Manager.Transfer(order(link.Manager, "ORD1", DMSOrderTypeValue.Invoice, "ACC1", "90915-YZZD1"));
				Assert.Equal(IntegrationReturnCodes.Failed, declined.Code);
				Assert.Equal("question Do you want to add this to order?(MMPTEST)", link.Events.Last());

				link.UserAnswer = "OK";
				Assert.Equal(IntegrationReturnCodes.OK, link.Manager.Transfer(order(link.Manager, "ORD1", DMSOrderTypeValue.Invoice, "ACC1", "90915-YZZD1")).Code);
			}
		}

		/// <summary>
		/// The DMS data decides the log on, the part status and whether an order may be transferred.
		/// </summary>
		[Fact]
		public void DmsDataRulesRefuseBadLogOnsPartsAndOrders()
		{
			using (var link = new EmulatorLink(DmsConnectionTypes.MmpListenForConnection).Start())
			{
				var manager = link.Manager;
				var wrongPassword = manager.LogOn("bob", "nope");
				Assert.Equal(IntegrationReturnCodes.Failed, wrongPassword.Code);
				Assert.Equal(text(MMPLogOnOffReturnCodes.IncorrectLogonPassword), wrongPassword.Description);
				Assert.Equal(text(MMPLogOnOffReturnCodes.UnknownUser), manager.LogOn("nobody", "pw").Description);
				Assert.Equal(IntegrationReturnCodes.Successful, manager.LogOn("bob", "pw").Code);

				Assert.Equal(text(MMPPartInquiryErrors.UnknownPart), manager.PartInquiry("s", "ACC1", Parts("NOPE")).Description);
				// The only item leaves the master file, so the same part now gives a different
				// error.
				link.Emulator.DmsData.Items[0].MasterFile = false;
				Assert.Equal(text(MMPPartInquiryErrors.NotInMasterFile), manager.PartInquiry("s", "ACC1", Parts("90915-YZZD1")).Description);

				// P1 is not in the DMS data, so these failures come from the order and customer
				// rules.
				Assert.Equal(text(MMPOrderTransferReturnCodes.OrderClosed), manager.Transfer(order(manager, "CLOSED1", DMSOrderTypeValue.Invoice, "ACC1", "P1")).Description);
				Assert.Equal(text(MMPOrderTransferReturnCodes.OrderNotFound), manager.Transfer(order(manager, "NEW9", DMSOrderTypeValue.Invoice, "ACC1", "P1")).Description);
				Assert.Equal(text(MMPOrderTransferReturnCodes.CustomerOnOpenInvoice), manager.Transfer(order(manager, "ORD1", DMSOrderTypeValue.Invoice, "ACC2", "P1")).Description);
				Assert.Equal(text(MMPOrderTransferReturnCodes.CustomerNotFound), manager.Transfer(order(manager, "ORD1", DMSOrderTypeValue.Invoice, "NOONE", "P1")).Description);

				// The order last transferred is cancelled in the DMS: finalising it is refused.
				link.Emulator.DmsData.Orders[0].Cancelled = true;
				Assert.Equal(text(MMPOrderTransferReturnCodes.OrderCancelled), manager.Transfer(order(manager, "ORD1", DMSOrderTypeValue.Invoice, "ACC1", "P1")).Description);
				Assert.Equal(MMPFinaliseOrderReturnCodes.OrderCancelled.ToString(), manager.Finalise(true).ExtraInfo);
			}
		}

		/// <summary>
		/// The Settings dialog (with its Delimiters dialog) moves the emulator to another port, other
		/// delimiters and a reply delay; the DMS Data dialog adds a user and a part on OK and drops
		/// them on Cancel. Both are saved in the emulator's folder.
		/// </summary>
		[Fact]
		public void SettingsDelimitersAndDmsDataDialogsChangeWhatTheEmulatorDoes()
		{
			using (var link = new EmulatorLink(DmsConnectionTypes.MmpListenForConnection).Start())
			{
				// A second free port for the emulator to move to.
				int newPort = FreePort();

				WithDialog<AdvancedSettingsForm>(() => link.Find<Button>("buttonSettings").PerformClick(), settingsForm =>
				{
					// The Delimiters dialog is modal, so the click below does not return until it
					// closes. This UI timer finds the visible dialog and closes it.
					var delimiters = new System.Windows.Forms.Timer { Interval = 50 };
					delimiters.Tick += (s, e) =>
					{
						var delimitersForm = Application.OpenForms.OfType<DelimitersForm>().FirstOrDefault(f => f.Visible);
						if (delimitersForm != null)
						{
							delimiters.Stop();
							delimitersForm.FieldDelimiter = "~";
							EmulatorLink.Click(delimitersForm, "buttonOK");
						}
					};
					delimiters.Start();
					EmulatorLink.Click(settingsForm, "buttonDelimiters");
					delimiters.Dispose();
					settingsForm.PortNumber = newPort.ToString();
					settingsForm.DelayMessages = true;
					settingsForm.DelayMessageBy = 400;
					EmulatorLink.Click(settingsForm, "buttonOK");
				});

				Assert.Equal(string.Format("Listening on port {0}", newPort), link.Find<Label>("labelStatus").Text);
				var saved = new DmsConnection();
				saved.ReadXml(Path.Combine(link.EmulatorFolder, "Settings.xml"));
				Assert.Equal("~", saved.MmpSettings[0].FieldSequence);
				Assert.Equal(newPort.ToString(), saved.MmpSettings[0].ListeningPort);

				// The product follows the emulator to the new port and delimiters.
				link.Manager.SetActiveConnection(null);
				TCPIPPool.Instance.ShutdownAll();
				link.Product.MmpSettings[0].ServerPort = newPort.ToString();
				link.Product.MmpSettings[0].FieldSequence = "~";
				link.Manager.SetActiveConnection(link.Product.UniqueId);
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.Connect().Code);
				var watch = Stopwatch.StartNew();
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.LogOn("bob", "pw").Code);
				// The 400 ms reply delay shows as a log on that takes at least that long.
				Assert.True(watch.ElapsedMilliseconds >= 400);

				WithDialog<DmsDataForm>(() => link.Find<Button>("buttonDmsData").PerformClick(), dataForm =>
				{
					showTab(dataForm, "tabPageItems");
					dataForm.Controls.Find("textBoxNumber", true).Single().Text = "DROPPED-1";
					EmulatorLink.Click(dataForm, "buttonAddPart");
					// Cancel throws away the part added in this dialog.
					EmulatorLink.Click(dataForm, "buttonCancel");
				});
				WithDialog<DmsDataForm>(() => link.Find<Button>("buttonDmsData").PerformClick(), dataForm =>
				{
					showTab(dataForm, "tabPageItems");
					dataForm.Controls.Find("textBoxNumber", true).Single().Text = "NEW-1";
					EmulatorLink.Click(dataForm, "buttonAddPart");
					showTab(dataForm, "tabPageUser");
					dataForm.Controls.Find("textBoxName", true).Single().Text = "carol";
					EmulatorLink.Click(dataForm, "buttonAddUser");
					EmulatorLink.Click(dataForm, "buttonOK");
				});

				// Carol was added without a password being typed, and this log on with "carol"
				// succeeds.
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.LogOn("carol", "carol").Code);
				Assert.Equal(IntegrationReturnCodes.OK, link.Manager.PartInquiry("s", "ACC1", Parts("NEW-1")).Code);
				Assert.Equal(text(MMPPartInquiryErrors.UnknownPart), link.Manager.PartInquiry("s", "ACC1", Parts("DROPPED-1")).Description);
			}
		}
	}
}
