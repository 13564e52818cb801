using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.DMSiHTTPMessaging;
using Belrera.DMSIntegration.DMSiMessaging;
using Belrera.DMSIntegration.MMP;
using RenneLia.Tests.Core;
using RenneLia.Tests.Mmp;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.Messaging
{
	/// <summary>
	/// A client of the XmlSocket servers on 127.0.0.1: every message is an XML document followed by
	/// a NUL byte, both ways.
	/// </summary>
	sealed class XmlSocketClient : IDisposable
	{
		readonly TcpClient client;
		readonly NetworkStream stream;
		readonly List<byte> pending = new List<byte>();
		int number;

		public XmlSocketClient(int port)
		{
			client = new TcpClient("127.0.0.1", port);
			stream = client.GetStream();
			// A read that gets nothing for 20 seconds throws IOException, so a reply that never
			// comes fails the test instead of hanging it.
			stream.ReadTimeout = 20000;
		}

		public void Send(string message)
		{
			// The NUL byte ends the message. UTF-8 never uses a zero byte inside another
			// character, so the terminator cannot be mistaken for message text.
			byte[] bytes = Encoding.UTF8.GetBytes(message + "\0");
			stream.Write(bytes, 0, bytes.Length);
		}

		public string Receive()
		{
			while (true)
			{
				// One read may bring several messages or part of one. Bytes after the first
				// terminator stay in pending for the next call.
				int end = pending.IndexOf(0);
				if (end >= 0)
				{
					// Bytes are decoded only once the whole message has been gathered. A
					// multi-byte character split across two reads is therefore still decoded
					// whole.
					string message = Encoding.UTF8.GetString(pending.GetRange(0, end).ToArray());
					// Removes the message and its terminator, end + 1 bytes in all.
					pending.RemoveRange(0, end + 1);
					return message;
				}
				byte[] buffer = new byte[4096];
				int read = stream.Read(buffer, 0, buffer.Length);
				// A read of zero bytes means the server closed the socket. Looping on it would
				// spin forever.
				if (read <= 0)
					throw new IOException("The server closed the connection.");
				pending.AddRange(buffer.Take(read));
			}
		}

		/// <summary>
		/// The next DMSi message of this type; state updates and others that come first are passed over.
		/// </summary>
		public XElement Receive(string type)
		{
			while (true)
			{
				XElement message = XElement.Parse(Receive());
				// A message without a type attribute casts to null, so it is passed over like any
				// other type.
				if ((string)message.Attribute("type") == type)
					return message;
			}
		}

		public XElement Request(string type, string body = "", string version = "1.4")
		{
			// The number is raised before sending, so the first request of a client carries 1, the
			// second 2 and so on. The tests assert these numbers. Type and version go into
			// single-quoted attributes as given.
			Send($"<dmsimessage type='{type}' version='{version}' number='{++number}'>{body}</dmsimessage>");
			// The reply is matched by type only, not by number. Two requests of the same type in
			// flight could not be told apart.
			return Receive(type);
		}

		public void Dispose()
		{
			client.Close();
		}
	}

	/// <summary>
	/// The settings a listener reads when a client comes: the connection in the connection store,
	/// marked default, and mapped in the saved ports mapping to the port. Dispose removes both.
	/// </summary>
	sealed class PortSetup : IDisposable
	{
		public readonly DmsConnection Connection;
		/// <summary>
		/// Field initialisers run before the constructor body, so the port is known when the
		/// mapping is written.
		/// </summary>
		public readonly int Port = FreePort();
		public readonly Form Form = new Form();
		readonly PortsMapping portsMapping = new PortsMapping();

		public PortSetup(DmsConnection connection, string protocol)
		{
			Connection = connection;
			// Only the first settings row is marked default. That is the row the listener picks
			// for the port.
			connection.ConnectionSettings[0].IsDefault = true;
			ConnectionSettings.Instance.Connections.Add(connection);
			portsMapping.Add(Products.MicrocatEPCToyota, "jo", Port.ToString(), connection.UniqueId, protocol, "127.0.0.1", ClientConfig.key.ToString());
			// Saved at once, because the listener reads the saved mapping when a client connects,
			// not this object.
			portsMapping.Save();
		}

		public static DmsConnection BatchFile(string folder)
		{
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, folder);
			Dms.AddField(connection, "LineItem", "ItemNumber");
			Dms.AddField(connection, "LineItem", "Linefeed");
			return connection;
		}

		/// <summary>
		/// The file the batch-file connection wrote, from the folder and file name of its first
		/// batch settings row.
		/// </summary>
		public string TransferredFile => File.ReadAllText(Path.Combine(Connection.BatchFileSettings[0].FolderLocation, Connection.BatchFileSettings[0].FileName));

		public static string NewFolder()
		{
			// A new GUID per call keeps tests that run at the same time out of each other's
			// folders.
			string folder = Path.Combine(Path.GetTempPath(), "RenneLia.Messaging." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static void DeleteFolder(string folder)
		{
			// A folder already gone or still in use must not fail the test.
			// DirectoryNotFoundException is an IOException, but UnauthorizedAccessException still
			// propagates.
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		public void Dispose()
		{
			// Undoes the constructor: the mapping is removed and saved before the connection
			// leaves the store.
			portsMapping.Remove(Connection.UniqueId);
			portsMapping.Save();
			ConnectionSettings.Instance.Connections.Remove(Connection);
			Form.Dispose();
		}
	}

	public class DmsiSocketServerTests
	{
		const string capabilities = "<ClientCapabilities><DMSiVersionExpecting>{0}</DMSiVersionExpecting><SupportedMessageVersion>1.4</SupportedMessageVersion><SupportUnisession>true</SupportUnisession></ClientCapabilities>";

		static string status(XElement reply) => (string)reply.Attribute("status");

		/// <summary>
		/// The folder is made and deleted even when a connection is passed in; it is then simply
		/// unused. The server is stopped and the folder deleted even when the test throws.
		/// </summary>
		internal static void withServer(Action<PortSetup, XmlSocketClient> test, DmsConnection connection = null)
		{
			string folder = PortSetup.NewFolder();
			using (var setup = new PortSetup(connection ?? PortSetup.BatchFile(folder), "TCP"))
			{
				var server = new DMSiSocketServer(setup.Port, setup.Form);
				try
				{
					using (var client = new XmlSocketClient(setup.Port))
						test(setup, client);
				}
				finally
				{
					server.Stop();
					PortSetup.DeleteFolder(folder);
				}
			}
		}

		[Fact]
		public void ClientMessagesAreAnsweredFromTheDefaultConnectionOfThePort()
		{
			withServer((setup, client) =>
			{
				var exchanged = client.Request("exchangecapabilities", string.Format(capabilities, "8.2.0.0"));
				Assert.Equal("OK", status(exchanged));
				Assert.Equal("1.4", exchanged.Element("DMSiCapabilities").Element("LatestMessageVersion").Value);
				Assert.Equal("8.0.0.0", exchanged.Element("DMSiCapabilities").Element("MinimumDMSiVersionBackwardCompatible").Value);

				var dmsCapabilities = client.Request("getdmscapabilities");
				// Replies echo the request number: 1 and 2 are the first two requests of this
				// client.
				Assert.Equal(new[] { "OK", "1", "2" }, new[] { status(dmsCapabilities), (string)exchanged.Attribute("number"), (string)dmsCapabilities.Attribute("number") });
				Assert.Equal("true", (string)dmsCapabilities.Element("capabilities").Attribute("supporttransfer"));
				Assert.Equal(setup.Connection.Name, (string)dmsCapabilities.Element("connection").Attribute("name"));

				var listed = client.Request("connectionlist").Element("connections").Elements("connection").Single(c => (string)c.Attribute("id") == setup.Connection.UniqueId);
				Assert.Equal("true", (string)listed.Attribute("active"));

				var transfer = client.Request("ordertransfer", Dms.OrderXml);
				Assert.Equal("OK", status(transfer));
				Assert.Equal("F2WY 1007-A\nP2\n", setup.TransferredFile);

				var heartbeat = client.Request("heartbeat", version: "1.1");
				// The fifth request of this client, so number 5. The reply keeps the 1.1 version
				// of the request.
				Assert.Equal(new[] { "OK", "1.1", "5" }, new[] { status(heartbeat), (string)heartbeat.Attribute("version"), (string)heartbeat.Attribute("number") });
			});
		}

		[Fact]
		public void MalformedUnknownAndTooEarlyMessagesAreAnsweredWithAnErrorStatus()
		{
			withServer((setup, client) =>
			{
				var noOrder = client.Request("ordertransfer", "<parts />");
				Assert.Equal(IntegrationReturnCodes.MalformedReceivedMessage.ToString(), status(noOrder));
				Assert.Equal("The message holds no order.", (string)noOrder.Attribute("message"));
				Assert.Equal(IntegrationReturnCodes.MalformedReceivedMessage.ToString(), status(client.Request("finaliseorder", "<finalise>perhaps</finalise>")));
				Assert.Equal(IntegrationReturnCodes.MessageTypeNotSupported.ToString(), status(client.Request("teleport")));

				Assert.Equal(IntegrationReturnCodes.BadFormat.ToString(), status(client.Request("exchangecapabilities", "<capabilities />")));
				var tooOld = client.Request("exchangecapabilities", string.Format(capabilities, "7.5.0.0"));
				Assert.Equal(new[] { IntegrationReturnCodes.Rejected.ToString(), "DMSi version too old!" }, new[] { status(tooOld), (string)tooOld.Attribute("message") });

				// Before 1.4 the capability messages do not exist; no version at all is taken as 1.0.
				var early = client.Request("getdmscapabilities", version: "1.3");
				Assert.Equal(IntegrationReturnCodes.MessageTypeNotSupported.ToString(), status(early));
				Assert.Contains("1.4", (string)early.Attribute("message"));
				// Sent by hand because Request always adds a version. Without one the message is
				// read as 1.0, which predates activate.
				client.Send("<dmsimessage type='activate' number='20' />");
				Assert.Equal(IntegrationReturnCodes.MessageTypeNotSupported.ToString(), status(client.Receive("activate")));
				// The same type with version 1.4 is accepted, so the earlier refusal came from the
				// version alone.
				Assert.Equal("OK", status(client.Request("activate")));
			});
		}
	}

	/// <summary>
	/// A DMSi client over an MMP connection to a DMS on 127.0.0.1 (MMP's own protocol in the DMS
	/// direction): what the DMS starts reaches the client, and the client's replies go back.
	/// </summary>
	public class DmsStartedMessageTests
	{
		/// <summary>
		/// A DMSi client on the port of an MMP connection to a DMS listening on 127.0.0.1; the test
		/// starts once the client has connected the DMS and had the state update telling so.
		/// </summary>
		static void withDms(Action<XmlSocketClient, DmsPeer> test)
		{
			int mmpPort = FreePort();
			string folder = PortSetup.NewFolder();
			var dms = new DmsPeer();
			// The Microcat side connects to mmpPort. The DMS side below listens on the same port
			// with the same folder and file names.
			using (var setup = new PortSetup(MmpLink.NewSettings(DmsConnectionTypes.MmpConnectToServer, mmpPort, folder, "in.txt", "out.txt"), "TCP"))
			{
				var server = new DMSiSocketServer(setup.Port, setup.Form);
				try
				{
					dms.Spec = MicrocatMessagingProtocol.GetSpecification(MmpLink.NewSettings(DmsConnectionTypes.MmpListenForConnection, mmpPort, folder, "in.txt", "out.txt"), MMPDirections.DMS2MicroCAT);
					dms.Protocol = new TCPIP(dms.Spec, null);
					dms.Protocol.Attach(dms);
					// The DMS listener is up before the client sends connect, so that request can
					// reach it.
					dms.Protocol.Initialise();
					using (var client = new XmlSocketClient(setup.Port))
					{
						Assert.Equal("OK", (string)client.Request("connect").Attribute("status"));
						// Updates from before the DMS was connected may come first.
						var state = client.Receive("stateupdate");
						// Each Receive is bounded by the 20-second read timeout, so this loop
						// cannot wait forever on a silent server.
						while ((string)state.Element("state").Attribute("isconnected") != "true")
							state = client.Receive("stateupdate");
						Assert.Equal(new[] { "OK", "MMP test" }, new[] { (string)state.Attribute("status"), (string)state.Element("connection").Attribute("name") });
						// The DMS side sees the connection on its own thread, so it may lag behind
						// the state update.
						Assert.True(WaitFor(() => dms.Protocol.IsConnected));

						test(client, dms);
					}
					// When the client has gone its handler lets the connection go, which closes the link to the DMS.
					Assert.True(WaitFor(() => !dms.Protocol.IsConnected), "the MMP connection was not let go");
				}
				finally
				{
					server.Stop();
					// Protocol is still null if building the specification or the TCPIP threw.
					dms.Protocol?.ForceCleanUp();
					PortSetup.DeleteFolder(folder);
				}
			}
		}

		[Fact]
		public void RepliesCarryTheStatusAndDataOfTheDmsResult()
		{
			withDms((client, dms) =>
			{
				var refused = client.Request("logon", "<username>alice</username><password>x</password>");
				Assert.Equal(new[] { IntegrationReturnCodes.Failed.ToString(), "The DMS does not know this user." }, new[] { (string)refused.Attribute("status"), (string)refused.Attribute("message") });

				Assert.Equal("OK", (string)client.Request("logon", "<username>bob</username><password>pw</password>").Attribute("status"));
				Assert.Equal("pw", DmsPeer.Str(dms.Last("USR_LOGON"), "password"));

				var parts = client.Request("partinquiry", "<accountnumber>ACC1</accountnumber><parts><part number='90915-YZZD1' /><part number='04152-37010' /></parts>");
				Assert.Equal("OK", (string)parts.Attribute("status"));
				Assert.Equal(new[] { "Filter 90915-YZZD1", "Filter 04152-37010" }, parts.Descendants("Description").Select(d => d.Value));
				Assert.Equal("ACC1", DmsPeer.Str(dms.Last("PARTENQ_ACC"), "customeraccountnumber"));

				var customers = client.Request("customerinquiry", "<name>Smith</name>");
				Assert.Equal(new[] { "Smith 0", "Smith 1" }, customers.Descendants("CustomerName").Select(d => d.Value));
			});
		}

		[Fact]
		public void DmsRequestsReachTheClientAndItsRepliesGoBackToTheDms()
		{
			withDms((client, dms) =>
			{
				// SendMessageAndWait blocks until the client replies, and only this thread
				// replies. It must therefore run on another thread.
				var header = Task.Run(() => dms.Protocol.SendMessageAndWait(dms.Spec.CreateMessage(MessageType.Request, "HEADER_REC",
					new Hashtable { { "transactionnumber", 77.0 }, { "customername", "Jane Doe" }, { "customeraccountnumber", "ACC1" }, { "ordernumber", "ORD9" }, { "pickingslipnumber", "PS3" }, { "ordertype", 1.0 }, { "action", 0.0 }, { "actiontext", "" } })));
				var ask = client.Receive("startneworderrequest");
				// The reply carries the number of the request it answers.
				client.Send($"<dmsimessage type='startneworderrequest' version='1.4' number='{ask.Attribute("number").Value}' status='OK' />");
				var start = client.Receive("startneworder");
				Assert.Equal(new[] { "Jane Doe", "ACC1", "ORD9", "PS3" },
					new[] { start.Element("Customer").Element("Name").Value, start.Element("Customer").Element("AccountNumber").Value, (string)start.Element("action").Attribute("referencenumber"), (string)start.Element("action").Attribute("dmsnumber") });
				// Result blocks until the DMS has the answer, which follows the client's OK.
				Assert.Equal(ReceiveHeaderReturnCodes.NoErrors.ToString(), header.Result.ErrorStatus);

				var userRequest = dms.Spec.CreateMessage(MessageType.Request, "USER_REQUEST", new Hashtable { { "transactionnumber", 78.0 }, { "question", 1.0 }, { "questiontitle", "Continue?" }, { "informationlength", 40.0 } });
				// questionresponse holds four option fields. Options left empty are dropped when
				// the test reads them back.
				var options = (MessageField[])MessageUtils.GetField(userRequest, "questionresponse").Value;
				options[0].Value = "Yes";
				options[1].Value = "No";
				options[2].Value = "";
				options[3].Value = "";
				var answer = Task.Run(() => dms.Protocol.SendMessageAndWait(userRequest));
				var asked = client.Receive("userrequest");
				var question = asked.Element("request");
				Assert.Equal("Continue?", (string)question.Attribute("title"));
				Assert.Equal(new[] { "Yes", "No" }, question.Elements("option").Select(o => o.Value).Where(o => o.Length > 0));
				client.Send($"<dmsimessage type='userrequest' version='1.4' number='{asked.Attribute("number").Value}' status='OK'><answer>No</answer></dmsimessage>");
				Assert.Equal("No", DmsPeer.Str(answer.Result, "userresponse"));
			});
		}
	}

	public class HttpListenerTests
	{
		/// <summary>
		/// HTTP error responses give null and their status. A WebException without a response, such
		/// as a refused connection, still propagates.
		/// </summary>
		static string get(WebClient web, string url, out HttpStatusCode code)
		{
			try
			{
				// Set first because an out parameter must be assigned on every path, and
				// DownloadString may not return.
				code = HttpStatusCode.OK;
				return web.DownloadString(url);
			}
			catch (WebException e) when (e.Response is HttpWebResponse response)
			{
				code = response.StatusCode;
				return null;
			}
		}

		[Fact]
		public void EveryPortAnswersAndPostedMessagesAreProcessedByThePortsConnection()
		{
			string folder = PortSetup.NewFolder();
			using (var setup = new PortSetup(PortSetup.BatchFile(folder), "HTTP"))
			{
				int otherPort = FreePort();
				// Two base addresses on one service; both answer TestDMSi.
				var server = new HttpWCFServer(setup.Form, "127.0.0.1", "RenneLia test", new Uri($"http://127.0.0.1:{setup.Port}/"), new Uri($"http://127.0.0.1:{otherPort}/"));
				server.createService();
				try
				{
					using (var web = new WebClient())
					{
						foreach (int port in new[] { setup.Port, otherPort })
						{
							Assert.Contains("DMSi is configured correctly", get(web, $"http://127.0.0.1:{port}/TestDMSi", out var code));
							Assert.Equal("*", web.ResponseHeaders["Access-Control-Allow-Origin"]);
						}

						web.Headers[HttpRequestHeader.ContentType] = "text/plain";
						// WCF gives the reply, NUL-terminated, as the text of a serialized string.
						string body = web.UploadString($"http://127.0.0.1:{setup.Port}/DmsiMsgProcessorPost", "<dmsimessage type='ordertransfer' version='1.4' number='5'>" + Dms.OrderXml + "</dmsimessage>");
						string reply;
						// The reply text holds a NUL character, which XML 1.0 does not allow. With
						// CheckCharacters on, the reader would throw.
						using (var reader = XmlReader.Create(new StringReader(body), new XmlReaderSettings { CheckCharacters = false }))
							reply = XElement.Load(reader).Value;
						var transferred = XElement.Parse(reply.TrimEnd('\0'));
						Assert.Equal(new[] { "ordertransfer", "5", "OK" }, new[] { (string)transferred.Attribute("type"), (string)transferred.Attribute("number"), (string)transferred.Attribute("status") });
						Assert.Equal("F2WY 1007-A\nP2\n", setup.TransferredFile);

						// A message of a version no processor takes gets no reply: Bad Request.
						web.Headers[HttpRequestHeader.ContentType] = "text/plain";
						var unanswered = Assert.Throws<WebException>(() => web.UploadString($"http://127.0.0.1:{setup.Port}/DmsiMsgProcessorPost", "<dmsimessage type='heartbeat' version='2.0' number='6' />"));
						Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)unanswered.Response).StatusCode);

						// The certificate is made with the HTTPS binding, which needs Windows.
						Assert.Null(get(web, $"http://127.0.0.1:{setup.Port}/GetCertificate", out var certificateCode));
						Assert.Equal(HttpStatusCode.InternalServerError, certificateCode);
					}
				}
				finally
				{
					server.Stop();
					PortSetup.DeleteFolder(folder);
				}
			}
		}
	}
}
