/*
 * Serves one connected socket client by handing its XML message traffic to a ReverseProcessor.
 * When a client attaches, the handler picks the first mapping entry for the port whose
 * connection's first settings entry is marked default. It builds an IntegrationView for that entry
 * and attaches the view's DmsManager to the processor, and on disconnect it detaches it again. The
 * processor sends replies through this object's ISender members, which forward to the base socket
 * handler.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Belrera.Common.Communications;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.UI;
using Belrera.DMSIntegration.XmlSockets;
using Log = Belrera.Common.Log;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    public class DMSiSocketClientHandler : XmlSocketClientHandler, ISender
    {
        public DMSiSocketClientHandler(TCPMessagingServerClientHandler.ProcessMessageHandler processMessage, TCPMessagingServerClientHandler.ClientDisconnectedHandler clientDisconnected, System.Text.Encoding encoding, string startdelimiter, string fielddelimiter, string enddelimiter, int clientIndex, Form parentForm) : base(processMessage, clientDisconnected, encoding, startdelimiter, fielddelimiter, enddelimiter, clientIndex)
        {
            this.parentForm = parentForm;
            // Passing itself as the sender routes everything the processor sends through the
            // ISender members below; the callbacks are the fixed-answer DummyDmsCallbacks.
            this.reverseProcessor = new ReverseProcessor(this, new DummyDmsCallbacks(), false);
        }
        public override void Attach(System.Net.Sockets.TcpClient client, string serverName, int serverPort)
        {
            // The DMS handler is attached before the base class takes the client; if the port has
            // no default connection, CreateDmsMessageHandler throws and base.Attach is never
            // reached.
            this.reverseProcessor.Attach(this.CreateDmsMessageHandler(serverPort), true);
            base.Attach(client, serverName, serverPort);
        }
        public override void ClientDisconnected()
        {
            this.reverseProcessor.Detach();
            base.ClientDisconnected();
        }
        protected virtual IDmsMessages CreateDmsMessageHandler(int serverPort)
        {
            Belrera.DMSIntegration.UI.IntegrationView integrationView = new IntegrationView(parentForm, serverPort);
            System.Collections.Generic.List<PortsMapping.MappingItem> mappingItemCollection = new PortsMapping().FindByPort(serverPort.ToString());
            PortsMapping.MappingItem mappingItem = null;
            System.Collections.Generic.List<PortsMapping.MappingItem>.Enumerator enumerator = mappingItemCollection.GetEnumerator();
            // Walks the port's mapping items in list order and stops at the first one chosen or
            // when the list runs out; an empty list leaves mappingItem null and leads to the
            // exception below.
            do
            {
                if (!enumerator.MoveNext())
                    break;
                PortsMapping.MappingItem current = enumerator.Current;
                foreach (Belrera.DMSIntegration.Data.DmsConnection connection in ConnectionSettings.Instance)
                {
                    // A matching connection ends the inner scan either way: if its first settings
                    // entry is not default, the next mapping item is tried. For example, with
                    // items A then B where only B's connection is default, B is selected.
                    if (connection.UniqueId == current.connectionUID)
                    {
                        if (!connection.ConnectionSettings[0].IsDefault)
                            break;
                        mappingItem = current;
                        break;
                    }
                }
            } while (mappingItem == null);
            if (mappingItem == null)
                throw new Exception(string.Format("No default connection for the port {0} can be found", serverPort));
            integrationView.Username = mappingItem.name;
            integrationView.FranchiseCode = Products.GetFranchiseCode(mappingItem.franchise);
            integrationView.DmsManager.SetActiveConnection(mappingItem.connectionUID);
            Log.Info.Write("Dms Handler created: " + integrationView.DmsManager.GetHashCode().ToString("X8"));
            return integrationView.DmsManager;
        }
        protected override bool MessageIsResponse(string requestMessage, string responseMessage)
        {
            return this.reverseProcessor.MessageIsResponse(requestMessage, responseMessage);
        }
        protected override void ProcessServerMessage(XPathNavigator message, string messageRootNodeName)
        {
            this.reverseProcessor.ProcessServerMessage(message);
        }
        /// <summary>
        /// These explicit members are reachable only through ISender and add no sending logic of
        /// their own.
        /// </summary>
        bool ISender.SendMessage(XPathNavigator message)
        {
            return base.SendMessage(message);
        }
        bool ISender.SendDmsInitiatedMessage(XPathNavigator message)
        {
            return base.SendDmsInitiatedMessage(message);
        }
        XPathNavigator ISender.SendDmsInitiatedMessageAndWait(XPathNavigator message)
        {
            return base.SendDmsInitiatedMessageAndWait(message);
        }
        private Form parentForm;
        private ReverseProcessor reverseProcessor;
    }
}
