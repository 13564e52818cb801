/*
 * A WinForms user control that serves as the view for DMS connection preferences. It lists
 * connections in a grid and passes button clicks, grid events and events from a
 * ConnectionSettingsForm dialog on as IDmsPreferencesView events. Most view properties read or
 * write controls on that dialog, or cells of the selected grid row; the cells are Status,
 * Protocol, Port, Description, ID, connection object and client key, in that order. The grid is
 * filled through ConnectionListAdd, ConnectionListEdit and ConnectionListRemove, and isChanged
 * tracks unsaved edits between SetChanged and AcceptChanges.
 */
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.UI
{
    /// <summary>
    /// Summary description for DmsPreferencesControl.
    /// </summary>
    public partial class DmsPreferencesControl : UserControl, IDmsPreferencesView
    {
        // Member Variables
        private bool isChanged;
        /// <summary>
        /// True only while UpdateSelectedConnections is refreshing the grid. The RowStateChanged
        /// handler checks it so that selection changes caused by the refresh are not passed on as
        /// SelectedConnectionChanged.
        /// </summary>
        private bool isUpdating; // indicates that preference view is updating itself

        /// <summary>
        /// A single dialog, built once in the constructor, is reused for adding and editing. It is
        /// given this control, and the internal connectionSettings_* handlers below re-raise its
        /// events as this view's events.
        /// </summary>
        private ConnectionSettingsForm connectionSettings;

        #region Constructors

        public DmsPreferencesControl()
        {
            connectionSettings = new ConnectionSettingsForm(this);
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            isChanged = false;
        }
        #endregion Constructors

        #region Event Handlers

        private void DmsPreferencesControl_Load(object sender, EventArgs e)
        {
            // Reading the configuration and translating are skipped in the designer.
            if (!this.DesignMode)
            {
                // In WS-only mode the Status, Protocol and Port columns and the Start button are
                // hidden. The other three bottom buttons are widened to 156 and spaced 6 apart:
                // Delete stays at its designer Left of 6, Export goes to 6+156+6=168 and Settings
                // to 168+156+6=330.
                if (ApplicationConfigSettings.IsWSOnly)
                {
                    this.gridViewConnectionsList.Columns[0].Visible = false;
                    this.gridViewConnectionsList.Columns[1].Visible = false;
                    this.gridViewConnectionsList.Columns[2].Visible = false;
                    buttonSetAsDefault.Visible = false;
                    buttonDelete.Width = buttonExport.Width = buttonSettings.Width = 156;
                    buttonExport.Left = 168;
                    buttonSettings.Left = 330;
                }
                translate();
            }
        }

        #region Lexicon
        /// <summary>
        /// Each member carries a numeric lexicon id and English fallback text, which
        /// GetLexiconizedDescription looks up. Running is not applied here; ConnectionListAdd and
        /// ConnectionListEdit use it for the Status cell.
        /// </summary>
        private enum LexiconText
        {
            [LexiconDescription(8390, "Available connections")]
            CurrentConnections,

            [LexiconDescription(1335, "Running")]
            Running,

            [LexiconDescription(6183, "Add New")]
            AddNew,

            [LexiconDescription(5670, "Settings...")]
            Settings,

            [LexiconDescription(2986, "Export...")]
            Export,

            [LexiconDescription(1907, "Start")]
            Start,

            [LexiconDescription(366, "Delete")]
            Delete
        }
        #endregion Lexicon

        /// <summary>
        /// Called once from Load, outside design mode. It replaces the designer's English texts;
        /// note that the Start text goes on buttonSetAsDefault.
        /// </summary>
        private void translate()
        {
            labelCurrentConnections.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.CurrentConnections);
            buttonSettings.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Settings);
            buttonExport.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Export);
            buttonSetAsDefault.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Start);
            buttonDelete.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Delete);
            buttonAddConnectionSettings.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.AddNew);
        }

        #endregion Event Handlers

        #region IChangeTracking Implementation
        public event EventHandler PreferenceChanged;
        /// <summary>
        /// Marks the view dirty first, so PreferenceChanged handlers already see IsChanged as true.
        /// </summary>
        public void SetChanged()
        {
            isChanged = true;
            if (PreferenceChanged != null)
            {
                PreferenceChanged.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler AcceptChangesCalled;

        /// <summary>
        /// Raises AcceptChangesCalled before clearing the flag, so handlers can still see IsChanged
        /// as true while they save.
        /// </summary>
        public void AcceptChanges()
        {
            if (AcceptChangesCalled != null)
            {
                AcceptChangesCalled.Invoke(this, EventArgs.Empty);
            }
            isChanged = false;
        }

        public void UpdateSelectedConnections()
        {
            // The finally block clears the flag even if Refresh throws. Otherwise every later
            // selection change would be dropped.
            isUpdating = true;
            try
            {
                gridViewConnectionsList.Refresh();
            }
            finally
            {
                isUpdating = false;
            }
        }

        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
        }
        #endregion IChangeTracking Implementation

        #region IDmsPreferencesView Implementation
        public event EventHandler AddConnection;

        public event EventHandler AddNewConnection;

        public event EventHandler ImportConnection;

        public event EventHandler ShowSettings;

        public event EventHandler ExportConnection;

        public event EventHandler SetDefaultConnection;

        public event EventHandler RemoveConnection;

        public event EventHandler PreconfiguredConnectionChanged;

        public event EventHandler FranchiseChanged;

        public event EventHandler SelectedConnectionChanged;


        #region View Properties
        /// <summary>
        /// Gets the set of preconfigured connections displayed to the user.
        /// </summary>
        /// <value>The preconfigured connections.</value>
        public IList PreconfiguredConnections
        {
            get
            {
                // Returns the combo box's own Items collection, not a copy, so adding to or
                // clearing this list changes the dialog's combo directly.
                return connectionSettings.comboBoxPreconfiguredConnections.Items;
            }
        }

        /// <summary>
        /// Gets the set of connections listed in the grid.
        /// </summary>
        /// <value>The listed connections.</value>
        public IList ConnectionList
        {
            get
            {
                // Builds a new list on each call from the connection-object column, in the grid's
                // current order, which is sorted by port. Changing the returned list does not
                // touch the grid.
                List<object> list = new List<object>();
                foreach (DataGridViewRow row in gridViewConnectionsList.Rows)
                    list.Add(row.Cells[5].Value);
                return list;
            }
        }

        public object CurrentSelectedConnection
        {
            get
            {
                // The grid has MultiSelect off and FullRowSelect on, so at most one row is
                // selected. The getter returns null when none is selected, and the setter below
                // does nothing in that case.
                if (gridViewConnectionsList.SelectedRows.Count > 0)
                    return gridViewConnectionsList.SelectedRows[0].Cells[5].Value;
                else
                    return null;
            }
            set
            {
                if (gridViewConnectionsList.SelectedRows.Count > 0)
                {
                    gridViewConnectionsList.SelectedRows[0].Cells[5].Value = value;
                }
            }
        }

        public object CurrentPreconfiguredConnection
        {
            get
            {
                return connectionSettings.comboBoxPreconfiguredConnections.SelectedItem;
            }
            set
            {
                connectionSettings.comboBoxPreconfiguredConnections.SelectedItem = value;
            }
        }

        public object CurrentSelectedFranchise
        {
            get
            {
                return connectionSettings.comboBoxFranchise.SelectedItem;
            }
            set
            {
                connectionSettings.comboBoxFranchise.SelectedItem = value;
            }
        }


        public object CurrentMicrocatUser
        {
            get
            {
                return connectionSettings.textBoxMicrocatUser.Text;
            }
            set
            {
                connectionSettings.textBoxMicrocatUser.Text = value.ToString();
            }
        }

        public object CurrentMicrocatPort
        {
            get
            {
                // Returns an empty string for the WebSocket protocol and the control's decimal
                // otherwise, so callers may receive either type.
                if (SupportedProtocols.IsCurrentProtocol(this, SupportedProtocols.WebSocket))
                    return string.Empty;
                return connectionSettings.numericMicrocatPort.Value;
            }
            set
            {
                // The value's text is parsed as a decimal. If it does not parse, or lies outside
                // the NumericUpDown range, the exception is swallowed and the previous port stays.
                try
                {
                    connectionSettings.numericMicrocatPort.Value = decimal.Parse(value.ToString());
                }
                catch { }

            }
        }


        public object CurrentMicrocatProtocol
        {
            get
            {
                return connectionSettings.comboBoxProtocol.SelectedItem;
            }
            set
            {
                try
                {
                    connectionSettings.comboBoxProtocol.SelectedItem = value;
                }
                catch { }
            }
        }


        public object CurrentMicrocatIp
        {
            get
            {
                return connectionSettings.textBoxIP.Text;
            }
            set
            {
                try
                {
                    connectionSettings.textBoxIP.Text = value.ToString();
                }
                catch { }
            }
        }

        public object CurrentMicrocatClientKey
        {
            get
            {
                // Column 6 holds the client key, which the double-click handler and RowsAdded
                // compare with ClientConfig.key.
                if (gridViewConnectionsList.SelectedRows.Count > 0)
                    return gridViewConnectionsList.SelectedRows[0].Cells[6].Value;
                else
                    return null;
            }
            set
            {
                if (gridViewConnectionsList.SelectedRows.Count > 0)
                {
                    gridViewConnectionsList.SelectedRows[0].Cells[6].Value = value;
                }
            }
        }

        public string CurrentConnectionSettingsName { get { return connectionSettings.textBoxConnectionName.Text; } set { connectionSettings.textBoxConnectionName.Text = value; } }

        /// <summary>
        /// The setter also enables or disables the preconfigured-connection combo; the getter
        /// reports only the OK button.
        /// </summary>
        public bool AddButtonIsEnabled { get { return connectionSettings.buttonOK.Enabled; } set { connectionSettings.buttonOK.Enabled = value; connectionSettings.comboBoxPreconfiguredConnections.Enabled = value; } }
        public bool AddNewButtonIsEnabled { get { return connectionSettings.buttonAddNew.Enabled; } set { connectionSettings.buttonAddNew.Enabled = value; } }
        public bool ImportButtonIsEnabled { get { return connectionSettings.buttonImport.Enabled; } set { connectionSettings.buttonImport.Enabled = value; } }
        public bool SettingsButtonIsEnabled { get { return buttonSettings.Enabled; } set { buttonSettings.Enabled = value; } }
        public bool ExportButtonIsEnabled { get { return buttonExport.Enabled; } set { buttonExport.Enabled = value; } }
        public bool SetasDefaultButtonIsEnabled { get { return buttonSetAsDefault.Enabled; } set { buttonSetAsDefault.Enabled = value; } }
        public bool RemoveButtonIsEnabled { get { return buttonDelete.Enabled; } set { buttonDelete.Enabled = value; } }

        #endregion View Properties

        #region View Methods

        public void ConnectionListAdd(bool isActive, string port, string name, string ID, object connection, string protocole, string clientKey)
        {
            // A running connection gets the translated Running text in the Status cell. Otherwise
            // the cell is empty.
            string active = isActive ? LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Running) : "";
            // The row holds its values before it is added, so RowsAdded can read them (Mono's
            // Rows.Add(values) fills the cells only after raising it).
            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(gridViewConnectionsList, active, protocole, port, name, ID, connection, clientKey);
            gridViewConnectionsList.Rows.Add(row);
            // The grid is re-sorted by Port after every add. The cells hold strings, so the order
            // is textual: "10000" sorts before "9000".
            this.gridViewConnectionsList.Sort(this.Port, System.ComponentModel.ListSortDirection.Ascending);
        }

        public void ConnectionListEdit(bool isActive, string port, string name, string ID, object connection, string protocole, string clientKey)
        {
            string active = isActive ? LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Running) : "";
            foreach (DataGridViewRow row in gridViewConnectionsList.Rows)
            {
                // The row is matched by the text of its hidden ID cell. Only the first match is
                // updated and its ID is left as it is; if no row matches, nothing changes.
                if (row.Cells["ID"].Value.ToString() == ID)
                {
                    row.Cells[0].Value = active;
                    row.Cells[1].Value = protocole;
                    row.Cells[2].Value = port;
                    row.Cells[3].Value = name;
                    row.Cells[5].Value = connection;
                    row.Cells[6].Value = clientKey;
                    break;
                }
            }

        }

        public void ConnectionListRemove(string id)
        {
            // Removes whichever row is selected, so a row must be selected when this is called.
            gridViewConnectionsList.Rows.RemoveAt(gridViewConnectionsList.SelectedRows[0].Index);
        }
        #endregion View Methods
        #endregion IDmsPreferencesView Implementation

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            PortsMapping p = new PortsMapping();
            // The selected row's ID cell is the key for PortsMapping.FindByUID, and its
            // Description cell fills the name box. The dialog then opens modally in edit mode.
            // This needs a selected row.
            connectionSettings.PortMapping = p.FindByUID(gridViewConnectionsList.SelectedRows[0].Cells[4].Value.ToString());
            CurrentConnectionSettingsName = gridViewConnectionsList.SelectedRows[0].Cells[3].Value.ToString();
            connectionSettings.EditMode = true;
            connectionSettings.ShowDialog(this);
        }

        private void gridViewConnectionsList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The dialog opens only when something subscribes to ShowSettings, although
            // ShowSettings is not raised here.
            if (gridViewConnectionsList.SelectedRows.Count > 0 && ShowSettings != null)
            {
                // Non-admins may open only rows whose client key matches their own. RowsAdded
                // greys out exactly the rows this check refuses.
                if (ClientConfig.IsAdmin || gridViewConnectionsList.SelectedRows[0].Cells[6].Value.ToString() == ClientConfig.key.ToString())
                {
                    PortsMapping p = new PortsMapping();
                    connectionSettings.PortMapping = p.FindByUID(gridViewConnectionsList.SelectedRows[0].Cells[4].Value.ToString());
                    CurrentConnectionSettingsName = gridViewConnectionsList.SelectedRows[0].Cells[3].Value.ToString();
                    connectionSettings.EditMode = true;
                    connectionSettings.ShowDialog(this);
                }
            }
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            if (ExportConnection != null)
                ExportConnection(sender, e);
        }

        private void buttonSetAsDefault_Click(object sender, EventArgs e)
        {
            if (SetDefaultConnection != null)
                SetDefaultConnection(sender, e);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (RemoveConnection != null)
                RemoveConnection(sender, e);
        }

        private void gridViewConnectionsList_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Changes made during UpdateSelectedConnections are ignored, and only changes that
            // include the Selected flag are passed on.
            if (SelectedConnectionChanged != null && !isUpdating)
            {
                if ((e.StateChanged & DataGridViewElementStates.Selected) != 0)
                {
                    // Passed on once the grid is done: Mono's grid raises this with the row's
                    // whole state and before SelectedRows holds the row.
                    BeginInvoke(SelectedConnectionChanged, sender, e);
                }
            }
        }

        private void buttonAddConnectionSettings_Click(object sender, EventArgs e)
        {
            // Add mode starts from a new mapping item. Its listening port comes from the
            // ListeningPort app setting, which is null if that key is missing.
            connectionSettings.EditMode = false;
            PortsMapping.MappingItem item = new PortsMapping.MappingItem();
            // ConfigurationManager.AppSettings returns null for an absent key, and that null is
            // stored unchanged.
            item.listeningPort = System.Configuration.ConfigurationManager.AppSettings["ListeningPort"];
            connectionSettings.PortMapping = item;
            connectionSettings.ShowDialog(this);
        }

        /// <summary>
        /// This handler and the ones after it re-raise a dialog event under this view's matching
        /// event. They pass the sender and arguments unchanged and do nothing when there are no
        /// subscribers.
        /// </summary>
        internal void connectionSettings_FranchiseChanged(object sender, EventArgs e)
        {
            if (FranchiseChanged != null)
            {
                FranchiseChanged(sender, e);
            }
        }
        internal void connectionSettings_SelectedPresetChanged(object sender, EventArgs e)
        {
            if (PreconfiguredConnectionChanged != null)
            {
                this.PreconfiguredConnectionChanged(sender, e);
            }
        }

        internal void connectionSettings_AddConnection(object sender, EventArgs e)
        {
            if (AddConnection != null)
            {
                this.AddConnection(sender, e);
            }
        }

        internal void connectionSettings_AddNew(object sender, EventArgs e)
        {
            if (AddNewConnection != null)
                this.AddNewConnection(sender, e);
        }

        internal void connectionSettings_Import(object sender, EventArgs e)
        {
            if (ImportConnection != null)
                this.ImportConnection(sender, e);
        }

        /// <summary>
        /// An edit request from the dialog surfaces as ShowSettings.
        /// </summary>
        internal void connectionSettings_EditDMS(object sender, EventArgs e)
        {
            if (ShowSettings != null)
                this.ShowSettings(sender, e);
        }

        private void gridViewConnectionsList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Colouring applies only when the client connects to the service. It reads the row at
            // e.RowIndex, which works because ConnectionListAdd adds one row at a time.
            if (ClientConfig.ConnectsToService)
            {
                //row color management for outside connections
                string type = ((DmsPreferencesPresenter.ConnectionBinder)gridViewConnectionsList.Rows[e.RowIndex].Cells[5].Value).Connection.ConnectionSettings[0].ConnectionType;
                // The first connection setting's ConnectionType must be the name of a
                // DmsConnectionTypes member; any other name makes Enum.Parse throw.
                DmsConnectionTypes dmsType = (DmsConnectionTypes)Enum.Parse(typeof(DmsConnectionTypes), type);
                // The switch has only a default branch, so every connection type gets the same
                // grey-out rule.
                switch (dmsType)
                {
                    default:
                        // Non-admins see rows with another client's key in grey. These are the
                        // same rows the double-click handler refuses to open.
                        if (!ClientConfig.IsAdmin && gridViewConnectionsList.Rows[e.RowIndex].Cells[6].Value.ToString() != ClientConfig.key.ToString())
                            gridViewConnectionsList.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.LightSlateGray;
                        break;
                }
            }
        }
    }
}
