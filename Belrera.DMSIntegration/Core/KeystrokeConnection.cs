namespace Belrera.DMSIntegration.Core
{
    using System;
    using System.Configuration;
    using System.Threading;
    using Belrera.DMSIntegration.Data;
    using Belrera.DMSIntegration.BOM;
    using Belrera.Common;

    /// <summary>
    /// Keystroke line by line and keystroke batch connections: an order is typed into the DMS
    /// window from the transfer list window, with the header, line item and footer sequences of
    /// the settings.
    /// </summary>
    public class KeystrokeConnection : BaseDmsConnection
    {
        DmsState state;

        public KeystrokeConnection(DmsConnection settings, IIntegrationView integrationView)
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
                // Waits only for 1 to 60 seconds. A missing or non-numeric value means no wait.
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

            // One element per order line; the header and footer read the order itself.
            TransferItemElementCollection transferItemCollection = new TransferItemElementCollection();
            if ((object)order != null && order.OrderItems != null)
            {
                foreach (OrderItem orderItem in order.OrderItems)
                {
                    transferItemCollection.Add(new TransferItem(orderItem));
                }
            }

            DmsApplication app = new DmsApplication(Settings, this.integrationView);
            IntegrationReturnCodes returnCode = IntegrationReturnCodes.AppActivationFailed;

            // The transfer window is shown only if activation succeeds. The result carries
            // Activate's code either way.
            if (app.Activate(out returnCode))
            {
                this.integrationView.ShowTransferWindow(Settings, order,
                    new TransferElement(FieldGroup.Header, order), transferItemCollection, new TransferElement(FieldGroup.Footer, order));
            }

            return new IntegrationResult(returnCode);
        }
    }
}
