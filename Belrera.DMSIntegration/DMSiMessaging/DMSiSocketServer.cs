/*
 * Listens on a given port and gives each accepted client a DMSiSocketClientHandler that shares the
 * server's parent form, which the handler uses to build its integration view.
 */
using System.Windows.Forms;
using Belrera.Common.Communications;
using Belrera.DMSIntegration.XmlSockets;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    public class DMSiSocketServer : XmlSocketServer
    {
        private Form parentForm;

        public DMSiSocketServer(int port, Form parentForm) : base(port)
        {
            this.parentForm = parentForm;
        }

        /// <summary>
        /// Encoding, delimiters and client index pass through unchanged; only the parent form is
        /// added.
        /// </summary>
        protected override TCPMessagingServerClientHandler CreateClientHandler
        (TCPMessagingServerClientHandler.ProcessMessageHandler processMessage,
            TCPMessagingServerClientHandler.ClientDisconnectedHandler clientDisconnected,
            System.Text.Encoding encoding, string startdelimiter, string fielddelimiter,
            string enddelimiter, int clientIndex)
        {
            return new DMSiSocketClientHandler(processMessage, clientDisconnected, encoding, startdelimiter, fielddelimiter, enddelimiter, clientIndex, parentForm);
        }
    }
}
