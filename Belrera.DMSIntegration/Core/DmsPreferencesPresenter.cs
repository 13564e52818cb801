using Belrera.Analytics;
using Belrera.Common;
using Belrera.Common.Languages;
using static Belrera.Common.Log;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;
using System;
using System.Collections.Generic;
using System.IO;
using VB = Microsoft.VisualBasic;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// The presenter for the preferences dialog. This is an example of the Passive View Mvp design pattern.
    /// </summary>
    /// <remarks>If you make changes to this object be sure to make sure it works with the Microcat implementation</remarks>
    public class DmsPreferencesPresenter
    {
        // Private fields
        public IDmsPreferencesView view;
        private IReadOnlyList<DmsConnection> preconfiguredConnections;
        private List<DmsConnection> selectedConnections;
        private string initialDirectory;
        private PortsMapping _portsMapping;
        private ConnectionBinder _newConnection = null;
        private DmsManager _dmsManager;

        private const string defaultImportFileName = "DMS.XML";

        // TERMPREF.DAT is the microcat terminal preferences file.
        private const string microcatTerminalPreferencesName = "TERMPREF.DAT";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view">The view to get data from and give data to.</param>
        /// <param name="preconfiguredConnections">Connections that you can select to add to the list.</param>
        /// <param name="selectedConnections">The initially selected connections.</param>
        /// <param name="portsMapping">reference to application ports config</param>
        /// <param name="dmsManager">manage the port with the DMS client</param>
        public DmsPreferencesPresenter(IDmsPreferencesView view, IReadOnlyList<DmsConnection> preconfiguredConnections, List<DmsConnection> selectedConnections, PortsMapping portsMapping, DmsManager dmsManager)
        {
            this.view = view;
            this.preconfiguredConnections = preconfiguredConnections;
            this.selectedConnections = selectedConnections;
            // Import and export dialogs start in the user's Documents folder. After each
            // successful import or export they start in the folder last used.
            this.initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            this._portsMapping = portsMapping;
            this._dmsManager = dmsManager;

            foreach (DmsConnection connection in preconfiguredConnections)
            {
                ConnectionBinder binder = new ConnectionBinder(connection);
                view.PreconfiguredConnections.Add(binder);
            }

            foreach (DmsConnection connection in selectedConnections)
            {

                ConnectionBinder binder = new ConnectionBinder(connection);
                // Every selected connection needs a ports-mapping entry for its UniqueId, because
                // its port, protocol and key are read from that entry.
                PortsMapping.MappingItem mappingItem = portsMapping.FindByUID(connection.UniqueId);
                view.ConnectionListAdd(binder.IsDefault, mappingItem.listeningPort, binder.Name, binder.Connection.UniqueId, binder, mappingItem.protocol, mappingItem.ClientUniqueKey);
            }

            // Handlers are attached only after both lists are filled, so filling them does not run
            // any handler.
            view.AddConnection += new EventHandler(view_AddConnection);
            view.PreconfiguredConnectionChanged += new EventHandler(view_PreconfiguredConnectionChanged);
            view.FranchiseChanged += new EventHandler(view_FranchiseChanged);
            view.AcceptChangesCalled += new EventHandler(view_AcceptChangesCalled);
            view.SelectedConnectionChanged += new EventHandler(view_SelectedConnectionChanged);
            view.AddNewConnection += new EventHandler(view_AddNewConnection);
            view.ImportConnection += new EventHandler(view_ImportConnection);
            view.ShowSettings += new EventHandler(view_ShowSettings);
            view.ExportConnection += new EventHandler(view_ExportConnection);
            view.SetDefaultConnection += new EventHandler(view_SetDefaultConnection);
            view.RemoveConnection += new EventHandler(view_RemoveConnection);

            this.setPreconfiguredAddState();

            view.AddNewButtonIsEnabled = true;
            view.ImportButtonIsEnabled = true;

            // Applies the default-connection rule and the button states once, so the dialog opens
            // in the same state a later selection change would give.
            this.updateSelectedConnectionsView();
        }

        #region Events

        public event ReportErrorDelegate ReportError;

        public event ConfirmRemoveConnectionDelegate ConfirmRemoveConnection;

        public event GetFilePathDelegate GetExportConnectionPath;

        public event GetFilePathDelegate GetImportConnectionPath;

        public event ConfigureConnectionDelegate ConfigureSettings;

        public event CreateNewConnectionDelegate CreateNewConnection;

        public event ChangeFranchiseDelegate ChangeFranchise;

        public event ChangeActiveConnectionDelegate ChangeActiveConnection;

        #endregion

        #region Delegates

        public delegate void ReportErrorDelegate(string error);

        public delegate bool ConfirmRemoveConnectionDelegate();

        /// <summary>
        /// A null connection means nothing was created, and nothing is staged.
        /// </summary>
        public delegate void CreateNewConnectionDelegate(out DmsConnection connection);

        public delegate DmsManager ChangeFranchiseDelegate(string franchise);

        /// <summary>
        /// shutdown is true only when a removed default gives up its port. It is false when a port
        /// is made active.
        /// </summary>
        public delegate bool ChangeActiveConnectionDelegate(string port, bool shutdown);

        public delegate bool ConfirmRenameDelegate(ref string name, List<string> invalidNames);

        #endregion

        #region Lexicon

        /// <summary>
        /// The file path passed with FailedWrite and FailedRead goes where [x] appears.
        /// </summary>
        private enum LexiconText
        {
            /// <summary>
            /// Represents '(Default)'
            /// </summary>
            [LexiconDescription(4556, "Default")]
            Default,
            /// <summary>
            /// Represents 'Unable to export connection to '[x]'.  Failed to write to disk.'
            /// </summary>
            [Belrera.Common.Languages.LexiconDescription(6477, "Unable to export connection to '[x]'. Failed to write to disk.")]
            FailedWrite,
            /// <summary>
            /// Represents 'Unable to import connection from '[x]'.  Failed reading from disk.'
            /// </summary>
            [Belrera.Common.Languages.LexiconDescription(6478, "Unable to import connection from '[x]'. Failed reading from disk.")]
            FailedRead,
        }

        #endregion

        #region View event handlers

        /// <summary>
        /// Exports the currently selected connection to file at a user specified location.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_ExportConnection(object sender, EventArgs e)
        {
            string filepath;
            // With no path handler attached, export does nothing.
            if (this.GetExportConnectionPath != null)
            {
                // The connection's name is the suggested file name. A false return means no path
                // was chosen, and nothing is written.
                if (this.GetExportConnectionPath(initialDirectory, ((ConnectionBinder)view.CurrentSelectedConnection).Name, out filepath))
                {
                    try
                    {
                        ((ConnectionBinder)view.CurrentSelectedConnection).Connection.WriteXml(filepath);
                        // Only a successful write moves the starting folder, so a failing location
                        // is not offered again.
                        this.initialDirectory = Path.GetDirectoryName(filepath);
                    }
                    catch (Exception ex)
                    {
                        // The localized message reaches the user only if someone listens, but the
                        // exception is always logged.
                        if (this.ReportError != null)
                            ReportError(LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FailedWrite, filepath));
                        //Error logging
                        Error.Exception("Error exporting DMS connection.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the show settings dialog box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_ShowSettings(object sender, EventArgs e)
        {
            // This runs only with a selected connection, because the Settings button is disabled
            // when none is selected.
            if (this.ConfigureSettings != null)
                this.ConfigureSettings(((ConnectionBinder)view.CurrentSelectedConnection).Connection);
        }

        /// <summary>
        /// Imports a connection set from a file at a user specified location.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_ImportConnection(object sender, EventArgs e)
        {
            string filepath;

            if (this.GetImportConnectionPath != null)
            {
                // The dialog proposes DMS.XML in the last used folder.
                if (this.GetImportConnectionPath(initialDirectory, defaultImportFileName, out filepath))
                {
                    try
                    {
                        List<DmsConnection> importedConnections = new List<DmsConnection>();

                        // Only the file name is compared, ignoring case in the current culture.
                        // The exception goes to the catch below, so the user sees the general
                        // read-failure message.
                        if (string.Compare(Path.GetFileName(filepath), microcatTerminalPreferencesName, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            throw new NotSupportedException("Microcat terminal preferences import is not supported.");
                        }
                        else
                        {
                            DmsConnection connection = new DmsConnection();
                            connection.ReadXml(filepath);
                            importedConnections.Add(connection);
                        }

                        foreach (DmsConnection importedConnection in importedConnections)
                        {
                            ConnectionSerializer.ResetDBNullFields(importedConnection);
                            //Change GUID
                            importedConnection.ConnectionSettings[0].UniqueId = Guid.NewGuid().ToString("P");
                            // An imported connection never arrives as default. Default is set
                            // through Set Default or the add flow.
                            if (importedConnection.ConnectionSettings[0].IsDefault) //Ensure Default is false
                                importedConnection.ConnectionSettings[0].IsDefault = false;

                            // The import is staged, not listed. It joins the list only when
                            // AddConnection runs, and a later staging replaces it.
                            this._newConnection = new ConnectionBinder(importedConnection);
                        }

                        this.initialDirectory = Path.GetDirectoryName(filepath);

                        (sender as System.Windows.Forms.Button).IsAccessible = true;
                    }
                    catch (Exception ex)
                    {
                        if (this.ReportError != null)
                            ReportError(LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FailedRead, filepath));
                        //Error logging
                        Error.Exception("Error importing DMS connection.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the add new connection event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_AddNewConnection(object sender, EventArgs e)
        {
            if (this.CreateNewConnection != null)
            {
                DmsConnection conn;
                this.CreateNewConnection(out conn);

                if (conn != null)
                {
                    // The new connection is staged the same way as an import and is added on
                    // AddConnection.
                    this._newConnection = new ConnectionBinder(conn);

                    (sender as System.Windows.Forms.Button).IsAccessible = true;
                }
            }
        }

        /// <summary>
        /// Removes the selected connection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_RemoveConnection(object sender, EventArgs e)
        {
            // With no confirm handler, removal goes ahead without asking.
            bool confirmRemove = true;
            if (this.ConfirmRemoveConnection != null)
                confirmRemove = this.ConfirmRemoveConnection();

            if (confirmRemove)
            {
                //Remove Selected.
                ConnectionBinder currentSelectedConnection = ((ConnectionBinder)view.CurrentSelectedConnection);

                string connectionId = currentSelectedConnection.Connection.UniqueId;
                DmsConnectionTypes type = EnumHelper.StringToEnum<DmsConnectionTypes>(currentSelectedConnection.Connection.ConnectionSettings[0].ConnectionType);
                this.removeConnectionSettings(connectionId, type);

                // selectedConnections is the caller's own list, so the caller sees this removal.
                this.selectedConnections.Remove(currentSelectedConnection.Connection);
                view.ConnectionListRemove(currentSelectedConnection.Connection.UniqueId);

                // The mapping item is kept after removal so its port is still known for the
                // default handover below.
                PortsMapping.MappingItem removeItem = _portsMapping.FindByUID(currentSelectedConnection.Connection.UniqueId);
                if (removeItem != null)
                {
                    _portsMapping.Remove(currentSelectedConnection.Connection.UniqueId);
                }

                //Change selected.
                this.updateSelectedConnectionsView();

                //change a port to satisfy the need to have a default port for the user
                if (currentSelectedConnection.IsDefault
                    && ChangeActiveConnection != null
                    && removeItem != null)
                {
                    // The removed connection was the default, so its port is handed back with
                    // shutdown set.
                    this.ChangeActiveConnection(removeItem.listeningPort, true);
                }

                view.SetChanged();
            }
        }

        private void removeConnectionSettings(string connectionId, DmsConnectionTypes connectionType)
        {
            if (connectionType != DmsConnectionTypes.BatchFileFixed && connectionType != DmsConnectionTypes.BatchFileDelimited)
            {
            }
        }

        /// <summary>
        /// Sets the selected connections to be the default connections.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_SetDefaultConnection(object sender, EventArgs e)
        {
            // A connection that is already default is ignored.
            if (view.CurrentSelectedConnection != null && !((ConnectionBinder)view.CurrentSelectedConnection).IsDefault)
            {
                PortsMapping portsMapping = new PortsMapping();

                string uid = ((ConnectionBinder)view.CurrentSelectedConnection).Connection.UniqueId;
                string port = portsMapping.FindByUID(uid).listeningPort;
                bool changeAllow = true;
                // Enum.Parse is case-sensitive and throws ArgumentException for a type name that
                // is not in DmsConnectionTypes.
                DmsConnectionTypes connectionType = (DmsConnectionTypes)Enum.Parse(typeof(DmsConnectionTypes), ((ConnectionBinder)view.CurrentSelectedConnection).Connection.ConnectionSettings[0].ConnectionType);

                // Service clients cannot make batch-file or MMP connections the default.
                if (ClientConfig.ConnectsToService)
                {
                    if (connectionType == DmsConnectionTypes.BatchFileFixed || connectionType == DmsConnectionTypes.BatchFileDelimited
                        || connectionType == DmsConnectionTypes.MmpConnectToServer || connectionType == DmsConnectionTypes.MmpListenForConnection || connectionType == DmsConnectionTypes.MmpFileTransfer)
                        changeAllow = false;
                }

                if (this.ChangeActiveConnection != null && changeAllow)
                {
                    bool setcur = true;
                    // A non-admin service client cannot take over a port whose current default
                    // belongs to another client key.
                    if (ClientConfig.ConnectsToService && !ClientConfig.IsAdmin)
                    {
                        foreach (ConnectionBinder binder in view.ConnectionList)
                        {
                            string uid1 = binder.Connection.UniqueId;
                            PortsMapping.MappingItem mapped = portsMapping.FindByUID(uid1);
                            if (mapped.listeningPort == port
                                && mapped.ClientUniqueKey != ClientConfig.key.ToString()
                                && binder.IsDefault)
                            {
                                setcur = false;
                            }
                        }
                    }
                    if (setcur)
                    {
                        foreach (
                            ConnectionBinder binder in view.ConnectionList)
                        {
                            string uid1 = binder.Connection.UniqueId;
                            PortsMapping.MappingItem mapped = portsMapping.FindByUID(uid1);
                            string port1 = portsMapping.FindByUID(uid1).listeningPort;
                            // Only entries on the same port lose the flag, and WebSocket entries
                            // keep theirs. Example: A (port X, HTTP, default), B (port X,
                            // WebSocket, default) and selected C on port X gives A cleared, B kept
                            // and C default.
                            if (!SupportedProtocols.Is(mapped.protocol, SupportedProtocols.WebSocket) 
                                && mapped.listeningPort == port)
                                binder.IsDefault = false;
                        }

                        // mark the selected connection as external service default (reflected in view.ConnectionList)
                        ((ConnectionBinder)view.CurrentSelectedConnection).IsDefault = true;

                        // Refresh the UI
                        this.updateSelectedConnectionsView();

                        //save the changes
                        view.SetChanged();

                        //change the active port to be the one with UID
                        this.ChangeActiveConnection(port, false);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the default flag of each listed connection into its dataset.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_AcceptChangesCalled(object sender, EventArgs e)
        {
            // Until this runs, default changes exist only in the binders and the stored settings
            // keep their old flags.
            foreach (ConnectionBinder binder in view.ConnectionList)
            {
                binder.IsDefaultDataset = binder.IsDefault;
            }
        }

        /// <summary>
        /// Sets up a new _newConnection for the selected connection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_PreconfiguredConnectionChanged(object sender, EventArgs e)
        {
            if (view.CurrentPreconfiguredConnection != null)
            {
                //Set up a new _newConnection.
                DmsConnection clone = (DmsConnection)((ConnectionBinder)view.CurrentPreconfiguredConnection).Connection.Copy();
                //Change UID.
                clone.ConnectionSettings[0].UniqueId = Guid.NewGuid().ToString("P");

                this._newConnection = new ConnectionBinder(clone);
            }

            this.setPreconfiguredAddState();
        }

        /// <summary>
        /// Updates the presets connections list when the franchise changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_FranchiseChanged(object sender, EventArgs e)
        {
            // The presets are cleared even when no franchise is selected, so presets of the
            // previous franchise never remain.
            view.PreconfiguredConnections.Clear();

            // sender must be the franchise ComboBox. Any other sender makes the cast throw
            // InvalidCastException.
            if (this.ChangeFranchise != null && ((System.Windows.Forms.ComboBox)sender).SelectedItem != null)
            {
                //Update the franchise
                string franchiseCode = Products.GetFranchiseCode(((System.Windows.Forms.ComboBox)sender).SelectedItem.ToString());
                // The listener receives the franchise code, not the display text.
                this.ChangeFranchise(franchiseCode);

                //Update presets between franchises.
                foreach (DmsConnection connection in PresetConnectionSettings.Instance[franchiseCode])
                {
                    ConnectionBinder binder = new ConnectionBinder(connection);
                    view.PreconfiguredConnections.Add(binder);
                }
            }
        }

        /// <summary>
        /// Handles the logic for the AddConnection button which is haning in cases to create a connection out of an automatically selected preset, adding a new one, and editing an existing one.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_AddConnection(object sender, EventArgs e)
        {
            try
            {
                // Null means the selected connection is being edited. Otherwise a staged preset,
                // new or imported connection is added.
                if (this._newConnection == null)
                {
                    // Edit and add
                    var edittedConnection = (ConnectionBinder)view.CurrentSelectedConnection;
                    edittedConnection.Name = view.CurrentConnectionSettingsName;

                    // The mapping is updated first, so the loops below and the later list refresh
                    // read the new port, protocol and key.
                    _portsMapping.Edit(
                        view.CurrentSelectedFranchise as string,
                        view.CurrentMicrocatUser.ToString(),
                        view.CurrentMicrocatPort.ToString(),
                        edittedConnection.Connection.UniqueId,
                        view.CurrentMicrocatProtocol.ToString(),
                        view.CurrentMicrocatIp.ToString(),
                        view.CurrentMicrocatClientKey.ToString()
                    );

                    // The flag is captured before it may be cleared below, so the active port can
                    // still follow this connection afterwards.
                    var willBeDefault = edittedConnection.IsDefault;

                    if (!SupportedProtocols.IsCurrentProtocol(view, SupportedProtocols.WebSocket))
                    {
                        foreach (ConnectionBinder binder in view.ConnectionList)
                        {
                            PortsMapping.MappingItem mapped = _portsMapping.FindByUID(binder.Connection.UniqueId);
                            // When HTTPS is chosen, every other HTTPS mapping takes the same IP
                            // and client key, so all HTTPS entries share one endpoint.
                            if (SupportedProtocols.IsCurrentProtocol(view, SupportedProtocols.HTTPS)
                                && SupportedProtocols.Is(mapped.protocol, SupportedProtocols.HTTPS)
                                && mapped.connectionUID != edittedConnection.Connection.UniqueId)
                            {
                                _portsMapping.Edit(
                                    mapped.franchise,
                                    mapped.name,
                                    mapped.listeningPort,
                                    mapped.connectionUID,
                                    mapped.protocol,
                                    view.CurrentMicrocatIp.ToString(),
                                    view.CurrentMicrocatClientKey.ToString()
                                );
                            }
                        }
                    }

                    // A non-WebSocket connection loses its default flag when an active-connection
                    // listener exists. The listener is still told the new port through
                    // willBeDefault.
                    if (!SupportedProtocols.IsCurrentProtocol(view, SupportedProtocols.WebSocket) && edittedConnection.IsDefault && ChangeActiveConnection != null) //transform to be not default
                    {
                        edittedConnection.IsDefault = false;
                    }

                    view.ConnectionListEdit(
                        edittedConnection.IsDefault,
                        view.CurrentMicrocatPort.ToString(),
                        edittedConnection.Name,
                        edittedConnection.Connection.UniqueId,
                        edittedConnection,
                        view.CurrentMicrocatProtocol.ToString(),
                        view.CurrentMicrocatClientKey.ToString()
                    );

                    //datasource remove added item, and add the new one.
                    foreach (DmsConnection con in selectedConnections)
                    {
                        if (con.UniqueId == edittedConnection.Connection.UniqueId)
                        {
                            // The loop ends right after the list is changed, before the enumerator
                            // can throw InvalidOperationException. The replacement moves to the
                            // end of the list.
                            selectedConnections.Remove(con);
                            selectedConnections.Add(edittedConnection.Connection);
                            break;
                        }
                    }

                    this.updateSelectedConnectionsView();

                    view.SetChanged();

                    if (willBeDefault && ChangeActiveConnection != null)//port changed to be tied with selected connection
                    {
                        this.ChangeActiveConnection(view.CurrentMicrocatPort.ToString(), false);
                    }
                }
                else
                {
                    // if a preconfigured connection was added either automatically via user work flow, or intentionally clicking Add Connection button… 
                    // let's add it to the list, and perform any default logic
                    foreach (var product in Products.List)
                    {
                        // Any "product: " prefix is stripped so repeated adds do not stack
                        // prefixes. Example: "P: Main" becomes "Main" and then "F: Main" for
                        // franchise F.
                        this._newConnection.Name = this._newConnection.Name.Replace(product + ": ", "");
                    }

                    this._newConnection.Name = $"{view.CurrentSelectedFranchise}: {this._newConnection.Name}";

                    // The user is appended only when the name does not already contain it.
                    // Example: "F: Main - u1".
                    if (view.CurrentMicrocatUser != null && !this._newConnection.Name.Contains(view.CurrentMicrocatUser.ToString()))
                    {
                        this._newConnection.Name += $" - {view.CurrentMicrocatUser}";
                    }

                    // Each suffix is built from the unsuffixed name, giving "F: Main", "F: Main
                    // (2)", "F: Main (3)". The comparison is case-sensitive and rescans the whole
                    // list on each try.
                    var iterate = 2;
                    var name = this._newConnection.Name;
                    while (true)
                    {
                        var noconflict = true;
                        foreach (ConnectionBinder conn in view.ConnectionList)
                        {
                            if (conn.Name == this._newConnection.Name)
                                noconflict = false;
                        }

                        if (noconflict)
                            break;

                        this._newConnection.Name = name + " (" + iterate.ToString() + ")";
                        iterate++;
                    }

                    // A new mapping always takes this client's own key, not the key shown in the
                    // view. A null IP is stored as an empty string.
                    _portsMapping.Add(
                        view.CurrentSelectedFranchise.ToString(),
                        view.CurrentMicrocatUser?.ToString() ?? "",
                        view.CurrentMicrocatPort.ToString(),
                        this._newConnection.Connection.UniqueId,
                        SupportedProtocols.IfCurrentProtocolNullDefault(view),
                        view.CurrentMicrocatIp?.ToString() ?? "",
                        ClientConfig.key.ToString()
                    );

                    foreach (ConnectionBinder binder in view.ConnectionList)
                    {
                        PortsMapping.MappingItem mapped = _portsMapping.FindByUID(binder.Connection.UniqueId);
                        // This applies the same HTTPS endpoint sharing as the edit path. The HTTPS
                        // check alone keeps WebSocket entries out.
                        if (SupportedProtocols.IsCurrentProtocol(view, SupportedProtocols.HTTPS)
                            && SupportedProtocols.Is(mapped.protocol, SupportedProtocols.HTTPS)
                            && mapped.connectionUID != this._newConnection.Connection.UniqueId)
                        {
                            _portsMapping.Edit(
                                mapped.franchise,
                                mapped.name,
                                mapped.listeningPort,
                                mapped.connectionUID,
                                mapped.protocol,
                                view.CurrentMicrocatIp?.ToString() ?? "",
                                view.CurrentMicrocatClientKey.ToString()
                            );
                        }
                    }

                    //assume new connection is intended to become default if the protocol is websocket
                    if (SupportedProtocols.IsCurrentProtocol(view, SupportedProtocols.WebSocket))
                    {
                        // Only the binder is flagged here. The row is added as not default, and
                        // the refresh below redraws it with this flag.
                        this._newConnection.IsDefault = true;
                    }

                    view.ConnectionListAdd(
                        false, //must not add as default because the function message the UI and break things
                        view.CurrentMicrocatPort.ToString(),
                        this._newConnection.Name,
                        this._newConnection.Connection.UniqueId,
                        this._newConnection,
                        SupportedProtocols.IfCurrentProtocolNullDefault(view),
                        ClientConfig.key.ToString()
                    );

                    // The caller's list receives the connection too.
                    this.selectedConnections.Add(this._newConnection.Connection);

                    this.updateSelectedConnectionsView();

                    view.SetChanged();

                    if (this._newConnection.IsDefault && this.ChangeActiveConnection != null)
                    {
                        this.ChangeActiveConnection(
                            view.CurrentMicrocatPort.ToString(),
                            false
                        );
                    }
                }

                // Clearing this makes the next Add an edit unless something is staged again. An
                // exception skips this line and leaves the staged connection in place.
                this._newConnection = null;
            }
            catch (Exception ex)
            {
                //Error logging
                Error.Exception("Error Add/Edit DMS connection.", ex);
            }
        }

        /// <summary>
        /// Updates the current view with the selected connection's values.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_SelectedConnectionChanged(object sender, EventArgs e)
        {
            this.updateSelectedConnectionsView();
        }

        /// <summary>
        /// Updates the view with the selected connections.
        /// </summary>
        private void updateSelectedConnectionsView()
        {
            try
            {
                //Default connection check

                bool found = false;
                if (view.ConnectionList.Count > 0)
                {
                    foreach (ConnectionBinder connection in view.ConnectionList)
                    {
                        if (connection.IsDefault)
                        {
                            found = true;
                            break;
                        }
                    }

                    // A direct client always has one default while the list is non-empty: the
                    // first row is flagged in both binder and data. Service clients may have no
                    // default.
                    if (!ClientConfig.ConnectsToService && !found)
                    {
                        //no default connection for Microcat Direct, set the first connection to the default one
                        ((ConnectionBinder)view.ConnectionList[0]).IsDefault = true;
                        ((ConnectionBinder)view.ConnectionList[0]).IsDefaultDataset = true;
                        view.UpdateSelectedConnections();
                    }
                }

                //Set selected caption.
                if (view.CurrentSelectedConnection != null)
                {
                    // Editing needs admin rights or a matching client key in the view. Everyone
                    // else can still export.
                    if (ClientConfig.IsAdmin || view.CurrentMicrocatClientKey.ToString() == ClientConfig.key.ToString())
                    {
                        view.SettingsButtonIsEnabled = true;
                        view.ExportButtonIsEnabled = true;
                        view.RemoveButtonIsEnabled = true;
                        view.SetasDefaultButtonIsEnabled = !((ConnectionBinder)view.CurrentSelectedConnection).IsDefault;
                    }
                    else
                    {
                        view.SettingsButtonIsEnabled = false;
                        view.ExportButtonIsEnabled = true;
                        view.SetasDefaultButtonIsEnabled = false;
                        view.RemoveButtonIsEnabled = false;
                    }
                }
                else
                {
                    view.SettingsButtonIsEnabled = false;
                    view.ExportButtonIsEnabled = false;
                    view.SetasDefaultButtonIsEnabled = false;
                    view.RemoveButtonIsEnabled = false;
                }

                // Every row is redrawn from its mapping, so each listed connection must have a
                // mapping entry.
                foreach (ConnectionBinder connection in view.ConnectionList)
                {
                    PortsMapping.MappingItem name = _portsMapping.FindByUID(connection.Connection.UniqueId);

                    view.ConnectionListEdit(connection.IsDefault,
                        name.listeningPort,
                        connection.Name,
                        connection.Connection.UniqueId,
                        connection,
                        name.protocol,
                        name.ClientUniqueKey
                        );

                    if(!found && this.ChangeActiveConnection != null)
                    {
                        found = true;
                    }
                }

                view.UpdateSelectedConnections();
            }
            catch (Exception ex)
            {
                //Error logging
                Error.Exception("Error updateSelectedConnectionsView.", ex);
            }
        }

        /// <summary>
        /// Sets the enabled state of the add button based on the list of selected connections.
        /// </summary>
        private void setPreconfiguredAddState()
        {
            if (view.CurrentPreconfiguredConnection != null)
            {
                view.AddButtonIsEnabled = true;
            }
            else
            {
                view.AddButtonIsEnabled = false;
            }
        }

        #endregion

        /// <summary>
        /// This wraps a connection for the lists. The shown default flag is kept apart from the
        /// stored one until IsDefaultDataset is written.
        /// </summary>
        public class ConnectionBinder
        {

            private bool isDefault;
            private DmsConnection connection;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="connection"></param>
            public ConnectionBinder(DmsConnection connection)
            {
                this.connection = connection;
                // Every connection must have at least one settings row, because all members read
                // row 0.
                this.isDefault = connection.ConnectionSettings[0].IsDefault;
            }

            /// <summary>
            /// Gets the wrapped connection.
            /// </summary>
            public DmsConnection Connection
            {
                get
                {
                    return connection;
                }
            }

            /// <summary>
            /// Gets the name of the connection.
            /// </summary>
            public string Name
            {
                get
                {
                    return connection.ConnectionSettings[0].Name;
                }
                set
                {
                    connection.ConnectionSettings[0].Name = value;
                }
            }

            /// <summary>
            /// Gets or sets whether or not the connection is the default.
            /// </summary>
            public bool IsDefault
            {
                get
                {
                    return this.isDefault;
                }
                set
                {
                    this.isDefault = value;
                }
            }

            /// <summary>
            /// This is the stored flag. It can differ from IsDefault until changes are accepted.
            /// </summary>
            public bool IsDefaultDataset
            {
                get
                {
                    return this.connection.ConnectionSettings[0].IsDefault;
                }
                set
                {
                    this.connection.ConnectionSettings[0].IsDefault = value;
                }
            }

            /// <summary>
            /// Gets a formatted display name for the connection.
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // The "(Default)" suffix follows the binder flag, not the stored one.
                if (this.isDefault)
                {
                    return connection.ConnectionSettings[0].Name + " (" + LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Default) + ")";
                }
                else
                {
                    return connection.ConnectionSettings[0].Name;
                }
            }
        }


    }
}
