/*
 * Listens on a port, and for each client the base server calls CreateClientHandler, which gives it
 * an OrderSocketClientHandler. Every handler gets the one IDmsMessages passed to the constructor,
 * so orders from all clients go to the same place.
 */
using Belrera.DMSIntegration.Core;
using System.Text;
using System.Xml.XPath;
using Belrera.DMSIntegration.XmlSockets;
using Belrera.Common.Communications;

namespace Belrera.DMSIntegration.OrderMessaging
{
    public class OrderSocketServer : XmlSocketServer
    {
        private IDmsMessages dmsMessageHandler;
        public OrderSocketServer(int port, IDmsMessages dmsMessageHandler) : base(port)
        {
            this.dmsMessageHandler = dmsMessageHandler;
        }

        protected override TCPMessagingServerClientHandler CreateClientHandler(TCPMessagingServerClientHandler.ProcessMessageHandler processMessage,
            TCPMessagingServerClientHandler.ClientDisconnectedHandler clientDisconnected, Encoding encoding, string startdelimiter,
            string fielddelimiter, string enddelimiter, int clientIndex)
        {
            // The encoding, delimiters and callbacks pass through unchanged from the base server.
            return new OrderSocketClientHandler(processMessage, clientDisconnected, encoding, startdelimiter, fielddelimiter, enddelimiter, clientIndex, dmsMessageHandler);
        }
    }
}
