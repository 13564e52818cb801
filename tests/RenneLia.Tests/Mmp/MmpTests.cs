/*
 * Tests MMP connections end to end, with both sides of the protocol running in one process over a
 * loopback socket or over exchange files. MmpLink stores the settings for the local side and has
 * DmsManager activate them, then builds a DmsPeer with the opposite role: listening and connecting
 * are swapped and the import and export file names are crossed. DmsPeer answers each request with
 * a canned response and records it, so a test can check both what the manager returned and what
 * went over the wire. runJob drives a full session through header, user request, logon, inquiries,
 * order transfer and finalise. Dispose deactivates the connection, cleans up the peer's protocol,
 * shuts down pooled listeners and removes the settings and folder.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.Mmp
{
	/// <summary>
	/// A DMS on MMP's own protocol in DMS direction (DMS2MicroCAT): it answers every request of the
	/// Microcat side and keeps what it received. Status codes per verb can be set by a test.
	/// </summary>
	class DmsPeer : IMMPMessageHandler
	{
		/// <summary>
		/// Must be set before the first message arrives, since ProcessMessage builds every response
		/// from it.
		/// </summary>
		public Specification Spec;
		public IMMPProtocol Protocol;
		public readonly ConcurrentQueue<IMMPMessage> Received = new ConcurrentQueue<IMMPMessage>();
		public readonly Dictionary<string, string> Status = new Dictionary<string, string>();
		/// <summary>
		/// Subscriptions are ignored; the peer never raises this event, and it keeps no message
		/// history.
		/// </summary>
		public event HostInitiatedMessageDelegate HostInitiatedMessage { add { } remove { } }
		public Queue MessageHistory { get; } = new Queue();
		public void AddMessageToHistory(IMMPMessage request, IMMPMessage response) { }
		public bool AllowMultipleConnections => true;
		public bool IsActivated { get; set; } = true;

		/// <summary>
		/// Scans the whole queue and returns the latest request with the verb, or null when that
		/// verb was never received.
		/// </summary>
		public IMMPMessage Last(string verb)
		{
			IMMPMessage last = null;
			foreach (IMMPMessage m in Received)
				if (m.Verb == verb)
					last = m;
			return last;
		}

		public IMMPMessage ProcessMessage(IMMPMessage m, MessageHandledEventArgs e)
		{
			// The response copies the transaction number of the request, starts as Successful with
			// action 0, and is then adjusted per verb.
			e.Handled = true;
			Received.Enqueue(m);
			var r = Spec.CreateMessage(MessageType.Response, m.Verb, new Hashtable { { "transactionnumber", m.TransactionNumber }, { "errorstatus", "Successful" }, { "action", 0 } });
			switch (m.Verb)
			{
				case "USR_LOGON":
					// Only one username and password pair logs on; any other gets UnknownUser.
					if (Str(m, "username") != "bob" || Str(m, "password") != "pw")
						r["errorstatus"].Value = MMPLogOnOffReturnCodes.UnknownUser.ToString();
					break;
				case "PARTENQ_ACC":
				case "PARTENQ_GEN":
					// Part replies echo the number, describe it as Filter plus the number with
					// stock 3, and the number BAD gets UnknownPart.
					MessageUtils.GetField(r, "partnumber").Value = Str(m, "partnumber");
					MessageUtils.GetField(r, "description").Value = "Filter " + Str(m, "partnumber");
					MessageUtils.GetField(r, "totalstockavailable").Value = 3.0;
					if (Str(m, "partnumber") == "BAD")
						r["errorstatus"].Value = MMPPartInquiryErrors.UnknownPart.ToString();
					break;
				case "CUSTOMER_ENQ":
					var customers = (MessageRecordCollection)MessageUtils.GetField(r, "customerrecords").Value;
					// Two customers are returned, named from the inquiry text with suffixes 0 and
					// 1 and with account numbers A0 and A1; the record count is set to match.
					for (int i = 0; i < 2; i++)
					{
						var c = customers.AddRecord();
						MessageUtils.GetField(c, "customername").Value = Str(m, "inquirytext") + " " + i;
						MessageUtils.GetField(c, "customeraccountnumber").Value = "A" + i;
					}
					MessageUtils.GetField(r, "recordcount").Value = customers.Count;
					break;
				case "ORDER_TRA":
					var items = (MessageRecordCollection)m["orderitemlist"].Value;
					var results = (MessageRecordCollection)MessageUtils.GetField(r, "itemresults").Value;
					// Columns are filled by position: each result takes the item's first field, a
					// price of 9.95, and the item's second field, in the same order as the items.
					for (int i = 0; i < items.Count; i++)
					{
						var res = results.AddRecord();
						res[0].Value = items[i][0].Value;
						res[1].Value = 9.95;
						res[2].Value = items[i][1].Value;
					}
					MessageUtils.GetField(r, "action").Value = 2;
					break;
			}
			string status;
			// A status set by a test is applied last, so it replaces whatever the verb's case set.
			if (Status.TryGetValue(m.Verb, out status))
				r["errorstatus"].Value = status;
			return r;
		}

		public static string Str(IMMPMessage m, string field)
		{
			// The cast throws when the field's value is not a string.
			return (string)MessageUtils.GetField(m, field).Value;
		}
	}

	/// <summary>
	/// One MMP connection made the way the program makes it: the settings are in the connection
	/// store, DmsManager builds and activates the MmpConnection from them. The DMS peer sits on
	/// 127.0.0.1 (or on the crossed exchange files). Dispose stops every listener and watcher.
	/// </summary>
	class MmpLink : IDisposable
	{
		public readonly DmsManager Manager;
		public readonly DmsPeer Dms = new DmsPeer();
		public readonly DmsConnection Settings;
		/// <summary>
		/// Records, in order, every ask and start-order callback the manager raises.
		/// </summary>
		public readonly List<string> Events = new List<string>();
		/// <summary>
		/// The value the ask callback returns, deciding whether a DMS header starts a new order.
		/// </summary>
		public bool AcceptNewOrder = true;
		readonly string folder;

		public MmpLink(DmsConnectionTypes type)
		{
			int port = FreePort();
			folder = Path.Combine(Path.GetTempPath(), "mmp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// The local side imports in.txt and exports out.txt; the peer's settings cross these
			// names and take the other role, so both sides share the port and folder.
			Settings = NewSettings(type, port, folder, "in.txt", "out.txt");
			var dmsSettings = NewSettings(type == DmsConnectionTypes.MmpListenForConnection ? DmsConnectionTypes.MmpConnectToServer : DmsConnectionTypes.MmpListenForConnection, port, folder, "out.txt", "in.txt");

			ConnectionSettings.Instance.Connections.Add(Settings);
			try
			{
				// The listening server is pooled when the store loads, before any connection is active.
				TCPIPPool.Instance.Reload(ConnectionSettings.Instance.Connections, TemporaryStaticClass.Instance.CurrentUserName, MMPDirections.Microcat);

				Manager = new DmsManager(new TestView { FranchiseCode = "TMC", Yes = true });
				Manager.AskUserToStartNewOrder += (s, e) => { Events.Add("ask"); return AcceptNewOrder; };
				// Each start request is logged as name, account and reference/number, the form
				// runJob checks.
				Manager.StartNewOrderRequest += (s, e) => Events.Add("start " + e.Customer.Name + " " + e.Customer.AccountNumber + " " + e.OrderActionData.DmsReferenceNumber + "/" + e.OrderActionData.DmsNumber);
				// Any user request is answered with the question title prefixed by answer to,
				// which a length limit can cut.
				Manager.UserRequest += e => "answer to " + e.Title;
				Manager.SetActiveConnection(Settings.UniqueId);

				Dms.Spec = MicrocatMessagingProtocol.GetSpecification(dmsSettings, MMPDirections.DMS2MicroCAT);
				// The peer's protocol matches the link type: exchange files for MmpFileTransfer,
				// otherwise TCP.
				Dms.Protocol = type == DmsConnectionTypes.MmpFileTransfer ? (IMMPProtocol)new FileTransferProtocol(Dms.Spec) : new TCPIP(Dms.Spec, null);
				Dms.Protocol.Attach(Dms);
				Dms.Protocol.Initialise();
				// When the local side listens, the peer connects at once and the constructor waits
				// until the manager reports a connection; for MmpConnectToServer the test calls
				// Connect itself.
				if (type == DmsConnectionTypes.MmpListenForConnection)
				{
					Dms.Protocol.Connect();
					Assert.True(WaitFor(() => Manager.DmsState.IsConnected));
				}
			}
			catch
			{
				// Dispose copes with a half-built link, since Manager or the peer's protocol may
				// still be null.
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// The settings use the first known protocol version and its default sequences, the
		/// loopback address on the given port for both listening and connecting, and one user
		/// settings row for the current user carrying sales id S42.
		/// </summary>
		internal static DmsConnection NewSettings(DmsConnectionTypes type, int port, string folder, string importFile, string exportFile)
		{
			var ds = new DmsConnection();
			ds.ConnectionSettings.AddConnectionSettingsRow("MMP test", false, type.ToString(), Guid.NewGuid().ToString());
			var m = ds.MmpSettings.NewMmpSettingsRow();
			ds.MmpSettings.AddMmpSettingsRow(m);
			var info = MicrocatMessagingProtocol.GetMmpVersions()[0];
			m.Version = info.Version;
			m.ListeningPort = port.ToString();
			m.Server = "127.0.0.1";
			m.ServerPort = port.ToString();
			m.InquiryTimeout = 5;
			m.InquiryResultsLimit = 100;
			m.LogonDetails = LogonDetails.UseMicrocatDetails.ToString();
			m.StartSequence = info.DefaultStartSequence;
			m.EndSequence = info.DefaultEndSequence;
			m.FieldSequence = info.DefaultFieldSequence;
			m.RecordSequence = info.DefaultRecordSequence;
			m.RepeatingFieldSequence = info.DefaultRepeatFieldSequence;
			m.RepeatingRecordSequence = info.DefaultRepeatRecordSequence;
			m.ImportFolderLocation = folder;
			m.ImportFileName = importFile;
			m.ExportFolderLocation = folder;
			m.ExportFileName = exportFile;
			ds.MmpUserSettings.AddMmpUserSettingsRow(TemporaryStaticClass.Instance.CurrentUserName, "S42", "host1", 0);
			return ds;
		}

		/// <summary>
		/// A DMS-started message, sent from the DMS side; returns the answer of the Microcat side.
		/// </summary>
		public IMMPMessage SendHeader(double transactionNumber)
		{
			// Numbers go in as doubles; SendMessageAndWait blocks until the other side's response
			// arrives.
			var header = Dms.Spec.CreateMessage(MessageType.Request, "HEADER_REC", new Hashtable { { "transactionnumber", transactionNumber }, { "customername", "Jane Doe" }, { "customeraccountnumber", "ACC1" }, { "ordernumber", "ORD9" }, { "pickingslipnumber", "PS3" }, { "ordertype", 1.0 }, { "action", 0.0 }, { "actiontext", "" } });
			return Dms.Protocol.SendMessageAndWait(header);
		}

		public IMMPMessage SendUserRequest(double transactionNumber, double informationLength)
		{
			var request = Dms.Spec.CreateMessage(MessageType.Request, "USER_REQUEST", new Hashtable { { "transactionnumber", transactionNumber }, { "question", 1.0 }, { "questiontitle", "Continue?" }, { "informationlength", informationLength } });
			// The response options are a fixed array of four fields, of which the first two are
			// filled.
			var options = (MessageField[])MessageUtils.GetField(request, "questionresponse").Value;
			options[0].Value = "OK";
			options[1].Value = "Cancel";
			options[2].Value = "";
			options[3].Value = "";
			// informationlength limits the answer: the answer to Continue? is 19 characters, kept
			// whole at 40 and cut to answer at 6.
			return Dms.Protocol.SendMessageAndWait(request);
		}

		public void Dispose()
		{
			try
			{
				// The steps run in this order: deactivate the manager, clean up the peer, then
				// shut down every pooled listener.
				Manager?.SetActiveConnection(null);
				Dms.Protocol?.ForceCleanUp();
				TCPIPPool.Instance.ShutdownAll();
			}
			finally
			{
				ConnectionSettings.Instance.Connections.Remove(Settings);
				// An IOException from deleting the folder is ignored, so a still-open exchange
				// file does not fail the test.
				try { Directory.Delete(folder, true); } catch (IOException) { }
			}
		}
	}

	public class MmpConnectionTests
	{
		/// <summary>
		/// The whole job over one link: the DMS starts a header and a user request, then Microcat
		/// logs on, asks for parts and customers, transfers an order and finalises it.
		/// </summary>
		static void runJob(MmpLink link)
		{
			var header = link.SendHeader(77);
			Assert.Equal(ReceiveHeaderReturnCodes.NoErrors.ToString(), header.ErrorStatus);
			// An accepted header raises the ask callback before the start-order callback.
			Assert.Equal(new[] { "ask", "start Jane Doe ACC1 ORD9/PS3" }, link.Events);

			var answer = link.SendUserRequest(78, 40);
			Assert.Equal("Successful", answer.ErrorStatus);
			Assert.Equal("answer to Continue?", DmsPeer.Str(answer, "userresponse"));

			var manager = link.Manager;
			Assert.Equal(IntegrationReturnCodes.Successful, manager.LogOn("bob", "pw").Code);
			Assert.True(manager.IsLoggedOn);
			var logon = link.Dms.Last("USR_LOGON");
			// The sales id in the logon comes from the user settings row, not from the caller.
			Assert.Equal("S42", DmsPeer.Str(logon, "salesid"));

			var partResult = manager.PartInquiry("s", "ACC1", Parts("90915-YZZD1", "04152-37010"));
			Assert.Equal(IntegrationReturnCodes.OK, partResult.Code);
			Assert.Equal(2, partResult.Data.Rows.Count);
			Assert.Equal("Filter 04152-37010", partResult.Data.Rows[1]["Description"]);
			var partRequest = link.Dms.Last("PARTENQ_ACC");
			Assert.Equal("ACC1", DmsPeer.Str(partRequest, "customeraccountnumber"));
			// The franchise sent on the wire is TO, while the view's franchise code is TMC.
			Assert.Equal("TO", DmsPeer.Str(partRequest, "franchise"));

			var customers = manager.CustomerInquiry("s", "", "Smith", "", "", "", "");
			Assert.Equal(IntegrationReturnCodes.OK, customers.Code);
			Assert.Equal(new object[] { "Smith 0", "Smith 1" }, new[] { customers.Data.Rows[0]["CustomerName"], customers.Data.Rows[1]["CustomerName"] });
			// An inquiry by name goes out with inquiry type 1.
			Assert.Equal(1.0, link.Dms.Last("CUSTOMER_ENQ")["inquirytype"].Value);

			var order = new Order();
			order.Customer = new Customer();
			order.Customer.Name = "Jane Doe";
			order.Customer.AccountNumber = "ACC1";
			order.DmsReferenceNumber = "ORD9";
			order.DmsNumber = "PS3";
			order.OrderItems.Add(new OrderItem("90915-YZZD1", "Oil filter", 2, 12.5, OrderItemType.Part));
			order.OrderItems.Add(new OrderItem("04152-37010", "Element", 1, 30, OrderItemType.Part));
			var transfer = manager.Transfer(order);
			// The result rows come from the peer's item results, with the price of 9.95 it set.
			Assert.Equal(IntegrationReturnCodes.OK, transfer.Code);
			Assert.Equal(2.0, Convert.ToDouble(transfer.ExtraInfo));
			Assert.Equal(2, transfer.Data.Rows.Count);
			Assert.Equal("04152-37010", transfer.Data.Rows[1]["PartNumber"]);
			Assert.Equal(9.95, Convert.ToDouble(transfer.Data.Rows[1]["CustomerPrice"]), 3);
			var sent = link.Dms.Last("ORDER_TRA");
			Assert.Equal("ORD9", DmsPeer.Str(sent, "ordernumber"));
			Assert.Equal("S42", DmsPeer.Str(sent, "salesmanidnumber"));
			var sentItems = (MessageRecordCollection)sent["orderitemlist"].Value;
			Assert.Equal(2, sentItems.Count);
			Assert.Equal("90915-YZZD1", MessageUtils.GetField(sentItems[0], "partnumber").Value);
			// Quantities go out as doubles, and each item carries the franchise.
			Assert.Equal(2.0, MessageUtils.GetField(sentItems[0], "quantity").Value);
			Assert.Equal("TO", MessageUtils.GetField(sentItems[0], "franchise").Value);

			Assert.Equal(IntegrationReturnCodes.Successful, manager.Finalise(true).Code);
			// Finalise(true) sends action 1; Finalise(false) sends action 0, as checked further
			// down.
			Assert.Equal(1.0, link.Dms.Last("ORDER_FIN")["action"].Value);
		}

		[Fact]
		public void ListeningForTheDmsRunsTheJob()
		{
			using (var link = new MmpLink(DmsConnectionTypes.MmpListenForConnection))
			{
				runJob(link);
			}
		}

		[Fact]
		public void ConnectingToTheDmsRunsTheJob()
		{
			using (var link = new MmpLink(DmsConnectionTypes.MmpConnectToServer))
			{
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.Connect().Code);
				Assert.True(link.Manager.DmsState.IsConnected);
				// The DMS side accepts the connection on its own listener thread.
				for (int i = 0; i < 100 && !link.Dms.Protocol.IsConnected; i++) System.Threading.Thread.Sleep(50);
				runJob(link);
			}
		}

		[Fact]
		public void ExchangeFilesRunTheJob()
		{
			using (var link = new MmpLink(DmsConnectionTypes.MmpFileTransfer))
			{
				runJob(link);
			}

			// An import folder that is not there yet fails the start; once it is there, the next start watches it.
			var folder = Path.Combine(Path.GetTempPath(), "mmp-" + Guid.NewGuid().ToString("N"));
			var protocol = new FileTransferProtocol(MicrocatMessagingProtocol.GetSpecification(MmpLink.NewSettings(DmsConnectionTypes.MmpFileTransfer, 0, folder, "in.txt", "out.txt"), MMPDirections.Microcat));
			// Initialise throws while the import folder is missing and succeeds once the folder
			// exists.
			Assert.ThrowsAny<ArgumentException>(() => protocol.Initialise());
			Directory.CreateDirectory(folder);
			try
			{
				protocol.Initialise();
				Assert.True(protocol.IsInitialised);
			}
			finally
			{
				protocol.ForceCleanUp();
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void LogOnRefusedKeepsInquiriesOffTheWireAndFixedDetailsReplaceTheCallers()
		{
			using (var link = new MmpLink(DmsConnectionTypes.MmpListenForConnection))
			{
				var refused = link.Manager.LogOn("alice", "x");
				Assert.Equal(IntegrationReturnCodes.Failed, refused.Code);
				Assert.Equal("The DMS does not know this user.", refused.Description);
				Assert.False(link.Manager.IsLoggedOn);

				// After a refused logon, part inquiries and finalise return NotConnected, and the
				// peer's received count shows nothing was sent.
				int sent = link.Dms.Received.Count;
				Assert.Equal(IntegrationReturnCodes.NotConnected, link.Manager.PartInquiry("s", "ACC1", Parts("P1")).Code);
				Assert.Equal(IntegrationReturnCodes.NotConnected, link.Manager.Finalise(true).Code);
				Assert.Equal(sent, link.Dms.Received.Count);

				// With fixed details the stored user and password go to the DMS, not the caller's.
				var mmp = link.Settings.MmpSettings[0];
				// With fixed details, the stored username and encrypted password are sent instead
				// of the caller's, so a logon with wrong credentials succeeds.
				mmp.LogonDetails = LogonDetails.UseFixedDetails.ToString();
				mmp.Username = "bob";
				mmp.Password = PasswordSettingHelper.EncryptPassword("pw");
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.LogOn("alice", "x").Code);
				Assert.Equal("bob", DmsPeer.Str(link.Dms.Last("USR_LOGON"), "username"));
			}
		}

		[Fact]
		public void DmsErrorStatusesDecideThePartInquiryAndFinaliseResults()
		{
			using (var link = new MmpLink(DmsConnectionTypes.MmpListenForConnection))
			{
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.LogOn("bob", "pw").Code);

				// Without an account the general inquiry is sent; an unknown part ends the inquiry.
				var unknown = link.Manager.PartInquiry("s", null, Parts("BAD", "P2"));
				Assert.Equal(IntegrationReturnCodes.Failed, unknown.Code);
				Assert.Equal("The DMS does not know this part.", unknown.Description);
				Assert.Equal("BAD", DmsPeer.Str(link.Dms.Last("PARTENQ_GEN"), "partnumber"));
				Assert.Null(link.Dms.Last("PARTENQ_ACC"));

				// FinaliseCancelRequired gives Failed with the status name in ExtraInfo;
				// FinalisedWithException gives Successful with its own description.
				link.Dms.Status["ORDER_FIN"] = MMPFinaliseOrderReturnCodes.FinaliseCancelRequired.ToString();
				var cancel = link.Manager.Finalise(false);
				Assert.Equal(0.0, link.Dms.Last("ORDER_FIN")["action"].Value);
				Assert.Equal(IntegrationReturnCodes.Failed, cancel.Code);
				Assert.Equal("FinaliseCancelRequired", cancel.ExtraInfo);

				link.Dms.Status["ORDER_FIN"] = MMPFinaliseOrderReturnCodes.FinalisedWithException.ToString();
				var withException = link.Manager.Finalise(true);
				Assert.Equal(IntegrationReturnCodes.Successful, withException.Code);
				Assert.Equal("The order was finalised with an exception.", withException.Description);
			}
		}

		[Fact]
		public void PooledListenerKeepsTheDmsWhenTheConnectionIsSwitchedAwayAndBack()
		{
			using (var link = new MmpLink(DmsConnectionTypes.MmpListenForConnection))
			{
				// The listener stays in the pool while no connection is active, so after switching
				// back the peer's connection is still there and header and logon work without a
				// new connect.
				link.Manager.SetActiveConnection(null);
				Assert.Null(link.Manager.ActiveConnection);

				link.Manager.SetActiveConnection(link.Settings.UniqueId);
				Assert.True(link.Manager.DmsState.IsConnected);
				Assert.Equal(ReceiveHeaderReturnCodes.NoErrors.ToString(), link.SendHeader(80).ErrorStatus);
				Assert.Equal(IntegrationReturnCodes.Successful, link.Manager.LogOn("bob", "pw").Code);
			}
		}

		[Fact]
		public void DeclinedHeaderAnswersDealCaptionAndTheUserAnswerIsCutToLength()
		{
			using (var link = new MmpLink(DmsConnectionTypes.MmpListenForConnection))
			{
				link.AcceptNewOrder = false;
				// A declined new order answers the header with DealCaption, and no start-order
				// callback follows the ask.
				Assert.Equal(ReceiveHeaderReturnCodes.DealCaption.ToString(), link.SendHeader(90).ErrorStatus);
				Assert.Equal(new[] { "ask" }, link.Events);

				// The length of 6 cuts the answer to its first six characters.
				var answer = link.SendUserRequest(91, 6);
				Assert.Equal("answer", DmsPeer.Str(answer, "userresponse"));
			}
		}
	}
}
