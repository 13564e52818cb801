using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Belrera.DMSIntegration;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using CloudStandIn;
using Newtonsoft.Json.Linq;
using RenneLia.Tests.Core;
using RenneLia.Tests.Messaging;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.Service
{
	/// <summary>
	/// The service (MicrocatLiveIntegrationService) started as README says: mono-service --no-daemon in the folder of its .exe, here a copy of
	/// the test folder's assemblies with the service's .config pointed at this test's settings folders, control
	/// port and cloud stand-in. Its settings files are written as the tray program leaves them. Dispose kills a
	/// service still running and deletes the folder.
	/// </summary>
	sealed class ServiceRun : IDisposable
	{
		const string Exe = "MicrocatLiveIntegrationService.exe";

		public readonly string Folder = Dms.NewFolder();
		public readonly int ControlPort = FreePort();
		readonly string key = ClientConfig.key.ToString();
		Process process;

		/// <param name="cloudPort">Port of the cloud stand-in (sign-in service and STOMP broker).</param>
		/// <param name="dmsiEnabled">DMSiEnabled: false makes the TCP listeners order sockets.</param>
		public ServiceRun(int cloudPort, bool dmsiEnabled = true)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			foreach (var file in Directory.GetFiles(bin, "*.dll").Concat(new[] { Path.Combine(bin, Exe) }))
				File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));

			var config = XDocument.Load(Path.Combine(bin, Exe + ".config"));
			var settings = new NameValueCollection
			{
				{ "ServerPort", ControlPort.ToString() },
				{ "BelreraApplicationData", AppData },
				{ "BelreraUserApplicationData", Path.Combine(Folder, "data", "user") },
				{ "CommonData", Path.Combine(Folder, "data", "common") },
				{ "ZENNETRAAuthUrl", $"http://127.0.0.1:{cloudPort}/v1/auth/" },
				{ "WebSocketServerUrl", $"ws://127.0.0.1:{cloudPort}/{{REGION}}/websocket" },
				{ "DMSiEnabled", dmsiEnabled.ToString() },
			};
			var appSettings = config.Root.Element("appSettings");
			foreach (string name in settings)
			{
				appSettings.Elements("add").Where(e => (string)e.Attribute("key") == name).Remove();
				appSettings.Add(new XElement("add", new XAttribute("key", name), new XAttribute("value", settings[name])));
			}
			config.Save(Path.Combine(Folder, Exe + ".config"));

			// The service shares the client key of this process, so the refresh token is encrypted as it reads it.
			Directory.CreateDirectory(AppData);
			File.WriteAllText(Path.Combine(AppData, "ClientKey.txt"), key);
		}

		public string AppData => Path.Combine(Folder, "data", "app");

		/// <summary>
		/// servicestate.rag, beside the settings folder; null while it does not exist.
		/// </summary>
		public string RagFile => Path.Combine(Folder, "data", "servicestate.rag");
		public string Rag => File.Exists(RagFile) ? File.ReadAllText(RagFile) : null;

		public void SaveConnections(params DmsConnection[] connections)
		{
			File.WriteAllText(Path.Combine(AppData, ConnectionSettings.DmsConnectionFileNamePrefix + key + ".xml"), ConnectionSerializer.Serialize(connections.ToList()));
		}

		/// <summary>
		/// The ports mapping: the connection listened for on TCP ports[connection].
		/// </summary>
		public void SavePortsMapping(IDictionary<DmsConnection, int> ports)
		{
			new XElement("settings", ports.Select(p => new XElement("setting",
				new XElement("Protocol", "TCP"), new XElement("listeningPort", p.Value), new XElement("name", "jo"), new XElement("franchise", "FOA"),
				new XElement("connectionUID", p.Key.UniqueId), new XElement("ip", "127.0.0.1"), new XElement("clientKey", key))))
				.Save(Path.Combine(AppData, PortsMapping.PortsMappingFileNamePrefix + key + ".xml"));
		}

		/// <summary>
		/// The shared StompConfig.xml with the refresh token of a sign-in at the cloud, as the tray leaves it.
		/// </summary>
		public void SaveRefreshToken(int cloudPort)
		{
			string answer;
			using (var client = new WebClient())
				answer = Encoding.UTF8.GetString(client.UploadValues($"http://127.0.0.1:{cloudPort}/v1/auth/login",
					new NameValueCollection { { "username", "demo" }, { "password", "demo" }, { "createRefreshToken", "true" } }));
			var encrypt = typeof(StompConfig).GetMethod("Encrypt", BindingFlags.NonPublic | BindingFlags.Static);
			new XElement("settings", new XElement("setting", new XElement("Name", "SERVICE"),
				new XElement("RefreshToken", encrypt.Invoke(null, new object[] { (string)JObject.Parse(answer)["refreshToken"] })),
				new XElement("SaveLoginDetails", "False")))
				.Save(Path.Combine(AppData, StompConfig.ConfigFileNamePrefix + ".xml"));
		}

		/// <summary>
		/// Returns once the control socket, opened last by OnStart, accepts clients.
		/// </summary>
		public void Start()
		{
			var start = new ProcessStartInfo("mono-service", $"--no-daemon -l:{Path.Combine(Folder, "service.lock")} {Exe}")
			{
				WorkingDirectory = Folder,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			process = Process.Start(start);
			process.OutputDataReceived += (sender, e) => { };
			process.ErrorDataReceived += (sender, e) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			Assert.True(WaitFor(() => Listening(ControlPort) || process.HasExited, 30000), "The service did not start.");
			Assert.False(process.HasExited, "The service ended at start.");
		}

		/// <summary>
		/// As `kill` of README: SIGTERM, which mono-service turns into OnStop.
		/// </summary>
		public void Stop()
		{
			Process.Start("kill", "-TERM " + process.Id).WaitForExit();
			Assert.True(process.WaitForExit(20000), "The service did not stop.");
		}

		public static bool Listening(int port)
		{
			try
			{
				using (var client = new TcpClient())
				{
					client.Connect(IPAddress.Loopback, port);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}

		public static DmsConnection DefaultConnection()
		{
			var connection = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, Path.GetTempPath());
			connection.ConnectionSettings[0].IsDefault = true;
			return connection;
		}

		public void Dispose()
		{
			if (process != null && !process.HasExited)
			{
				process.Kill();
				process.WaitForExit(5000);
			}
			Directory.Delete(Folder, true);
		}
	}

	/// <summary>
	/// A client of the control socket: ASCII messages, each ended by &lt;EOF&gt;.
	/// </summary>
	sealed class ControlClient : IDisposable
	{
		readonly TcpClient client = new TcpClient();
		readonly NetworkStream stream;

		public ControlClient(int port)
		{
			client.Connect(IPAddress.Loopback, port);
			stream = client.GetStream();
			stream.ReadTimeout = 10000;
		}

		/// <summary>
		/// Sends the message and returns what comes back in one read.
		/// </summary>
		public string Request(string message)
		{
			var bytes = Encoding.ASCII.GetBytes(message);
			stream.Write(bytes, 0, bytes.Length);
			return Receive();
		}

		/// <summary>
		/// What comes in one read; "" when the service has closed the socket.
		/// </summary>
		public string Receive()
		{
			var buffer = new byte[1024];
			return Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
		}

		public void Dispose()
		{
			client.Close();
		}
	}

	public class ServiceTests
	{
		static CloudServer newCloud()
		{
			var cloud = new CloudServer(0);
			cloud.Users["demo"] = "demo";
			cloud.Companies.Add(new KeyValuePair<string, string>("demo", "Demo Company"));
			cloud.Start();
			return cloud;
		}

		[Fact]
		public void StartOpensTheListenersOfTheSavedConnectionsAndTheCloudLinkThatTheRagFileFollows()
		{
			var cloud = newCloud();
			try
			{
				using (var service = new ServiceRun(cloud.Port))
				{
					var connection = ServiceRun.DefaultConnection();
					var other = Dms.NewBatchFile(DmsConnectionTypes.BatchFileDelimited, Path.GetTempPath());
					int port = FreePort(), otherPort = FreePort();
					service.SaveConnections(connection, other);
					service.SavePortsMapping(new Dictionary<DmsConnection, int> { { connection, port }, { other, otherPort } });
					service.SaveRefreshToken(cloud.Port);

					service.Start();

					// Only the default connection's port is listened on.
					Assert.True(ServiceRun.Listening(port));
					Assert.False(ServiceRun.Listening(otherPort));

					Assert.True(WaitFor(() => service.Rag == "Green", 30000), "RAG state " + service.Rag);

					cloud.Stop();
					Assert.True(WaitFor(() => service.Rag == "Red", 30000), "RAG state " + service.Rag);
				}
			}
			finally
			{
				cloud.Stop();
			}
		}

		[Fact]
		public void AReloadWhileTheCloudLinkIsUpLeavesTheRagFileGreen()
		{
			var cloud = newCloud();
			int connects = 0;
			cloud.Logged += line => { if (line.Contains("STOMP CONNECT")) Interlocked.Increment(ref connects); };
			try
			{
				using (var service = new ServiceRun(cloud.Port))
				{
					service.Start();
					// Signed in as the tray does; the service saves the refresh token its sign-in got in turn and links again.
					service.SaveRefreshToken(cloud.Port);
					Assert.True(WaitFor(() => connects == 2 && service.Rag == "Green", 30000), "RAG state " + service.Rag);

					File.Delete(service.RagFile);
					using (var client = new ControlClient(service.ControlPort))
						Assert.Equal("RefreshCNN:", client.Request("RefreshCNN:<EOF>"));

					Assert.True(WaitFor(() => service.Rag == "Green"), "RAG state " + service.Rag);
				}
			}
			finally
			{
				cloud.Stop();
			}
		}

		[Fact]
		public void TheControlSocketAnswersIdentifyServerPingRefreshCnnAndSocketShutdown()
		{
			using (var service = new ServiceRun(FreePort()))
			{
				service.Start();
				using (var client = new ControlClient(service.ControlPort))
				{
					var guid = Guid.NewGuid();
					var welcome = client.Request($"Identify:{guid}<EOF>");
					Assert.StartsWith($"Welcome client Guid={guid} client=", welcome);
					Assert.EndsWith(" ip=127.0.0.1<EOF>", welcome);

					Assert.Equal("ServerPing<EOF>", client.Request("ServerPing<EOF>"));

					// The reload writes the RAG state afresh.
					File.Delete(service.RagFile);
					Assert.Equal("RefreshCNN:", client.Request("RefreshCNN:<EOF>"));
					Assert.True(WaitFor(() => service.Rag == "Red"));

					Assert.Equal("SocketShutdown<EOF>", client.Request("SocketShutdown<EOF>"));
					Assert.Equal("", client.Receive());
				}
			}
		}

		[Fact]
		public void AChangedPortsMappingOrConnectionsFileReloadsTheListeners()
		{
			using (var service = new ServiceRun(FreePort()))
			{
				var connection = ServiceRun.DefaultConnection();
				int port = FreePort(), newPort = FreePort();
				service.SaveConnections(connection);
				service.SavePortsMapping(new Dictionary<DmsConnection, int> { { connection, port } });
				service.Start();
				Assert.True(ServiceRun.Listening(port));

				service.SavePortsMapping(new Dictionary<DmsConnection, int> { { connection, newPort } });
				Assert.True(WaitFor(() => ServiceRun.Listening(newPort) && !ServiceRun.Listening(port)));

				// No longer the default connection: nothing to listen for.
				connection.ConnectionSettings[0].IsDefault = false;
				service.SaveConnections(connection);
				Assert.True(WaitFor(() => !ServiceRun.Listening(newPort)));

				// Its port now held by another program: the reload fails to listen, and the service runs on.
				var held = new TcpListener(IPAddress.Any, newPort);
				held.Start();
				try
				{
					File.Delete(service.RagFile);
					connection.ConnectionSettings[0].IsDefault = true;
					service.SaveConnections(connection);
					Assert.True(WaitFor(() => service.Rag != null));
					Assert.False(WaitFor(() => !ServiceRun.Listening(service.ControlPort), 3000));
				}
				finally
				{
					held.Stop();
				}
			}
		}

		[Fact]
		public void WithoutDmsiTheOrderSocketTransfersEachOrderToTheDefaultConnectionAlsoAfterAReload()
		{
			using (var service = new ServiceRun(FreePort(), false))
			{
				var connection = PortSetup.BatchFile(service.Folder);
				connection.ConnectionSettings[0].IsDefault = true;
				int port = FreePort();
				service.SaveConnections(connection);
				service.SavePortsMapping(new Dictionary<DmsConnection, int> { { connection, port } });
				service.Start();
				string file = Path.Combine(service.Folder, "order.txt");
				using (var client = new XmlSocketClient(port))
				{
					client.Send(Dms.OrderXml);
					Assert.Equal("<ok />", client.Receive());
					Assert.Equal("F2WY 1007-A\nP2\n", File.ReadAllText(file));
					client.Send(Dms.OrderXml.Replace("F2WY 1007-A", "K9"));
					Assert.Equal("<ok />", client.Receive());
					Assert.Equal("K9\nP2\n", File.ReadAllText(file));
				}

				File.Delete(service.RagFile);
				using (var control = new ControlClient(service.ControlPort))
					Assert.Equal("RefreshCNN:", control.Request("RefreshCNN:<EOF>"));
				Assert.True(WaitFor(() => service.Rag != null));
				// The reload stops the order socket and opens it again: a client that comes in between is cut off.
				Assert.True(WaitFor(() =>
				{
					try
					{
						using (var client = new XmlSocketClient(port))
						{
							client.Send(Dms.OrderXml.Replace("F2WY 1007-A", "Z7"));
							return client.Receive() == "<ok />";
						}
					}
					catch (Exception e) when (e is IOException || e is SocketException)
					{
						return false;
					}
				}));
				Assert.Equal("Z7\nP2\n", File.ReadAllText(file));
			}
		}

		[Fact]
		public void StopClosesTheListenersAndTheCloudLinkAndLeavesTheRagFileRed()
		{
			var cloud = newCloud();
			try
			{
				using (var service = new ServiceRun(cloud.Port))
				{
					var connection = ServiceRun.DefaultConnection();
					int port = FreePort();
					service.SaveConnections(connection);
					service.SavePortsMapping(new Dictionary<DmsConnection, int> { { connection, port } });
					service.SaveRefreshToken(cloud.Port);
					service.Start();
					Assert.True(WaitFor(() => service.Rag == "Green", 30000), "RAG state " + service.Rag);

					service.Stop();

					Assert.Equal("Red", service.Rag);
					Assert.False(ServiceRun.Listening(port));
					Assert.False(ServiceRun.Listening(service.ControlPort));
				}
			}
			finally
			{
				cloud.Stop();
			}
		}
	}
}
