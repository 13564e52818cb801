/*
 * Connects the DMS integration core to the WinForms UI: it implements IIntegrationView and turns
 * presenter events into modal dialogs, the preferences window and the transfer list window. One
 * owner form, mainForm, is the anchor for everything. Calls that arrive on another thread are
 * moved onto its UI thread with Invoke, it is disabled while a child form is up, and its Activated
 * event closes that child. The field currentFormWindow tracks the form now in front, and most
 * file, folder and setup dialogs use it as their owner. loadDmsView picks a settings control and
 * builds its presenters for each connection type, and every transfer sequence shares the same
 * three add-field handlers.
 */
namespace Belrera.DMSIntegration.UI
{
	using Data;
	using Belrera.DMSIntegration.Core;
	using Belrera.DMSIntegration.Core.AddField;
	using Belrera.DMSIntegration.MMP;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Windows.Forms;
	using UI.SetupWizard;
	using Belrera.Common;
	using Belrera.Common.Languages;
	using Belrera.Common.UI;
	using BOM;

    /// <summary>
    /// Implements IIntegrationView, but two of its members, ServerPort and Username, are not
    /// supported and throw.
    /// </summary>
    public class IntegrationViewManager : IIntegrationView
	{
		/// <summary>
		/// Keys for the user-facing text shown by this class; each value becomes display text
		/// through LexiconDescriptionAttribute.GetLexiconizedDescription.
		/// </summary>
		private enum LexiconText
		{
			[LexiconDescription(2730, "All Files")]
			AllFiles,

			[LexiconDescription(6494, "XML Files")]
			XmlFiles,

			[LexiconDescription(6540, "Microcat DMS Preferences")]
			TermPrefFiles,

			[LexiconDescription(6192, "Are you sure you want to delete this DMS connection?")]
			ConfirmRemoveDMS,

			[LexiconDescription(6193, "Are you sure you want to delete this Part Locator service?")]
			ConfirmRemovePartLocator,

			[LexiconDescription(6214, "Clear transferred items from the list?")]
			ClearAfterTransfer,

			[LexiconDescription(4542, "Connection Successful.")]
			TestConnectionSuccess,

			[LexiconDescription(4544, "Connection to DMS failed.")]
			TestConnectionFailed,

			[LexiconDescription(6207, "Cannot rename DMS connection. A DMS connection with the name you specified already exists. Specify a different name.")]
			RenameDmsNameAlreadyExists,

			[LexiconDescription(6182, "A shortcut already exists for this action. Do you wish to replace it?")]
			ShortcutAlreadyExists
		}

		/// <summary>
		/// Signature of the ChangeFranchise event; the handler receives this manager together with
		/// the newly chosen franchise.
		/// </summary>
		public delegate void ChangeFranchiseDelegate(IntegrationViewManager integrationView, string franchise);

		/// <summary>
		/// Signature of the ChangeActiveConnection event;
		/// dmsPreferencesPresenter_ChangeActiveConnection fills the first argument from the port
		/// value the preferences presenter passes in.
		/// </summary>
		public delegate bool ChangeActiveConnectionDelegate(string franchise, bool shutdown);

		/// <summary>
		/// The owner form becomes mainForm, which is used as the thread-sync control, the owner of
		/// message boxes and the form disabled while children are shown; the new DmsManager is
		/// given this instance as its view.
		/// </summary>
		public IntegrationViewManager(Form owner, PortsMapping portsMapping)
		{
			this.mainForm = owner;
			// The DmsManager is built here once; nothing else in the class assigns _dmsManager, so
			// every later use refers to this instance.
			this._dmsManager = new DmsManager(this);
			this._portsMapping = portsMapping;
			this._advancedPreferences = new AdvancedPreferences();
		}

		public bool ServersStarted
		{
			get { return this.serversStarted; }
			set { this.serversStarted = value; }
		}

		public DmsManager DmsManager
		{
			[DebuggerStepThrough]
			get { return this._dmsManager; }
		}

		/// <summary>
		/// Runs the integration preferences dialog modally. The DMS presenter's handlers are
		/// attached before the dialog shows and detached after it closes. During the dialog,
		/// currentFormWindow points at the preferences form, so file and folder pickers opened from
		/// its events are owned by it.
		/// </summary>
		public void ShowIntegrationPreferences()
		{
			var view = new IntegrationPreferencesForm();
			var presenter = new IntegrationPreferencesPresenter(view);
			var dmsPreferencesPresenter = CreateDmsPresenter(view, _portsMapping);
			// Disables mainForm and hooks its Activated event; EnableForm below reverses both once
			// ShowDialog returns.
			DisableForm();
			this.currentFormWindow = view;
			view.ShowDialog(this.mainForm);
			EnableForm();
			// Clearing the reference means showingTransferWindow is false afterwards and
			// keystrokeConnectionPresenter_SelectDMSApplication will not open its wizard until
			// another form becomes current.
			this.currentFormWindow = null;
			// Detaching the handlers after the dialog leaves the presenter with no references back
			// to this manager's handlers.
			UnhookDmsPresenter(dmsPreferencesPresenter);
		}
		/// <summary>
		/// The form now in front. It owns child dialogs and is the target of closeCurrentForm and
		/// closeTransferWindow. It may be mainForm itself, which happens when a transfer list is
		/// hidden, and closeCurrentForm skips that case.
		/// </summary>
		private Form currentFormWindow;
		private bool serversStarted;
		private Form mainForm;
		/// <summary>
		/// Selects the preset connection settings through
		/// PresetConnectionSettings.Instance[franchiseCode] and is passed to every sequence,
		/// add-field and web-service presenter built here.
		/// </summary>
		private string franchiseCode;

		public string FranchiseCode
		{
			get { return franchiseCode; }
			set { franchiseCode = value; }
		}

		/// <summary>
		/// Both accessors throw NotSupportedException, so callers holding this object as an
		/// IIntegrationView must not read or write the port.
		/// </summary>
		int IIntegrationView.ServerPort
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Like ServerPort, both accessors throw NotSupportedException.
		/// </summary>
		string IIntegrationView.Username
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Exposes mainForm so callers can check InvokeRequired and marshal work onto its UI
		/// thread.
		/// </summary>
		public Control ThreadSynchronizationControl
		{
			get { return mainForm; }
		}


		/// <summary>
		/// Returns true only when the user picks Yes; any other result, such as closing the box,
		/// gives false.
		/// </summary>
		public bool ShowYesNoDialog(string message)
		{
			return MessageBoxTranslated.BaseInstance.ShowDialog(mainForm, message, null, MessageBoxTranslated.ButtonModeEnum.Yes_No, MessageBoxIcon.None, true) == DialogResult.Yes;
		}

		public void ShowOkDialog(string message)
		{
			MessageBoxTranslated.BaseInstance.ShowDialog(mainForm, message, null, MessageBoxTranslated.ButtonModeEnum.OK, MessageBoxIcon.None, true);
		}
		private Belrera.DMSIntegration.Core.DmsManager _dmsManager;
		private Belrera.DMSIntegration.Core.PortsMapping _portsMapping;
		private Belrera.DMSIntegration.Core.AdvancedPreferences _advancedPreferences;

		/// <summary>
		/// Opens a transfer list for one order. It may be called off the UI thread, in which case
		/// it re-runs itself synchronously through mainForm.Invoke with the same arguments and
		/// returns. Any transfer list already showing is closed first, then the new presenter is
		/// wired up, and the list is shown and the transfer started according to the connection's
		/// first keystroke settings row.
		/// </summary>
		public void ShowTransferWindow(DmsConnection dmsConnection, Order order, ITransferElement header,
			                           List<ITransferItemElement> items, ITransferElement footer)
		{
			if (this.mainForm.InvokeRequired)
			{
				this.mainForm.Invoke(new showTransferWindowDelegate(ShowTransferWindow), new object[] { dmsConnection, order, header, items, footer });
				return;
			}

			// Closes only a live TransferListForm, so a preferences dialog that happens to be
			// current is left alone.
			if (showingTransferWindow())
				closeTransferWindow();

			// Set to mainForm first so that, if the list stays hidden, closeCurrentForm finds
			// mainForm and does nothing.
			this.currentFormWindow = this.mainForm;
			var transferListForm = new TransferListForm();
			var presenter = new TransferListPresenter(transferListForm, dmsConnection, order, header, items, footer);
			// ClearList brings the list forward, ChangeOptions reopens the connection settings,
			// DmsClosed closes the current form and ViewClosed re-enables mainForm.
			presenter.ClearList += transferListPresenter_ClearList;
			presenter.ChangeOptions += transferListPresenter_ChangeOptions;
			presenter.DmsClosed += transferListPresenter_DmsClosed;
			presenter.ViewClosed += transferListPresenter_ViewClosed;
			// KeystrokeSettings must hold at least one row, because only row 0's flags are read
			// here.
			if (dmsConnection.KeystrokeSettings[0].HideTransferList == false)
			{
				this.currentFormWindow = transferListForm;
				// The disable happens only when the list is shown;
				// transferListPresenter_ViewClosed calls EnableForm to undo it.
				DisableForm();
				transferListForm.Show();
				// Raises the new list window above other applications once its handle exists after
				// Show.
				Win32APIHelper.SetForegroundWindow(transferListForm.Handle);
			}
			// This check is independent of HideTransferList. For example, with HideTransferList
			// true and InitiateTransferAutomatically true, the transfer starts with no list
			// visible and mainForm still enabled.
			if (dmsConnection.KeystrokeSettings[0].InitiateTransferAutomatically)
			{
				presenter.StartTransfer();
			}
		}

		/// <summary>
		/// Closes, disposes and forgets the current form. It reuses DisableFormDelegate for Invoke
		/// only because that delegate has the matching parameterless void signature.
		/// </summary>
		private void closeTransferWindow()
		{
			if (this.mainForm.InvokeRequired)
			{
				this.mainForm.Invoke(new DisableFormDelegate(closeTransferWindow));
				return;
			}

			this.currentFormWindow.Close();
			this.currentFormWindow.Dispose();
			this.currentFormWindow = null;
		}

		/// <summary>
		/// True only for a non-null, undisposed TransferListForm; the null check runs first so the
		/// other two tests are never made on null.
		/// </summary>
		private bool showingTransferWindow()
		{
			return this.currentFormWindow != null && !this.currentFormWindow.IsDisposed && this.currentFormWindow is TransferListForm;
		}

		/// <summary>
		/// Disables mainForm and subscribes mainForm_Activated, so activating the main form closes
		/// the current child. Each call adds one more subscription and each EnableForm call removes
		/// one.
		/// </summary>
		private void DisableForm()
		{
			if (this.mainForm.InvokeRequired)
			{
				this.mainForm.Invoke(new DisableFormDelegate(DisableForm));
				return;
			}
			this.mainForm.Enabled = false;
			// While this handler is attached, activating mainForm closes currentFormWindow through
			// closeCurrentForm.
			this.mainForm.Activated += new EventHandler(mainForm_Activated);
		}

		/// <summary>
		/// Reverses DisableForm on the UI thread and brings mainForm to the front.
		/// </summary>
		private void EnableForm()
		{
			if (this.mainForm.InvokeRequired)
			{
				this.mainForm.Invoke(new EnableFormDelegate(EnableForm));
				return;
			}
			this.mainForm.Enabled = true;
			// Removing a newly built delegate works because delegate equality compares the target
			// and method, so it matches the one added in DisableForm.
			this.mainForm.Activated -= new EventHandler(mainForm_Activated);
			this.mainForm.BringToFront();
		}

		/// <summary>
		/// Raised when the transfer list closes; it re-enables mainForm, which DisableForm turned
		/// off when the list was shown.
		/// </summary>
		void transferListPresenter_ViewClosed()
		{
			EnableForm();
		}

		/// <summary>
		/// Closes whatever form is current; if that is mainForm or already disposed, nothing
		/// happens.
		/// </summary>
		void transferListPresenter_DmsClosed()
		{
			closeCurrentForm();
		}

		private void mainForm_Activated(Object sender, EventArgs e)
		{
			closeCurrentForm();
		}

		delegate void DisableFormDelegate();
		delegate void EnableFormDelegate();

		/// <summary>
		/// Only calls Close; the reference is kept. A form shown with Show is disposed by Close,
		/// which is why showingTransferWindow also checks IsDisposed.
		/// </summary>
		private void closeCurrentForm()
		{
			if (this.currentFormWindow != null && this.currentFormWindow != this.mainForm && !this.currentFormWindow.IsDisposed)
				this.currentFormWindow.Close();
		}

		/// <summary>
		/// Brings a live transfer list to the foreground, and the presenter gets false on every
		/// path. Reading Handle on a disposed form throws ObjectDisposedException, and a null
		/// currentFormWindow throws as well; both are caught and logged, so the handler never
		/// throws to the presenter.
		/// </summary>
		private bool transferListPresenter_ClearList()
		{
            try
            {
                if (this.currentFormWindow.Handle != IntPtr.Zero && this.currentFormWindow is TransferListForm)
                {
                    Win32APIHelper.SetForegroundWindow(this.currentFormWindow.Handle);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error.Write(@"System.ObjectDisposedException is thrown when the DMS notepad application is closed " + ex.Message);
            }
			return false;
		}

		/// <summary>
		/// Shows the settings dialog for the connection, then saves all connections with the
		/// current client keys whether or not the user pressed OK. It returns true only for OK.
		/// </summary>
		bool transferListPresenter_ChangeOptions(DmsConnection model)
		{
			var result = displaySettings(model, null);
			ConnectionSettings.Instance.SaveConnections(this._portsMapping.GetClientKeys());
			return result;
		}

		/// <summary>
		/// Builds the DMS preferences presenter over the form's DmsView with the current
		/// franchise's presets, all saved connections, the ports mapping and this manager's
		/// DmsManager. Every subscription made here has a matching removal in UnhookDmsPresenter,
		/// so a new handler must be added in both places.
		/// </summary>
		private DmsPreferencesPresenter CreateDmsPresenter(IntegrationPreferencesForm integrationPreferencesForm, PortsMapping portsMapping)
		{
			var dmsPreferencesPresenter = new DmsPreferencesPresenter(
				integrationPreferencesForm.DmsView, 
				PresetConnectionSettings.Instance[franchiseCode],
				ConnectionSettings.Instance.Connections, 
				portsMapping, 
				DmsManager);
			dmsPreferencesPresenter.ConfigureSettings += dmsPreferencesPresenter_ConfigureSettings;
			dmsPreferencesPresenter.ConfirmRemoveConnection += dmsPreferencesPresenter_ConfirmRemoveConnection;
			dmsPreferencesPresenter.CreateNewConnection += dmsPreferencesPresenter_CreateNewConnection;
			dmsPreferencesPresenter.GetExportConnectionPath += dmsPreferencesPresenter_GetExportConnectionPath;
			dmsPreferencesPresenter.GetImportConnectionPath += dmsPreferencesPresenter_GetImportConnectionPath;
			dmsPreferencesPresenter.ReportError += dmsPreferencesPresenter_ReportError;
			dmsPreferencesPresenter.ChangeFranchise += dmsPreferencesPresenter_ChangeFranchise;
			dmsPreferencesPresenter.ChangeActiveConnection += dmsPreferencesPresenter_ChangeActiveConnection;

			// This handler is on the presenter's view, not the presenter; any preference change
			// persists connections, ports and advanced preferences at once.
			dmsPreferencesPresenter.view.PreferenceChanged += dmsPreferencesPresenter_view_PreferenceChanged;
			return dmsPreferencesPresenter;
		}

		/// <summary>
		/// Detaches every handler CreateDmsPresenter attached; the order of removal does not
		/// matter.
		/// </summary>
		private void UnhookDmsPresenter(DmsPreferencesPresenter dmsPreferencesPresenter)
		{
			dmsPreferencesPresenter.view.PreferenceChanged -= dmsPreferencesPresenter_view_PreferenceChanged;

			dmsPreferencesPresenter.ChangeActiveConnection -= dmsPreferencesPresenter_ChangeActiveConnection;
			dmsPreferencesPresenter.ConfigureSettings -= dmsPreferencesPresenter_ConfigureSettings;
			dmsPreferencesPresenter.ConfirmRemoveConnection -= dmsPreferencesPresenter_ConfirmRemoveConnection;
			dmsPreferencesPresenter.CreateNewConnection -= dmsPreferencesPresenter_CreateNewConnection;
			dmsPreferencesPresenter.GetExportConnectionPath -= dmsPreferencesPresenter_GetExportConnectionPath;
			dmsPreferencesPresenter.GetImportConnectionPath -= dmsPreferencesPresenter_GetImportConnectionPath;
			dmsPreferencesPresenter.ReportError -= dmsPreferencesPresenter_ReportError;
			dmsPreferencesPresenter.ChangeFranchise -= dmsPreferencesPresenter_ChangeFranchise;
		}

		/// <summary>
		/// Uses currentFormWindow as the dialog owner, which is the preferences form while
		/// ShowIntegrationPreferences is running.
		/// </summary>
		private bool dmsPreferencesPresenter_GetImportConnectionPath(String initialDirectory, String initialFileName, out string path)
		{
			return this.openXmlFileOrTermPref(currentFormWindow, initialDirectory, initialFileName, out path);
		}

		/// <summary>
		/// Sanitises the suggested file name through saveXmlFileAs and returns its result and path
		/// unchanged.
		/// </summary>
		private bool dmsPreferencesPresenter_GetExportConnectionPath(String initialDirectory, String initialFileName, out string path)
		{
			return this.saveXmlFileAs(currentFormWindow, initialDirectory, initialFileName, out path);
		}

		/// <summary>
		/// Starts with a blank connection and runs the new-connection wizard on it. If the wizard
		/// ends with anything other than OK, the out value becomes null so the caller can tell
		/// nothing was created.
		/// </summary>
		private void dmsPreferencesPresenter_CreateNewConnection(out DmsConnection connection)
		{
			connection = new DmsConnection();

			var view = new NewDmsConfigurationWizard();
			var presenter = new NewDmsConfigurationPresenter(view, connection);
			// When the wizard asks for the details page, loadDmsView fills it with newConnection
			// set to true.
			presenter.LoadDmsDetailsView += newDmsConfigurationPresenter_LoadDmsDetailsView;
			if (ShowChild(view) != DialogResult.OK)
				connection = null;
		}

		private void newDmsConfigurationPresenter_LoadDmsDetailsView(DmsConnectionTypes dmsConnectionType, INewDmsConfigurationView view, DmsConnection model)
		{
			loadDmsView(dmsConnectionType, view, model,true);
		}

		/// <summary>
		/// Puts the settings control for one connection type into view.ConnectionDetailsView and
		/// builds the presenters that edit model through it. A type not listed in the switch leaves
		/// the view unchanged. newConnection only matters for WebServices, where it is passed to
		/// the control.
		/// </summary>
		private void loadDmsView(DmsConnectionTypes dmsConnectionType, IDisplayDmsSettingsView view, DmsConnection model, bool newConnection = false)
		{

            // The three add-field handlers are created once and shared by every sequence
            // presenter. AddField and AddFieldWithValues configure the dialog by field group, and
            // AddFieldTyped configures it by field type.
            AddFieldDelegate addFieldHandler       = sequencePresenter_AddField;
            AddFieldDelegate addFieldEditHandler   = sequencePresenter_AddFieldWithValues;
            AddFieldDelegate addSingleFieldHandler = sequencePresenter_AddFieldTyped;

            switch (dmsConnectionType)
			{
				// Both keystroke types share one loader; the type is passed on so the control can
				// tell them apart.
				case DmsConnectionTypes.KeystrokeBatch:
				case DmsConnectionTypes.KeystrokeLineByLine:
                    LoadKeyStrokeView(view, model, addFieldHandler, addFieldEditHandler, addSingleFieldHandler, dmsConnectionType);
					break;

				// A delimited batch file has three sequences, header, line item and footer, each
				// with its own TransferSequencePresenter on the same model.
				case DmsConnectionTypes.BatchFileDelimited:
					{
						BatchFileSettingsControl batchFileSettingsControl = new BatchFileSettingsControl();
                        batchFileSettingsControl.ConnectionType = dmsConnectionType;

						view.ConnectionDetailsView = batchFileSettingsControl;
						var batchFileSettingsPresenter = new BatchFileSettingsPresenter(batchFileSettingsControl, model);
						batchFileSettingsPresenter.SelectFolderLocation += batchFileSettingsPresenter_SelectFolderLocation;
						batchFileSettingsPresenter.SelectCustomRules += batchFileSettingsPresenter_SelectCustomRules;

						var headerPresenter = new TransferSequencePresenter(model, batchFileSettingsControl.HeaderSequenceView, this.FranchiseCode);
						headerPresenter.AddField += addFieldHandler;
                        headerPresenter.AddFieldTyped += addSingleFieldHandler;
                        headerPresenter.AddFieldWithValues += addFieldEditHandler;

						var lineitemPresenter = new TransferSequencePresenter(model, batchFileSettingsControl.LineItemSequenceView, this.FranchiseCode);
						lineitemPresenter.AddField += addFieldHandler;
                        lineitemPresenter.AddFieldTyped += addSingleFieldHandler;
                        lineitemPresenter.AddFieldWithValues += addFieldEditHandler;

						var footerPresenter = new TransferSequencePresenter(model, batchFileSettingsControl.FooterSequenceView, this.FranchiseCode);
						footerPresenter.AddField += addFieldHandler;
                        footerPresenter.AddFieldTyped += addSingleFieldHandler;
                        footerPresenter.AddFieldWithValues += addFieldEditHandler;
					}
					break;

				// Same layout as the delimited case, but the sequences use
				// TransferSequencePresenterBatchFileFixed.
				case DmsConnectionTypes.BatchFileFixed:
					{
						BatchFileSettingsControl batchFileSettingsControl = new BatchFileSettingsControl();
                        batchFileSettingsControl.ConnectionType = dmsConnectionType;

						view.ConnectionDetailsView = batchFileSettingsControl;
						var batchFileSettingsPresenter = new BatchFileSettingsPresenter(batchFileSettingsControl, model);
						batchFileSettingsPresenter.SelectFolderLocation += batchFileSettingsPresenter_SelectFolderLocation;
						batchFileSettingsPresenter.SelectCustomRules += batchFileSettingsPresenter_SelectCustomRules;

                        var headerPresenter = new TransferSequencePresenterBatchFileFixed(model, batchFileSettingsControl.HeaderSequenceView, this.FranchiseCode);
                        headerPresenter.AddField += addFieldHandler;
                        headerPresenter.AddFieldTyped += addSingleFieldHandler;
                        headerPresenter.AddFieldWithValues += addFieldEditHandler;

                        var lineitemPresenter = new TransferSequencePresenterBatchFileFixed(model, batchFileSettingsControl.LineItemSequenceView, this.FranchiseCode);
                        lineitemPresenter.AddField += addFieldHandler;
                        lineitemPresenter.AddFieldTyped += addSingleFieldHandler;
                        lineitemPresenter.AddFieldWithValues += addFieldEditHandler;

                        var footerPresenter = new TransferSequencePresenterBatchFileFixed(model, batchFileSettingsControl.FooterSequenceView, this.FranchiseCode);
                        footerPresenter.AddField += addFieldHandler;
                        footerPresenter.AddFieldTyped += addSingleFieldHandler;
                        footerPresenter.AddFieldWithValues += addFieldEditHandler;
					}
					break;

				// The CustomizeVersion handler is shared by all three MMP types; this type also
				// lets the user browse for a server and reports test results in a message box.
				case DmsConnectionTypes.MmpConnectToServer:
					{
						var control = new MmpConnectSettingsControl();
						view.ConnectionDetailsView = control;
						var presenter = new MmpConnectSettingsPresenter(model, control, ConnectionSettings.Instance.Connections);
						presenter.CustomizeVersion += mmpPresenter_CustomizeVersion;
						presenter.ChooseServer += mmpConnectSettingsPresenter_ChooseServer;
						presenter.TestConnectionResult += mmpConnectSettingsPresenter_TestConnectionResult;
					}
					break;

				// A listening connection adds a dialog for assigning user ports instead of a
				// server browser.
				case DmsConnectionTypes.MmpListenForConnection:
					{
						var control = new MmpListenSettingsControl();
						view.ConnectionDetailsView = control;
						var presenter = new MmpListenSettingsPresenter(model, control, ConnectionSettings.Instance.Connections);
						presenter.CustomizeVersion += mmpPresenter_CustomizeVersion;
						presenter.AssignUserPorts += mmpListenSettingsPresenter_AssignUserPorts;
					}
					break;

				// Export and import folders are chosen through the same folder picker as the other
				// file-based types.
				case DmsConnectionTypes.MmpFileTransfer:
					{
						var control = new MmpFileSettingsControl();
						view.ConnectionDetailsView = control;
						var presenter = new MmpFileSettingsPresenter(model, control);
						presenter.CustomizeVersion += mmpPresenter_CustomizeVersion;
						presenter.ChooseExportFolder += mmpFileSettingsPresenter_ChooseExportFolder;
						presenter.ChooseImportFolder += mmpFileSettingsPresenter_ChooseImportFolder;
					}
					break;

				// The control receives whether the connection is new and the franchise code, and
				// the presenter receives the franchise's preset settings; no events are wired for
				// this type.
				case DmsConnectionTypes.WebServices:
					{
                        
						var control = new Belrera.DMSIntegration.UI.SetupWizard.WebServiceSettingsControl(newConnection, this.FranchiseCode);
						view.ConnectionDetailsView = control;
                        var presenter = new WebServiceSettingsPresenter(model, control,ConnectionSettings.Instance.Connections, PresetConnectionSettings.Instance[this.franchiseCode]);
					}
					break;

                // Only folder pickers are needed for this type; it has no transfer sequences.
                case DmsConnectionTypes.SsmFileTransfer:
                    {
                        var control = new SsmFileSettingsControl();
                        view.ConnectionDetailsView = control;
                        var presenter = new SsmFileSettingsPresenter(model, control);
                        presenter.ChooseExportFolder += ssmSettingsPresenter_ChooseExportFolder;
                        presenter.ChooseImportFolder += ssmSettingsPresenter_ChooseImportFolder;
                    }
                    break;

                // Nine transfer sequences, from header through footer, each get their own
                // presenter on the shared model, and all three add-field handlers are attached to
                // each one.
                case DmsConnectionTypes.SsmKeystrokeLineByLine:
                    {
                        var control = new SsmKeystrokeSettingsControl();
                        view.ConnectionDetailsView = control;

                        var presenter                 = new SsmKeystrokeSettingsPresenter(control, model);
                        presenter.SelectDMSApplication += keystrokeConnectionPresenter_SelectDMSApplication;
                        presenter.GetApplicationPath   += keystrokeConnectionPresenter_GetApplicationPath;
                        
                        TransferSequencePresenter headerPresenter       = new TransferSequencePresenter(model, control.TransferHeaderSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter operationItemPresenter = new TransferSequencePresenter(model, control.TransferOperationItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter jobItemPresenter      = new TransferSequencePresenter(model, control.TransferJobItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter partItemPresenter     = new TransferSequencePresenter(model, control.TransferPartItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter sundryItemPresenter   = new TransferSequencePresenter(model, control.TransferSundryItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter subletItemPresenter   = new TransferSequencePresenter(model, control.TransferSubletItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter symptomItemPresenter  = new TransferSequencePresenter(model, control.TransferSymptomItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter noteItemPresenter     = new TransferSequencePresenter(model, control.TransferNoteItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter footerPresenter       = new TransferSequencePresenter(model, control.TransferFooterSequenceControl, this.FranchiseCode);

                        headerPresenter.AddField += addFieldHandler;
                        operationItemPresenter.AddField += addFieldHandler;
                        jobItemPresenter.AddField += addFieldHandler;
                        partItemPresenter.AddField += addFieldHandler;
                        sundryItemPresenter.AddField += addFieldHandler;
                        subletItemPresenter.AddField += addFieldHandler;
                        symptomItemPresenter.AddField += addFieldHandler;
                        noteItemPresenter.AddField += addFieldHandler;
                        footerPresenter.AddField += addFieldHandler;

                        headerPresenter.AddFieldWithValues += addFieldEditHandler;
                        operationItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        jobItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        partItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        sundryItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        subletItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        symptomItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        noteItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        footerPresenter.AddFieldWithValues += addFieldEditHandler;

                        headerPresenter.AddFieldTyped += addSingleFieldHandler;
                        operationItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        jobItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        partItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        sundryItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        subletItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        symptomItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        noteItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        footerPresenter.AddFieldTyped += addSingleFieldHandler;
                    }
                    break;

                // Same wiring as the line-by-line case, but on the batch control.
                case DmsConnectionTypes.SsmKeystrokeBatch:
                    {
                        var control = new SsmKeystrokeBatchSettingsControl();
                        view.ConnectionDetailsView = control;

                        var presenter                 = new SsmKeystrokeSettingsPresenter(control, model);
                        presenter.SelectDMSApplication += keystrokeConnectionPresenter_SelectDMSApplication;
                        presenter.GetApplicationPath   += keystrokeConnectionPresenter_GetApplicationPath;
                        
                        TransferSequencePresenter headerPresenter        = new TransferSequencePresenter(model, control.TransferHeaderSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter operationItemPresenter = new TransferSequencePresenter(model, control.TransferOperationItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter jobItemPresenter       = new TransferSequencePresenter(model, control.TransferJobItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter partItemPresenter      = new TransferSequencePresenter(model, control.TransferPartItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter sundryItemPresenter    = new TransferSequencePresenter(model, control.TransferSundryItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter subletItemPresenter    = new TransferSequencePresenter(model, control.TransferSubletItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter symptomItemPresenter   = new TransferSequencePresenter(model, control.TransferSymptomItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter noteItemPresenter      = new TransferSequencePresenter(model, control.TransferNoteItemSequenceControl, this.FranchiseCode);
                        TransferSequencePresenter footerPresenter        = new TransferSequencePresenter(model, control.TransferFooterSequenceControl, this.FranchiseCode);
                        
                        headerPresenter.AddField += addFieldHandler;
                        operationItemPresenter.AddField += addFieldHandler;
                        jobItemPresenter.AddField += addFieldHandler;
                        partItemPresenter.AddField += addFieldHandler;
                        sundryItemPresenter.AddField += addFieldHandler;
                        subletItemPresenter.AddField += addFieldHandler;
                        symptomItemPresenter.AddField += addFieldHandler;
                        noteItemPresenter.AddField += addFieldHandler;
                        footerPresenter.AddField += addFieldHandler;

                        headerPresenter.AddFieldWithValues += addFieldEditHandler;
                        operationItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        jobItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        partItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        sundryItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        subletItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        symptomItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        noteItemPresenter.AddFieldWithValues += addFieldEditHandler;
                        footerPresenter.AddFieldWithValues += addFieldEditHandler;

                        headerPresenter.AddFieldTyped += addSingleFieldHandler;
                        operationItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        jobItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        partItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        sundryItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        subletItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        symptomItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        noteItemPresenter.AddFieldTyped += addSingleFieldHandler;
                        footerPresenter.AddFieldTyped += addSingleFieldHandler;
                    }
                    break;
            }
		}

        /// <summary>
        /// Fills the view with the keystroke control for either keystroke type. It attaches the
        /// application pickers and builds four sequence presenters (inquiry, header, line item and
        /// footer), each wired to the three add-field handlers.
        /// </summary>
        private void LoadKeyStrokeView(IDisplayDmsSettingsView          view, 
                                       DmsConnection                    model, 
                                       Belrera.DMSIntegration.Core.AddFieldDelegate    standardHandler, 
                                       Belrera.DMSIntegration.Core.AddFieldDelegate    editHandler, 
                                       Belrera.DMSIntegration.Core.AddFieldDelegate    singleFieldHandler, 
                                       DmsConnectionTypes               type)
        {
            
			var keyStrokecontrol = new KeystrokeBatchSettingsControl(type);
			view.ConnectionDetailsView = keyStrokecontrol;

			var keystrokePresenter = new SsmKeystrokeSettingsPresenter(keyStrokecontrol, model);
			keystrokePresenter.SelectDMSApplication += keystrokeConnectionPresenter_SelectDMSApplication;
			keystrokePresenter.GetApplicationPath += keystrokeConnectionPresenter_GetApplicationPath;

			var inquiryPresenter = new TransferSequencePresenter(model, keyStrokecontrol.InquirySequenceControl, this.FranchiseCode);
			var headerPresenter = new TransferSequencePresenter(model, keyStrokecontrol.TransferHeaderSequenceControl, this.FranchiseCode);
			var lineItemPresenter = new TransferSequencePresenter(model, keyStrokecontrol.TransferLineItemSequenceControl, this.FranchiseCode);
			var footerPresenter = new TransferSequencePresenter(model, keyStrokecontrol.TransferFooterSequenceControl, this.FranchiseCode);
			inquiryPresenter.AddField += standardHandler;
			headerPresenter.AddField += standardHandler;
			lineItemPresenter.AddField += standardHandler;
			footerPresenter.AddField += standardHandler;
			inquiryPresenter.AddFieldWithValues += editHandler;
			headerPresenter.AddFieldWithValues += editHandler;
			lineItemPresenter.AddFieldWithValues += editHandler;
			footerPresenter.AddFieldWithValues += editHandler;

            inquiryPresenter.AddFieldTyped += singleFieldHandler;
            headerPresenter.AddFieldTyped += singleFieldHandler;
            lineItemPresenter.AddFieldTyped += singleFieldHandler;
            footerPresenter.AddFieldTyped += singleFieldHandler;
        }

		/// <summary>
		/// The picker starts at My Computer, is owned by the current form, and passes on
		/// FileManager.ChooseFolder's result and path.
		/// </summary>
		private bool ssmSettingsPresenter_ChooseImportFolder(out string path)
		{
			var fileManager = new FileManager();
			return fileManager.ChooseFolder(this.currentFormWindow, Environment.SpecialFolder.MyComputer, out path);
		}

		private bool ssmSettingsPresenter_ChooseExportFolder(out string path)
		{
			var fileManager = new FileManager();

			return fileManager.ChooseFolder(this.currentFormWindow, Environment.SpecialFolder.MyComputer, out path);
		}

		private bool mmpFileSettingsPresenter_ChooseImportFolder(out string path)
		{
			var fileManager = new FileManager();
			return fileManager.ChooseFolder(this.currentFormWindow, Environment.SpecialFolder.MyComputer, out path);
		}

		private bool mmpFileSettingsPresenter_ChooseExportFolder(out string path)
		{
			var fileManager = new FileManager();

			return fileManager.ChooseFolder(this.currentFormWindow, Environment.SpecialFolder.MyComputer, out path);
		}

		/// <summary>
		/// Shows the port assignment dialog modally over the current form; its presenter works on
		/// the given connection.
		/// </summary>
		private void mmpListenSettingsPresenter_AssignUserPorts(DmsConnection connection)
		{
			var view = new AssignUserPortsForm();
			var presenter = new AssignUserPortsPresenter(view, connection);
			view.ShowDialog(currentFormWindow);
		}

		/// <summary>
		/// Opens the MMP version customisation dialog over the current form; that presenter's
		/// FormatField requests come back to customizeMMPVersionPresenter_FormatField.
		/// </summary>
		private void mmpPresenter_CustomizeVersion(DmsConnection connection, MmpVersionInfo version)
		{
			var view = new CustomizeMMPVersionForm();
			var presenter = new CustomizeMMPVersionPresenter(view, connection, version);
			presenter.FormatField += customizeMMPVersionPresenter_FormatField;
			view.ShowDialog(currentFormWindow);
		}

		/// <summary>
		/// Edits one field row in the add-field dialog with an item-number configuration and the
		/// extra true flag. The presenter is disconnected before the using block disposes the view,
		/// and the method returns true only for OK.
		/// </summary>
		private bool customizeMMPVersionPresenter_FormatField(DmsConnection.FieldRow fieldRow)
		{
			DialogResult dr;

			using (var view = new AddField())
			{
				var model = new AddFieldModel(fieldRow);
				var config = new Configuration(FieldType.ItemNumber);
				var presenter = new AddFieldPresenter(this.FranchiseCode, view, model, config, true);
				presenter.FieldLayoutInvoke += showAddFieldLayout;
				dr = ShowChild(view);
				presenter.Disconnect();
			}

			return (dr == DialogResult.OK);
		}

		/// <summary>
		/// Shows the localised success or failure text; this message box is given no owner form.
		/// </summary>
		private void mmpConnectSettingsPresenter_TestConnectionResult(bool success)
		{
			if (success)
				MessageBoxTranslated.BaseInstance.ShowDialog(LexiconDescriptionAttribute.GetLexiconizedDescription(IntegrationViewManager.LexiconText.TestConnectionSuccess), MessageBoxTranslated.ButtonModeEnum.OK, true);
			else
				MessageBoxTranslated.BaseInstance.ShowDialog(LexiconDescriptionAttribute.GetLexiconizedDescription(IntegrationViewManager.LexiconText.TestConnectionFailed), MessageBoxTranslated.ButtonModeEnum.OK, true); 
		}

		/// <summary>
		/// Lets the user pick a computer, returning FileManager.ChooseComputer's result and name.
		/// </summary>
		private bool mmpConnectSettingsPresenter_ChooseServer(out string path)
		{
			var fileManager = new FileManager();

			return fileManager.ChooseComputer(this.currentFormWindow, out path);
		}

		/// <summary>
		/// Offers the franchise's available custom rules with the current selection parsed from
		/// customRules. On OK it writes the new selection back as a string and returns true; on any
		/// other result customRules is left as it was.
		/// </summary>
		private bool batchFileSettingsPresenter_SelectCustomRules(ref string customRules)
		{
			var view = new BatchFileCustomRulesForm();
			var possibleCustomRules = BatchFileCustomRuleHelper.GetCustomRulesForFranchise(this.FranchiseCode);
			view.SetData(possibleCustomRules);

			var selectedCustomRules = BatchFileCustomRuleHelper.GetCustomRules(customRules);
			view.SetSelectedCustomRules(selectedCustomRules);

			if (view.ShowDialog(this.currentFormWindow) == DialogResult.OK)
			{
				selectedCustomRules = view.GetSelectedCustomRules();
				customRules = BatchFileCustomRuleHelper.GetCustomRulesString(selectedCustomRules);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The same folder picker used for the SSM and MMP folders.
		/// </summary>
		private bool batchFileSettingsPresenter_SelectFolderLocation(out string path)
		{
			var fileManager = new FileManager();

			return fileManager.ChooseFolder(this.currentFormWindow, Environment.SpecialFolder.MyComputer, out path);
		}

		/// <summary>
		/// Opens a program-file picker over the current form with an empty string as the second
		/// argument.
		/// </summary>
		private bool keystrokeConnectionPresenter_GetApplicationPath(out string path)
		{
			FileManager fileManager = new FileManager();
			return fileManager.OpenProgramFile(this.currentFormWindow, string.Empty, out path);
		}

		/// <summary>
		/// Opens the DMS application wizard only when a current form exists. If there is none, or
		/// the wizard is not confirmed, the method returns false and the three ref values are
		/// untouched. On OK all three are copied from the wizard.
		/// </summary>
		private bool keystrokeConnectionPresenter_SelectDMSApplication(ref string ApplicationPath, ref string ApplicationCommandLineArgs, ref string ApplicationWindowTitle)
		{
			var view = new SelectDmsApplicationWizard();
			var presenter = new SelectDmsApplicationPresenter(view);
			var result = false;
			if (this.currentFormWindow != null)
			{
				result = (view.ShowDialog(this.currentFormWindow) == DialogResult.OK);
				if (result)
				{
					ApplicationPath = view.ApplicationPath;
					ApplicationCommandLineArgs = view.ApplicationCommandLineArgs;
					ApplicationWindowTitle = view.ApplicationWindowTitle;
				}
			}
			return result;
		}

        /// <summary>
        /// This is called when a single field is added, no layout
        /// </summary>
        private bool sequencePresenter_AddFieldTyped(DmsConnectionTypes connectionType, DmsConnection.FieldRow fieldRow)
        {
            DialogResult dr;
            
            // The using block disposes the dialog after the presenter has been disconnected.
            using (var view = new AddField())
			{ 
                
				var model = new AddFieldModel(fieldRow);

                FieldType  fieldCat;
                // The row's FieldType text picks the configuration, with FieldType.ItemNumber
                // given as the fallback value.
                fieldCat = EnumHelper.StringToEnum<FieldType>(fieldRow.FieldType, FieldType.ItemNumber);

                var config = new Configuration(connectionType, fieldCat);

				var presenter = new AddFieldPresenter(this.FranchiseCode, view, model, config);
				presenter.FieldLayoutInvoke += showAddFieldLayout;
				dr = ShowChild(view);
				presenter.Disconnect();
			}

			return (dr == DialogResult.OK);
            
        }

		/// <summary>
		/// Like sequencePresenter_AddField, but the presenter also gets the extra true flag. The
		/// row's Group text picks the configuration, with FieldGroup.LineItem as the fallback.
		/// </summary>
		private bool sequencePresenter_AddFieldWithValues(DmsConnectionTypes connectionType, DmsConnection.FieldRow fieldRow)
		{
			DialogResult dr;

			using (var view = new AddField())
			{
				var model = new AddFieldModel(fieldRow);

				FieldGroup fieldCat;
				fieldCat = EnumHelper.StringToEnum<FieldGroup>(fieldRow.Group, FieldGroup.LineItem);

				var config = new Configuration(connectionType, fieldCat);

				var presenter = new AddFieldPresenter(this.FranchiseCode, view, model, config,true);
				presenter.FieldLayoutInvoke += showAddFieldLayout;
				dr = ShowChild(view);
				presenter.Disconnect();
			}

			return (dr == DialogResult.OK);
		}

		/// <summary>
		/// Opens the add-field dialog for a row, configured by its group with LineItem as the
		/// fallback. It returns true only when the dialog ends with OK.
		/// </summary>
		private bool sequencePresenter_AddField(DmsConnectionTypes connectionType, DmsConnection.FieldRow fieldRow)
		{
			DialogResult dr;

			using (var view = new AddField())
			{
				var model = new AddFieldModel(fieldRow);

				FieldGroup fieldCat;
				fieldCat = EnumHelper.StringToEnum<FieldGroup>(fieldRow.Group, FieldGroup.LineItem);

				var config = new Configuration(connectionType, fieldCat);

				var presenter = new AddFieldPresenter(this.FranchiseCode, view, model, config);
				presenter.FieldLayoutInvoke += showAddFieldLayout;
				dr = ShowChild(view);
				presenter.Disconnect();
			}

			return (dr == DialogResult.OK);
		}

		/// <summary>
		/// Shows the dialog modally with no explicit owner, so WinForms uses the currently active
		/// window as the owner.
		/// </summary>
		private DialogResult ShowChild(Form child)
		{
			DialogResult dr = child.ShowDialog();

			return dr;
		}

		/// <summary>
		/// Opened from an add-field presenter to edit the field layout; the dialog is owned by the
		/// current form, and the presenter is disconnected before the view is disposed.
		/// </summary>
		private void showAddFieldLayout(Configuration config, DmsConnection.FieldRow row)
		{
			using (var view = new AddFieldLayout())
			{
				var model = new AddFieldModel(row);
				var presenter = new AddFieldLayoutPresenter(view, model, config);
				view.ShowDialog(this.currentFormWindow);
				presenter.Disconnect();
			}
		}

		/// <summary>
		/// Returns true only when the user confirms with OK; Cancel keeps the connection.
		/// </summary>
		private bool dmsPreferencesPresenter_ConfirmRemoveConnection()
		{
			var message = LexiconDescriptionAttribute.GetLexiconizedDescription(IntegrationViewManager.LexiconText.ConfirmRemoveDMS);
			var dr = MessageBoxTranslated.BaseInstance.ShowDialog(message, MessageBoxTranslated.ButtonModeEnum.OK_Cancel, true);
			return dr == DialogResult.OK;
		}

		/// <summary>
		/// Shows the error text as given, with an OK button only.
		/// </summary>
		private void dmsPreferencesPresenter_ReportError(string error)
		{
			MessageBoxTranslated.BaseInstance.ShowDialog(error, MessageBoxTranslated.ButtonModeEnum.OK, true);
		}

		/// <summary>
		/// Raises ChangeFranchise if anyone is subscribed, then returns DmsManager, which is always
		/// the instance created in the constructor.
		/// </summary>
		private DmsManager dmsPreferencesPresenter_ChangeFranchise(string franchise)
		{
			if (ChangeFranchise != null)
				ChangeFranchise(this, franchise);

			return DmsManager;
		}

		public event ChangeFranchiseDelegate         ChangeFranchise;
		public event ChangeActiveConnectionDelegate  ChangeActiveConnection;

		/// <summary>
		/// Returns false when nobody is subscribed. With several subscribers, the invocation
		/// returns the last handler's result.
		/// </summary>
		private bool dmsPreferencesPresenter_ChangeActiveConnection(string port, bool shutdown)
		{
			return ChangeActiveConnection != null && ChangeActiveConnection(port, shutdown);
		}

		/// <summary>
		/// Shows the settings dialog for the connection. If it is the active connection, it is set
		/// active again afterwards, and this happens whether the dialog ended with OK or not.
		/// </summary>
		private void dmsPreferencesPresenter_ConfigureSettings(DmsConnection connection)
		{
			displaySettings(connection, currentFormWindow);

			if (DmsManager.ActiveConnectionUniqueId == connection.UniqueId)
				DmsManager.SetActiveConnection(connection.UniqueId);
		}

		/// <summary>
		/// Writes the three stores in turn: connections with the current client keys, the ports
		/// mapping and the advanced preferences.
		/// </summary>
		private void dmsPreferencesPresenter_view_PreferenceChanged(object sender, EventArgs e)
		{
			ConnectionSettings.Instance.SaveConnections(this._portsMapping.GetClientKeys());
			this._portsMapping.Save();
			this._advancedPreferences.Save();
		}

		/// <summary>
		/// Builds a settings form for the connection's type, with KeystrokeLineByLine passed as the
		/// default type, shows it modally and returns true only for OK.
		/// </summary>
		private bool displaySettings(DmsConnection connection, IWin32Window owner)
		{
			var view = new DmsSettingsForm();
			loadDmsView(connection.GetConnectionType(DmsConnectionTypes.KeystrokeLineByLine), view, connection, false);
			return view.ShowDialog() == DialogResult.OK;
		}

		/// <summary>
		/// Asks for an XML save path. On cancel it returns false with an empty file name; on OK it
		/// returns true with the chosen path. defaultName must not be null, because Replace is
		/// called on it.
		/// </summary>
		private bool saveXmlFileAs(IWin32Window owner, String initialDirectory, String defaultName, out string filename)
		{
			var save = new SaveFileDialog();
			save.Filter = String.Format("{0} (*.xml)|*.xml|{1} (*.*)|*.*", LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.XmlFiles), LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.AllFiles));
			save.RestoreDirectory = true;
			save.AddExtension = true;

			// Strips each invalid file-name character from the suggested name before trimming it.
			// For example, "Main: DMS?" becomes "Main DMS" on Windows, once ':' and '?' are
			// removed.
			char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
			for (int i = 0; i < invalidFileNameChars.Length; ++i)
			{
				defaultName = defaultName.Replace(invalidFileNameChars[i].ToString(), "");
			}

			save.FileName = defaultName.Trim();
			save.InitialDirectory = initialDirectory;

			if (save.ShowDialog(owner) == DialogResult.OK)
			{
				filename = save.FileName;
				return true;
			}

			filename = string.Empty;
			return false;
		}

		/// <summary>
		/// Asks for a file to import using the same XML and all-files filter. The suggested name is
		/// passed through without cleaning. On cancel it returns false with an empty file name.
		/// </summary>
		private bool openXmlFileOrTermPref(IWin32Window owner, String initialDirectory, String defaultName, out string filename)
		{
			var open = new OpenFileDialog();
			open.Filter = String.Format("{0} (*.xml)|*.xml|{1} (*.*)|*.*", LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.XmlFiles),  
				                                                       LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.AllFiles));
			open.RestoreDirectory = true;
			open.AddExtension = true;
			open.FileName = defaultName;
			open.InitialDirectory = initialDirectory;

			if (open.ShowDialog(owner) == DialogResult.OK)
			{
				filename = open.FileName;
				return true;
			}

			filename = string.Empty;
			return false;
		}

		/// <summary>
		/// Matches ShowTransferWindow's parameters so it can be handed to mainForm.Invoke for the
		/// thread switch.
		/// </summary>
		private delegate void showTransferWindowDelegate(DmsConnection dmsConnection, Order order, ITransferElement header,
			                                             List<ITransferItemElement> items, ITransferElement footer);
	}
}
