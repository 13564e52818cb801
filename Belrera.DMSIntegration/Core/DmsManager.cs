using System;
using System.Xml.XPath;

using Belrera.Analytics;
using Belrera.Common;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;
using log = Belrera.Common.Log;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Holds at most one active DMS connection at a time and forwards every request to it. It also
	/// relays the connection's state changes and MMP/SSM prompts to the host, always with this
	/// manager as sender.
	/// </summary>
	public class DmsManager : IDmsMessages 
	{
		#region private_fields

		/// <summary>
		/// Null means no DMS is selected. Every forwarding call then returns an Exception result
		/// and the capability flags all read false.
		/// </summary>
		private BaseDmsConnection activeConnection;
		private IIntegrationView integrationView;
		private IDmsState noDmsState;
        /// <summary>
        /// When true, setActiveConnection never builds a connection, so activeConnection stays null
        /// no matter which settings are chosen.
        /// </summary>
        private bool inert;
        private const string presetsFolderName = "DMS Connection Presets";
        private const string legacyDmsConnectionFile = @"Belrera\Microcat LIVE PLUS - DMS\DmsConnections.xml";
        private const string dmsConnectionFile = "DmsConnections.xml";

	    #endregion

		#region ctor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="integrationView"></param>
        /// <param name="inert"></param>
        public DmsManager(IIntegrationView integrationView, bool inert)
		{
            log.Debug.Write(string.Format("Create ({0:X8}, {1}) {2:X8}", integrationView?.GetHashCode(), inert, this.GetHashCode()));
            this.integrationView = integrationView;
			this.inert = inert;
            noDmsState = new NoDmsState(); 
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inert"></param>
        public DmsManager(bool inert)
        {
            log.Debug.Write(string.Format("Create ({0}) {1:X8}", inert, this.GetHashCode()));
            this.inert = inert;
            noDmsState = new NoDmsState();
        }

        /// <summary>
        /// Shared instance built by CreateInstance. It is created only once, on the first call.
        /// </summary>
        private static DmsManager _dmsManager = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Singleton. Call this to get the global instance of the DmsManager class. 
        /// </summary>
        /// <param name="integrationView">Integration view</param>
        /// <param name="franchiseCode">Franchise code</param>
        /// <returns></returns>
        public static DmsManager CreateInstance(IIntegrationView integrationView, string franchiseCode)
        {
            lock (padlock)
            {
                if (_dmsManager == null)
                {
                    // The shared instance is always inert. Later calls ignore their
                    // integrationView and franchiseCode arguments and return this same object.
                    _dmsManager = new DmsManager(integrationView, true);                    
                    log.Debug.Write(string.Format("CreateInstance ({0:X8}, {1}) {2:X8}", integrationView?.GetHashCode(), franchiseCode, _dmsManager.GetHashCode()));
                }
            }

            return _dmsManager;
        }

        /// <summary>
        /// Other Constructor
        /// </summary>
        /// <param name="integrationView"></param>
        public DmsManager(IIntegrationView integrationView)
            : this(integrationView, false)
		{
		}

		#endregion

		#region properties

		/// <summary>
		/// Never null. Falls back to noDmsState so callers can read state without checking for a
		/// connection.
		/// </summary>
		public IDmsState DmsState
		{
			get
			{
                if (activeConnection != null)
                {
                    return activeConnection.State;
                }

                return noDmsState;
            }
        }

		public string ActiveConnectionUniqueId
		{
			get
			{
				if (activeConnection != null)
					return activeConnection.ConnectionUniqueId;
				// Empty string rather than null when no connection is active.
				return "";
			}
		}

		public BaseDmsConnection ActiveConnection
		{
			get { return this.activeConnection; }
		}

        public bool IsLoggedOn
		{
			get { return this.activeConnection == null ? false : this.activeConnection.IsLoggedOn; }
		}

		public bool AutomaticPartInquiry
		{
			get { return this.activeConnection == null ? false : this.activeConnection.AutomaticPartInquiry; }
		}
		
		public bool HasCustomerInquiry
		{
			get { return this.activeConnection == null ? false : this.activeConnection.HasCustomerInquiry; }
		}

		public bool HasPartInquiry
		{
			get { return this.activeConnection == null ? false : this.activeConnection.HasPartInquiry; }
		}

		public bool HasVehicleInquiry
		{
			get { return this.activeConnection == null ? false : this.activeConnection.HasVehicleInquiry; }
		}

		public bool HasTransfer
		{
			get { return this.activeConnection == null ? false : this.activeConnection.HasTransfer; }
		}

		public bool HasFinalise
		{
			get { return this.activeConnection == null ? false : this.activeConnection.HasFinalise; }
		}

		public IIntegrationView IntegrationView
		{
			get { return integrationView; }
        }

        string _loggedOnUserName;
        public string LoggedOnUserName
        {
            get
            {
                // The name is kept from the last LogOn call, even a failed one. It is only exposed
                // while the connection's state allows a log-off, otherwise null.
                return activeConnection == null || activeConnection.State?.CanLogOff != true ? null : _loggedOnUserName;
            }
        }

        public event EventHandler StateChanged;
        public event MmpConnection.AskUserToStartNewOrderEvent AskUserToStartNewOrder;
        public event MmpConnection.StartNewOrderEvent StartNewOrderRequest;
        public event MmpConnection.UserRequestEvent UserRequest;
        public event SsmFileTransferConnection.SsmVehicleTransferEvent SsmVehicleTransfer;

		#endregion

        #region public_methods

        public IntegrationResult Connect()
        {
           return LockAndEnsureActiveConnectionNotNull(() => activeConnection.Connect());
        }

        
        /// <summary>
        /// Serialises all forwarded calls on this instance. When activeConnection is null the
        /// delegate is not run and an Exception result is returned instead. callerName is filled in
        /// by the compiler with the public method's name.
        /// </summary>
        IntegrationResult LockAndEnsureActiveConnectionNotNull(Func<IntegrationResult> whenActiveConnectionNotNull, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            lock (this)
            {
                return activeConnection.NotExpect(nameof(activeConnection), null)
                    .Return(whenActiveConnectionNotNull, () => new IntegrationResult(IntegrationReturnCodes.Exception), callerName);
            }
        }


        public IntegrationResult Disconnect()
        {
           return LockAndEnsureActiveConnectionNotNull(() => activeConnection.Disconnect());
        }


        public IntegrationResult LogOn(string username, string password)
        {
            return LockAndEnsureActiveConnectionNotNull(() =>
            {
                // Stored before the log-on attempt, so it is set even if LogOn fails.
                // LoggedOnUserName hides it until CanLogOff is true.
                _loggedOnUserName = username;
                // We're about to do a login thus the connection has to be active
                activeConnection.Activate();

                return activeConnection.LogOn(username, password);
            });
        }


        public IntegrationResult LogOff(string sessionId, string username, string password)
        {
            return LockAndEnsureActiveConnectionNotNull(() => activeConnection.LogOff(sessionId, username, password));
        }

         
        public IntegrationResult Transfer(Order order)
        {
            return LockAndEnsureActiveConnectionNotNull(() => activeConnection.Transfer(order));
        }


        public IntegrationResult Finalise(bool finalise)
        {
            return LockAndEnsureActiveConnectionNotNull(() => activeConnection.Finalise(finalise));
        }


        public IntegrationResult CustomerInquiry(string sessionId, string searchAccountNumber, string searchName, string searchFirstName, string searchLastName, string searchVIN, string searchRegistrationNumber = "")
        {
           return LockAndEnsureActiveConnectionNotNull(() => activeConnection.CustomerInquiry(sessionId, searchAccountNumber, searchName, searchFirstName, searchLastName, searchVIN, searchRegistrationNumber));
        }


        public IntegrationResult CurrentCustomersInquiry(string searchSessionId)
        {
            return LockAndEnsureActiveConnectionNotNull(() => activeConnection.CurrentCustomersInquiry(searchSessionId));
        }


        public IntegrationResult PartInquiry(string sessionId, string accountNumber, PartItems parts)
        {
            // The franchise code is taken from the integration view, not from the caller.
            return LockAndEnsureActiveConnectionNotNull(() => activeConnection.PartInquiry(sessionId, accountNumber, IntegrationView.FranchiseCode, parts));
        }

        public IntegrationResult VehicleInquiry(string searchRegoNumber, string searchVIN, string searchChassis, string searchSIDO)
        {
            return LockAndEnsureActiveConnectionNotNull(() => activeConnection.VehicleInquiry(searchRegoNumber, searchVIN, searchChassis, searchSIDO));
        }

        public IntegrationResult ExportOrder(XPathNavigator message)        
        {
            return LockAndEnsureActiveConnectionNotNull(() =>
            {
                // Only the first settings entry decides the route, and it is compared as a plain
                // string.
                var connectionType = activeConnection.Settings.ConnectionSettings[0].ConnectionType;

                switch (connectionType)
                {
                    // Keystroke connections accept only messages with format="xml". They wrap the
                    // navigator in an Order and send it through Transfer.
                    case "SsmKeystrokeLineByLine":
                    case "SsmKeystrokeBatch":

                        // GetAttribute returns an empty string when the attribute is absent. A
                        // missing format therefore falls through to "Not Supported".
                        if (message.GetAttribute("format", "") == "xml")
                        {
                            Belrera.DMSIntegration.BOM.Order order = new Belrera.DMSIntegration.BOM.Order();
                            order.orderXml = message;

                            return activeConnection.Transfer(order);
                        }
                        break;

                    case "SsmFileTransfer":
                        return activeConnection.ExportOrder(message);

                    // Every other type is rejected here, including the non-SSM keystroke and file
                    // types.
                    default:
                        return new IntegrationResult(IntegrationReturnCodes.Error, "Unsupported connection type '" + connectionType + "'.", null);                        
                }
                return new IntegrationResult(IntegrationReturnCodes.Error, "Not Supported", null);
            });
        }

        #endregion

        #region Active connection setting

        /// <summary>
        /// Set a connection compatible with a Connection String to active.
        /// </summary>
        /// <param name="connectionId">Can be null.</param>
        public void SetActiveConnection(string connectionId)
        {
            // Null deactivates the current connection. An id that is not found leaves the current
            // connection untouched and raises no event.
            if (connectionId == null) { deactivateActiveConnection(); return; }

            DmsConnection connectionSettings;
            if (ConnectionSettings.Instance.TryGet(connectionId, out connectionSettings))
                setActiveConnection(connectionSettings);
        }

        /// <summary>
        /// Marks the first settings entry of every WebSocket connection as default. Several
        /// connections can end up flagged this way, and SetActiveConnectionToDefault takes the
        /// first one found.
        /// </summary>
        private void ResetWebSocketFields(System.Collections.Generic.List<DmsConnection> connections)
        {
            var portsMapping = new PortsMapping();
            
            foreach (var dmsConnection in portsMapping.FilterByProtocol(connections, SupportedProtocols.WebSocket))
            {
                dmsConnection.ConnectionSettings[0].IsDefault = true;
            }
        }

        /// <summary>
        /// Set the default connection to active.
        /// </summary>
        public void SetActiveConnectionToDefault()
        {
            // The first default in enumeration order wins. If none is flagged, the current
            // connection is deactivated and StateChanged is raised.
            foreach (DmsConnection dmsConnection in ConnectionSettings.Instance)
            {
                if (dmsConnection.ConnectionSettings[0].IsDefault)
                {
                    setActiveConnection(dmsConnection);
                    return;
                }
            }

            setActiveConnection(null);
        }

        

        /// <summary>
        /// Sets the active connection based on the connection settings
        /// and creates a connection object.
        /// </summary>
        /// <param name="connectionSettings">A DmsConnection defining all connection settings
        /// leave null to disconnect/deactivate the current connection.</param>
        private void setActiveConnection(DmsConnection connectionSettings)
        {
            // The old connection is always torn down first, even when the new settings are null.
            // This detaches its handlers before the field is overwritten.
            deactivateActiveConnection();

            // Tracked on every call, including pure deactivation.
            GoogleAnalyticsTracker.TrackAppEvent("DMSi", DMSiApplication.EventCategory.Click, integrationView?.FranchiseCode ?? string.Empty, string.Empty);

            // Null settings or an inert manager leave no active connection.
            if (connectionSettings != null && !inert)
            {
                var connectionType = connectionSettings.GetConnectionType();

                GoogleAnalyticsTracker.TrackAppEvent("DMSi", DMSiApplication.EventCategory.Connect, connectionType.ToString(), connectionSettings.Name);

                log.Debug.Write($"Activating connection {GetHashCode():X8}, {activeConnection?.GetHashCode():X8} type = {connectionType:G}");

                switch (connectionType)
                {

                    case DmsConnectionTypes.KeystrokeLineByLine:
                    case DmsConnectionTypes.KeystrokeBatch:
                        activeConnection = new KeystrokeConnection(connectionSettings, integrationView);
                        break;

                    case DmsConnectionTypes.BatchFileFixed:
                    case DmsConnectionTypes.BatchFileDelimited:
                        activeConnection = new BatchFileConnection(connectionSettings, integrationView);
                        break;

                    case DmsConnectionTypes.MmpConnectToServer:
                    case DmsConnectionTypes.MmpListenForConnection:
                    case DmsConnectionTypes.MmpFileTransfer:
                        // Handlers attached here must be detached in deactivateActiveConnection.
                        // Keep the MMP and SSM cases of both switches in step, or the old
                        // connection keeps calling into this manager.
                        var connection = new MmpConnection(connectionSettings, integrationView);
                        log.Debug.Write(string.Format("Add mmp connection {0:X8} connection = {1:X8}", GetHashCode(), connection.GetHashCode()));
                        connection.AskUserToStartNewOrder += mmpConnection_AskUserToStartNewOrder;
                        connection.StartNewOrderRequest += mmpConnection_StartNewOrderRequest;
                        connection.UserRequest += mmpConnection_UserRequest;
                        GoogleAnalyticsTracker.TrackAppEvent("DMSi", DMSiApplication.EventCategory.Connect, DMSiApplication.EventAction.LoadSpec.ToString(), connection.MMPSpecVersion);
                        activeConnection = connection;
                        break;

                    case DmsConnectionTypes.WebServices:
                        var connectionWS = new WebServicesConnection(connectionSettings, integrationView);
                        // An alternate transfer connection is built only for keystroke types. A
                        // Guid.Empty id, an unknown id or any other type leaves
                        // OrderTransferConnection unset. The alternate is not activated or
                        // subscribed to here.
                        if (connectionWS.UseAlternateConnectionForTransfer)
                        {
                            string alternateConnectionID = connectionWS.AlternateConnectionForTransferID;
                            if (alternateConnectionID != Guid.Empty.ToString())
                            {
                                DmsConnection alternateConnection;
                                if (ConnectionSettings.Instance.TryGet(connectionWS.AlternateConnectionForTransferID, out alternateConnection))
                                {
                                    var alternateConnectionType = alternateConnection.GetConnectionType();

                                    switch (alternateConnectionType)
                                    {
                                        case DmsConnectionTypes.KeystrokeLineByLine:
                                        case DmsConnectionTypes.KeystrokeBatch:
                                            connectionWS.OrderTransferConnection = new KeystrokeConnection(alternateConnection, integrationView);
                                            break;
                                    }
                                }
                            }
                        }
                        activeConnection = connectionWS;
                        break;

                    case DmsConnectionTypes.SsmFileTransfer:

                        var ssm1 = new SsmFileTransferConnection(connectionSettings, integrationView);
                        log.Debug.Write($"add ssm handler1: {GetHashCode():X8} - {ssm1.GetHashCode():X8}");
                        ssm1.SsmVehicleTransfer += ssmConnection_SsmVehicleTransfer;
                        activeConnection = ssm1;
                        break;

                    case DmsConnectionTypes.SsmKeystrokeLineByLine:
                    case DmsConnectionTypes.SsmKeystrokeBatch:
                        activeConnection = new SsmKeystrokeConnection(connectionSettings, integrationView);
                        break;

                    default: 
                        // The previous connection has already been deactivated by this point. So
                        // on an unknown type activeConnection is null and StateChanged is not
                        // raised.
                        throw new NotImplementedException("unknown DMS connection type");
                }

                // Subscribing before Activate means state changes raised during activation reach
                // the host.
                activeConnection.State.StateChanged += connectionStateChanged;

                // Activate the connection
                activeConnection.Activate();
            }
            else
                activeConnection = null;

            // Raised after every switch, including to no connection, so the host can refresh.
            connectionStateChanged(this, EventArgs.Empty);
        }


        private void ssmConnection_SsmVehicleTransfer(SsmVehicleTransferEventArgs vehicleTransferMessage)
        {
            log.Debug.Write($"SsmVehicleTransfer Import {this.GetHashCode():X8} SsmVehicleTransferEvent = {SsmVehicleTransfer:G}");
            // With no host subscriber the vehicle transfer is dropped and only traced.
            if (SsmVehicleTransfer != null)
                SsmVehicleTransfer(vehicleTransferMessage);
            else
                log.Trace.Write("SsmVehicleTransferEvent not set!");
        }

        /// <summary>
        /// Deactivates the current connection (this may be the default or one already selected).
        /// </summary>
        private void deactivateActiveConnection()
        {
            if (activeConnection != null)
            {
                // The type is parsed again from the settings string. It must map to the same enum
                // value as GetConnectionType did at creation, or the casts below target the wrong
                // class.
                var connectionType = EnumHelper.StringToEnum<DmsConnectionTypes>(activeConnection.Settings.ConnectionSettings[0].ConnectionType);
                log.Debug.Write($"Deactivating connection {this.GetHashCode():X8}, {activeConnection?.GetHashCode():X8} type = {connectionType:G}");

                switch (connectionType)
                {

                    case DmsConnectionTypes.MmpConnectToServer:
                    case DmsConnectionTypes.MmpListenForConnection:
                    case DmsConnectionTypes.MmpFileTransfer:
                        ((MmpConnection)activeConnection).AskUserToStartNewOrder -= new MmpConnection.AskUserToStartNewOrderEvent(mmpConnection_AskUserToStartNewOrder);
                        ((MmpConnection)activeConnection).StartNewOrderRequest -= new MmpConnection.StartNewOrderEvent(mmpConnection_StartNewOrderRequest);
                        ((MmpConnection)activeConnection).UserRequest -= new MmpConnection.UserRequestEvent(mmpConnection_UserRequest);
                        log.Debug.Write($"Remove mmp connection {this.GetHashCode():X8} connection = {activeConnection.GetHashCode():X8}");
                        break;

                    case DmsConnectionTypes.SsmFileTransfer:
                        log.Debug.Write($"remove ssm handler: {this.GetHashCode():X8} - {activeConnection?.GetHashCode():X8}");
                        ((SsmFileTransferConnection)activeConnection).SsmVehicleTransfer -= ssmConnection_SsmVehicleTransfer;
                        break;
                }

                // Unsubscribed before Deactivate, so state changes during teardown are not relayed
                // to the host.
                activeConnection.State.StateChanged -= connectionStateChanged;
                activeConnection.Deactivate();
                activeConnection = null;
            }
        }

        /// <summary>
        /// Handle MMP events while loading the specification
        /// </summary>
        private string mmpConnection_UserRequest(UserRequestEventArgs userRequest)
        {
            log.Debug.Write($"User Request {this.GetHashCode():X8}");
            // Returns null when the host has not subscribed.
            return UserRequest?.Invoke(userRequest);
        }

        /// <summary>
        /// Close current order and start new order
        /// </summary>
        private void mmpConnection_StartNewOrderRequest(object sender, StartNewOrderEventArgs eventManagerBaseArgs)
        {
            StartNewOrderRequest?.Invoke(sender, eventManagerBaseArgs);
        }

        private bool mmpConnection_AskUserToStartNewOrder(object sender, MessageHandledEventArgs handledEventArgs)
        {
            // Answers false when nobody is subscribed. The host sees this manager as sender, not
            // the MMP connection.
            return AskUserToStartNewOrder != null && AskUserToStartNewOrder(this, handledEventArgs);
        }

        /// <summary>
        /// Capture state changes of the underlying connection
        /// and tunnel them to the outside.
        /// </summary>
        private void connectionStateChanged(object sender, EventArgs e)
        {
            // The original sender is replaced by this manager, so the host never receives the
            // connection object itself.
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
