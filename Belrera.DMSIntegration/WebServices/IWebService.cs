using System.Collections;
using System.Data;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.WebServices
{
    /// <summary>
    /// Interface for all the WebService integrations capable of logging on/off from DMS, getting data about the customer,
    /// the session and the parts, and transferring orders
    /// </summary>
    public interface IWebService
    {
        /// <summary>
        /// Current status of the connection to the DMS
        /// </summary>
        IDmsState State { get; }

        IntegrationResult Connect();
        
        IntegrationResult Disconnect();

        /// <summary>
        /// Query results go into the caller's DataTable; the returned IntegrationResult reports the
        /// outcome.
        /// </summary>
        IntegrationResult LogOn(DataTable result, Hashtable parameters);

        IntegrationResult LogOff(Hashtable parameters);

        IntegrationResult CustomerInquiry(DataTable result, Hashtable parameters);

        IntegrationResult GetCurrentDMSSessionData(DataTable result, Hashtable parameters);

        IntegrationResult PartInquiry(DataTable result, Hashtable parameters);

        IntegrationResult Transfer(Order order);

        void RestoreState(IDmsState state);

        /// <summary>
        /// Report whether Transfer and RestoreState are available for this implementation.
        /// </summary>
        bool SupportTransfer { get; }
        bool SupportRestoreState { get; }
    }
}
