using System;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Capabilities of a keystroke connection: it can transfer and change the DMS, and nothing
    /// else.
    /// </summary>
    public class KeystrokeDmsState : IDmsState
    {
        private string connectionName;

        public KeystrokeDmsState(string name)
        {
            connectionName = name;
        }

        public bool CanTransfer
        {
            get { return true; }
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
            get { return "keystroke"; }
        }

        public string ConnectionName
        {
            get { return connectionName; }
        }

        public bool CanExportOrders
        {
            get { return false; }
        }

        /// <summary>
        /// Nothing in this class calls this, since every capability is constant.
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
