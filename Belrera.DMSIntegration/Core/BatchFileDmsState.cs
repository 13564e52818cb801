using System;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Capabilities of a batch file connection: it can transfer and change the DMS. It reports
    /// "keystroke" as its type, the same as KeystrokeDmsState.
    /// </summary>
    public class BatchFileDmsState : IDmsState
    {
        private string connectionName;

        public BatchFileDmsState(string name)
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

        /// <summary>
        /// This is shared with KeystrokeDmsState, so code that checks the type cannot tell a batch
        /// file from a keystroke connection.
        /// </summary>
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
