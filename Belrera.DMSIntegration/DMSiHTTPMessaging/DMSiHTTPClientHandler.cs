using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.DMSiMessaging;
using Belrera.DMSIntegration.UI;

namespace Belrera.DMSIntegration.DMSiHTTPMessaging {

    /// <summary>
    /// Processes one DMSi message posted to the HTTP listener; the reply goes back as the HTTP
    /// response. The DMS handler of a port is made once, from the port's default connection as the
    /// socket server does it, and kept for the next requests, so a log-on holds between them.
    /// </summary>
    public class DMSiHTTPClientHandler : SimpleMessageHandler<int> {

        private static readonly ConcurrentDictionary<int, IDmsMessages> dmsMessageHandlers = new ConcurrentDictionary<int, IDmsMessages>();
        private static readonly ConcurrentDictionary<int, ReverseProcessor> reverseProcessors = new ConcurrentDictionary<int, ReverseProcessor>();

        public DMSiHTTPClientHandler(int port, Form parentForm) : base(port, parentForm) {
        }

        protected override IDmsMessages CreateDmsMessageHandler(int port) {
            return dmsMessageHandlers.GetOrAdd(port, createDmsMessageHandler);
        }

        protected override ReverseProcessor CreateReverseProcessor(int port) {
            return reverseProcessors.GetOrAdd(port, p => base.CreateReverseProcessor(p));
        }

        private IDmsMessages createDmsMessageHandler(int port) {
            IntegrationView integrationView = new IntegrationView(parentForm, port);
            PortsMapping.MappingItem mappingItem = new PortsMapping().FindByPort(port.ToString())
                .FirstOrDefault(item => ConnectionSettings.Instance.TryGet(item.connectionUID, out DmsConnection connection) && connection.ConnectionSettings[0].IsDefault);
            if (mappingItem == null)
                throw new System.Exception(string.Format("No default connection for the port {0} can be found", port));
            integrationView.Username = mappingItem.name;
            integrationView.FranchiseCode = Products.GetFranchiseCode(mappingItem.franchise);
            integrationView.DmsManager.SetActiveConnection(mappingItem.connectionUID);
            Log.Info.Write("Dms Handler created: " + integrationView.DmsManager.GetHashCode().ToString("X8"));
            return integrationView.DmsManager;
        }

        protected override bool SendMessage(XPathNavigator message) {
            return true;
        }

        protected override XPathNavigator SendDmsInitiatedMessageAndWait(XPathNavigator message) {
            return null;
        }
    }
}
