using System;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Describes what a DMS connection type supports, so that the UI can enable or disable actions
    /// for it.
    /// </summary>
    public interface IDmsState
    {
        /// <summary>
        /// Only implementers whose capabilities can change need to raise this. The classes shown
        /// never raise it.
        /// </summary>
        event EventHandler StateChanged;

        bool CanTransfer { get; }
        bool CanInquireOnParts { get; }
        bool CanInquireOnCustomers { get; }
        bool CanInquireOnVehicles { get; }
        bool CanLogon { get; }
        bool CanLogOff { get; }
        bool CanChangeDms { get; }
        string ConnectionType { get; }
        string ConnectionName { get; }
        bool CanExportOrders { get; }
    }
}
