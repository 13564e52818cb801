/*
 * Converts an XML order into an Order using the franchise code from the DMS handler's integration
 * view, passes it to Transfer, then returns an acknowledgement document.
 */
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using System.Xml.XPath;

namespace Belrera.DMSIntegration.OrderMessaging
{
    public class ProcessOrderMessage
    {
        public const string RootNode = "order";
        private IDmsMessages dmsManager;
        public ProcessOrderMessage(IDmsMessages dmsManager)
        {
            this.dmsManager = dmsManager;
        }
        public XPathNavigator ProcessMessage(XPathNavigator message)
        {
            var order = Order.Create(message, this.dmsManager.IntegrationView.FranchiseCode);
            this.dmsManager.Transfer(order);

            // Built only after Transfer returns, so an exception there produces no reply.
            return new XPathDocument(new System.IO.StringReader("<ok/>\0")).CreateNavigator();
        }
    }
}
