using System;
using System.Collections;
using System.Data;
using Belrera.Analytics;
using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;
using Belrera.DMSIntegration.WebServices;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Wraps one web service provider as a DMS connection. Only the first WebServiceSettings entry
	/// is ever read or written; further entries have no effect.
	/// </summary>
	public class WebServicesConnection : BaseDmsConnection
    {
        IDmsState state;
        private IWebService webservice;

        #region Constructors
        public WebServicesConnection(DmsConnection settings, IIntegrationView integrationView)
            : this(settings, integrationView, null) {}

        /// <summary>
        /// A null webservice makes the constructor build one from the settings. UseProxyServer and
        /// ProxyServerPort index the first settings entry without a check, so on that path the
        /// settings must hold at least one entry or construction throws.
        /// </summary>
        public WebServicesConnection(DmsConnection settings, IIntegrationView integrationView, IWebService webservice)
            : base(settings, integrationView)
        {
            if (webservice == null)
            {
                // The proxy URI is passed only when proxying is on. Port, user and password are
                // passed either way.
                var proxyUri = UseProxyServer ? ProxyServerURI : null;
                webservice = Providers.CreateWebServiceProvider(
                    settings.WebServiceProviderName,
                    settings.Name,
                    ProviderSetting,
                    proxyUri,
                    ProxyServerPort,
                    ProxyUser,
                    ProxyPassword);
            }
            this.webservice = webservice;
            // A state supplied by the provider wins. Otherwise the default capabilities are copied
            // with 'with', so the shared defaults stay untouched. Transfer is reported as
            // supported unless the alternate transfer ID is exactly the all-zero GUID text.
            this.state = this.webservice.State ??
                         new DmsState(settings, StaticCapabilitiesFactory.DefaultWebServiceCapabilities with 
                         {
                             SupportTransfer = this.AlternateConnectionForTransferID != Guid.Empty.ToString()
                         }) { IsConnected = true };
        }
        #endregion

        #region IDmsConnection Implementation
        public override IntegrationResult CustomerInquiry(string sessionId, string searchAccountNumber, string searchName, string searchFirstName, string searchLastName, string searchVIN, string searchRegistrationNumber = "")
        {
            Log.Info.In(searchAccountNumber, searchName, searchVIN);
            IntegrationResult result = new IntegrationResult(IntegrationReturnCodes.UnknownError);
            try
            {
                DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(CustomerResultTableColumns));
                Hashtable parameters = MmpHelpers.BuildParameterList(typeof (CustomerSearchFields));
                parameters[CustomerSearchFields.AccountNumber] = searchAccountNumber;
                parameters[CustomerSearchFields.Name] = searchName;
                parameters[CustomerSearchFields.CustomerFirstName] = searchFirstName;
                parameters[CustomerSearchFields.CustomerLastName] = searchLastName;
                parameters[CustomerSearchFields.VIN] = searchVIN;
                parameters[CustomerSearchFields.SessionId] = sessionId;
                parameters[CustomerSearchFields.ConsolidatedUserBuffer] = sessionId;
                parameters[CustomerSearchFields.RegistrationNum] = searchRegistrationNumber;
	
                // Text for the status callback only: account number first, then VIN, then name,
                // which may itself be null or empty.
                string searchText = string.Empty;
                if (searchAccountNumber != null && searchAccountNumber.Length > 0)
                {
                    searchText = searchAccountNumber;
                }
                else if (searchVIN != null && searchVIN.Length > 0)
                {
                    searchText = searchVIN;
                }
                else
                {
                    searchText = searchName;
                }
	
                // The idle status is sent in the finally block so it follows the connecting status
                // even when the provider call throws.
                try 
                {
                    this.connectionStatusCallback(CurrentConnectionStatus.StartRequest, Data.MmpMessages.SEARCHING_CUSTOMERS, searchText);
                    result = this.webservice.CustomerInquiry(returnTable, parameters);
                }
                finally
                {
                    this.connectionStatusCallback(CurrentConnectionStatus.EndRequest, MmpMessages.SEARCHING_CUSTOMERS, searchText);
                    if (result != null && result.Data != null && result.Data.Rows != null)
                    {
                        var  _ = result.Data.Rows.Count;   
                    }
                }
	
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
                result = new IntegrationResult(ex);
            }
            finally
            {
                Log.Info.Out(result);
            }

            return result;
        }
        public override IntegrationResult CurrentCustomersInquiry(string sessionId)
        {
            Log.Info.In(sessionId);
            IntegrationResult result = new IntegrationResult(IntegrationReturnCodes.UnknownError);
            try
            {
                DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(CustomerResultTableColumns));
                Hashtable parameters = MmpHelpers.BuildParameterList(typeof(CustomerSearchFields));
                parameters[CustomerSearchFields.SessionId] = sessionId;
                parameters[CustomerSearchFields.ConsolidatedUserBuffer] = sessionId;
                try
                {
                    this.connectionStatusCallback(CurrentConnectionStatus.StartRequest, Data.MmpMessages.SEARCHING_CURRENT_CUSTOMERS, sessionId);
                    result = this.webservice.GetCurrentDMSSessionData(returnTable, parameters);
                }
                finally
                {
                    this.connectionStatusCallback(CurrentConnectionStatus.EndRequest, MmpMessages.SEARCHING_CURRENT_CUSTOMERS, sessionId);
                    if (result != null && result.Data != null && result.Data.Rows != null)
                    {
                        var _ = result.Data.Rows.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
                result = new IntegrationResult(ex);
            }
            finally
            {
                Log.Info.Out(result);
            }

            return result;
        }
        public override IntegrationResult PartInquiry(string sessionId, string searchAccountNumber, string searchFranchiseKey, BOM.PartItems parts)
        {
            IntegrationResult result = new IntegrationResult(IntegrationReturnCodes.UnknownError);
            Log.Info.In(parts);
            try
            {
                // Part numbers are rewritten in place with the first field format before the
                // query. The caller's PartItems therefore come back changed, and the status text
                // shows the formatted number.
                if (settings.Field.Count > 0)
                {
                    foreach (BOM.PartItem part in parts.Items)
                    {
                        part.Number = FieldFormatter.FormatField(settings.Field[0], part.Number);
                    }
                }
                DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(PartResultTableColumns));
                Hashtable parameters = MmpHelpers.BuildParameterList(typeof(PartSearchFields));
                parameters[PartSearchFields.AccountNumber] = searchAccountNumber;
                parameters[PartSearchFields.ManufacturerCode] = this.ManufacturerCode;
                parameters[PartSearchFields.Manufacturer] = this.ManufacturerCode;
                parameters[PartSearchFields.PartItems] = parts;
                parameters[PartSearchFields.Number] = parts;
                parameters[PartSearchFields.PartNumberOrKeyword] = parts;
                parameters[PartSearchFields.SessionID] = sessionId;	
                parameters[PartSearchFields.ConsolidatedUserBuffer] = sessionId;
	
                try
                {
                    // Requires at least one part. An empty or null list fails here or earlier and
                    // is returned as an error result, not thrown.
                    this.connectionStatusCallback(CurrentConnectionStatus.StartRequest, MmpMessages.SEARCHING_PARTS, parts.Items[0].Number);
                    result = this.webservice.PartInquiry(returnTable, parameters);
                }
                finally 
                {
                    this.connectionStatusCallback(CurrentConnectionStatus.EndRequest, MmpMessages.SEARCHING_PARTS, parts.Items[0].Number);
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
                result = new IntegrationResult(ex);
            }
            finally
            {
                Log.Info.Out(result);
            }

            return result;
        }

        /// <summary>
        /// The provider's own transfer is tried first, then the alternate connection. Null means
        /// neither was usable, so callers must handle a null result. The decision uses the
        /// provider's SupportTransfer flag, not the state's.
        /// </summary>
        public override IntegrationResult Transfer(Order order)
        {
            if (this.webservice.SupportTransfer)
            {
                return this.webservice.Transfer(order);
            }
            else if (this.OrderTransferConnectionVisible && this.OrderTransferConnection != null)
            {
                return this.OrderTransferConnection.Transfer(order);
            }
            else
            {
                return null;
            }
        }


        private void connectionStatusCallback(
            CurrentConnectionStatus status,
            MmpMessages message,
            string searchText)
        {
        }

        public override IntegrationResult Connect()
        {
            // Without connect support this reports success without calling the provider, so
            // callers can call it unconditionally.
            if (!this.state.SupportConnect)
            {
                return new IntegrationResult(IntegrationReturnCodes.Success);
            }
            return this.webservice.Connect();
        }
        public override IntegrationResult Disconnect()
        {
            // Same rule as Connect: success is reported without calling the provider when
            // disconnect is unsupported.
            if (!this.state.SupportDisconnect)
            {
                return new IntegrationResult(IntegrationReturnCodes.Success);
            }
            return this.webservice.Disconnect();
        }
        public override IntegrationResult LogOn(string username, string password)
        {
            Hashtable tmpAttributes = MmpHelpers.BuildParameterList(typeof(LogOnFields));
            tmpAttributes[LogOnFields.UserName] = username; 
            tmpAttributes[LogOnFields.Password] = password; 
            tmpAttributes[LogOnFields.ActualDMSOperator] = username;
            tmpAttributes[LogOnFields.ActualUserLanguage] = System.Globalization.CultureInfo.CurrentUICulture.Name;
            DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(LogInResultTableColumns));
            return this.webservice.LogOn(returnTable, tmpAttributes);
        }
        /// <summary>
        /// Reuses the log-on field list to carry the session id. No return table is built, unlike
        /// LogOn.
        /// </summary>
        public override IntegrationResult LogOff(string sessionId, string username, string password)
        {
            Hashtable tmpAttributes = MmpHelpers.BuildParameterList(typeof(LogOnFields));
            tmpAttributes[LogOnFields.DMSSessionId] = sessionId;
            tmpAttributes[LogOnFields.UserName] = username; 
            tmpAttributes[LogOnFields.Password] = password; 
            tmpAttributes[LogOnFields.ConsolidatedUserBuffer] = sessionId;
            tmpAttributes[LogOnFields.ActualDMSOperator] = username;
            tmpAttributes[LogOnFields.ActualUserLanguage] = System.Globalization.CultureInfo.CurrentUICulture.Name;
            return this.webservice.LogOff(tmpAttributes);
        }

        public override void RestoreState(IDmsState state)
        {
            // When the provider cannot restore state, the call is ignored silently, even though
            // SupportStateRestore is always true.
            if (this.webservice.SupportRestoreState)
            {
                this.webservice.RestoreState(state);
            }
        }
        #endregion

        #region BaseDmsConnection Overrides
        public override bool HasCustomerInquiry
        {
            get { return true; }
        }
        public override bool HasPartInquiry
        {
            get { return true;}
        }
        public override bool HasVehicleInquiry
        {
            get { return true; }
        }
        public override IDmsState State
        {
            get { return this.state; }
        }
        /// <summary>
        /// Always true whatever LogOn or LogOff returned.
        /// </summary>
        public override bool IsLoggedOn
        {
            get { return true; }
        }

        #endregion
        /// <summary>
        /// Each settings-backed property below returns an empty or false default when there is no
        /// settings entry. Setters in that case do nothing and store no value.
        /// </summary>
        public string Provider
        {
            get
            {
                string retValue;
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    retValue = this.settings.WebServiceSettings[0].Provider;
                }
                else
                {
                    retValue = String.Empty;
                }
                return retValue;
            }
        }

        public string ManufacturerCode
        {
            get
            {
                string retValue;
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    retValue = this.settings.WebServiceSettings[0].ManufacturerCode;
                }
                else
                {
                    retValue = String.Empty;
                }
                return retValue;
            }
        }

        /// <summary>
        /// Parsed again from the stored string on every read, so changes to the returned object are
        /// not kept.
        /// </summary>
        public ProviderSettings ProviderSetting
        {
            get
            {
                string settingString;
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    settingString = this.settings.WebServiceSettings[0].ProviderSetting;
                }
                else
                {
                    settingString = String.Empty;
                }
                return ProviderSettings.FromString(settingString);
            }
        }

        /// <summary>
        /// Unlike its neighbours, this reads the first entry without a check and throws when
        /// settings or entries are missing.
        /// </summary>
        public bool UseProxyServer
        {
            get
            {
                return this.settings.WebServiceSettings[0].UseProxyServer;
            }
        }

        public string ProxyServerURI
        {
            get
            {
                string retValue;
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    retValue = this.settings.WebServiceSettings[0].ProxyServerURI;
                }
                else
                {
                    retValue = String.Empty;
                }
                return retValue;
            }
        }

        /// <summary>
        /// No guard: throws when settings or entries are missing.
        /// </summary>
        public string ProxyServerPort
        {
            get
            {
                return this.settings.WebServiceSettings[0].ProxyServerPort;
            }
        }

        public string ProxyUser
        {
            get
            {
                string retValue;
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    retValue = this.settings.WebServiceSettings[0].ProxyUser;
                }
                else
                {
                    retValue = String.Empty;
                }
                return retValue;
            }
        }

        /// <summary>
        /// Stored encrypted in the settings. Every read decrypts the stored value and every write
        /// encrypts the new one, so the plain password is never stored on the entry.
        /// </summary>
        public string ProxyPassword
        {
            get
            {
                string retValue;
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)          
                {
                    retValue = PasswordSettingHelper.DecryptPassword(this.settings.WebServiceSettings[0].ProxyPassword);
                    
                }
                else
                {
                    retValue = String.Empty;
                }
                return retValue;
            }
            set
            {
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    this.settings.WebServiceSettings[0].ProxyPassword = PasswordSettingHelper.EncryptPassword(value);
                }
            }
        }
        public override bool UseAlternateConnectionForTransfer
        {
            get { return true; }
        }

        /// <summary>
        /// Compared with the all-zero GUID text only once, in the constructor. Changing it later
        /// does not update an existing state's SupportTransfer.
        /// </summary>
        public override string AlternateConnectionForTransferID
        {
            get
            {
                string retValue;
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    retValue = this.settings.WebServiceSettings[0].OrderTransferConnection;
                }
                else
                {
                    retValue = String.Empty;
                }
                return retValue;
            }
            set
            {
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    this.settings.WebServiceSettings[0].OrderTransferConnection = value;
                }
            }
        }

        /// <summary>
        /// Transfer falls back to OrderTransferConnection only when this flag is true.
        /// </summary>
        public bool OrderTransferConnectionVisible
        {
            get
            {
                bool retValue;
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    retValue = this.settings.WebServiceSettings[0].OrderTransferConnectionVisible;
                }
                else
                {
                    retValue = false;
                }
                return retValue;
            }
            set
            {
                if (this.settings != null && this.settings.WebServiceSettings != null && this.settings.WebServiceSettings.Count > 0)
                {
                    this.settings.WebServiceSettings[0].OrderTransferConnectionVisible = value;
                }
            }
        }

        /// <summary>
        /// Never assigned here; the owner must set it for the fallback transfer path to be used.
        /// </summary>
        public BaseDmsConnection OrderTransferConnection {get; set;}

        public override bool SupportStateRestore => true;
    }
}
