using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.DMSiStompMessaging;
using Belrera.DMSIntegration.DMSiStompMessaging.Connectivity;
using Belrera.DMSIntegration.DMSiStompMessaging.Stomp;
using Microsoft.IdentityModel.Tokens;
using CloudStandIn;
using Newtonsoft.Json.Linq;
using RenneLia.Tests.Core;
using RenneLia.Tests.Messaging;
using Stomp.Net;
using Xunit;
using static RenneLia.Tests.TestSupport;

namespace RenneLia.Tests.Cloud
{
	/// <summary>
	/// The stand-in cloud server (stubs/CloudServer) on a free 127.0.0.1 port, with the settings
	/// ZENNETRAAuthUrl and WebSocketServerUrl pointed at it. Dispose disconnects StompClient.Instance and
	/// stops the server.
	/// </summary>
	sealed class Cloud : IDisposable
	{
		/// <summary>
		/// CompanyTopic is both the key in StompConfig.Companies and the topic a remote searches
		/// on, e.g. /topic/42.
		/// </summary>
		public const string User = "jo", Password = "secret", AccessCode = "CODE-1", CompanyTopic = "42", CompanyName = "Fiat ü";

		/// <summary>
		/// The retry test stops this server and starts a new one on the same Port.
		/// </summary>
		public readonly CloudServer Server;

		public Cloud(string country = "AU")
		{
			// Port 0 lets the server take a free port; Server.Port is read only after Start.
			Server = NewServer(0, country);
			Server.Start();
			SetSetting("ZENNETRAAuthUrl", $"http://127.0.0.1:{Server.Port}/v1/auth/");
			// The doubled braces leave a literal {REGION}; RegionalWebSocketURL fills it from the
			// token's country after sign-in, e.g. AU gives /dmsi-apac/websocket, DE
			// /dmsi-europe/websocket, US /dmsi-america/websocket.
			SetSetting("WebSocketServerUrl", $"ws://127.0.0.1:{Server.Port}/{{REGION}}/websocket");
			// Each test starts signed out; the expiry test asserts IsExpired before any sign-in.
			ApplicationConfigSettings.ZENNETRAToken = null;
			ApplicationConfigSettings.ZENNETRARefreshToken = null;
		}

		/// <summary>
		/// A port argument lets a restarted server keep the address already written into the
		/// settings. The access code maps to the same user as the password.
		/// </summary>
		public static CloudServer NewServer(int port, string country = "AU")
		{
			var server = new CloudServer(port) { Country = country };
			server.Users[User] = Password;
			server.AccessCodes[AccessCode] = User;
			server.Companies.Add(new System.Collections.Generic.KeyValuePair<string, string>(CompanyTopic, CompanyName));
			return server;
		}

		/// <summary>
		/// Awaits the sign-in call on a pool thread: the thread of a test that has touched StompClient has
		/// the WinForms synchronization context of its ParentForm, which a blocked wait would deadlock.
		/// </summary>
		public static T Run<T>(Func<Task<T>> call)
		{
			// The caller's thread blocks on Result, but the continuations run on the pool and so
			// do not need it; a failure surfaces wrapped in an AggregateException.
			return Task.Run(call).Result;
		}

		public void SignIn()
		{
			// The message is only used as the assertion text when sign-in fails.
			var (success, message) = Run(() => ZENNETRAAuth.Login(User, Password));
			Assert.True(success, message);
		}

		/// <summary>
		/// StompClient.Instance connected; the remote client returned has had its answer from this installation.
		/// </summary>
		public RemoteClient Connect()
		{
			// Sign-in comes first: Connect needs the token, and RemoteClient reads it too.
			SignIn();
			StompClient.Instance.Connect();
			Assert.True(StompClient.Instance.IsConnected);
			var remote = new RemoteClient();
			// A search on the default reply queue answering with this installation's key shows the
			// subscription is live before the test goes on.
			Assert.Equal(ClientConfig.key.ToString(), (string)remote.Search()?["installationId"]);
			return remote;
		}

		/// <summary>
		/// The signed-in token with another expiry: the product reads it unverified, the server refuses it (its
		/// signature no longer holds).
		/// </summary>
		public static Cookie TokenExpiringIn(TimeSpan lifetime)
		{
			// The token has three dot-separated parts; only the base64url payload in parts[1] is
			// changed, e.g. a two-hour lifetime sets exp to now plus 7200 seconds, and the header
			// and signature are kept unchanged.
			var parts = ApplicationConfigSettings.ZENNETRAToken.Value.Split('.');
			var payload = JObject.Parse(Base64UrlEncoder.Decode(parts[1]));
			payload["exp"] = DateTimeOffset.UtcNow.Add(lifetime).ToUnixTimeSeconds();
			parts[1] = Base64UrlEncoder.Encode(payload.ToString(Newtonsoft.Json.Formatting.None));
			return new Cookie("Authorization", string.Join(".", parts), "/", "127.0.0.1");
		}

		public void Dispose()
		{
			// RetrySchedule goes back to NeverRetry because StompClient.Instance is shared and the
			// retry test sets a schedule that never stops.
			StompClient.Instance.Disconnect();
			StompClient.Instance.RetrySchedule = RetrySchedule.NeverRetry;
			Server.Stop();
			ApplicationConfigSettings.ZENNETRAToken = null;
		}

		/// <summary>
		/// The settings are read once from App.config and can't be changed through the API; the server's
		/// port is only known now.
		/// </summary>
		public static void SetSetting(string key, string value)
		{
			// The private instance field "settings" is read by reflection; if it is absent,
			// GetField returns null and the next line throws.
			var field = typeof(ApplicationConfigSettings).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance);
			((NameValueCollection)field.GetValue(ApplicationConfigSettings.Instance))[key] = value;
		}
	}

	/// <summary>
	/// A remote client app of the cloud (e.g. a parts catalogue in a browser): its own STOMP connection to
	/// the broker, made with the project's WSConnectionFactory, listening on its reply channel
	/// /app/send/&lt;id&gt;. Dispose disconnects it.
	/// </summary>
	sealed class RemoteClient : IDisposable
	{
		/// <summary>
		/// The default is "remote-" plus 32 hex digits; a given id lets a test reconnect as a
		/// client the product has seen before.
		/// </summary>
		public readonly string Id;
		readonly IConnection connection;
		readonly ISession session;
		/// <summary>
		/// Filled by the consumer's Listener, drained by Search and Receive with timeouts.
		/// </summary>
		readonly BlockingCollection<IBytesMessage> received = new BlockingCollection<IBytesMessage>();

		public RemoteClient(string id = null)
		{
			Id = id ?? "remote-" + Guid.NewGuid().ToString("N");
			var token = ApplicationConfigSettings.ZENNETRAToken;
			// With formatting skipped, names such as /app/send/<id> and /user/<key>/queue/reply go
			// on the wire as written, without the /queue/ prefix.
			var settings = new StompConnectionSettings { SkipDestinationNameFormatting = true };
			settings.ConnectionMessageHeaders["installation-id"] = Id;
			settings.ConnectionMessageHeaders["authorization"] = token.Value;
			// The token goes both into the authorization CONNECT header and into the WebSocket's
			// cookie; a null token makes token.Value throw, hence sign-in first.
			connection = new WSConnectionFactory(ZENNETRAAuth.RegionalWebSocketURL, settings) { AuthCookie = token }.CreateConnection();
			connection.Start();
			session = connection.CreateSession(AcknowledgementMode.AutoAcknowledge);
			// Subscribing here, before anything is sent, means replies to later sends can't be
			// missed.
			session.CreateConsumer(session.GetQueue("/app/send/" + Id)).Listener += message => received.Add(message);
		}

		/// <summary>
		/// Sends to the destination, by default this DMSi installation's reply queue.
		/// </summary>
		public void Send(JObject message, string destination = null)
		{
			// This writes into the caller's JObject. A producer is created for each send and
			// disposed right after.
			message["from"] = Id;
			using (var producer = session.CreateProducer(session.GetQueue(destination ?? "/user/" + ClientConfig.key + "/queue/reply")))
				producer.Send(session.CreateBytesMessage(Encoding.UTF8.GetBytes(message.ToString())));
		}

		/// <summary>
		/// Asks who listens on the destination (DMSI_SEARCH_QUERY) until an answer comes, each try waiting 2 s (the
		/// broker drops what comes before a subscription); the answer's content, or null.
		/// </summary>
		public JObject Search(string destination = null, int tries = 10)
		{
			// Each try sends a fresh query and waits up to 2000 ms, so the default 10 tries can
			// take about 20 s before returning null. The reply body is JSON whose "content" is
			// itself a JSON string, hence the two parses.
			for (int i = 0; i < tries; i++)
			{
				Send(new JObject { ["type"] = "DMSI_SEARCH_QUERY" }, destination);
				if (received.TryTake(out var message, 2000))
					return JObject.Parse((string)JObject.Parse(Encoding.UTF8.GetString(message.Content))["content"]);
			}
			return null;
		}

		/// <summary>
		/// The content goes as plain text, without an encoding field.
		/// </summary>
		public void SendDmsiMessage(string connectionId, string content)
		{
			Send(new JObject { ["type"] = "DMSI_MESSAGE", ["dmsiConnection"] = connectionId, ["content"] = content });
		}

		public (JObject body, IBytesMessage message) Receive()
		{
			// Waits up to 20 s; the raw message is returned as well so tests can read error
			// headers.
			Assert.True(received.TryTake(out var message, 20000), "No reply on /app/send/" + Id);
			return (JObject.Parse(Encoding.UTF8.GetString(message.Content)), message);
		}

		public void Dispose()
		{
			connection.Dispose();
		}
	}

	public class StompClientTests
	{
		[Fact]
		public void ConnectVerifiesTheTokenOpensTheRegionalWebSocketStoresTheCompaniesAndSubscribes()
		{
			using (var cloud = new Cloud())
			using (var remote = cloud.Connect())
			{
				// The server's default country AU picks the apac region.
				Assert.EndsWith("/dmsi-apac/websocket", ZENNETRAAuth.RegionalWebSocketURL);
				Assert.Equal(Cloud.CompanyName, StompConfig.Companies[Cloud.CompanyTopic].Name);
				Assert.Equal(ClientConfig.key.ToString(), (string)remote.Search("/topic/" + Cloud.CompanyTopic)?["installationId"]);

				// After a disconnect nobody answers the one search try, so it yields null.
				StompClient.Instance.Disconnect();

				Assert.False(StompClient.Instance.IsConnected);
				Assert.Null(remote.Search(tries: 1));

				// The tray's temporary connect in client mode reads the companies and keeps the token.
				StompClient.Instance.Connect(true);
				Assert.False(StompClient.Instance.IsConnected);
				Assert.NotNull(ApplicationConfigSettings.ZENNETRAToken);
			}
		}

		[Fact]
		public void ARefusedTokenRaisesOnZENNETRATokenRequiredWhoseHandlerMaySignInAgainOrCancel()
		{
			using (var cloud = new Cloud())
			{
				cloud.SignIn();
				// Expiry two hours ahead passes the product's own unverified check while the
				// server refuses the changed token.
				var refused = Cloud.TokenExpiringIn(TimeSpan.FromHours(2));
				int asked = 0;
				bool cancel = true;
				EventHandler<CancelEventArgs> handler = (sender, e) =>
				{
					asked++;
					if (cancel)
						e.Cancel = true;
					else
						Assert.True(Cloud.Run(() => ZENNETRAAuth.Login(Cloud.AccessCode)).success);
				};
				StompClient.Instance.OnZENNETRATokenRequired += handler;
				try
				{
					ApplicationConfigSettings.ZENNETRAToken = refused;
					StompClient.Instance.Connect();

					// The first Connect asks once, is cancelled, stays disconnected and drops the
					// refused token.
					Assert.Equal(1, asked);
					Assert.False(StompClient.Instance.IsConnected);
					Assert.Null(ApplicationConfigSettings.ZENNETRAToken);

					cancel = false;
					// The handler now signs in again by access code, so this Connect goes through
					// and asks a second time.
					StompClient.Instance.Connect();

					Assert.Equal(2, asked);
					Assert.True(StompClient.Instance.IsConnected);
				}
				finally
				{
					// The handler is removed because StompClient.Instance outlives this test.
					StompClient.Instance.OnZENNETRATokenRequired -= handler;
				}
			}
		}

		[Fact]
		public void TheRetryScheduleReconnectsAfterTheBrokerWentAway()
		{
			using (var cloud = new Cloud())
			{
				int disconnected = 0;
				EventHandler onDisconnected = (sender, e) => Interlocked.Increment(ref disconnected);
				StompClient.Instance.OnServerDisconnected += onDisconnected;
				// A fixed 300 ms delay with no stop keeps retrying until the restarted server is
				// reachable.
				StompClient.Instance.RetrySchedule = new RetrySchedule(() => TimeSpan.FromMilliseconds(300), RetrySchedule.NeverStop);
				CloudServer restarted = null;
				try
				{
					// The remote is only needed to confirm the first connection, so it is closed
					// at once.
					cloud.Connect().Dispose();

					cloud.Server.Stop();
					Assert.True(WaitFor(() => disconnected > 0 && !StompClient.Instance.IsConnected));

					// Same port, because the settings still name it.
					restarted = Cloud.NewServer(cloud.Server.Port);
					restarted.Start();
					Assert.True(WaitFor(() => StompClient.Instance.IsConnected, 20000));
					// A fresh remote finding this installation shows the reconnect also subscribed
					// again.
					using (var remote = new RemoteClient())
						Assert.Equal(ClientConfig.key.ToString(), (string)remote.Search()?["installationId"]);
				}
				finally
				{
					StompClient.Instance.OnServerDisconnected -= onDisconnected;
					StompClient.Instance.Disconnect();
					restarted?.Stop();
				}
			}
		}
	}

	public class CloudMessagingTests
	{
		/// <summary>
		/// A DMSI_MESSAGE reply carries its XML document as a string in "content".
		/// </summary>
		static XElement content(JObject reply) => XElement.Parse((string)reply["content"]);

		[Fact]
		public void ADmsiMessageFromARemoteClientReachesTheDmsConnectionAndTheReplyGoesToItsChannel()
		{
			string folder = Dms.NewFolder();
			try
			{
				using (var setup = new PortSetup(PortSetup.BatchFile(folder), "WS"))
				using (var cloud = new Cloud())
				{
					using (var remote = cloud.Connect())
					{
						var transfer = $"<dmsimessage type='ordertransfer' version='1.4' number='7'>{Dms.OrderXml}</dmsimessage>";
						// The transfer is sent base64-encoded and flagged by the conentEncoding
						// field as it stands; the other tests send plain text.
						remote.Send(new JObject
						{
							["type"] = "DMSI_MESSAGE",
							["dmsiConnection"] = setup.Connection.UniqueId,
							["content"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(transfer)),
							["conentEncoding"] = "base64",
						});

						var (reply, _) = remote.Receive();
						Assert.Equal("DMSI_MESSAGE", (string)reply["type"]);
						Assert.Equal(setup.Connection.UniqueId, (string)reply["dmsiConnection"]);
						var message = content(reply);
						// The reply echoes the request's type and number and adds status OK.
						Assert.Equal(new[] { "ordertransfer", "7", "OK" }, new[] { (string)message.Attribute("type"), (string)message.Attribute("number"), (string)message.Attribute("status") });
						Assert.Equal("F2WY 1007-A\nP2\n", setup.TransferredFile);
					}
				}
			}
			finally
			{
				// Recursive delete, after the using blocks have disposed the port setup.
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void TheConnectionsQueryListsTheWebSocketConnectionsAndOtherConnectionsGetAnError()
		{
			string folder = Dms.NewFolder();
			try
			{
				using (var webSocket = new PortSetup(PortSetup.BatchFile(folder), "WS"))
				using (var tcp = new PortSetup(PortSetup.BatchFile(folder), "TCP"))
				using (var cloud = new Cloud())
				{
					using (var remote = cloud.Connect())
					{
						// Only the WS connection may appear in the list; the TCP one set up
						// alongside must not.
						remote.Send(new JObject { ["type"] = "DMSI_CONNECTIONS_QUERY" });
						var (reply, _) = remote.Receive();
						Assert.Equal("DMSI_CONNECTIONS_RESPONSE", (string)reply["type"]);
						var ids = JArray.Parse((string)reply["content"]).Select(c => (string)c["id"]).ToList();
						Assert.Contains(webSocket.Connection.UniqueId, ids);
						Assert.DoesNotContain(tcp.Connection.UniqueId, ids);

						remote.SendDmsiMessage(tcp.Connection.UniqueId, "<dmsimessage type='heartbeat' version='1.4' number='1'/>");
						var (_, notWebSocket) = remote.Receive();
						// Refusals come back as headers, error-code 502 and an error text, so the
						// body is ignored.
						Assert.Equal("502", notWebSocket.Headers["error-code"]);
						Assert.Contains("not WebSocket", notWebSocket.Headers["error"]);

						remote.SendDmsiMessage("(no such connection)", "<dmsimessage type='heartbeat' version='1.4' number='2'/>");
						var (_, notFound) = remote.Receive();
						Assert.Equal("502", notFound.Headers["error-code"]);
						Assert.Contains("Connection not found", notFound.Headers["error"]);
					}
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		static void fireDisconnectTimer(DMSiClient client)
		{
			// The stages follow 2 and 1 minutes after the drop; the test does not wait for them.
			var timer = (Timer)typeof(DMSiClient).GetField("_disconnectTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
			// A due time of 0 runs the callback at once and an infinite period stops it repeating,
			// so each call advances exactly one stage.
			timer.Change(0, Timeout.Infinite);
		}

		[Fact]
		public void ClientDisconnectedOnTheClientsEventsTopicDisablesThenRemovesItsApps()
		{
			string folder = Dms.NewFolder();
			try
			{
				using (var setup = new PortSetup(PortSetup.BatchFile(folder), "WS"))
				using (var cloud = new Cloud())
				{
					var connectionId = setup.Connection.UniqueId;
					string clientId;
					App app;
					using (var remote = cloud.Connect())
					{
						clientId = remote.Id;
						// Activating through the connection creates the app bound to this remote's
						// client id.
						remote.SendDmsiMessage(connectionId, "<dmsimessage type='activate' version='1.4' number='1'/>");
						Assert.Equal("activate", (string)content(remote.Receive().body).Attribute("type"));

						app = AppManager.Instance.GetAppsByClientId(clientId).Single();
						Assert.True(app.IsActive);
						Assert.Same(app, AppManager.Instance.GetActiveApp(connectionId));
					}

					// The broker publishes CLIENT_DISCONNECTED on /topic/connection-events-<client>.
					var client = DMSiClientPool.Instance[clientId];
					// Closing the remote makes the broker report the client gone; dropping it also
					// takes the app off the connection.
					Assert.True(WaitFor(() => client.IsDropped));
					Assert.True(app.IsClientDropped);
					Assert.Null(AppManager.Instance.GetActiveApp(connectionId));

					// First stage: the app is deactivated but still kept.
					fireDisconnectTimer(client);
					Assert.True(WaitFor(() => !app.IsActive));
					// No longer watched: the client coming back (CLIENT_CONNECTED) leaves it dropped.
					using (var back = new RemoteClient(clientId))
					{
						// The search answer proves the client is back on the broker, yet the
						// pool's entry stays dropped.
						Assert.NotNull(back.Search());
						Assert.True(client.IsDropped);
					}
					// Neither the client nor its app was replaced by the reconnect.
					Assert.Same(client, DMSiClientPool.Instance[clientId]);
					Assert.Same(app, AppManager.Instance.GetAppsByClientId(clientId).Single());

					// Second stage: the client leaves the pool and then its apps are removed,
					// which the two waits check in that order.
					fireDisconnectTimer(client);
					Assert.True(WaitFor(() => DMSiClientPool.Instance[clientId] == null));
					// The pool lets the client go first, then its apps.
					Assert.True(WaitFor(() => !AppManager.Instance.GetAppsByClientId(clientId).Any()));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}

	public class ZENNETRAAuthTests
	{
		[Fact]
		public void LoginByPasswordOrAccessCodeStoresTheTokenAndTheRefreshTokenSignsInAgain()
		{
			using (var cloud = new Cloud())
			{
				// A wrong password fails and stores no token; an unknown access code fails too.
				Assert.False(Cloud.Run(() => ZENNETRAAuth.Login(Cloud.User, "wrong")).success);
				Assert.Null(ApplicationConfigSettings.ZENNETRAToken);
				Assert.False(Cloud.Run(() => ZENNETRAAuth.Login("NO-SUCH-CODE")).success);

				Assert.True(Cloud.Run(() => ZENNETRAAuth.Login(Cloud.User, Cloud.Password, true)).success);
				Assert.Equal("Authorization", ApplicationConfigSettings.ZENNETRAToken.Name);
				Assert.True(Cloud.Run(() => ZENNETRAAuth.Verify()));
				var refreshToken = ApplicationConfigSettings.ZENNETRARefreshToken;
				Assert.False(string.IsNullOrEmpty(refreshToken));

				ApplicationConfigSettings.ZENNETRAToken = null;
				// With the token cleared, the refresh token alone signs in again and is replaced
				// by a new one.
				Assert.True(Cloud.Run(() => ZENNETRAAuth.RefreshZENNETRAToken()).success);
				Assert.True(Cloud.Run(() => ZENNETRAAuth.Verify()));
				Assert.NotEqual(refreshToken, ApplicationConfigSettings.ZENNETRARefreshToken);

				ApplicationConfigSettings.ZENNETRAToken = null;
				Assert.True(Cloud.Run(() => ZENNETRAAuth.Login(Cloud.AccessCode)).success);
				Assert.True(Cloud.Run(() => ZENNETRAAuth.Verify()));
			}
		}

		[Fact]
		public void TheTokenExpiresAnHourAheadAndItsCountryClaimPicksTheRegionalWebSocketUrl()
		{
			using (var cloud = new Cloud("DE"))
			{
				// With no token stored, IsExpired reports true.
				Assert.True(ZENNETRAAuth.IsExpired());

				cloud.SignIn();
				Assert.False(ZENNETRAAuth.IsExpired());
				Assert.Equal($"ws://127.0.0.1:{cloud.Server.Port}/dmsi-europe/websocket", ZENNETRAAuth.RegionalWebSocketURL);

				// 50 minutes ahead counts as expired and 70 minutes does not; Verify fails as
				// well, since the changed payload breaks the signature.
				ApplicationConfigSettings.ZENNETRAToken = Cloud.TokenExpiringIn(TimeSpan.FromMinutes(50));
				Assert.True(ZENNETRAAuth.IsExpired());
				Assert.False(Cloud.Run(() => ZENNETRAAuth.Verify()));
				ApplicationConfigSettings.ZENNETRAToken = Cloud.TokenExpiringIn(TimeSpan.FromMinutes(70));
				Assert.False(ZENNETRAAuth.IsExpired());

				cloud.Server.Country = "US";
				cloud.SignIn();
				Assert.EndsWith("/dmsi-america/websocket", ZENNETRAAuth.RegionalWebSocketURL);

				cloud.Server.Country = "QQ";
				cloud.SignIn();
				// An unknown country leaves no region, so reading the URL throws a plain
				// Exception, the exact type Assert.Throws requires.
				Assert.Throws<Exception>(() => ZENNETRAAuth.RegionalWebSocketURL);
			}
		}
	}
}
