/*
 * Builds the transport chain for a STOMP connection over WebSocket. CreateTransport opens the
 * socket synchronously with an optional auth header, a User-Agent and three STOMP subprotocols. It
 * configures a StompWireFormat from the connection settings and application config, and creates
 * the WSTransport. It then wraps that in optional logging and inactivity monitoring, a mutex and a
 * response correlator.
 */
using System;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using Belrera.Common;
using Stomp.Net;
using Stomp.Net.Stomp.Protocol;
using Stomp.Net.Stomp.Transport;
using WebSocketState = System.Net.WebSockets.WebSocketState;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Stomp
{
    public class WSTransportFactory : IWSTransportFactory
    {
        private readonly StompConnectionSettings _stompConnectionSettings;
        private Cookie _authCookie;

        public ITransport CreateTransport(Uri location)
        {
            var connection = new ClientWebSocket();

            // The cookie is sent as a request header whose name is the cookie's name and whose
            // value is its value.
            if (this._authCookie != null)
            {
                connection.Options.SetRequestHeader(this._authCookie.Name, this._authCookie.Value);
            }

            connection.Options.SetRequestHeader("User-Agent", UserAgentString.Value);

            // Version 1.2, 1.1, 1.0
            connection.Options.AddSubProtocol("v10.stomp");

            connection.Options.AddSubProtocol("v11.stomp");

            connection.Options.AddSubProtocol("v12.stomp");

            // Blocks the caller until the handshake completes or fails; a failure surfaces as the
            // exception from ConnectAsync.
            connection.ConnectAsync(location, CancellationToken.None).GetAwaiter().GetResult();

            if (connection.State != WebSocketState.Open)
            {
                throw new Exception("Unable to connect!");
            }

            var wireFormat = new StompWireFormat
            {
                SkipDestinationNameFormatting = this._stompConnectionSettings.SkipDestinationNameFormatting,
                SetHostHeader = this._stompConnectionSettings.SetHostHeader,
                HostHeaderOverride = this._stompConnectionSettings.HostHeaderOverride,
                ExactWriteCheckTime = ApplicationConfigSettings.StompPreciseWriteCheck,
                MaxInactivityDuration = ApplicationConfigSettings.StompInactiveCheckTime * 1000
            };

            ITransport transport = CreateTransport(location, connection, wireFormat);

            // The wire format is bound to the innermost WSTransport, not to the wrappers added
            // below.
            wireFormat.Transport = transport;

            if (this._stompConnectionSettings.TransportSettings.UseLogging)
            {
                transport = new LoggingTransport(transport);
            }

            if (this._stompConnectionSettings.TransportSettings.UseInactivityMonitor)
            {
                transport = new InactivityMonitor(transport, wireFormat);
            }

            // The mutex and the correlator are always added, with the correlator outermost, so
            // Request and AsyncRequest calls that WSTransport rejects are handled there.
            transport = new MutexTransport(transport);
            transport = new ResponseCorrelator(transport);

            return transport;
        }

        public void SetAuthCookie(Cookie cookie)
        {
            this._authCookie = cookie;
        }

        /// <summary>
        /// Settings are required because CreateTransport reads them on every call.
        /// </summary>
        public WSTransportFactory(StompConnectionSettings stompConnectionSettings)
        {
            if (stompConnectionSettings == null)
            {
                throw new ArgumentNullException(nameof(stompConnectionSettings));
            }

            this._stompConnectionSettings = stompConnectionSettings;
        }

        /// <summary>
        /// Override to substitute another ITransport for the socket while keeping the same wrapping
        /// chain.
        /// </summary>
        protected virtual ITransport CreateTransport(Uri location, ClientWebSocket webSocket, IWireFormat wireFormat)
        {
            return new WSTransport(location, webSocket, wireFormat);
        }
    }
}
