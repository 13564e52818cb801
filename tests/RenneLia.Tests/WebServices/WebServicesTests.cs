using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel.Configuration;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.WebServices;
using ProviderSettings = Belrera.DMSIntegration.Data.ProviderSettings;
using DealerTrackServer;
using FcsdEServer;
using RenneLia.Tests.Core;
using RenneLia.Tests.Messaging;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.WebServices
{
	/// <summary>
	/// Builds the connection the way DmsManager does for a WebServices-type DmsConnection:
	/// new WebServicesConnection(settings, integrationView), with the provider and its settings in WebServiceSettings.
	/// </summary>
	static class WebServiceConnections
	{
		/// <summary>
		/// Builds one default WebServices connection with a new GUID and the provider's default
		/// settings. Each given key overwrites its default; Single throws on a key the provider
		/// does not have, so a misspelt key fails here.
		/// </summary>
		public static DmsConnection Settings(string provider, string manufacturerCode, params (string key, string value)[] settings)
		{
			var connection = new DmsConnection();
			connection.ConnectionSettings.AddConnectionSettingsRow("Web service " + provider, true, DmsConnectionTypes.WebServices.ToString(), Guid.NewGuid().ToString());
			var row = connection.WebServiceSettings.NewWebServiceSettingsRow();
			row.Provider = provider;
			row.ManufacturerCode = manufacturerCode;
			row.OrderTransferConnection = Guid.Empty.ToString();
			var providerSettings = Providers.GetDefaultProviderSettings(provider);
			foreach (var (key, value) in settings)
			{
				providerSettings.Items.Single(s => s.Key == key).Value = value;
			}
			// The settings are stored serialized into the ProviderSetting column.
			row.ProviderSetting = ProviderSettings.ToString(providerSettings);
			connection.WebServiceSettings.AddWebServiceSettingsRow(row);
			return connection;
		}

		public static WebServicesConnection Open(DmsConnection settings)
		{
			Assert.Equal(DmsConnectionTypes.WebServices, settings.GetConnectionType());
			// The type is asserted first, so badly built settings fail here and not inside the
			// connection. No view is passed.
			return new WebServicesConnection(settings, null);
		}

		public static DataTable Related(IntegrationResult result, Type table)
		{
			// Related rows live in the result's DataSet, in the table named after the columns
			// class.
			return result.Data.DataSet.Tables[table.Name];
		}

		public static string Info(IntegrationResult result, string key)
		{
			// The key must occur exactly once. Casting with "as" yields null for a DBNull value.
			return Related(result, typeof(FlatInfoTableColumns)).Rows.Cast<DataRow>()
				.Single(r => (string)r["Key"] == key)["Value"] as string;
		}
	}

	public class FcsdETests
	{
		/// <summary>
		/// Two trade lines with invariant culture, which the server confirms as "2 line(s)".
		/// </summary>
		static Order PartsOrder(string sessionId, string accountNumber)
		{
			var order = new Order { SessionId = sessionId };
			order.Customer.AccountNumber = accountNumber;
			order.OrderItems.Add(new OrderItem("1738664", "Oil filter", 2, 12.80, OrderItemType.TradeItem, CultureInfo.InvariantCulture));
			order.OrderItems.Add(new OrderItem("1848341", "Brake pad set, front", 1, 68.00, OrderItemType.TradeItem, CultureInfo.InvariantCulture));
			return order;
		}

		[Fact]
		public void ConnectLogOnInquireTransferAndLogOff()
		{
			using (var server = new FcsdEService(FreePort()))
			{
				server.Start();
				var connection = WebServiceConnections.Open(WebServiceConnections.Settings("FCSD-E", "FO", ("Url", server.Url)));

				Assert.Equal(IntegrationReturnCodes.Success, connection.Connect().Code);
				var logOn = connection.LogOn("PARTS1", "");
				Assert.Equal(IntegrationReturnCodes.OK, logOn.Code);
				// The session id comes back in the first row's XMLContent; every later call passes
				// it.
				string session = (string)logOn.Data.Rows[0]["XMLContent"];
				Assert.StartsWith("CUB-PARTS1-", session);
				Assert.True(connection.State.IsLoggedOn);

				var customers = connection.CustomerInquiry(session, "", "Peter Jensen", "", "", "");
				Assert.Equal(IntegrationReturnCodes.OK, customers.Code);
				var customer = customers.Data.Rows.Cast<DataRow>().Single();
				Assert.Equal("100234", customer["UniqueKey"]);
				Assert.Equal("Peter Jensen", customer["CustomerName"]);
				Assert.Equal("WF0XXXGCDX8A12345", customer["VIN"]);
				var vehicles = WebServiceConnections.Related(customers, typeof(CustomerResultVehicleTableColumns)).Rows.Cast<DataRow>().ToList();
				Assert.Equal(new[] { "WF0XXXGCDX8A12345", "WF0AXXWPMAGB67890" }, vehicles.Select(v => (string)v["VIN"]));
				Assert.Equal(new[] { "FOCUS", "KUGA" }, vehicles.Select(v => (string)v["VehicleLine"]));
				// Each vehicle row points at its customer row through the same _Int_RelId.
				Assert.All(vehicles, v => Assert.Equal(customer["_Int_RelId"], v["_Int_RelId"]));
				Assert.Equal("1 customer(s) found.", WebServiceConnections.Info(customers, "DMSMessage"));
				var current = connection.CurrentCustomersInquiry(session);
				Assert.Equal("100234", current.Data.Rows.Cast<DataRow>().Single()["UniqueKey"]);
				// null and empty strings are both accepted for search fields that are not used.
				var byAccount = connection.CustomerInquiry(session, "100234", null, null, null, null);
				Assert.Equal("Peter Jensen", byAccount.Data.Rows.Cast<DataRow>().Single()["CustomerName"]);

				var parts = connection.PartInquiry(session, "100234", "FEU", new PartItems { Items = { new PartItem { Number = "1738664", Type = "SPN" }, new PartItem { Number = "1119987", Type = "SPN" } } });
				Assert.Equal(IntegrationReturnCodes.OK, parts.Code);
				var rows = parts.Data.Rows.Cast<DataRow>().ToList();
				Assert.Equal(new[] { "1738664", "1119987" }, rows.Select(r => (string)r["PartNo"]));
				Assert.Equal("SPN", rows[0]["ItemNoType"]);
				Assert.Equal("Oil filter", rows[0]["PartDescription"]);
				// Incl-tax values are the excl-tax ones times 1.25 in this data: 12.80 gives 16.00
				// and 11.52 gives 14.40.
				Assert.Equal(new object[] { "1", "16.00", "12.80", "3", "14.40", "11.52" },
					new[] { rows[0]["PriceLevel1"], rows[0]["IncTax1"], rows[0]["ExTax1"], rows[0]["PriceLevel3"], rows[0]["IncTax3"], rows[0]["ExTax3"] });
				// 23 is the sum of the warehouse rows below: 14 + 6 + 3.
				Assert.Equal("23", rows[0]["TotalStock"]);
				Assert.Equal("SUCCESS", rows[0]["ErrorCode"]);
				Assert.Equal("2278133", rows[1]["SupersededBy"]);
				Assert.Equal("1", rows[1]["NoOfParts"]);
				var stock = WebServiceConnections.Related(parts, typeof(PartResultWarehouseTableColumns)).Rows.Cast<DataRow>()
					.Select(r => $"{r["_Int_RelId"]}:{r["LocationName"]}/{r["BinLocation"]}={r["LocationStock"]}");
				// _Int_RelId 0 ties all three warehouse rows to the first part row.
				Assert.Equal(new[] { "0:Main/A-01-03=14", "0:Main/A-01-04=6", "0:Branch North/N-12=3" }, stock);

				var transfer = connection.Transfer(PartsOrder(session, "100234"));
				Assert.Equal(IntegrationReturnCodes.OK, transfer.Code);
				Assert.Equal("FEU500001", WebServiceConnections.Info(transfer, "OrderId"));
				Assert.Equal("OPEN", WebServiceConnections.Info(transfer, "OrderStatus"));
				Assert.Equal("Order FEU500001 created for account 100234 with 2 line(s).", WebServiceConnections.Info(transfer, "DMSMessage"));

				// A log-off answers Success, while log-on and inquiries answer OK.
				Assert.Equal(IntegrationReturnCodes.Success, connection.LogOff(session, "PARTS1", "").Code);
				Assert.False(connection.State.IsLoggedOn);
			}
		}

		[Fact]
		public void AnOrderSentAsADmsiMessageIsTransferredInTheSessionOfTheLogOn()
		{
			using (var server = new FcsdEService(FreePort()))
			{
				server.Start();
				DmsiSocketServerTests.withServer((setup, client) =>
				{
					var logOn = client.Request("logon", "<username>PARTS1</username><password />");
					string session = logOn.Descendants("XMLContent").Single().Value;
					// The order's account is swapped for one the server has on file.
					var transfer = client.Request("ordertransfer", $"<sessionid>{session}</sessionid>" + Dms.OrderXml.Replace("A100", "100234"));
					// The stand-in takes the order only in a session it opened, for an account on file and with items.
					Assert.Equal("OK", (string)transfer.Attribute("status"));
				}, WebServiceConnections.Settings("FCSD-E", "FO", ("Url", server.Url)));
			}
		}

		[Fact]
		public void ErrorCodeFromTheServerComesBackAsTheDmsError()
		{
			using (var server = new FcsdEService(FreePort()))
			{
				server.Start();
				var connection = WebServiceConnections.Open(WebServiceConnections.Settings("FCSD-E", "FO", ("Url", server.Url)));
				connection.LogOn("PARTS1", "");

				// The server does not know this session. Its error code becomes
				// TransactionFailedMessageReturned with "DMS Error: " before it, its text goes to
				// DMSMessage, and no rows are returned.
				var customers = connection.CustomerInquiry("CUB-ENDED", "100234", "", "", "", "");
				Assert.Equal(IntegrationReturnCodes.TransactionFailedMessageReturned, customers.Code);
				Assert.Equal("DMS Error: INVALID_SESSION", customers.Description);
				Assert.Equal("The session is not valid or has ended; log on again.", WebServiceConnections.Info(customers, "DMSMessage"));
				Assert.Equal(0, customers.Data.Rows.Count);

				var logOff = connection.LogOff("CUB-ENDED", "PARTS1", "");
				Assert.Equal("DMS Error: INVALID_SESSION", logOff.Description);
			}
		}

		[Fact]
		public void InquiriesAndTransferBeforeLogOnAreRefusedWithoutAnyHttpCall()
		{
			using (var server = new FcsdEService(FreePort()))
			{
				server.Start();
				var connection = WebServiceConnections.Open(WebServiceConnections.Settings("FCSD-E", "FO", ("Url", server.Url)));

				var customers = connection.CustomerInquiry("", "100234", "", "", "", "");
				var parts = connection.PartInquiry("", "", "FEU", new PartItems { Items = { new PartItem { Number = "1738664" } } });
				var transfer = connection.Transfer(PartsOrder("", "100234"));

				Assert.Equal(new[] { IntegrationReturnCodes.TransactionFailedMessageReturned, IntegrationReturnCodes.TransactionFailedMessageReturned, IntegrationReturnCodes.TransactionFailedMessageReturned },
					new[] { customers.Code, parts.Code, transfer.Code });
				Assert.Equal("Cannot do customer inquery.", customers.Description);
				Assert.Equal("Cannot do parts inquery.", parts.Description);
				Assert.Equal("Cannot do transfer.", transfer.Description);

				// A log-on the DMS refuses leaves the connection logged off: still no inquiry goes out.
				var logOn = connection.LogOn("NOBODY", "");
				Assert.Equal(IntegrationReturnCodes.TransactionFailedMessageReturned, logOn.Code);
				Assert.Equal("DMS Error: INVALID_OPERATOR", logOn.Description);
				Assert.Equal("Cannot do customer inquery.", connection.CustomerInquiry("", "100234", "", "", "", "").Description);
			}
		}

		[Fact]
		public void XmlEncodingSendsTheOrderAsEscapedText()
		{
			using (var server = new FcsdEService(FreePort()))
			{
				server.Start();
				// XML encoding in place of the default CDATA; the server must still accept the
				// order.
				var connection = WebServiceConnections.Open(WebServiceConnections.Settings("FCSD-E", "FO", ("Url", server.Url), ("Encoding", "XML")));
				string session = (string)connection.LogOn("SERVICE1", "").Data.Rows[0]["XMLContent"];

				var transfer = connection.Transfer(PartsOrder(session, "100871"));

				Assert.Equal(IntegrationReturnCodes.OK, transfer.Code);
				Assert.Equal("Order FEU500001 created for account 100871 with 2 line(s).", WebServiceConnections.Info(transfer, "DMSMessage"));
			}
		}
	}

	public class DealerTrackTests
	{
		/// <summary>The stand-in listens where the program's starTransport client endpoint (App.config) points.</summary>
		static StarTransportService StartServer()
		{
			// The server listens on the port of the client endpoint in App.config, which is the
			// address the provider code calls.
			var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
			var endpoint = client.Endpoints.Cast<ChannelEndpointElement>().Single(e => e.Contract == "Arkona.starTransport");
			var server = new StarTransportService(endpoint.Address.Port);
			server.Start();
			return server;
		}

		static WebServicesConnection Open(string enterpriseCode = "AA")
		{
			// Enterprise code "AA" is a dealer the server knows; "ZZ" is used below for one it
			// does not.
			return WebServiceConnections.Open(WebServiceConnections.Settings("DealerTrack", "FO",
				("EnterpriseCode", enterpriseCode), ("CompanyNumber", "1"), ("ServerName", "dt1")));
		}

		[Fact]
		public void CustomerInquiryByAccountNumberAndByNameAndPartInquiry()
		{
			using (var server = StartServer())
			{
				var connection = Open();
				Assert.Equal(IntegrationReturnCodes.Success, connection.Connect().Code);

				var byAccount = connection.CustomerInquiry(null, "1001", null, null, null, null);
				Assert.Equal(IntegrationReturnCodes.OK, byAccount.Code);
				var rows = byAccount.Data.Rows.Cast<DataRow>().ToList();
				// One row per vehicle, so the same account number repeats.
				Assert.Equal(new[] { "1FAHP3F20CL123456", "1FMCU9GD5KUA65432" }, rows.Select(r => (string)r["VIN"]));
				Assert.All(rows, r => Assert.Equal("1001", r["CustomerAccountNumber"]));
				Assert.Equal("Mr John Smith", rows[0]["CustomerName"]);
				Assert.Equal("12 Oak Street", rows[0]["AddressStreet1"]);
				Assert.Equal("Springfield", rows[0]["AddressSuburb"]);
				Assert.Equal("62701", rows[0]["AddressPostcode"]);

				var byName = connection.CustomerInquiry(null, null, "Jane Smith", null, null, null);
				Assert.Equal(IntegrationReturnCodes.OK, byName.Code);
				var jane = byName.Data.Rows.Cast<DataRow>().Single();
				Assert.Equal("1002", jane["CustomerAccountNumber"]);
				Assert.Equal("TX-88120", jane["TaxNumber"]);

				var bySurname = connection.CustomerInquiry(null, null, "smith", null, null, null);
				// The surname search ignores case and returns both accounts' rows.
				Assert.Equal(new[] { "1001", "1001", "1002" }, bySurname.Data.Rows.Cast<DataRow>().Select(r => (string)r["CustomerAccountNumber"]));

				var byVinOnly = connection.CustomerInquiry(null, null, null, null, null, "1FAHP3F20CL123456");
				// A VIN alone is not a valid customer search.
				Assert.Equal("No valid customer search parameters passed.", byVinOnly.Description);

				var parts = connection.PartInquiry(null, "1001", "FNA", new PartItems { Items = { new PartItem { Number = "brf-1414" } } });
				Assert.Equal(IntegrationReturnCodes.OK, parts.Code);
				var part = parts.Data.Rows.Cast<DataRow>().Single();
				// The part number is sent in lower case and comes back in upper case.
				Assert.Equal("BRF-1414", part["PartNumber"]);
				Assert.Equal("PAD KIT - FRONT DISC BRAKE", part["Description"]);
				// Price levels the server does not return stay DBNull.
				Assert.Equal(new object[] { "74.50", "59.60", "65.00", DBNull.Value }, new[] { part["PriceExcTax1"], part["PriceExcTax2"], part["PriceExcTax3"], part["PriceExcTax4"] });
				Assert.Equal(new object[] { "List Price", "Trade Price", "Flat Price", DBNull.Value }, new[] { part["PriceLevelName1"], part["PriceLevelName2"], part["PriceLevelName3"], part["PriceLevelName4"] });
				Assert.Equal("C03", part["BinLocation1"]);
				Assert.Equal("3", part["TotalStockAvailable"]);
				Assert.Equal("BRF-1414A", part["AlternatePartNumber"]);

			}
		}

		[Fact]
		public void ANameSearchSentAsADmsiMessageFindsTheCustomersOfThatNameAndATransferIsNotSupported()
		{
			using (StartServer())
			{
				DmsiSocketServerTests.withServer((setup, client) =>
				{
					var customers = client.Request("customerinquiry", "<name>Smith</name>");
					Assert.Equal(new[] { "1001", "1001", "1002" }, customers.Descendants("CustomerAccountNumber").Select(e => e.Value));
					var transfer = client.Request("ordertransfer", Dms.OrderXml);
					// This provider refuses transfers with status Error and message "Not
					// Supported".
					Assert.Equal(new[] { "Error", "Not Supported" }, new[] { (string)transfer.Attribute("status"), (string)transfer.Attribute("message") });
				}, WebServiceConnections.Settings("DealerTrack", "FO", ("EnterpriseCode", "AA"), ("CompanyNumber", "1"), ("ServerName", "dt1")));
			}
		}

		[Fact]
		public void NoRowsErrorCodeGivesNoRowsFoundAndASingleNameIsRetriedAsFirstName()
		{
			using (var server = StartServer())
			{
				var connection = Open();

				var part = connection.PartInquiry(null, "1001", "FNA", new PartItems { Items = { new PartItem { Number = "XX-0000" } } });
				// Code PI01 maps to NoRowsFound, not to an error.
				Assert.Equal(IntegrationReturnCodes.NoRowsFound, part.Code);
				Assert.Equal("DT WebService Error - Code: PI01, No rows found.", part.Description);

				var customer = connection.CustomerInquiry(null, "4711", null, null, null, null);
				Assert.Equal(IntegrationReturnCodes.NoRowsFound, customer.Code);
				Assert.Equal("DT WebService Error - Code: CS02, No rows found.", customer.Description);

				// "Carlos" is no last name (CS02), so the provider asks again with it as first name and any last name.
				var carlos = connection.CustomerInquiry(null, null, "Carlos", null, null, null);
				Assert.Equal(IntegrationReturnCodes.OK, carlos.Code);
				Assert.Equal("1003", carlos.Data.Rows.Cast<DataRow>().Single()["CustomerAccountNumber"]);
			}
		}

		[Fact]
		public void AnyOtherErrorCodeFailsTheInquiry()
		{
			using (var server = StartServer())
			{
				var result = Open(enterpriseCode: "ZZ").CustomerInquiry(null, "1001", null, null, null, null);

				// Any code other than the no-rows codes fails the call with Error and passes the
				// server's text on.
				Assert.Equal(IntegrationReturnCodes.Error, result.Code);
				Assert.Equal("DT WebService Error - Code: DL01, Unknown dealer (EnterpriseCode/CompanyNumber).", result.Description);
			}
		}
	}

	public class ProviderSettingsPageTests
	{
		/// <summary>
		/// A view with no window. ChooseProvider acts like a user picking a provider and raises
		/// ProviderChanged for the presenter.
		/// </summary>
		class SettingsPage : IWebServiceView
		{
			public SettingsPage(string franchiseCode)
			{
				CurrentFranchiseCode = franchiseCode;
			}

			public event EventHandler ProviderChanged;
			public event EventHandler AcceptChangesCalled;
			public event ValidateViewCalledDelegate ValidateViewCalled;

			public void ChooseProvider(string provider)
			{
				Provider = provider;
				ProviderChanged?.Invoke(this, EventArgs.Empty);
			}

			public bool ValidateView()
			{
				// With no handler attached the view counts as valid.
				return ValidateViewCalled?.Invoke() ?? true;
			}

			public void AcceptChanges()
			{
				AcceptChangesCalled?.Invoke(this, EventArgs.Empty);
			}

			public void SetValidationError(WebServiceConnectionValidationErrors validationError) { }
			public DmsConnectionTypes ConnectionType => DmsConnectionTypes.WebServices;
			public System.Windows.Forms.Control Control => null;
			public string DMSName { get; set; }
			public List<string> Providers { get; set; }
			public string Provider { get; set; }
			public Dictionary<string, string> Markets { get; set; }
			public string ManufacturerCode { get; set; }
			public string CurrentFranchiseCode { get; }
			public ProviderSettings ProviderSettings { get; set; }
			public bool ShowOrderTransferConnection { get; set; }
			public bool ShowMarkets { get; set; }
			public List<OrderTransferConnection> OrderTransferConnections { get; set; }
			public OrderTransferConnection OrderTransferConnection { get; set; }
			public bool UseProxyServer { get; set; }
			public string ProxyServerURI { get; set; }
			public string ProxyServerPort { get; set; }
			public string ProxyServerUsername { get; set; }
			public string ProxyServerPassword { get; set; }
		}

		static SettingsPage Open(string franchiseCode, DmsConnection model)
		{
			var page = new SettingsPage(franchiseCode);
			// The presenter is built only for its effects: it fills the page from the model and
			// handles the page's events. No reference is kept.
			new WebServiceSettingsPresenter(model, page, new List<DmsConnection>(), new List<DmsConnection>());
			return page;
		}

		[Fact]
		public void NewConnectionOffersTheFranchisesProvidersWithTheirDefaultSettingsAndMarkets()
		{
			var page = Open("FEU", new DmsConnection());

			Assert.Equal(new[] { "DealerTrack", "FCSD-E" }, page.Providers);
			Assert.Equal("FCSD-E", page.Provider);
			Assert.Equal(new[] { "Url", "Urn", "Encoding" }, page.ProviderSettings.Items.Select(s => s.Key));
			Assert.Equal("DMSServer", page.ProviderSettings.GetSettingValue("Urn", null));
			var encoding = page.ProviderSettings.Items.Single(s => s.Key == "Encoding");
			Assert.Equal(("list", "CDATA|XML", "CDATA"), (encoding.SettingType, encoding.ValidValues, encoding.Value));
			// The franchise's markets, keyed by manufacturer code.
			Assert.Equal(new Dictionary<string, string> { { "FO", "Lanromex Europe" } }, page.Markets);
			Assert.False(page.ShowOrderTransferConnection);

			page.ChooseProvider("DealerTrack");

			Assert.Equal(new[] { "EnterpriseCode", "CompanyNumber", "ServerName" }, page.ProviderSettings.Items.Select(s => s.Key));
			Assert.True(page.ShowOrderTransferConnection);
		}

		[Fact]
		public void OtherFranchisesGetOnlyDealerTrackAndAnUnknownFranchiseOnlyTheNoneMarket()
		{
			var toyota = Open("TMC", new DmsConnection());
			Assert.Equal(new[] { "DealerTrack" }, toyota.Providers);
			Assert.Equal("DealerTrack", toyota.Provider);
			Assert.Equal(new Dictionary<string, string> { { "TO", "Toyota" } }, toyota.Markets);

			// A franchise with no known markets gets the single "None" market with an empty key.
			Assert.Equal(new Dictionary<string, string> { { "", "None" } }, Providers.GetFranchiseMarkets("DealerTrack", "XYZ"));
		}

		[Fact]
		public void SettingsSavedByThePageReachTheStandIn()
		{
			using (var server = new FcsdEService(FreePort()))
			{
				server.Start();
				var model = new DmsConnection();
				model.ConnectionSettings.AddConnectionSettingsRow("FCSD-E", true, DmsConnectionTypes.WebServices.ToString(), Guid.NewGuid().ToString());
				var page = Open("FEU", model);
				page.ProviderSettings.Items.Single(s => s.Key == "Url").Value = server.Url;
				// The franchise's only market key is taken as the manufacturer code.
				page.ManufacturerCode = page.Markets.Keys.Single();

				Assert.True(page.ValidateView());
				// AcceptChanges writes the page's values into the model, so the connection opened
				// next uses the URL set above.
				page.AcceptChanges();
				var connection = WebServiceConnections.Open(model);

				Assert.Equal(IntegrationReturnCodes.Success, connection.Connect().Code);
			}
		}
	}
}
