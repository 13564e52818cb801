using System;
using System.Net;
using Stomp.Net;
using StompConnection = Stomp.Net.Stomp.Connection;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Stomp
{
    /// <summary>
    /// Opens the web socket to the broker (with the Authorization cookie in its handshake) and puts a
    /// STOMP connection on it. The connection is started by the caller.
    /// </summary>
    public class WSConnectionFactory
    {
        private readonly Uri _brokerUri;
        private readonly StompConnectionSettings _stompConnectionSettings;

        public WSConnectionFactory(string brokerUri, StompConnectionSettings stompConnectionSettings)
        {
            this._brokerUri = new Uri(brokerUri);
            this._stompConnectionSettings = stompConnectionSettings;
        }

        public Cookie AuthCookie { get; set; }

        public IConnection CreateConnection()
        {
            var transportFactory = new WSTransportFactory(this._stompConnectionSettings);
            transportFactory.SetAuthCookie(this.AuthCookie);

            var transport = transportFactory.CreateTransport(this._brokerUri);

            return new StompConnection(this._brokerUri, transport, this._stompConnectionSettings);
        }
    }
}
