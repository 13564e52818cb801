namespace Belrera.DMSIntegration.Core
{
    using System;
    using Belrera.DMSIntegration.Common;

    
    /// <summary>
    /// Holds the vehicle transfer data string exactly as it was passed in. The data is read-only.
    /// </summary>
    [Serializable()]
    public class SsmVehicleTransferEventArgs : MessageHandledEventArgs
    {
        private string vehicleTransferData;
        public SsmVehicleTransferEventArgs(string vehicleTransferData)
        {
            this.vehicleTransferData = vehicleTransferData;
        }

        public string TransferData
        {
            get { return vehicleTransferData; }
        }
    }
}
