namespace Belrera.DMSIntegration.Core
{
    using System;
    using System.Collections.Generic;
    using System.Xml.XPath;
    using System.Linq;
    using System.Configuration;
    using System.Threading;
    using Belrera.DMSIntegration.Data;
    using Belrera.DMSIntegration.BOM;
    using Belrera.Common;
    using Belrera.DMSIntegration.Common;

   
    public class SsmKeystrokeConnection : BaseDmsConnection
    {
        DmsState state;

        public SsmKeystrokeConnection(DmsConnection settings, IIntegrationView integrationView)
            : base(settings, integrationView)
        {
            // IsConnected is set true at construction. Transfer neither checks nor changes it.
            this.state = new DmsState(settings, null);
            state.IsConnected = true;
        }

        public override IDmsState State
        {
            get { return state; }
        }

        public override IntegrationResult Transfer(Order order)
        {
            try
            {
                // If ungrouping throws, the error is logged under the delay message and the
                // original order is transferred.
                order = order.UngroupSectionItems();

                int seconds = 0;
                // Waits only for 1 to 60 seconds. For example, "5" blocks this thread for 5000 ms.
                // A missing or non-numeric value means no wait.
                if (Int32.TryParse(ConfigurationManager.AppSettings["DelayBeforeDisplayKeystrokeWindow"], out seconds) &&
                    seconds > 0 && seconds <= 60)
                {
                    Thread.Sleep(seconds * 1000);
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Failed to read the delay before display app config setting", ex);
            }

            TransferItemElementCollection transferItemCollection = new TransferItemElementCollection();

            // The object cast compares the reference itself, bypassing any == defined on Order. A
            // null order still reaches the transfer window, with no items.
            if ((object)order != null && order.orderXml != null)
            {
                addWorkbenchItemsToTransferItems(order.orderXml, transferItemCollection);
            }

            DmsApplication app = new DmsApplication(Settings, this.integrationView);
            IntegrationReturnCodes returnCode = IntegrationReturnCodes.AppActivationFailed;

            // The transfer window is shown only if activation succeeds. The result carries
            // Activate's code either way.
            if (app.Activate(out returnCode))
            {
                this.integrationView.ShowTransferWindow(Settings, order, null, transferItemCollection, null);
            }

            return new IntegrationResult(returnCode);
        }

        #region Helpers

        /// <summary>
        /// Item order is: header, then for each job its section, job items, parts, sundries,
        /// sublets and symptoms, then notes, then footer.
        /// </summary>
        private void addWorkbenchItemsToTransferItems(XPathNavigator orderXml, List<ITransferItemElement> transferItems)
        {
            XPathNodeIterator nodeIterator = orderXml.Select("quote/jobs/job_details");

            // Header and footer items are added only when the settings define fields in that
            // group.
            if (this.HasField(FieldGroup.Header))
            {
                // Header
                transferItems.Add(new SsmTransferItem(orderXml, orderXml));
            }

            foreach (XPathNavigator item in nodeIterator)
            {
                // Section
                transferItems.Add(new SsmTransferItem(item, orderXml));

                // Reassigning nodeIterator does not affect the outer foreach, which already holds
                // its own enumerator.
                nodeIterator = item.Select("job_items/job_item");
                transferItems.AddRange(nodeIterator.Cast<XPathNavigator>().Select(item1 => new SsmTransferItem(item1, orderXml)));

                nodeIterator = item.Select("parts_details/parts/part");
                transferItems.AddRange(nodeIterator.Cast<XPathNavigator>().Select(item1 => new SsmTransferItem(item1, orderXml)));

                nodeIterator = item.Select("sundry_details/sundries/sundry_item");
                transferItems.AddRange(nodeIterator.Cast<XPathNavigator>().Select(item1 => new SsmTransferItem(item1, orderXml)));

                nodeIterator = item.Select("sublet_details/sublets/sublet_item");
                transferItems.AddRange(nodeIterator.Cast<XPathNavigator>().Select(item1 => new SsmTransferItem(item1, orderXml)));

                nodeIterator = item.Select("symptoms/symptom_item");
                transferItems.AddRange(nodeIterator.Cast<XPathNavigator>().Select(item1 => new SsmTransferItem(item1, orderXml)));
            }

            nodeIterator = orderXml.Select("quote/notes/note_details");
            transferItems.AddRange(nodeIterator.Cast<XPathNavigator>().Select(item1 => new SsmTransferItem(item1, orderXml)));

            if (this.HasField(FieldGroup.Footer))
            {
                // Footer
                XPathNavigator footerNode = orderXml.SelectSingleNode("quote");
                if (footerNode != null)
                {
                    transferItems.Add(new SsmTransferItem(footerNode, orderXml));
                }
            }
        }

        private bool HasField(FieldGroup fieldGroup)
        {
            foreach (DmsConnection.FieldRow fieldRow in Settings.Field)
            {
                // Matches the group name as stored by addFieldRow.
                if (fieldRow.Group == fieldGroup.ToString())
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
    
}
