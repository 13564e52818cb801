using System;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Capabilities of a web services connection: it can inquire on parts and customers. Transfer
    /// is set per instance through the constructor.
    /// </summary>
    public class WebServicesDmsState : IDmsState
    {
        private string connectionName;
        private bool canTransfer;

        /// <summary>
        /// canTransfer is fixed at construction, and nothing in this class raises StateChanged when
        /// it would change.
        /// </summary>
        public WebServicesDmsState(string name, bool canTransfer)
        {
            connectionName = name;
            this.canTransfer = canTransfer;
        }

        public bool CanTransfer
        {
            get { return canTransfer; }
        }

        public bool CanInquireOnParts
        {
            get { return true; }
        }

        public bool CanInquireOnCustomers
        {
            get { return true; }
        }

        public bool CanInquireOnVehicles
        {
            get { return false; }
        }

        public bool CanLogon
        {
            get { return false; }
        }

        public bool CanLogOff
        {
            get { return false; }
        }

        public bool CanChangeDms
        {
            get { return true; }
        }

        public string ConnectionType
        {
            get { return "ws"; }
        }

        public string ConnectionName
        {
            get { return connectionName; }
        }

        public bool CanExportOrders
        {
            get { return false; }
        }

        protected void RaiseStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler StateChanged;
    }
}
