using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.Common.Communications;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.Foundation
{
	public class OrderTests
	{
		/// <summary>
		/// Total is 2 × 10.5 + 1 × 4 = 25. P2 carries its own vehicle.
		/// </summary>
		const string orderXml = @"<order>
  <header>
    <client name='Jo Smith' accountNumber='A100' referenceNumber='R7' type='Invoice'>
      <postaladdress street='1 Main St' suburb='Town' state='ST' postcode='1234' country='AU' phone='555' />
      <shippingaddress street='9 Dock Rd' suburb='Port' />
    </client>
    <defaultvehicle><vehicle catalog='CAT1' catalogName='Ranger' vin='VIN123' rego='ABC1' date='2020' /></defaultvehicle>
  </header>
  <parts>
    <part number='P1' qty='2' price='10.5' description='Filter' callout='3' />
    <part number='P2' qty='1' price='4' description='Seal'><vehicle catalog='CAT2' vin='OTHER' /></part>
  </parts>
</order>";

		[Fact]
		public void CreateReadsCustomerAddressesVehicleAndParts()
		{
			var order = Order.Create(new XPathDocument(new StringReader(orderXml)).CreateNavigator(), "FOA");

			Assert.Equal("Jo Smith", order.Customer.Name);
			Assert.Equal("A100", order.Customer.AccountNumber);
			Assert.Equal("R7", order.DmsReferenceNumber);
			Assert.Equal<Enum>(DMSOrderTypeValue.Invoice, order.DmsOrderType.Description);
			Assert.Equal("1 Main St", order.Customer.Addresses[(int)AddressType.Postal].Street1);
			Assert.Equal("9 Dock Rd", order.Customer.Addresses[(int)AddressType.Shipping].Street1);
			Assert.Equal("VIN123", order.Vehicle.VehicleIdentificationNumber);
			Assert.Equal("FOA", order.Vehicle.FranchiseKey);
			Assert.Equal(2, order.OrderItems.Count);
			Assert.Equal(2.0, order.OrderItems[0].QuantityToOrder);
			Assert.Equal("3", order.OrderItems[0].Callout);
			// A part without a vehicle shares the order's vehicle instance.
			Assert.Same(order.Vehicle, order.OrderItems[0].Vehicle);
			Assert.Equal("OTHER", order.OrderItems[1].Vehicle.VehicleIdentificationNumber);
			Assert.Equal(25.0, order.TotalPrice, 3);

			// The same on a machine whose culture has a decimal comma.
			var culture = Thread.CurrentThread.CurrentCulture;
			// Under de-DE, "10.5" must still parse as ten and a half, so the total stays 25.
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				Assert.Equal(25.0, Order.Create(new XPathDocument(new StringReader(orderXml)).CreateNavigator(), "FOA").TotalPrice, 3);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void GroupingIntoSectionsKeepsTheTotalAndUngroupingRestoresTheItems()
		{
			var order = Order.Create(new XPathDocument(new StringReader(orderXml)).CreateNavigator(), "FOA");

			// Grouping folds both items into one SECT item whose extended price equals the order
			// total.
			var grouped = order.TryGroupSectionItems();
			var section = Assert.Single(grouped.OrderItems);
			Assert.Equal(OrderItemType.SECT, section.ItemType);
			Assert.Equal(25.0, section.ExtendedPrice, 3);
			Assert.Equal(25.0, grouped.TotalPrice, 3);

			var flat = grouped.UngroupSectionItems();
			Assert.Equal(new[] { "P1", "P2" }, flat.OrderItems.Select(i => i.Number));
		}

		[Fact]
		public void UnknownOrderTypeAndMissingQuantityFallBackToDefaults()
		{
			// An unknown type falls back to Quotation and a missing qty to 1.
			var xml = "<order><header><client name='X' type='Nonsense' /></header><parts><part number='P9' /></parts></order>";
			var order = Order.Create(new XPathDocument(new StringReader(xml)).CreateNavigator(), "F");
			Assert.Equal<Enum>(DMSOrderTypeValue.Quotation, order.DmsOrderType.Description);
			Assert.Equal(1.0, order.OrderItems[0].QuantityToOrder);
		}
	}

	public class TcpMessagingTests
	{
		class EchoServer : TCPMessagingServer
		{
			public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
			public EchoServer(int port) : base(port) { }
			protected override void ProcessMessage(string clientId, string message)
			{
				Received.Add(message);
				// The reply the client receives carries the rewritten text, which proves the round
				// trip went through the server.
				base.ProcessMessage(clientId, message.Replace("<start>", "<start>echo:"));
			}
		}

		class Client : TCPMessagingClient
		{
			public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
			/// <summary>
			/// The three markers frame every message on this connection.
			/// </summary>
			public Client(int port) : base("127.0.0.1", port, "<start>", "<f>", "<end>") { }
			protected override void ProcessServerMessage(string message) { Received.Add(message); }
		}

		[Fact]
		public void FramedRoundTripAndSendMessageAndWait()
		{
			int port = FreePort();
			var server = new EchoServer(port);
			var client = new Client(port);
			try
			{
				client.Connect();
				Assert.True(client.IsConnected);

				client.SendMessage("<start>one<end>");
				Assert.True(server.Received.TryTake(out var first, 5000));
				Assert.Equal("<start>one<end>", first);
				Assert.True(client.Received.TryTake(out var echoed, 5000));
				Assert.Equal("<start>echo:one<end>", echoed);

				Assert.Equal("<start>echo:two<end>", client.SendMessageAndWait("<start>two<end>"));
			}
			finally
			{
				client.Disconnect();
				server.Stop();
			}
		}
	}

	public class FileWatcherTests
	{
		[Fact]
		public void DroppedFileIsReadDeletedAndHandedToTheHandler()
		{
			var folder = Path.Combine(Path.GetTempPath(), "watch" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var watcher = FileWatcherPool.Instance.Get(folder, "*.in");
			var received = new BlockingCollection<string>();
			watcher.FileReceived += (s, e) => { received.Add(e.GetString(System.Text.Encoding.UTF8)); e.Handled = true; };
			watcher.Enable();
			try
			{
				var file = Path.Combine(folder, "msg.in");
				File.WriteAllText(file, "hello dms");
				Assert.True(received.TryTake(out var text, 10000));
				Assert.Equal("hello dms", text);
				// Polls for up to 50 × 100 ms = 5 s for the watcher to delete the file.
				for (int i = 0; i < 50 && File.Exists(file); i++) Thread.Sleep(100);
				Assert.False(File.Exists(file));
			}
			finally
			{
				watcher.ForceCleanUp();
			}
		}
	}

	public class DmsStateTests
	{
		[Fact]
		public void MmpConnectStateFollowsItsCapabilities()
		{
			// Before connecting, an MMP connection cannot transfer. Logon unlocks inquiry and
			// transfer, and disconnecting also clears the logon.
			var caps = StaticCapabilitiesFactory.Instance.GetStaticCapabilities(DmsConnectionTypes.MmpConnectToServer);
			var state = new DmsState("dms", DmsConnectionTypes.MmpConnectToServer, null, caps);
			Assert.False(state.CanTransfer);

			state.IsConnected = true;
			Assert.True(state.CanLogon);
			Assert.False(state.CanInquireOnParts);

			state.IsLoggedOn = true;
			Assert.True(state.CanInquireOnParts);
			Assert.True(state.CanTransfer);
			Assert.True(state.CanLogOff);

			state.IsConnected = false;
			Assert.False(state.IsLoggedOn);
		}

		[Fact]
		public void BatchFileStateNeedsNoLogonAndRaisesStateChangedOnce()
		{
			var connection = new DmsConnection();
			connection.ConnectionSettings.AddConnectionSettingsRow("file", true, DmsConnectionTypes.BatchFileFixed.ToString(), Guid.NewGuid().ToString("P"));
			var state = new DmsState(connection, null);
			int changes = 0;
			state.StateChanged += (s, e) => Interlocked.Increment(ref changes);

			state.IsConnected = true;
			state.IsActive = true;
			Assert.True(state.CanTransfer);
			Assert.False(state.CanLogon);
			Assert.False(state.CanInquireOnParts);
			// Two property changes must yield one StateChanged. The pause gives any later
			// notification time to arrive before counting.
			Thread.Sleep(2000);
			Assert.Equal(1, changes);
		}
	}

	public class DataTests
	{
		[Fact]
		public void ProviderSettingsRoundTripThroughXml()
		{
			var settings = new ProviderSettings();
			settings.Items.Add(new ProviderSetting { Key = "Url", Label = "Server", Value = "http://127.0.0.1:1/x", SettingType = "string" });
			settings.Franchises.Add("FOA");

			var text = ProviderSettings.ToString(settings);
			Assert.StartsWith("<providersettings>", text);
			var back = ProviderSettings.FromString(text);
			Assert.Equal("http://127.0.0.1:1/x", back.GetSettingValue("Url", null));
			// A missing key returns the supplied default.
			Assert.Equal("fallback", back.GetSettingValue("Missing", "fallback"));
			Assert.Equal(new[] { "FOA" }, back.Franchises);
		}
	}
}
