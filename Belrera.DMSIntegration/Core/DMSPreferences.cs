using System;
using System.Collections;
using System.Collections.Generic;
using Belrera.Common.Languages;
using Belrera.Common;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.BOM;

namespace Belrera.DMSIntegration.Core
{
    #region IDmsPreferencesView --------------------------------------------------------------------
    /// <summary>
    /// The DMS Configuration Panel.  This page is responsible for displaying a list of configured DMS connections.
    /// The user may add, edit and remove connections from within that list.
    /// </summary>
    public interface IDmsPreferencesView : IBasePreferencesView
    {
        #region Events

        /// <summary>
        /// Fires when the user clicks the Add Connection button.  This clears the 
        /// current selection in the list view, and prompts the presenter to 
        /// launch the Add New Connection wizard
        /// </summary>
        event EventHandler AddConnection;

        /// <summary>
        /// Fires when the user clicks the Add New Connection button.  This event tells the Presenter to show the 
        /// Create A New Connection wizard.
        /// </summary>
        event EventHandler AddNewConnection;

        /// <summary>
        /// Fires when the user clicks the Import Connection button.  The presenter should then display an 
        /// open file dialog box for the user to select the new DMS connections file to import. Connections that 
        /// already exist will not be imported. 
        /// </summary>
        event EventHandler ImportConnection;

        /// <summary>
        /// Fires when the user clicks the Settings button.  The presenter should then display the appropriate 
        /// dialog box for the new connection. 
        /// </summary>
        event EventHandler ShowSettings;

        /// <summary>
        /// Fires when the user clicks the Export Connection button.  The presenter should then display a 
        /// save file dialog box for the user to name the new DMS connection file and complete the export of this 
        /// connection. 
        /// </summary>
        event EventHandler ExportConnection;

        /// <summary>
        /// Fires when the user clicks the Set as Default button.  The presenter should then display this connection
        /// as the default connection, clearing any other connections that are marked as the default. 
        /// </summary>
        event EventHandler SetDefaultConnection;

        /// <summary>
        /// Fires when the user clicks the Remove button.  The presenter should then display a confirmation dialog 
        /// box and and if the user clicks Yes, the presenter should then remove the selected connection from the 
        /// list of DMS connections. 
        /// </summary>
        event EventHandler RemoveConnection;

        /// <summary>
        /// Fires when the user changes the selected connection in the pre configured connections combo box
        /// </summary>
        event EventHandler PreconfiguredConnectionChanged;

        /// <summary>
        /// Fires when the user changes the selected franchise in the Franchises combo box
        /// </summary>
        event EventHandler FranchiseChanged;

        /// <summary>
        /// Fires when the user changes the selected connection in the connection list
        /// </summary>
        event EventHandler SelectedConnectionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The pre configured connections combo box data source
        /// </summary>
        IList PreconfiguredConnections { get; }

        /// <summary>
        /// The current DMS connections
        /// </summary>
        IList ConnectionList { get; }

        /// <summary>
        /// Set or get the current selection 
        /// </summary>
        object CurrentSelectedConnection { get; set; }

        /// <summary>
        /// Set or get the current pre configured connection
        /// </summary>
        object CurrentPreconfiguredConnection { get; set; }

        /// <summary>
        /// Set or get the current franchise
        /// </summary>
        object CurrentSelectedFranchise { get; set; }

        /// <summary>
        /// Set or get the microcat user
        /// </summary>
        object CurrentMicrocatUser { get; set; }

        /// <summary>
        /// Set or get the microcat port
        /// </summary>
        object CurrentMicrocatPort { get; set; }

        /// <summary>
        /// Set or get the microcat protocol
        /// </summary>
        object CurrentMicrocatProtocol { get; set; }

        /// <summary>
        /// Set or get the Microcat IP
        /// </summary>
        object CurrentMicrocatIp { get; set; }

        /// <summary>
        /// Set or get the Microcat Client Key
        /// </summary>
        object CurrentMicrocatClientKey { get; set; }

        /// <summary>
        /// Set or get the connection settings name
        /// </summary>
        string CurrentConnectionSettingsName { get; set; }

        /// <summary>
        /// Set or get the add button enabled state
        /// </summary>
        bool AddButtonIsEnabled { get; set; }

        /// <summary>
        /// Set or get the add new button enabled state
        /// </summary>
        bool AddNewButtonIsEnabled { get; set; }

        /// <summary>
        /// Set or get the import button enabled state
        /// </summary>
        bool ImportButtonIsEnabled { get; set; }

        /// <summary>
        /// Set or get the settings button enabled state
        /// </summary>
        bool SettingsButtonIsEnabled { get; set; }

        /// <summary>
        /// Set or get the export button enabled state
        /// </summary>
        bool ExportButtonIsEnabled { get; set; }

        /// <summary>
        /// Set or get the Set as Default button enabled state
        /// </summary>
        bool SetasDefaultButtonIsEnabled { get; set; }

        /// <summary>
        /// Set or get the remove button enabled state
        /// </summary>
        bool RemoveButtonIsEnabled { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the connections in the UI, this may be due to a change in settings
        /// </summary>
        void UpdateSelectedConnections();

        /// <summary>
        /// Add a new connection to the UI
        /// </summary>
        /// <param name="isActive">Whether or not the connection is currently active</param>
        /// <param name="port">The MMP port number or WebService connection type</param>
        /// <param name="name">The name of the connection</param>
        /// <param name="ID">The connection id</param>
        /// <param name="connection">The underlying connection containing more information</param>
        /// <param name="protocole">the protocol</param>
        /// <param name="clientKey">the client key</param>
        void ConnectionListAdd(bool isActive, string port,
                               string name, string ID, Object connection,
                               string protocole, string clientKey);

        /// <summary>
        /// Edits the selected item in the UI
        /// </summary>
        /// <param name="isActive">Whether or not the connection is currently active</param>
        /// <param name="port">The MMP port number or WebService connection type</param>
        /// <param name="name">The name of the connection</param>
        /// <param name="ID">The connection id</param>
        /// <param name="connection">The underlying connection containing more information</param>
        /// <param name="protocole">The protocol</param>
        /// <param name="ip">The ip</param>
        void ConnectionListEdit(bool isActive, string port,
                                string name, string ID, Object connection,
                                string protocole, string ip);

        /// <summary>
        /// Remove the connection from the UI
        /// </summary>
        /// <param name="id">The connection to remove</param>
        void ConnectionListRemove(string id);

        #endregion
    }
    #endregion IPreferencesDmsView -------------------------------------------------------------

    #region IAdvancedPreferencesView ----------------------------------------------------------------

    /// <summary>
    /// The advanced page follows the same save cycle as the other preference views. It reports
    /// edits through SetChanged and PreferenceChanged, and persists them in AcceptChanges from
    /// IChangeTracking.
    /// </summary>
    public interface IAdvancedPreferencesView : IBasePreferencesView
    {
        /// <summary>
        /// Event raised when the user has changed the Port number text and the presenter should
        /// respond by ensuring it represents a user that has not already been configured
        /// </summary>
        event EventHandler ListeningPortChanged;

        /// <summary>
        /// Held as an int, unlike the MMP page Port, which is text. After ListeningPortChanged the
        /// presenter checks the value and reports its verdict through ShowListeningPortIsValid. A
        /// usable port lies between 1 and 65535, the range the port validation messages give: 0 or
        /// 70000 fail, 8080 passes.
        /// </summary>
        int ListeningPort { get; set; }
        /// <summary>
        /// The presenter calls this with its verdict on ListeningPort. The view only displays the
        /// verdict.
        /// </summary>
        void ShowListeningPortIsValid(bool isValid);
    }

    #endregion IAdvancedPreferencesView -------------------------------------------------------------

    /// <summary>
    /// DMS Wizard Start Page
    /// </summary>
    public enum DmsWizardPages
    {
        /// <summary>
        /// Values are passed to ChangingPageDelegate as the from and to pages. Members take 0, 1
        /// and 2 from declaration order, so inserting or reordering members changes the numbers
        /// seen by anything that stores or compares them.
        /// </summary>
        TypeOfConnection,
        ConnectionDetails,
        Finished
    }

    /// <summary>
    /// New connection wizard
    /// </summary>
    public interface INewDmsConfigurationView : IDisplayDmsSettingsView
    {
        /// <summary>
        /// Event raised when a page in the wizard is about to close or goto another page.
        /// The UI should allow the operation unless any must-complete validation fails.
        /// </summary>
        event ChangingPageDelegate ChangingPage;

        /// <summary>
        /// Event raised when the UI is about to close the wizard and open a pre-configured connection.  The UI should allow the operation unless any must-complete validation fails.
        /// </summary>
        event FinishClickedDelegate FinishClicked;

        /// <summary>
        /// Settable here because the wizard chooses the type. IBaseConnectionDetailsView only
        /// exposes its own ConnectionType for reading.
        /// </summary>
        DmsConnectionTypes ConnectionType { get; set; }

        /// <summary>
        /// NewDmsNameLexiconText holds the default names offered for new connections.
        /// </summary>
        string ConnectionName { get; set; }
    }

    #region IDmsMessages -------------------------------------------------------------------------

    /// <summary>
    /// External sender of messages and listener of messages.
    /// 
    /// Messages usually come from a host computer system (i.e. the DMS Server) as a result of user interactions.
    /// 
    /// Messages can also come from the DMS to be sent to a host computer system (i.e. the DMS Server) as a result 
    /// of some software event occurring (i.e. an order should be transferred).
    /// </summary>
    public interface IDmsMessages
    {
        /// <summary>
        /// State of the DMS link as this object sees it. Subscribe to StateChanged below to learn
        /// when it moves on, rather than reading it repeatedly.
        /// </summary>
        IDmsState DmsState { get; }

        /// <summary>
        /// Get the active connection
        /// </summary>
        BaseDmsConnection ActiveConnection { get; }

        /// <summary>
        /// The Current user name
        /// </summary>
        /// <remarks>
        /// This is only supported by some DMS systems.  For other DMS systems this property
        /// is always an empty string.
        /// </remarks>
        String LoggedOnUserName { get; }

        /// <summary>
        /// Set the active connection to default.  This is DMS dependant and may
        /// mean the best connection or the connection with techlink comms if it exists.
        /// </summary>
        void SetActiveConnectionToDefault();

        /// <summary>
        /// Sets the active connection to the connection with the id defined
        /// in connectionId paramter.
        /// </summary>
        /// <param name="connectionId">The connection Id</param>
        void SetActiveConnection(string connectionId);

        /// <summary>
        /// Connect to the DMS
        /// </summary>
        /// <returns>IntegrationResult.Connected on success, otherwise error code</returns>
        IntegrationResult Connect();

        /// <summary>
        /// Disconnect from the DMS
        /// </summary>
        /// <returns>IntegrationResult.Disconnected on success, otherwise error code</returns>
        IntegrationResult Disconnect();

        /// <summary>
        /// Gets the logged on user name
        /// </summary>
        /// <returns>The Logged on user details</returns>
        IntegrationResult LogOn(string username, string password);

        /// <summary>
        /// Logs off the current user
        /// </summary>
        /// <returns>IntegrationResult.LogOffSuccessful on success, otherwise error code</returns>
        IntegrationResult LogOff(string sessionId, string username, string password);

        /// <summary>
        /// Sends a single order to the DMS.  Resulting action depends on
        /// the actual host system it is sent to.
        /// </summary>
        /// <param name="order">The Order to transfer</param>
        /// <returns>An IntegrationResult code.</returns>
        IntegrationResult Transfer(Order order);

        /// <summary>
        /// Finalises the current 
        /// </summary>
        /// <param name="finalise">True to finalise the order and create orders and invoices,
        /// false to release the customer and vehicle</param>
        /// <returns>IntegrationResult code</returns>
        IntegrationResult Finalise(bool finalise);

        /// <summary>
        /// Inquires about a customer
        /// </summary>
        /// <param name="searchAccountNumber">Customer account number to return.  Ignored if not valid, or empty</param>
        /// <param name="searchName">Customer name to search for.  Ignored if account number is valid, or empty</param>
        /// <param name="searchVIN">VIN.  Ignored if account number is valid, or empty</param>
        /// <param name="searchRegistrationNumber">Registration number.  Ignored if account number is valid, or empty</param>
        /// <returns>IntegrationResult code</returns>
        IntegrationResult CustomerInquiry(string sessionId, string searchAccountNumber, string searchName, string searchFirstName, string searchLastName, string searchVIN, String searchRegistrationNumber = "");

        /// <summary>
        /// Inquires about a current customers
        /// </summary>
        /// <returns>IntegrationResult code</returns>
        IntegrationResult CurrentCustomersInquiry(string searchSessionId);

        /// <summary>
        /// Inquries about a part within the DMS
        /// </summary>
        /// <param name="parts">Part(s) to get information for</param>
        /// <returns>IntegrationResult code</returns>
        IntegrationResult PartInquiry(string sessionId, string accountNumber, PartItems parts);

        /// <summary>
        /// Inquires about a vehicle.  If provilded as an not empty string paramter, an empty string paramter
        /// is ignored.  If more than one paramter is provided as a non empty string an error will be returned.
        /// </summary>
        /// <param name="searchRegoNumber">Registration number</param>
        /// <param name="searchVIN">VIN number</param>
        /// <param name="searchChassis">Chassis Number</param>
        /// <param name="searchSIDO">SIDO number</param>
        /// <returns>IntegrationResult code</returns>
        IntegrationResult VehicleInquiry(string searchRegoNumber, string searchVIN, string searchChassis, string searchSIDO);

        /// <summary>
        /// The Integration view
        /// </summary>
        IIntegrationView IntegrationView { get; }

        /// <summary>
        /// Takes the order as XML read through an XPathNavigator, where Transfer takes an Order
        /// object. Like the other calls, it returns an IntegrationResult code.
        /// </summary>
        IntegrationResult ExportOrder(System.Xml.XPath.XPathNavigator messageData);

        /// <summary>
        /// Carries no data, so handlers read DmsState and ActiveConnection themselves.
        /// </summary>
        event EventHandler StateChanged;

        /// <summary>
        /// The delegate types of this event and the next two are nested in MmpConnection. Handlers
        /// must match those signatures whatever kind of connection is active.
        /// </summary>
        event MmpConnection.AskUserToStartNewOrderEvent AskUserToStartNewOrder;

        /// <summary>
        /// Asks for a new order to be started, where AskUserToStartNewOrder first asks the user.
        /// </summary>
        event MmpConnection.StartNewOrderEvent StartNewOrderRequest;

        /// <summary>
        /// Delegate type nested in MmpConnection, like the two events above.
        /// </summary>
        event MmpConnection.UserRequestEvent UserRequest;

        /// <summary>
        /// The delegate type comes from SsmFileTransferConnection, the transferred-vehicle file
        /// link configured through ISsmFileView.
        /// </summary>
        event SsmFileTransferConnection.SsmVehicleTransferEvent SsmVehicleTransfer;
    }

    #endregion IDmsMessages ----------------------------------------------------------------------

    #region Display connection view interfaces -------------------------------------

    /// <summary>
    /// The DMS User Interface Control
    /// </summary>
    public interface IIntegrationView
    {
        /// <summary>
        /// Gets or sets the franchise code
        /// </summary>
        String FranchiseCode { get; set; }

        /// <summary>
        /// Gets or sets the MMP Server Port
        /// </summary>
        int ServerPort { get; set; }

        /// <summary>
        /// Gets or sets the user name
        /// </summary>
        String Username { get; set; }

        /// <summary>
        /// Other code can call Invoke or BeginInvoke on this control to reach its UI thread before
        /// touching forms. Windows Forms needs the control's handle to exist before either call
        /// works.
        /// </summary>
        System.Windows.Forms.Control ThreadSynchronizationControl { get; }

        /// <summary>
        /// Display the Transfer List window
        /// </summary>
        void ShowTransferWindow(DmsConnection dmsConnection, Order order, 
                                ITransferElement header, List<ITransferItemElement> items, ITransferElement footer);

        /// <summary>
        /// Display a OK dialog with the message
        /// </summary>
        /// <param name="message">The message to display</param>
        void ShowOkDialog(String message);

        /// <summary>
        /// Display a Yes No dialog box with the message
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <returns></returns>
        bool ShowYesNoDialog(String message);
    }

    #endregion Display connection view interfaces -------------------------------------
}
