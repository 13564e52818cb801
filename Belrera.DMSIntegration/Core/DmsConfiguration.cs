using System;
using System.Collections;
using System.Collections.Generic;
using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Values follow declaration order: F9 is 0, CtrlF9 is 4, ShiftF9 is 8 and ShiftF12 is 11. The
    /// trailing comments restate each key.
    /// </summary>
    public enum ShortcutKey
    {
        [LexiconDescription(6282, "F9")]
        F9, //	F9

        [LexiconDescription(6268, "F10")]
        F10, //	F10

        [LexiconDescription(6269, "F11")]
        F11, //	F11

        [LexiconDescription(6270, "F12")]
        F12, //	F12

        [LexiconDescription(6230, "Ctrl F9")]
        CtrlF9, //	Ctrl F9

        [LexiconDescription(6227, "Ctrl F10")]
        CtrlF10, //	Ctrl F10

        [LexiconDescription(6228, "Ctrl F11")]
        CtrlF11, //	Ctrl F11

        [LexiconDescription(6229, "Ctrl F12")]
        CtrlF12, //	Ctrl F12

        [LexiconDescription(6430, "Shift F9")]
        ShiftF9, //	Shift F9

        [LexiconDescription(6427, "Shift F10")]
        ShiftF10, //	Shift F10

        [LexiconDescription(6428, "Shift F11")]
        ShiftF11, //	Shift F11

        [LexiconDescription(6429, "Shift F12")]
        ShiftF12, //	Shift F12
    }

    /// <summary>
    /// Returns whether the wizard may move from fromPage to toPage, which is allowed unless
    /// must-complete validation fails.
    /// </summary>
    public delegate Boolean ChangingPageDelegate(DmsWizardPages fromPage, DmsWizardPages toPage);
    /// <summary>
    /// Returns whether the wizard may close and finish.
    /// </summary>
    public delegate Boolean FinishClickedDelegate();
    public delegate void ConfigureConnectionDelegate(DmsConnection connection);
    /// <summary>
    /// Returns the result of ValidateView. IBaseConnectionDetailsView raises it when a view has not
    /// yet refreshed its connection.
    /// </summary>
    public delegate Boolean ValidateViewCalledDelegate();
    /// <summary>
    /// The connection type comes with the field row, so one handler can serve every kind of
    /// connection.
    /// </summary>
    public delegate Boolean AddFieldDelegate(DmsConnectionTypes connectionType, DmsConnection.FieldRow fieldRow);
    public delegate void AddWellKnownFieldDelegate(AddField.FieldType fieldType);
    /// <summary>
    /// path is an out parameter, so implementations must assign it on every return, including when
    /// the result is false.
    /// </summary>
    public delegate Boolean GetFilePathDelegate(String initialDirectory, String initialFileName, out String path);
    /// <summary>
    /// Same out-parameter rule as GetFilePathDelegate, with no starting folder or file name.
    /// </summary>
    public delegate Boolean GetPathDelegate(out String path);

    /// <summary>
    /// Passed to PostionToolBars on the transfer list and held as WindowMode on the keystroke view.
    /// </summary>
    public enum WindowMode
    {
        [LexiconDescription(6388, "Portrait")]
        Portrait,

        [LexiconDescription(6320, "Landscape")]
        Landscape,

        [LexiconDescription(968, "Custom")]
        Custom,
    }

    #region WebServiceConnectionValidationErrors ------------

    /// <summary>
    /// Only the market can fail on the web service page.
    /// </summary>
    public enum WebServiceConnectionValidationErrors
    {
        /// <summary>
        /// No message; the value meaning no error.
        /// </summary>
        None,
        [LexiconDescription(2899, "Please select your country.")]
        MarketEmpty,
    }

    #endregion

    /// <summary>
    /// Common contract for every connection settings page. Control is what the host embeds,
    /// ValidateView reports problems on the page, and AcceptChanges saves the data that does not
    /// live in controls.
    /// </summary>
    public interface IBaseConnectionDetailsView
    {
        /// <summary>
        /// Raised when the page is asked to save, so a presenter can copy values into its
        /// connection.
        /// </summary>
        event EventHandler AcceptChangesCalled;

        /// <summary>
        /// An event raised when the presenter should validate the UI
        /// </summary>
        /// <remarks>
        /// This is useful when another view calls for the active connection to refresh (on Finished most likely)
        /// yet subviews have not been notified to update their connections.
        /// </remarks>
        event ValidateViewCalledDelegate ValidateViewCalled;

        /// <summary>
        /// Read-only, because each page edits exactly one connection type.
        /// </summary>
        DmsConnectionTypes ConnectionType { get; }

        /// <summary>
        /// The Windows Forms control the host places on its panel for this page.
        /// </summary>
        System.Windows.Forms.Control Control { get; }

        /// <summary>
        /// Validate the View
        /// If validation fails it should give the user feedback about which part of the
        /// UI should be modified (highlight the panel in some way) and return false.
        /// Otherwise return true to indicate no problems were found with the current
        /// contents of the view.
        /// </summary>
        Boolean ValidateView();

        /// <summary>
        /// Save the non-control data in the view.
        /// </summary>
        void AcceptChanges();
    }

    /// <summary>
    /// Holds one details page. The wizard view inherits this to host the page for its chosen type.
    /// </summary>
    public interface IDisplayDmsSettingsView
    {
        IBaseConnectionDetailsView ConnectionDetailsView { get; set; }
    }

    /// <summary>
    /// View editing the transfer sequence of a field group
    /// </summary>
    public interface ITransferSequenceView
    {
        event EventHandler AcceptChangesCalled;

        event AddWellKnownFieldDelegate AddWellKnownField;

        event EventHandler AddAdvanced;

        event EventHandler Clear;

        event EventHandler Edit;

        event EventHandler MoveUp;

        event EventHandler MoveDown;

        event EventHandler ClearAll;

        /// <summary>
        /// Non-generic list bound to the sequence grid. CurrentSelectedSequence is one of its
        /// items, or null when nothing is selected.
        /// </summary>
        IList TransferSequence { get; }

        Object CurrentSelectedSequence { get; set; }

        String Example { get; set; }

        FieldGroup FieldGroup { get; }

        /// <summary>
        /// Separates the inquiry sequence from the transfer sequence. ITransferItemElement keeps
        /// the two apart through GetInquirySequence and GetTransferSequence.
        /// </summary>
        Boolean IsInquiry { get; }

        DmsConnectionTypes DmsConnectionType { get; }

        void AcceptChanges();
    }

    #region ISsmFileView ----------------------

    /// <summary>
    /// No export file name error, since ISsmFileView has an export folder but no export file name.
    /// </summary>
    public enum SsmFileValidationErrors
    {
        None,

        [LexiconDescription(6381, "Please enter a valid folder location.")]
        ImportFolderLocationInvalid,

        [LexiconDescription(6380, "Please enter a valid file name.")]
        ImportFileNameInvalid,

        [LexiconDescription(6381, "Please enter a valid folder location.")]
        ExportFolderLocationInvalid,
    }

    #endregion

    #region Integration Sub Connections -------

    /// <summary>
    /// Defines the possible vehicle transfer file types
    /// </summary>
    public enum SsmVehicleTransferFileType
    {
        /// <summary>
        /// ImportFileTypes pairs these values with the names shown to the user.
        /// </summary>
        Xml,
        Text,
    }

    /// <summary>
    /// Configure a transferred vehicle settings connection
    /// </summary>
    public interface ISsmFileView : IBaseConnectionDetailsView
    {
        /// <summary>
        /// Event raised when the user chooses to change the selected import folder location by clicking the Browse button
        /// </summary>
        event EventHandler SelectImportFolderLocation;

        /// <summary>
        /// Event raised when the user chooses to change the selected export folder location by clicking the Browse button
        /// </summary>
        event EventHandler SelectExportFolderLocation;

        /// <summary>
        /// Event raised when the user chooses to change the selected type of import format
        /// </summary>
        event EventHandler ImportTypeChanged;

        /// <summary>
        /// Indicates if import should be enabled
        /// </summary>
        Boolean ImportEnabled { get; set; }

        /// <summary>
        /// The Import Folder Location
        /// </summary>
        String ImportFolderLocation { get; set; }

        /// <summary>
        /// The Import File Name
        /// </summary>
        String ImportFileName { get; set; }

        /// <summary>
        /// Gets or sets the Import file type that is to be used when importing vehicles
        /// </summary>
        SsmVehicleTransferFileType ImportFileType { get; set; }

        /// <summary>
        /// A collection of KeyValuePair with the import file types and the name used to display to the user
        /// </summary>
        IList ImportFileTypes { get; }

        /// <summary>
        /// Export CSV file path
        /// </summary>
        String ExportFolderLocation { get; set; }

        /// <summary>
        /// An Int32, like TextEncoding on the MMP and batch-file views.
        /// </summary>
        int TextEncoding { get; set; }

        /// <summary>
        /// Sets the validation error
        /// </summary>
        /// <param name="validationError">The error</param>
        void SetValidationError(SsmFileValidationErrors validationError);
    }

    #endregion

    #region Connection Wizard

    /// <summary>
    /// What NEW connection to configure
    /// </summary>
    public enum NewDmsNameLexiconText
    {
        /// <summary>
        /// New batch file connection name
        /// </summary>
        [LexiconDescription(6201, "Batch File Connection", Context = "Default name for a new MMP DMS connection created by a user.")]
        NewBatchFileName,

        /// <summary>
        /// New keystroke connection name
        /// </summary>
        [LexiconDescription(6317, "Keystroke Connection", Context = "Default name for a new MMP DMS connection created by a user.")]
        NewKeystrokeName,

        /// <summary>
        /// New named upgrade connection name
        /// </summary>
        [LexiconDescription(6342, "MMP - Listen for Connection", Context = "Name given to an MMP DMS connection created during an upgrade of settings.")]
        NewListeningMmpName,

        /// <summary>
        /// New upgrade connect connection name
        /// </summary>
        [LexiconDescription(6341, "MMP - Connect to Server", Context = "Name given to an MMP DMS connection created during an upgrade of settings.")]
        NewConnectToMmpName,

        /// <summary>
        /// New mmp connection name
        /// </summary>
        [LexiconDescription(6344, "MMP Connection", Context = "Default name for a new MMP DMS connection created by a user.")]
        NewMmpName,
    }

    /// <summary>
    /// Represents the groups available to identify a field in a sequence
    /// </summary>
    public enum FieldGroup
    {
        /// <summary>
        /// Header
        /// </summary>
        Header,

        /// <summary>
        /// Footer
        /// </summary>
        Footer,

        /// <summary>
        /// Line item
        /// </summary>
        LineItem,

        /// <summary>
        /// Operation line item group
        /// </summary>
        OperationLineItem,

        /// <summary>
        /// Parts line item group
        /// </summary>
        JobLineItem,

        /// <summary>
        /// Sundry line item group
        /// </summary>
        SundryLineItem,

        /// <summary>
        /// Sublet line item group
        /// </summary>
        SubletLineItem,

        /// <summary>
        /// Symptom line item group
        /// </summary>
        SymptomLineItem,

        /// <summary>
        /// Note line item group
        /// </summary>
        NoteLineItem,
    }

    #endregion
}
