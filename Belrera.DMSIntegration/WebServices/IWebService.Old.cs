using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using System.Collections.Generic;
using System.Data;

namespace Belrera.DMSIntegration.WebServices
{
    /// <summary>
    /// This is the contract each DMS provider service implements, and CreateWebServiceProvider
    /// returns one for each provider name. Dispose is a plain member here and is not inherited from
    /// IDisposable.
    /// </summary>
    public interface IWebService
    {
        #region Methods

        /// <summary>Release all the resources used by this object.</summary>
        void Dispose();

        /// <summary>Performs all the neccessary actions to connect to the web services.</summary>
        /// <returns>
        /// The <see cref="bool">true</see> value means that the connection has been established.
        /// </returns>
        bool Connect();

        /// <summary>Disconnect from the web services.</summary>
        bool Disconnect();

        /// <summary>
        /// This is the counterpart of TriggerLogon. The reason is passed through so the
        /// implementation can act on why the logout happened.
        /// </summary>
        void TriggerLogout(WebServiceLogoutReason reason);

        /// <summary>
        /// Triggers the web service to logon with new credentials.
        /// </summary>
        WebServiceLogonResult TriggerLogon();

        /// <summary>
        /// Set new values for all parameters for this DMS provider.
        /// </summary>
        void SetParameters(Settings settings = null);

        /// <summary>
        /// Retrieves the Web Service capabilities.
        /// </summary>
        /// <returns><see cref="IDmsCapabilities">IDmsCapabilities</see> instance.</returns>
        IDmsCapabilities GetCapabilities();

        /// <summary>
        /// Set the state in the External System
        /// </summary>
        void SendServiceState();

        /// <summary>
        /// Queries the remote service for a specific resource.
        /// </summary>
        /// <param name="queryResource">Query resource specifier.</param>
        /// <param name="criteria">Query criteria.</param>
        ///  <param name="abortToken">Abort token (a flag or a waithandle).</param>
        ///  <param name="columns">Retrieved fields.</param>
        /// <returns>a <see cref="DataTable">DataTable</see> object.</returns>
        DataTable Query(string queryResource, DmsCriteria criteria, object abortToken, IEnumerable<string> columns = null);

        /// <summary>
        /// Returns the error content for the given criteria. Implementations decide how the
        /// criteria map to a message.
        /// </summary>
        ErrorMessageContent GetErrorMessageContent(DmsCriteria Criteria);
        #endregion Methods
    }
}
