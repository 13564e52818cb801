/*
 * Tests for the connection core: the connection store and ports mapping files, the StompConfig
 * file, DmsManager activation, batch-file transfers and SSM file exchange. The static Dms helper
 * builds DmsConnection data sets with one settings row and field rows in sequence. Activate
 * registers a connection in the process-wide ConnectionSettings.Instance and then activates it on
 * a new DmsManager, and Release undoes both, so tests pair the two in try/finally. Store, ports
 * mapping and watcher state is shared by the whole process, so each test adds only connections
 * with fresh ids and removes them afterwards. Transfer results are checked by reading back the
 * written file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.Core
{
	/// <summary>
	/// Builders shared by all test classes below; Activate and Release change the singleton store,
	/// so every test that calls Activate calls Release in a finally block.
	/// </summary>
	static class Dms
	{
		/// <summary>
		/// Two parts with quantities 2 and 12 and prices 1234.5 and 4 feed the expected outputs
		/// below, for example the order total 2 × 1234.5 + 12 × 4 = 2517.
		/// </summary>
		public const string OrderXml = @"<order>
  <header>
    <client name='Jo Smith' accountNumber='A100' referenceNumber='R7' type='Invoice'>
      <postaladdress street='1 Main St' suburb='Town' />
    </client>
    <defaultvehicle><vehicle catalog='CAT1' catalogName='Ranger' vin='VIN123' rego='ABC1' /></defaultvehicle>
  </header>
  <parts>
    <part number='F2WY 1007-A' qty='2' price='1234.5' description='Oil filter' />
    <part number='P2' qty='12' price='4' description='Seal' />
  </parts>
</order>";

		public static Order CreateOrder(string xml = OrderXml)
		{
			// Order.Create gets a navigator on the document root, not on the order element, and
			// the franchise code the order is tagged with.
			return Order.Create(new XPathDocument(new StringReader(xml)).CreateNavigator(), "FOA");
		}

		public static DmsConnection NewConnection(DmsConnectionTypes type, bool isDefault = false)
		{
			var connection = new DmsConnection();
			// The type name is stored as text so GetConnectionType can read it back; the id is a
			// fresh Guid in "P" format, so no two test connections share an id in the store.
			connection.ConnectionSettings.AddConnectionSettingsRow(type + " test", isDefault, type.ToString(), Guid.NewGuid().ToString("P"));
			return connection;
		}

		public static DmsConnection NewBatchFile(DmsConnectionTypes type, string folder, int codePage = 28591, string customRules = "", bool append = false, bool removeDoubleByte = false)
		{
			var connection = NewConnection(type);
			// The file name is always order.txt; the default code page 28591 is ISO-8859-1, and
			// tests pass 65001 (UTF-8) where they need multibyte text.
			connection.BatchFileSettings.AddBatchFileSettingsRow("order.txt", folder, codePage, removeDoubleByte, customRules, append);
			return connection;
		}

		public static DmsConnection.FieldRow AddField(DmsConnection connection, string group, string fieldType, Action<DmsConnection.FieldRow> set = null)
		{
			var field = connection.Field.NewFieldRow();
			// The sequence number is the row count before the add, so fields are numbered 0, 1, 2
			// in the order they are added, and the expected outputs in these tests follow that
			// order.
			field.SequenceNumber = connection.Field.Count;
			field.Group = group;
			field.FieldType = fieldType;
			// The caller's settings are applied before AddFieldRow, so the row enters the table
			// fully set.
			set?.Invoke(field);
			connection.Field.AddFieldRow(field);
			return field;
		}

		/// <summary>
		/// As UI IntegrationView does: a DmsManager over the view, activated by the connection's id
		/// from ConnectionSettings.
		/// </summary>
		public static DmsManager Activate(DmsConnection connection, IIntegrationView view = null)
		{
			// The connection must be in the store before SetActiveConnection, which looks it up by
			// id; an id the store does not hold leaves the previous connection active.
			ConnectionSettings.Instance.Connections.Add(connection);
			var manager = new DmsManager(view ?? new TestView());
			manager.SetActiveConnection(connection.UniqueId);
			return manager;
		}

		public static void Release(DmsManager manager, params DmsConnection[] connections)
		{
			// The null-conditional call lets finally blocks release a manager that was never
			// created; passing null deactivates the current connection before the connections
			// leave the store.
			manager?.SetActiveConnection(null);
			foreach (var connection in connections)
				ConnectionSettings.Instance.Connections.Remove(connection);
		}

		public static string NewFolder()
		{
			// A fresh Guid in the folder name keeps parallel or repeated runs apart; callers
			// delete the folder recursively.
			var folder = Path.Combine(Path.GetTempPath(), "RenneLia.Core." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// The previous culture is put back in finally even when the action throws, so formatted
		/// prices and totals in one test do not change the culture of later tests.
		/// </summary>
		public static void WithCulture(string name, Action action)
		{
			var previous = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
			try
			{
				action();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = previous;
			}
		}
	}

	/// <summary>
	/// These tests write real files in the application data folders and start the global file
	/// watcher, so they clean up both the in-memory store and the saved files.
	/// </summary>
	public class ConnectionStoreTests
	{
		/// <summary>
		/// Saves the connections the way UI IntegrationViewManager does (client keys from the ports
		/// mapping) and waits until the file watcher has made ConnectionSettings read them back.
		/// </summary>
		static void saveAndAwaitReload(PortsMapping portsMapping, params DmsConnection[] connections)
		{
			// The watcher runs only around the save, so the reload the test waits for is the one
			// the save's file write triggers.
			ConfigFileWatcher.StartWatching();
			try
			{
				ConnectionSettings.Instance.SaveConnections(portsMapping.GetClientKeys());
				// A connection counts as reloaded only when the store finds its id on a different
				// object than the one the test added, which shows it was read back from disk.
				Assert.True(WaitFor(() => connections.All(c => ConnectionSettings.Instance.TryGet(c.UniqueId, out var loaded) && !ReferenceEquals(loaded, c))),
					"the saved connections were not reloaded");
				Thread.Sleep(300);
			}
			finally
			{
				ConfigFileWatcher.StopWatching();
			}
		}

		static void forget(PortsMapping portsMapping, params DmsConnection[] connections)
		{
			foreach (var connection in connections)
			{
				// Matching by id rather than by reference also removes the reloaded copies, which
				// are different objects from the ones the test created.
				ConnectionSettings.Instance.Connections.RemoveAll(c => c.UniqueId == connection.UniqueId);
				portsMapping.Remove(connection.UniqueId);
			}
			portsMapping.Save();
			// Saving both the ports mapping and the connections after the removals leaves the test
			// connections out of the files that later runs load.
			ConnectionSettings.Instance.SaveConnections(portsMapping.GetClientKeys());
		}

		[Fact]
		public void SavedConnectionsAreWrittenToTheClientFileAndReloaded()
		{
			// The connections file name is the prefix followed by this client key, as the path
			// checked below shows.
			var key = ClientConfig.key.ToString();
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileFixed, "/srv/dms out");
			Dms.AddField(connection, "LineItem", "ItemNumber", f => { f.IsFixedWidth = true; f.FixedWidthSize = 12; });
			var portsMapping = new PortsMapping();
			// The arguments are franchise, name, listening port, connection id, protocol, address
			// and client key, as the lookups in PortsMappingSavesLoadsAndFindsByPortAndUid read
			// them back; GetClientKeys then maps this connection to the key that picks its file.
			portsMapping.Add("FOA", "jo", "16001", connection.UniqueId, "TCP", "127.0.0.1", key);
			ConnectionSettings.Instance.Connections.Add(connection);
			// A connections file that another writer still holds open is skipped, and the reload goes on.
			var held = Path.Combine(Paths.BelreraApplicationData, ConnectionSettings.DmsConnectionFileNamePrefix + "-held.xml");
			try
			{
				// FileShare.None keeps the file locked for the whole save and reload; the using
				// block releases it before the assertions run.
				using (File.Open(held, FileMode.Create, FileAccess.Write, FileShare.None))
					saveAndAwaitReload(portsMapping, connection);

				var file = Path.Combine(Paths.BelreraApplicationData, ConnectionSettings.DmsConnectionFileNamePrefix + key + ".xml");
				// The round trip keeps the type, the folder path with its space, code page 28591,
				// and the field's fixed width of 12 and field type.
				Assert.Contains(connection.UniqueId, File.ReadAllText(file));
				Assert.True(ConnectionSettings.Instance.TryGet(connection.UniqueId, out var loaded));
				Assert.Equal(DmsConnectionTypes.BatchFileFixed, loaded.GetConnectionType(DmsConnectionTypes.None));
				Assert.Equal("/srv/dms out", loaded.BatchFileSettings[0].FolderLocation);
				Assert.Equal(28591, loaded.BatchFileSettings[0].TextEncoding);
				Assert.Equal(12, loaded.Field[0].FixedWidthSize);
				Assert.Equal("ItemNumber", loaded.Field[0].FieldType);
			}
			finally
			{
				File.Delete(held);
				forget(portsMapping, connection);
			}
		}

		[Fact]
		public void OnlyOneConnectionIsDefaultAndWebSocketConnectionsBecomeDefaultOnReload()
		{
			var key = ClientConfig.key.ToString();
			var tcp = Dms.NewBatchFile(DmsConnectionTypes.BatchFileFixed, Path.GetTempPath());
			var webSocket = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, Path.GetTempPath());
			var portsMapping = new PortsMapping();
			portsMapping.Add("FOA", "jo", "16002", tcp.UniqueId, "TCP", "127.0.0.1", key);
			// The WS entry has no port and no address.
			portsMapping.Add("FOA", "jo", "", webSocket.UniqueId, "WS", "", key);
			portsMapping.Save();
			ConnectionSettings.Instance.Connections.Add(tcp);
			ConnectionSettings.Instance.Connections.Add(webSocket);
			DmsManager manager = null;
			try
			{
				saveAndAwaitReload(portsMapping, tcp, webSocket);
				Assert.True(ConnectionSettings.Instance.TryGet(webSocket.UniqueId, out var loadedWebSocket));
				// Both connections were created with IsDefault false, so the reloaded WS
				// connection being default was set by the reload.
				Assert.True(loadedWebSocket.ConnectionSettings[0].IsDefault);

				ConnectionSettings.Instance.SetDefaultConnection(tcp.UniqueId);
				// After SetDefaultConnection, the store holds exactly one default: the TCP
				// connection.
				Assert.Equal(new[] { tcp.UniqueId }, ConnectionSettings.Instance.Where(c => c.ConnectionSettings[0].IsDefault).Select(c => c.UniqueId));

				manager = new DmsManager(new TestView());
				manager.SetActiveConnectionToDefault();
				Assert.Equal(tcp.UniqueId, manager.ActiveConnectionUniqueId);

				// Setting an id the store does not hold leaves no default, so the manager
				// activates nothing.
				ConnectionSettings.Instance.SetDefaultConnection("{no such connection}");
				manager.SetActiveConnectionToDefault();
				Assert.Null(manager.ActiveConnection);
			}
			finally
			{
				Dms.Release(manager);
				forget(portsMapping, tcp, webSocket);
			}
		}

		[Fact]
		public void PortsMappingSavesLoadsAndFindsByPortAndUid()
		{
			var key = ClientConfig.key.ToString();
			var tcpId = Guid.NewGuid().ToString("P");
			var httpId = Guid.NewGuid().ToString("P");
			// Both entries get the same port, which FindByPort below must return for each of them.
			var port = new Random().Next(20000, 60000).ToString();
			var portsMapping = new PortsMapping();
			portsMapping.Add("FOA", "jo", port, tcpId, "TCP", "127.0.0.1", key);
			portsMapping.Add("MAZ", "ann", port, httpId, "HTTP", "127.0.0.1", key);
			portsMapping.Save();

			// A new PortsMapping reads the saved file, so the lookups below test the loaded data
			// and not the instance that saved it.
			var loaded = new PortsMapping();
			try
			{
				var tcp = loaded.FindByUID(tcpId);
				Assert.Equal(new[] { "TCP", port, "jo", "FOA", "127.0.0.1", key }, new[] { tcp.protocol, tcp.listeningPort, tcp.name, tcp.franchise, tcp.ip, tcp.ClientUniqueKey });
				// FindByPort returns both entries on the port, in the order they were added.
				Assert.Equal(new[] { tcpId, httpId }, loaded.FindByPort(port).Select(i => i.connectionUID));
				// The two ids share one port, one TCP and one HTTP, and the port comes back a
				// single time.
				Assert.Equal(new object[] { port }, loaded.GetTCPListeningPorts(new List<string> { tcpId, httpId }).Cast<object>());
				Assert.Equal(key, loaded.GetClientKeys()[httpId]);
			}
			finally
			{
				// Cleanup goes through the loaded instance and saves it, so the file no longer
				// holds the two entries.
				loaded.Remove(tcpId);
				loaded.Remove(httpId);
				loaded.Save();
			}
		}

		[Fact]
		public void PortsMappingLookupsSkipIncompleteSettingsAndMissNothingElse()
		{
			// The client key of each entry comes from the file name, so the returned
			// ClientUniqueKey must equal this key.
			var fileKey = "legacy" + Guid.NewGuid().ToString("N");
			var port = new Random().Next(20000, 60000).ToString();
			var noName = Guid.NewGuid().ToString("P");
			var webSocket = Guid.NewGuid().ToString("P");
			var file = Path.Combine(Paths.BelreraApplicationData, PortsMapping.PortsMappingFileNamePrefix + fileKey + ".xml");
			// The first setting has no name element and the second, a WS setting, has no port and
			// no address.
			File.WriteAllText(file, "<settings>"
				+ "<setting><Protocol>TCP</Protocol><listeningPort>" + port + "</listeningPort><franchise>FOA</franchise><connectionUID>" + noName + "</connectionUID></setting>"
				+ "<setting><Protocol>WS</Protocol><name>jo</name><franchise>FOA</franchise><connectionUID>" + webSocket + "</connectionUID></setting>"
				+ "</settings>");
			try
			{
				var portsMapping = new PortsMapping();

				// The setting without a name is skipped by both lookups, and unknown ids and ports
				// give null and an empty result.
				Assert.Null(portsMapping.FindByUID(noName));
				Assert.Empty(portsMapping.FindByPort(port));
				Assert.Null(portsMapping.FindByUID(Guid.NewGuid().ToString("P")));
				Assert.Empty(portsMapping.FindByPort("0"));

				// The WS setting is kept, with an empty port and address and the key taken from
				// the file name.
				var found = portsMapping.FindByUID(webSocket);
				Assert.Equal("", found.listeningPort);
				Assert.Equal(fileKey, found.ClientUniqueKey);
				Assert.Equal("", found.ip);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void StompConfigSavesAndLoads()
		{
			// The file lives in the per-user application data folder and is named from the prefix
			// and this client key.
			var file = Path.Combine(Paths.BelreraUserApplicationData, StompConfig.ConfigFileNamePrefix + "-" + ClientConfig.key + ".xml");
			// A topic with a fresh Guid keeps this company apart from companies saved by other
			// runs.
			var company = new StompCompanyInfo { Name = "Acme Motors", Topic = "topic-" + Guid.NewGuid().ToString("N") };
			StompConfig.CurrentCompany = null;
			StompConfig.Name = "desk-1";
			StompConfig.SaveLoginDetails = true;
			StompConfig.ZENNETRAUserName = "jo";
			StompConfig.ZENNETRAPassword = "s3cret pass";
			StompConfig.ZENNETRAAccessCode = "4711";
			StompConfig.TryAddOrUpdateCompanies(new[] { company });
			StompConfig.Save();
			try
			{
				var text = File.ReadAllText(file);
				// With SaveLoginDetails on, the saved file holds neither the password nor the
				// access code as plain text.
				Assert.DoesNotContain("s3cret pass", text);
				Assert.DoesNotContain("4711", text);

				StompConfig.Name = "changed";
				// The in-memory values are changed and the company removed, so only Load can bring
				// back the saved ones checked below.
				StompConfig.ZENNETRAUserName = StompConfig.ZENNETRAPassword = StompConfig.ZENNETRAAccessCode = "";
				StompConfig.TryRemoveCompany(company);
				StompConfig.Load();

				Assert.Equal("desk-1", StompConfig.Name);
				Assert.Equal(new[] { "jo", "s3cret pass", "4711" }, new[] { StompConfig.ZENNETRAUserName, StompConfig.ZENNETRAPassword, StompConfig.ZENNETRAAccessCode });
				Assert.Equal("Acme Motors", StompConfig.Companies[company.Topic].Name);

				// After saving with SaveLoginDetails off, a load returns empty user name, password
				// and access code.
				StompConfig.SaveLoginDetails = false;
				StompConfig.Save();
				StompConfig.Load();
				Assert.False(StompConfig.SaveLoginDetails);
				Assert.Equal(new[] { "", "", "" }, new[] { StompConfig.ZENNETRAUserName, StompConfig.ZENNETRAPassword, StompConfig.ZENNETRAAccessCode });
			}
			finally
			{
				// The company is removed and saved again, so the file does not keep it.
				StompConfig.TryRemoveCompany(company);
				StompConfig.Save();
			}
		}
	}

	public class DmsManagerTests
	{
		[Fact]
		public void ManagerBuildsAKeystrokeConnectionForAKeystrokeType()
		{
			var connection = Dms.NewConnection(DmsConnectionTypes.KeystrokeBatch);
			// A KeystrokeBatch connection needs a KeystrokeSettings row before activation; the row
			// is built with positional values.
			connection.KeystrokeSettings.AddKeystrokeSettingsRow("dms.exe", "", "DMS", false, false, false, "SendKeys", false, 0, false, false, false, "", true, "", false);
			var manager = Dms.Activate(connection);
			try
			{
				// The manager builds a KeystrokeConnection for this type, and that connection
				// reports HasTransfer.
				Assert.IsType<KeystrokeConnection>(manager.ActiveConnection);
				Assert.True(manager.HasTransfer);

				// Sent by keyboard events, an order section escapes reserved characters and sends its
				// special keys, as the line items do.
				connection.KeystrokeSettings[0].SendKeysUsing = true;
				connection.KeystrokeSettings[0].SendKeysUsingMethod = SendKeysUsing.KeyboardEvents.ToString();
				Dms.AddField(connection, "Header", "Text", f => f.CustomText = "A+B");
				Dms.AddField(connection, "Header", "SpecialKey", f => f.SpecialKeyOption = "ENTER");
				// The header sequence has one item per header field: a plus sign comes out wrapped
				// in braces, and the ENTER option comes out as the key name in braces.
				var sequence = new TransferElement(FieldGroup.Header, Dms.CreateOrder()).GetTransferSequence(connection);
				Assert.Equal(new[] { "A{+}B", "{ENTER}" }, sequence.Select(item => item.Seqence));
			}
			finally
			{
				Dms.Release(manager, connection);
			}
		}

		[Fact]
		public void AnUnknownIdKeepsTheConnectionAndNoConnectionAnswersWithExceptionResults()
		{
			var folder = Dms.NewFolder();
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, folder);
			var manager = Dms.Activate(connection);
			int changes = 0;
			// StateChanged is counted, so the test can show that a failed switch raises no event.
			manager.StateChanged += (s, e) => changes++;
			try
			{
				// An id not in the store changes nothing: the active connection and its id stay,
				// and no event is raised.
				manager.SetActiveConnection("{no such connection}");
				Assert.Equal(connection.UniqueId, manager.ActiveConnectionUniqueId);
				Assert.Equal(0, changes);
				// A batch-file connection answers ExportOrder with Error.
				Assert.Equal(IntegrationReturnCodes.Error, manager.ExportOrder(new XPathDocument(new StringReader("<m format='xml'/>")).CreateNavigator()).Code);

				manager.SetActiveConnection(null);
				Assert.Null(manager.ActiveConnection);
				// With no connection the id is an empty string, not null.
				Assert.Equal("", manager.ActiveConnectionUniqueId);
				Assert.IsType<NoDmsState>(manager.DmsState);
				// Without a connection, Transfer returns Exception and writes nothing into the
				// folder.
				Assert.Equal(IntegrationReturnCodes.Exception, manager.Transfer(Dms.CreateOrder()).Code);
				Assert.Empty(Directory.GetFiles(folder));
			}
			finally
			{
				Dms.Release(manager, connection);
				Directory.Delete(folder, true);
			}
		}
	}

	public class BatchFileTransferTests
	{
		/// <summary>
		/// Each of the given number of transfers must succeed, and the file is read with the
		/// connection's own code page; the connection is released even when an assertion fails.
		/// </summary>
		static string transfer(DmsConnection connection, Order order = null, int times = 1)
		{
			var manager = Dms.Activate(connection);
			try
			{
				order = order ?? Dms.CreateOrder();
				for (int i = 0; i < times; i++)
					Assert.Equal(IntegrationReturnCodes.Success, manager.Transfer(order).Code);
				var settings = connection.BatchFileSettings[0];
				// The path is the folder and file name from the settings row, so a change made to
				// them after creation is the one read back.
				return File.ReadAllText(Path.Combine(settings.FolderLocation, settings.FileName), Encoding.GetEncoding(settings.TextEncoding));
			}
			finally
			{
				Dms.Release(manager, connection);
			}
		}

		[Fact]
		public void FixedOrderIsWrittenAsHeaderLinesAndFooter()
		{
			var folder = Dms.NewFolder();
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileFixed, folder);
			Dms.AddField(connection, "Header", "Text", f => f.CustomText = "HDR");
			// The account number is fixed width 8, right-aligned and zero-padded, so A100 becomes
			// 0000A100.
			Dms.AddField(connection, "Header", "AccountNumber", f => { f.IsFixedWidth = true; f.FixedWidthSize = 8; f.IsFixedWidthLayout = true; f.LayoutAlignTo = "Right"; f.LayoutPadWith = "Zero"; });
			// As the expected output shows, a Return field writes a single carriage return.
			Dms.AddField(connection, "Header", "Return");
			// Without the layout flag a fixed-width field is padded on the right with spaces: the
			// 11-character first part number becomes 12 characters, and P2 gets ten spaces.
			Dms.AddField(connection, "LineItem", "ItemNumber", f => { f.IsFixedWidth = true; f.FixedWidthSize = 12; });
			// Quantities 2 and 12 become 002 and 012 at width 3, right-aligned with zeros.
			Dms.AddField(connection, "LineItem", "QuantityToOrder", f => { f.IsFixedWidth = true; f.FixedWidthSize = 3; f.IsFixedWidthLayout = true; f.LayoutAlignTo = "Right"; f.LayoutPadWith = "Zero"; });
			Dms.AddField(connection, "LineItem", "Return");
			// The order has two parts, which the footer writes as 002 before END.
			Dms.AddField(connection, "Footer", "TotalPartsCount");
			Dms.AddField(connection, "Footer", "Text", f => f.CustomText = "END");
			try
			{
				Assert.Equal("HDR0000A100\rF2WY 1007-A 002\rP2          012\r002END", transfer(connection));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void DelimitedOrderIsAppendedWhenConfigured()
		{
			// The subfolder does not exist yet; the transfer creates it.
			var folder = Path.Combine(Dms.NewFolder(), "not yet there");
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, folder, append: true);
			Dms.AddField(connection, "Header", "CustomerName");
			// Comma and Linefeed write a comma and a single newline.
			Dms.AddField(connection, "Header", "Comma");
			Dms.AddField(connection, "Header", "ReferenceNumber");
			Dms.AddField(connection, "Header", "Linefeed");
			Dms.AddField(connection, "LineItem", "ItemNumber");
			Dms.AddField(connection, "LineItem", "Comma");
			Dms.AddField(connection, "LineItem", "QuantityToOrder");
			Dms.AddField(connection, "LineItem", "Linefeed");
			Dms.AddField(connection, "Footer", "VIN");
			Dms.AddField(connection, "Footer", "Linefeed");
			try
			{
				const string once = "Jo Smith,R7\nF2WY 1007-A,2\nP2,12\nVIN123\n";
				// With append on, two transfers leave the text of one transfer twice in the file.
				Assert.Equal(once + once, transfer(connection, times: 2));

				// The "Append to file" custom rule appends as well.
				var ruled = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, folder, customRules: "AppendToFile");
				ruled.BatchFileSettings[0].FileName = "ruled.txt";
				Dms.AddField(ruled, "LineItem", "ItemNumber");
				Dms.AddField(ruled, "LineItem", "Linefeed");
				Assert.Equal("F2WY 1007-A\nP2\nF2WY 1007-A\nP2\n", transfer(ruled, times: 2));
			}
			finally
			{
				// The parent is the folder NewFolder created, so both test files go with it.
				Directory.Delete(Path.GetDirectoryName(folder), true);
			}
		}

		[Fact]
		public void FieldFormatterAppliesDelimiterPriceCaseAndLayoutToEachField()
		{
			var folder = Dms.NewFolder();
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, folder);
			// Each call adds a Text field holding a bar, the separator between the formatted
			// fields in the expected line.
			Action<string> bar = group => Dms.AddField(connection, group, "Text", f => f.CustomText = "|");
			// Slash replaces the space and the dash in the first part number, giving F2WY/1007/A.
			Dms.AddField(connection, "LineItem", "ItemNumber", f => { f.IsFormatWith = true; f.FormatWithOption = "Slash"; });
			bar("LineItem");
			// Upper case at a layout width of 5 cuts Oil filter to OIL F and pads Seal to SEAL
			// plus a space.
			Dms.AddField(connection, "LineItem", "Description", f => { f.IsChangeCase = true; f.IsFixedWidthLayout = true; f.FixedWidthSize = 5; });
			bar("LineItem");
			// Lower case at width 12, right-aligned, puts two spaces before oil filter and eight
			// before seal.
			Dms.AddField(connection, "LineItem", "Description", f => { f.IsChangeCase = true; f.IsChangeCaseToLower = true; f.IsFixedWidthLayout = true; f.FixedWidthSize = 12; f.LayoutAlignTo = "Right"; });
			bar("LineItem");
			// This option gives 1234.50 and the next gives 1,234.50, both without a currency sign.
			Dms.AddField(connection, "LineItem", "RetailPrice", f => { f.IsFormatWith = true; f.FormatWithOption = "NoDelimiterNoCurrencySymbol"; });
			bar("LineItem");
			Dms.AddField(connection, "LineItem", "RetailPrice", f => { f.IsFormatWith = true; f.FormatWithOption = "NoCurrencySymbol"; });
			bar("LineItem");
			// With width 0 and the Dash option, the description comes out unchanged in the
			// expected line.
			Dms.AddField(connection, "LineItem", "Description", f => { f.IsFixedWidth = true; f.FixedWidthSize = 0; f.IsFormatWith = true; f.FormatWithOption = "Dash"; });
			Dms.AddField(connection, "LineItem", "Linefeed");
			// The order total is 2 × 1234.5 + 12 × 4 = 2517.00, written under en-US as $2,517.00.
			Dms.AddField(connection, "Footer", "OrderTotal");
			try
			{
				string text = null;
				Dms.WithCulture("en-US", () => text = transfer(connection, Dms.CreateOrder()));
				Assert.Equal("F2WY/1007/A|OIL F|  oil filter|1234.50|1,234.50|Oil filter\n"
					+ "P2|SEAL |        seal|4.00|4.00|Seal\n"
					+ "$2,517.00", text);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void CustomRuleDoubleByteFilterAndOverwriteFollowTheSettings()
		{
			var folder = Dms.NewFolder();
			// The file is written as UTF-8 (65001) with the double-byte filter on and the rule for
			// parts longer than 13.
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, folder, 65001, "RemoveSpacesFromPartsLongerThan13", removeDoubleByte: true);
			Dms.AddField(connection, "LineItem", "ItemNumber");
			Dms.AddField(connection, "LineItem", "Tab");
			Dms.AddField(connection, "LineItem", "Description");
			Dms.AddField(connection, "LineItem", "Linefeed");
			// The first part number is 18 characters with spaces around it; the second is 7
			// characters.
			var order = Dms.CreateOrder("<order><header><client name='X' /></header><parts>"
				+ "<part number=' AB-12 345 678 90 ' description='Café' /><part number='12-34 5' description='Seal' /></parts></order>");
			try
			{
				// Dashes go from both part numbers, spaces only from the long one (AB1234567890
				// against 1234 5), é comes out as a question mark, and the two transfers leave one
				// copy because the file is overwritten.
				Assert.Equal("AB1234567890\tCaf?\n1234 5\tSeal\n", transfer(connection, order, times: 2));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AFileThatCannotBeWrittenGivesAValidationError()
		{
			var folder = Dms.NewFolder();
			var blocker = Path.Combine(folder, "a file");
			File.WriteAllText(blocker, "");
			// The folder location is an existing file, so the batch file cannot be created there.
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileFixed, blocker);
			Dms.AddField(connection, "Header", "Text", f => f.CustomText = "HDR");
			var manager = Dms.Activate(connection);
			try
			{
				var result = manager.Transfer(Dms.CreateOrder());
				// The failure comes back as a ValidationErrors result rather than an exception.
				Assert.Equal(IntegrationReturnCodes.ValidationErrors, result.Code);
				Assert.StartsWith("Failed to create the batch file", result.Description);

				// A field that cannot be built ends the transfer: no part of the file is written.
				connection.BatchFileSettings[0].FolderLocation = folder;
				// Sidebar is a field group the transfer does not know; the ArgumentException
				// leaves Transfer, and order.txt is not created even though the folder is valid
				// again.
				Dms.AddField(connection, "Sidebar", "Text", f => f.CustomText = "X");
				Assert.ThrowsAny<ArgumentException>(() => manager.Transfer(Dms.CreateOrder()));
				Assert.False(File.Exists(Path.Combine(folder, "order.txt")));
			}
			finally
			{
				Dms.Release(manager, connection);
				Directory.Delete(folder, true);
			}
		}
	}

	public class SsmFileTests
	{
		/// <summary>
		/// Vehicle transfer is on, the text is UTF-8, and neither folder is created here;
		/// activation creates the import folder, into which the tests below write.
		/// </summary>
		static DmsConnection newSsm(string import, string export, string importFileName = "*.xml", string importFileType = "Xml")
		{
			var connection = Dms.NewConnection(DmsConnectionTypes.SsmFileTransfer);
			var settings = connection.SsmFileTransferSettings.NewSsmFileTransferSettingsRow();
			settings.EnableVehicleTransfer = true;
			settings.ImportFolderLocation = import;
			settings.ImportFileName = importFileName;
			settings.ImportFileType = importFileType;
			settings.TextEncoding = 65001;
			settings.ExportFolderLocation = export;
			connection.SsmFileTransferSettings.AddSsmFileTransferSettingsRow(settings);
			return connection;
		}

		static XPathNavigator message(string xml)
		{
			var navigator = new XPathDocument(new StringReader(xml)).CreateNavigator();
			// The navigator is moved onto the message element, unlike CreateOrder, which passes
			// the document root.
			navigator.MoveToFirstChild();
			return navigator;
		}

		[Fact]
		public void ExportOrderWritesTheFileIntoTheExportFolder()
		{
			var root = Dms.NewFolder();
			var export = Path.Combine(root, "export");
			var connection = newSsm(Path.Combine(root, "import"), export);
			var manager = Dms.Activate(connection);
			try
			{
				// The filename attribute names the output file, and with the xml format the quote
				// element becomes the file's root.
				var result = manager.ExportOrder(message("<message filename='quote1.xml' format='xml'><quote id='Q1'><part number='P1' /></quote></message>"));

				Assert.Equal(IntegrationReturnCodes.Success, result.Code);
				var quote = XDocument.Load(Path.Combine(export, "quote1.xml"));
				Assert.Equal("Q1", (string)quote.Root.Attribute("id"));
				Assert.Equal("P1", (string)quote.Root.Element("part").Attribute("number"));
			}
			finally
			{
				Dms.Release(manager, connection);
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void ADroppedImportFileRaisesSsmVehicleTransfer()
		{
			var root = Dms.NewFolder();
			var import = Path.Combine(root, "import");
			var connection = newSsm(import, Path.Combine(root, "export"));
			var manager = Dms.Activate(connection);
			var received = new BlockingCollection<string>();
			// The event is raised on the watcher's thread, so the data goes through a
			// BlockingCollection, and Handled is set for each file.
			manager.SsmVehicleTransfer += e => { received.Add(e.TransferData); e.Handled = true; };
			try
			{
				var file = Path.Combine(import, "vehicle.xml");
				File.WriteAllText(file, "<?xml version=\"1.0\"?><dmsimessage><vehicle vin=\"VIN123\" /></dmsimessage>");

				// Waits up to ten seconds for the watcher to pick up the dropped file.
				Assert.True(received.TryTake(out var data, 10000));
				Assert.Equal("VIN123", (string)XElement.Parse(data).Attribute("vin"));
				// A handled import file is deleted from the import folder.
				Assert.True(WaitFor(() => !File.Exists(file)));
			}
			finally
			{
				Dms.Release(manager, connection);
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void ExportRefusesNamesOutsideTheFolderWritesPlainTextAndTransferIsNotSupported()
		{
			var root = Dms.NewFolder();
			var export = Path.Combine(root, "export");
			var connection = newSsm(Path.Combine(root, "import"), export);
			var manager = Dms.Activate(connection);
			try
			{
				// A name with a parent-folder part gives Error, and no file appears in the folder
				// above.
				Assert.Equal(IntegrationReturnCodes.Error, manager.ExportOrder(message("<message filename='../escaped.xml' format='xml'><quote /></message>")).Code);
				Assert.False(File.Exists(Path.Combine(root, "escaped.xml")));

				// Without a format attribute only the text content is written, so the inner markup
				// is dropped and plain text remains.
				Assert.Equal(IntegrationReturnCodes.Success, manager.ExportOrder(message("<message filename='quote.txt'>plain <b>text</b></message>")).Code);
				Assert.Equal("plain text", File.ReadAllText(Path.Combine(export, "quote.txt")));

				var transfer = manager.Transfer(Dms.CreateOrder());
				// An SSM connection answers Transfer with Error and the description Not Supported.
				Assert.Equal(IntegrationReturnCodes.Error, transfer.Code);
				Assert.Equal("Not Supported", transfer.Description);
			}
			finally
			{
				Dms.Release(manager, connection);
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void AnImportFileThatFailsLeavesAnErrorFileAndTextFilesArriveAsCData()
		{
			var root = Dms.NewFolder();
			var import = Path.Combine(root, "import");
			// Both connections watch the same import folder, so the first is released before the
			// second is activated.
			var malformed = newSsm(import, Path.Combine(root, "export"), "*.in");
			var text = newSsm(import, Path.Combine(root, "export"), "*.txt", "Text");
			DmsManager manager = null;
			try
			{
				manager = Dms.Activate(malformed);
				manager.SsmVehicleTransfer += e => e.Handled = true;
				File.WriteAllText(Path.Combine(import, "vehicle.in"), "<dmsimessage><vehicle");
				// A file that does not parse leaves an error file whose originalMessage element
				// holds the raw text.
				Assert.True(WaitFor(() => Directory.GetFiles(import, "error-*.xml").Any()));
				var error = XDocument.Load(Directory.GetFiles(import, "error-*.xml").Single());
				Assert.Equal("<dmsimessage><vehicle", ((string)error.Root.Element("originalMessage")).Trim());
				Dms.Release(manager, malformed);

				manager = Dms.Activate(text);
				var received = new BlockingCollection<string>();
				manager.SsmVehicleTransfer += e => { received.Add(e.TransferData); e.Handled = true; };
				File.WriteAllText(Path.Combine(import, "vehicle.txt"), "VIN123;ABC1");
				Assert.True(received.TryTake(out var data, 10000));
				// With the Text file type the content arrives wrapped in a CDATA section.
				Assert.Equal("<![CDATA[VIN123;ABC1]]>", data);
			}
			finally
			{
				Dms.Release(manager, malformed, text);
				Directory.Delete(root, true);
			}
		}
	}
}
