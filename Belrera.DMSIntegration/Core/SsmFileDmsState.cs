using System;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Capabilities of an ssm file connection: it can only export orders and change the DMS. It has
    /// no transfer, inquiry, log on or log off.
    /// </summary>
    public class SsmFileDmsState : IDmsState
    {
        private string connectionName;

        public SsmFileDmsState(string name)
        {
            connectionName = name;
        }

        /// <summary>
        /// Always false. Orders go out through CanExportOrders instead.
        /// </summary>
        public bool CanTransfer
        {
            get { return false; }
        }

        public bool CanInquireOnParts
        {
            get { return false; }
        }

        public bool CanInquireOnCustomers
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
            get { return "ssm"; }
        }

        public string ConnectionName
        {
            get { return connectionName; }
        }

        public bool CanExportOrders
        {
            get { return true; }
        }

        /// <summary>
        /// Nothing in this class calls this, since its state never changes.
        /// </summary>
        protected void RaiseStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler StateChanged;

        public bool CanInquireOnVehicles
        {
            get { return false; }
        }
    }
}
