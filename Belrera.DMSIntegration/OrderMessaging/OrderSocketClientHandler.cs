/*
 * Handles one client connection of the order socket server: the base class passes each parsed XML
 * message to ProcessServerMessage, where only messages rooted at the order node go to a
 * ProcessOrderMessage, and its reply is written back on the same connection. Messages with any
 * other root are ignored.
 */
using Belrera.DMSIntegration.Core;
using Belrera.Common.Communications;
using System;
using System.Text;
using Belrera.DMSIntegration.XmlSockets;
using System.Xml.XPath;

namespace Belrera.DMSIntegration.OrderMessaging
{
    public class OrderSocketClientHandler : XmlSocketClientHandler
    {
        private IDmsMessages dmsMessageHandler;
        private ProcessOrderMessage processOrderMessage;

        public OrderSocketClientHandler(TCPMessagingServerClientHandler.ProcessMessageHandler processMessage,
            TCPMessagingServerClientHandler.ClientDisconnectedHandler clientDisconnected,
            Encoding encoding, String startdelimiter,
            String fielddelimiter, String enddelimiter, int clientIndex, IDmsMessages dmsMessageHandler)
            : base(processMessage, clientDisconnected, encoding, startdelimiter, fielddelimiter, enddelimiter, clientIndex)
        {
            this.dmsMessageHandler = dmsMessageHandler;
            // The processor shares the handler's IDmsMessages, so orders reach the instance the
            // server supplied.
            this.processOrderMessage = new ProcessOrderMessage(this.dmsMessageHandler);
        }

        protected override void ProcessServerMessage(XPathNavigator message, string messageRootNodeName)
        {
            if (messageRootNodeName == ProcessOrderMessage.RootNode)
            {
                var okResponse = this.processOrderMessage.ProcessMessage(message);
                // When the processor returns null, nothing is sent.
                if (okResponse != null)
                {
                    SendMessage(okResponse);
                }
            }
        }
    }
}
