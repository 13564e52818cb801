/*
 * Starts and restarts the service's connections: a STOMP client whose connection state is written
 * to a red/green state file, TCP socket servers, and one WCF server for HTTP and HTTPS.
 * ConfigureConnections is the entry point: it reuses or creates the shared manager, writes the
 * first state, loads the key, then sets up the STOMP client and then the listeners, in that order.
 * The file-change handlers do not reload directly; they push a one-shot timer out by one second,
 * so a burst of change events becomes one reload. The STOMP client hooks its events and connects
 * on the first call only, and later token changes just reconnect. ShutDown stops the listeners,
 * disconnects and unhooks the STOMP client, and then closes the TCP and FTP pools.
 */
using Belrera.Common;
using Belrera.Common.Communications;
using Belrera.DMSIntegration;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.DMSiHTTPMessaging;
using Belrera.DMSIntegration.DMSiMessaging;
using Belrera.DMSIntegration.DMSiStompMessaging;
using Belrera.DMSIntegration.MMP;
using Belrera.DMSIntegration.OrderMessaging;
using Belrera.DMSIntegration.UI;
using Belrera.DMSIntegration.XmlSockets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace MicrocatLiveIntegrationService
{
    /// <summary>
    /// Every member is static, so the servers, timers and manager kept here are shared across the
    /// process, between the timer callbacks and whoever calls ConfigureConnections.
    /// </summary>
    public static class DMSiIntegration
    {
        //Iddle before re-read configuration file
        private const int ConfigReloadDelay = 1000;
        /// <summary>
        /// Refresh token from the last STOMP configuration; it starts null, so the first
        /// ConfigureStompClient call connects unless the configured token is also null.
        /// </summary>
        private static string lastRefreshToken;

        //HTTP WCF Server.
        private static HttpWCFServer httpServer;

        /// <summary>
        /// Read on each TCP listener setup to choose between DMSi socket servers and order socket
        /// servers.
        /// </summary>
        public static bool dmsiEnabled;
        /// <summary>
        /// Created on the first ConfigureConnections and then reused on every reload; only the
        /// order socket servers use it.
        /// </summary>
        private static DmsManager _dmsManager;

        /// <summary>
        /// Replaced on every ConfigureConnections; the STOMP event handlers write to the current
        /// instance, so ConfigureConnections must run before the client can raise them.
        /// </summary>
        public static RAGState ragState;
        private const string RAGStateFileName = "servicestate.rag";
        /// <summary>
        /// 0 until the first TryConnect and 1 afterwards; it changes only through Interlocked, so
        /// two first calls racing still hook the events and connect once.
        /// </summary>
        private static int stompInitialized = 0;

        /// <summary>
        /// Socket servers keyed by port text; entries are replaced in place when a port is
        /// configured again.
        /// </summary>
        private static Dictionary<string, XmlSocketServer> _socketServers;

        private static Dictionary<string, XmlSocketServer> SocketServers
        {
            get
            {
                return _socketServers ?? (_socketServers = new Dictionary<string, XmlSocketServer>());
            }
        }

        //Timer to Reload Configuration 1 sec delay
        private static System.Threading.Timer ReloadConfigTimer = new System.Threading.Timer(ReloadConnections, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        /// <summary>
        /// Both timers start with an infinite due time and period, so they stay idle until a change
        /// handler arms them, and each one fires once per arming.
        /// </summary>
        private static System.Threading.Timer ReloadStompConfigTimer = new System.Threading.Timer(ConfigureStompClient, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        /// <summary>
        /// Collects every HTTP and HTTPS port as its URI is built.
        /// </summary>
        private static List<string> _HTTPWCFServerPorts;

        private static List<string> HTTPWCFServerPorts
        {
            get
            {
                if (_HTTPWCFServerPorts == null)
                {
                    _HTTPWCFServerPorts = new List<string>();
                }
                return _HTTPWCFServerPorts;
            }
        }

        /// <summary>
        /// Returns the default when the key is missing or empty or its value does not parse;
        /// bool.Parse accepts "true" or "false" in any case, so "True" gives true while "1" or
        /// "yes" gives the default.
        /// </summary>
        public static bool getConfigValue(string configKey, bool defaultValue)
        {
            bool configValue;
            var configSetting = ConfigurationManager.AppSettings[configKey];
            if (configSetting != null && configSetting.Length > 0)
            {
                try
                {
                    configValue = bool.Parse(configSetting);
                }
                catch
                {
                    //If the value doesn't parse to bool.
                    configValue = defaultValue;
                }
            }
            else
            {
                configValue = defaultValue;
            }
            return configValue;
        }

        public static void ConnectionsChanged(object sender, EventArgs e)
        {
            // Takes any EventArgs and logs only rename events, but every call rearms the reload
            // timer.
            var args = e as RenamedEventArgs;
            if (args != null) Log.Debug.Write(args.ChangeType.ToString("F") + ":  " + args.FullPath);
            // Restart iddle before re-read configuration file
            ReloadConfigTimer.Change(ConfigReloadDelay, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Each event resets the due time to 1000 ms, so three events 200 ms apart lead to one
        /// ConfigureStompClient call about a second after the last.
        /// </summary>
        public static void StompConfigurationChanged(object sender, RenamedEventArgs e)
        {
            Log.Debug.Write(e.ChangeType.ToString("F") + ":  " + e.FullPath);
            // Restart iddle before re-read configuration file
            ReloadStompConfigTimer.Change(ConfigReloadDelay, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Configure All Clients
        /// </summary>
        /// <param name="obj"></param>
        public static void ConfigureConnections(object obj = null)
        {
            // One manager for every reload, so activating the default connection again ends the one it replaces.
            _dmsManager = _dmsManager ?? new IntegrationView(new Form()).DmsManager;

            // Create the rag service state file
            ragState = new RAGState(Path.GetDirectoryName(StompConfig.ConfigFilePath), RAGStateFileName);
            // The state comes from the client's current connection flag, so a reload while already
            // connected shows green at once instead of waiting for a connect event.
            ragState.Write(StompClient.Instance.IsConnected ? RAGState.State.Green : RAGState.State.Red);
            ClientConfig.LoadKey();
            // Called directly rather than through the timer; if the refresh token has not changed
            // since the last call, it does not reconnect.
            ConfigureStompClient();
            ConfigureAllLegacyListeners();
        }

        /// <summary>
        /// Callback of the reload timer; only SocketException is caught and logged, and other
        /// exceptions are not handled here.
        /// </summary>
        private static void ReloadConnections(object obj)
        {
            try
            {
                ConfigureConnections(obj);
            }
            catch (SocketException e)
            {
                Log.Error.Exception(e);
            }
        }

        private static void ConfigureAllLegacyListeners()
        {
            // In WS-only mode no TCP or HTTP(S) listener is configured, and this path leaves
            // existing ones as they are.
            if (ApplicationConfigSettings.IsWSOnly)
            {
                return;
            }
            // One port mapping feeds both listener setups.
            var portsMapping = new PortsMapping();
            ConfigureTCPListener(portsMapping);
            ConfigureHTTPSListener(portsMapping);
        }

        /// <summary>
        /// Reloads the STOMP settings, then connects only when the refresh token differs from the
        /// last one seen: with tokens "A", "A", "B", the second call logs "Same token" and returns,
        /// and the third reconnects.
        /// </summary>
        private static void ConfigureStompClient(object obj = null)
        {
            StompConfig.Load();
            if (lastRefreshToken == ApplicationConfigSettings.ZENNETRARefreshToken)
            {
                Log.Debug.Write("Same token");
                return;
            }

            Log.Debug.Write("Different token");
            // The token is recorded before connecting, so a reload with the same token does not
            // connect again even if this attempt fails.
            lastRefreshToken = ApplicationConfigSettings.ZENNETRARefreshToken;
            TryConnect();
        }

        private static void TryConnect()
        {
            // CompareExchange returns the old value, so only the call that sees 0 sets the retry
            // schedule, hooks the events and calls Connect; every later call goes to Reconnect.
            if (Interlocked.CompareExchange(ref stompInitialized, 1, 0) == 0)
            {
                Log.Debug.Write("Try connect...");
                StompClient.Instance.RetrySchedule = RetrySchedule.CreateStandardSchedule();
                StompClient.Instance.OnZENNETRATokenRequired += StompClient_OnZENNETRATokenRequired;
                StompClient.Instance.OnServerConnected += Instance_OnServerConnected;
                StompClient.Instance.OnServerDisconnected += Instance_OnServerDisconnected;
                StompClient.Instance.Connect(false);
                return;
            }
            Log.Debug.Write("Try re-connect...");
            StompClient.Instance.Reconnect();
        }

        private static void StompClient_OnZENNETRATokenRequired(object sender, CancelEventArgs e)
        {
            // The cancel arguments are left unchanged; the handler only attempts a refresh.
            PerformLoginByRefresh();
        }

        private static void PerformLoginByRefresh()
        {
            try
            {
                // .Result blocks until the refresh task ends; a fault in the task surfaces as an
                // exception and lands in the catch below. Item1 is the success flag and Item2 the
                // logged detail.
                var loginResult = ZENNETRAAuth.RefreshZENNETRAToken().Result;
                if (loginResult.Item1 == false)
                {
                    Log.Error.Write(string.Format("RefreshZENNETRAToken fail {0}", loginResult.Item2));
                }
                else
                {
                    Log.Info.Write("RefreshZENNETRAToken success {0}", loginResult.Item2);
                    // The configuration is saved only after a successful refresh, so the new token
                    // is kept.
                    StompConfig.Save();
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("PerformLoginByRefresh exception", ex);
            }
        }
        private static void Instance_OnServerDisconnected(object sender, EventArgs e)
        {
            // Writes to whichever state file the latest ConfigureConnections created.
            ragState.Write(RAGState.State.Red);
            Log.Info.Write("Red Light");
        }

        private static void Instance_OnServerConnected(object sender, EventArgs e)
        {
            ragState.Write(RAGState.State.Green);
            Log.Info.Write("Green Light");
        }

        /// <summary>
        /// Method to configure TCP Listener
        /// </summary>
        /// <param name="portsMapping"></param>
        /// <returns></returns>
        private static void ConfigureTCPListener(PortsMapping portsMapping)
        {
            // Collects the unique ids of the connections whose first setting is marked default;
            // the port mapping uses them to choose the listening ports.
            var defaultConnections = new List<string>();
            foreach (var connection in ConnectionSettings.Instance)
            {
                if (connection.ConnectionSettings[0].IsDefault)
                {
                    defaultConnections.Add(connection.UniqueId);
                }
            }
            var TCPListeningPorts = portsMapping.GetTCPListeningPorts(defaultConnections);

            // Every existing server is stopped before new ones are built, so a port that is still
            // configured is free again before it is reopened.
            foreach (var socketServer in SocketServers)
            {
                socketServer.Value.Stop();
            }

            // Create a TCP server for each connection (and close existing servers which are configured for other connections)
            foreach (string port in TCPListeningPorts)
            {
                XmlSocketServer socketServer = null;
                SocketServers.TryGetValue(port, out socketServer);
                try
                {
                    if (dmsiEnabled)
                    {
                        socketServer = new DMSiSocketServer(int.Parse(port), new Form());
                    }
                    else
                    {
                        // The manager's active connection is reset to the default before each
                        // order server is created with it.
                        _dmsManager.SetActiveConnectionToDefault();
                        socketServer = new OrderSocketServer(int.Parse(port), _dmsManager);
                    }
                    // Each new server preloads two connections before it is stored.
                    socketServer.PreloadConnections(2);
                    SocketServers[port] = socketServer; //Save the socket server to the Sockets dictionary
                }
                catch (SocketException e)
                {
                    Log.Error.Exception(e);
                    // A port clash gets a message naming the port; other errors report the socket
                    // error code.
                    if (e.SocketErrorCode == SocketError.AddressAlreadyInUse)
                    {
                        Log.Error.Write(String.Format("Belrera DMSi failed to start. Port {0} is already in use. Please contact Customer Service", port));
                    }
                    else
                    {
                        Log.Error.Write(String.Format("Belrera DMSi failed to start. Error: {0}. Please contact Customer Service.", e.SocketErrorCode));
                    }
                    ShutDownDMSiSocketServers();
                    throw;
                }
            }
        }
        /// <summary>
        /// Method to configure HTTPS Listener
        /// </summary>
        /// <param name="portsMapping"></param>
        /// <returns></returns>
        private static void ConfigureHTTPSListener(PortsMapping portsMapping)
        {
            try
            {
                var defaultConnections = new List<string>();
                foreach (var connection in ConnectionSettings.Instance)
                {
                    if (connection.ConnectionSettings[0].IsDefault)
                    {
                        defaultConnections.Add(connection.UniqueId);
                    }
                }
                // HTTP ports come back as an array and HTTPS ports as a map from port to host,
                // which is why Length and Count are used for sizing.
                var httpPorts = portsMapping.GetHTTPListeningPorts(defaultConnections);
                var httpsPorts = portsMapping.GetHTTPSListeningPorts(defaultConnections);

                //Create a WCF Service Client. Don't start until all the Url's are added
                var uriArray = new Uri[httpPorts.Length + httpsPorts.Count];

                // One index is shared by both loops, so the HTTPS URIs follow the HTTP ones in the
                // array.
                var i = 0;//Matrix serial number
                foreach (string port in httpPorts)
                {
                    HTTPWCFServerPorts.Add(port);
                    uriArray[i] = new Uri($"{"http"}://{IPAddress.Any}:{int.Parse(port)}/");
                    i++;
                }

                // First IPv4 address of the local host; it is kept when there are no HTTPS ports.
                var ipAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
                // Stays empty when no HTTPS port is configured and is passed to the server as is.
                var hostOrIp = "";
                //configure WCF Services with https and throw exception when invalid Host Name or IP Address is present.
                if (httpsPorts.Count > 0)
                {
                    try
                    {
                        //Read first record 
                        hostOrIp = httpsPorts.Values.First();
                        ipAddress = Dns.GetHostEntry(httpsPorts.Values.First()).AddressList.Where(e => e.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault(e => e.ToString() == hostOrIp);
                        if (ipAddress == null) { ipAddress = Dns.GetHostEntry(httpsPorts.Values.First()).AddressList.Where(e => e.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault(); }
                        if (ipAddress == null) { ipAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork); }
                    }
                    catch (Exception e)
                    {
                        // A failed name lookup stops the listeners and turns into
                        // HTTPSBindingException, which the outer handler below logs with the
                        // certificate/IP message and which stops the listeners again.
                        Log.Error.Write(String.Format("Belrera DMSi HTTPS server failed to start. Invalid Host Name."));
                        Log.Error.Exception(e);
                        ShutDownDMSiSocketServers();
                        throw new HTTPSBindingException();
                    }
                }

                foreach (var port in httpsPorts)
                {
                    HTTPWCFServerPorts.Add(port.Key);
                    uriArray[i] = new Uri($"{"https"}://{ipAddress}:{int.Parse(port.Key)}/");
                    i++;
                }

                // The previous server is stopped before it is replaced; with no ports at all it is
                // stopped and no new one is started.
                if (httpServer != null) { httpServer.Stop(); }
                if (uriArray.Length > 0)
                {
                    var certificateIssuer = ConfigurationManager.AppSettings["CertificateIssuer"];
                    httpServer = new HttpWCFServer(new Form(), hostOrIp, certificateIssuer, uriArray);
                    // createService runs on its own thread, and Join makes the caller wait until
                    // it returns.
                    var httpsThread = new Thread(httpServer.createService);
                    httpsThread.Start();
                    httpsThread.Join();
                }
            }
            catch (HTTPSPortException e)
            {
                // Unlike the TCP path, HTTP(S) failures are logged and the listeners stopped, but
                // nothing is rethrown to the caller.
                Log.Error.Write(
                   String.Format("Belrera DMSi failed to start. Port {0} is already in use. Please contact Customer Service", e.Message));
                ShutDownDMSiSocketServers();
            }
            catch (HTTPSBindingException e)
            {
                Log.Error.Write(
                    "Belrera DMSi failed to start. The current certificate is not valid or the IP address is incorrect. Please check the certificate and/or your IP address and try again. If the problem persists, contact Customer Service.");
                Log.Error.Exception(e);
                ShutDownDMSiSocketServers();
            }
            catch (Exception e)
            {
                Log.Error.Write(
                    String.Format("Belrera DMSi failed to start. Error: {0}. Please contact Customer Service.", e.ToString()));
                Log.Error.Exception(e);
                ShutDownDMSiSocketServers();
            }
        }

        /// <summary>
        /// Called by the Dispose Method
        /// Shuts down all connections
        /// </summary>
        public static void ShutDown()
        {
            // Stops the listeners first, then the STOMP client, then the connection pools.
            ShutDownDMSiSocketServers();
            ShutDownStompClient();
            ShutDownTCPPool();
        }

        private static void ShutDownTCPPool()
        {
            TCPIPPool.Instance.ShutdownAll();
            FileTransferProtocolPool.Instance.ShutdownAll();
        }

        private static void ShutDownStompClient()
        {
            StompClient.Instance.Disconnect();
            // Unhooking leaves stompInitialized at 1, so a later TryConnect only calls Reconnect
            // and does not hook the handlers again.
            StompClient.Instance.OnZENNETRATokenRequired -= StompClient_OnZENNETRATokenRequired;
            StompClient.Instance.OnServerConnected -= Instance_OnServerConnected;
            StompClient.Instance.OnServerDisconnected -= Instance_OnServerDisconnected;
        }

        private static void ShutDownDMSiSocketServers()
        {
            foreach (var socketServer in SocketServers.Values)
            {
                // Null entries are skipped; stopped servers stay in the dictionary.
                if (socketServer != null)
                {
                    socketServer.Stop();
                }
            }

            if (httpServer != null)
            {
                httpServer.Stop();
            }
        }
    }
}
