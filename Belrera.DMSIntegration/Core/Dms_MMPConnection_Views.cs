using System;
using System.Collections;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    #region Enumerations -------------------------------------------------------------------------

    /// <summary>
    /// None is the passing result. Every other member carries the message shown for that error.
    /// </summary>
    public enum MmpListenValidationErrors
    {
        /// <summary>
        /// Carries no lexicon text because no message is shown.
        /// </summary>
        None,

        /// <summary>
        /// Same lexicon entry and text as MmpConnectValidationErrors.InvalidPort. It covers text
        /// that is not a number and numbers outside 1 to 65535, such as 0 or 65536.
        /// </summary>
        [LexiconDescription(6382, "Please provide a valid port number (a number between 1 and 65535).")]
        InvalidPort,

        /// <summary>
        /// Distinct from InvalidPort: the number is in range but already used by another connection
        /// or program.
        /// </summary>
        [LexiconDescription(12788, "This port number is already being used by another connection or application.")]
        PortNotAvailable,
    }

    public enum MmpConnectValidationErrors
    {
        None,

        /// <summary>
        /// Raised for a blank server name or IP address.
        /// </summary>
        [LexiconDescription(6383, "Please provide a valid server name or IP address.")]
        EmptyServer,

        [LexiconDescription(6382, "Please provide a valid port number (a number between 1 and 65535).")]
        InvalidPort,

        [LexiconDescription(12788, "This port number is already being used by another connection or application.")]
        PortNotAvailable,
    }

    /// <summary>
    /// The import and export members share entries 6381 and 6380, so the message text alone does
    /// not say which side failed. The member value does.
    /// </summary>
    public enum MmpFileValidationErrors
    {
        None,

        [LexiconDescription(6381, "Please enter a valid folder location.")]
        ImportFolderLocationInvalid,

        [LexiconDescription(6380, "Please enter a valid file name.")]
        ImportFileNameInvalid,

        [LexiconDescription(6381, "Please enter a valid folder location.")]
        ExportFolderLocationInvalid,

        [LexiconDescription(6380, "Please enter a valid file name.")]
        ExportFileNameInvalid,

        /// <summary>
        /// Raised when both sides name the same folder and the same file. The same file name in two
        /// different folders does not trigger it.
        /// </summary>
        [LexiconDescription(6515, "The import and export files cannot have the same folder and file name.")]
        SameFile,
    }

    #endregion Enumerations  -----------------------------------------------------------------

    #region IMmpListenView -----------------------------------------------------

    /// <summary>
    /// Configure an MMP Listen connection
    /// </summary>
    public interface IMmpListenView : IMmpPortView
    {
        /// <summary>
        /// Event raised when the user has launched the Assign User Port dialog box. 
        /// </summary>
        event EventHandler AssignUserPorts;

        /// <summary>
        /// Takes one value, so each call reports a single problem. None is the value that means no
        /// error.
        /// </summary>
        void SetValidationError(MmpListenValidationErrors validationError);
    }

    #endregion IMmpListenView --------------------------------------------------

    #region IMmpConnectView ---------------------------------------------------------------

    /// <summary>
    /// Configure an MMP Connect To computer connection details
    /// </summary>
    public interface IMmpConnectView : IMmpPortView
    {
        /// <summary>
        /// Event raised when the Choose Server button has been clicked.
        /// The presenter should display a Choose Server Dialog box.
        /// </summary>
        event EventHandler ChooseServer;

        /// <summary>
        /// Event raised when the Test Connection button has been clicked
        /// The presenter should display a Test Connection Dialog box.
        /// </summary>
        event EventHandler TestConnection;

        #region Properties

        /// <summary>
        /// Gets or sets the Server (IP) to connect to
        /// </summary>
        String Server { get; set; }

        /// <summary>
        /// The logon details
        /// </summary>
        LogonDetails LogonDetails { get; set; }

        /// <summary>
        /// Gets or sets the Username for the Microcat login
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// Gets or sets the Username for the Microcat initial DMS login
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// True to automatically login, false otherwise
        /// </summary>
        bool AutomaticLogon { get; set; }

        #endregion Properties

        /// <summary>
        /// Same pattern as the listen page. The Connect enum adds EmptyServer for a blank Server.
        /// </summary>
        void SetValidationError(MmpConnectValidationErrors validationError);
    }

    #endregion IMmpConnectView ------------------------------------------------------------

    #region IMmpFileView ------------------------------------------------------------------------

    /// <summary>
    /// Configure an MMP DMS connection for external batch file file configuration
    /// </summary>
    public interface IMmpFileView : IMmpView
    {
        /// <summary>
        /// Event raised when the user chooses to change the selected import folder location by clicking the Browse button
        /// </summary>
        event EventHandler SelectImportFolderLocation;

        /// <summary>
        /// Event raised when the user chooses to change the selected export folder location by clicking the Browse button
        /// </summary>
        event EventHandler SelectExportFolderLocation;

        #region Properties

        /// <summary>
        /// The Import Folder Location
        /// </summary>
        String ImportFolderLocation { get; set; }

        /// <summary>
        /// The Import File Name
        /// </summary>
        String ImportFileName { get; set; }

        /// <summary>
        /// Export CSV file path
        /// </summary>
        String ExportFolderLocation { get; set; }

        /// <summary>
        /// Export CSV file name
        /// </summary>
        String ExportFileName { get; set; }

        /// <summary>
        /// Gets or sets whether a Polling timer will be used or not
        /// </summary>
        bool UsePollingTimer { get; set; }

        /// <summary>
        /// The logon details
        /// </summary>
        LogonDetails LogonDetails { get; set; }

        /// <summary>
        /// Gets or sets the Username for the Microcat login
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// Gets or sets the Username for the Microcat initial DMS login
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// True to automatically login, false otherwise
        /// </summary>
        bool AutomaticLogon { get; set; }

        #endregion Properties

        /// <summary>
        /// Only MmpFileValidationErrors can be reported here, including SameFile.
        /// </summary>
        void SetValidationError(MmpFileValidationErrors validationError);
    }

    #endregion IMmpFileView ---------------------------------------------------------------------

    #region IMmpView -----------------------------------------------------------------------------

    /// <summary>
    /// Settings shared by the listen, connect and file MMP pages. IMmpPortView adds a port only for
    /// the two network pages.
    /// </summary>
    public interface IMmpView : IBaseConnectionDetailsView
    {
        /// <summary>
        /// Event raised when the user has changed the DMS Version in the combo box, and the
        /// presenter should respond by showing/hiding the Customise button appropriately
        /// </summary>
        event EventHandler CustomiseVersion;

        /// <summary>
        /// Event raised when the user has changed the DMS Version in the combo box, and the
        /// presenter should respond by showing/hiding the Customise button appropriately
        /// </summary>
        event EventHandler VersionChanged;

        /// <summary>
        /// Data source for the version combo box. Version holds the chosen item, typed as object.
        /// </summary>
        IList Versions { get; }

        Object Version { get; set; }

        /// <summary>
        /// An Int32, as on the batch-file and transferred-vehicle views.
        /// </summary>
        Int32 TextEncoding { get; set; }

        Boolean AutomaticPartInquiry { get; set; }

        Boolean IntegrateDMSPricingInOrderList { get; set; }

        Int32 InquiryResultsLimit { get; set; }

        Int32 InquiryTimeout { get; set; }
    }

    #endregion IMmpView --------------------------------------------------------------------------

    #region IMmpPortView -------------------------------------------------------------

    public interface IMmpPortView : IMmpView
    {
        /// <summary>
        /// Kept as text so the view can hold exactly what was typed. It must be parsed and checked
        /// against 1 to 65535 before use, and anything else is reported as InvalidPort.
        /// </summary>
        string Port { get; set; }
    }

    #endregion IMmpPortView

    #region MicroCat User Port Management ---------------------------------------------

    /// <summary>
    /// The assign user port dialog box 
    /// </summary>
    /// <remarks>
    /// The Application Controller is responsible for showing this dialog box with its underlying data
    /// and saving it when OK is pressed.
    /// </remarks>
    public interface IAssignUserPortsView
    {
        /// <summary>
        /// Event raised when the user has clicked OK to accept the changes
        /// </summary>
        event EventHandler OkClicked;

        /// <summary>
        /// Event raised when the user has clicked the Apply button to prompt the UI to auto configure 
        /// itself with the settings established in the menu (unique ports per user or not)
        /// </summary>
        event EventHandler AutoCompleteClicked;

        /// <summary>
        /// Populate the UI with a user data source
        /// </summary>
        /// <param name="dataSource">A MicroCatUserPortPair list</param>
        void SetDataSource(IList dataSource);

        /// <summary>
        /// Gets or sets whether the UI components should permit the capability to assign unique ports to users
        /// </summary>
        bool UniquePortPerUser { get; set; }
    }

    #endregion MicroCat User Port Management ------------------------------------------
}
