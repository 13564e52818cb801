using System;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{

    #region Enumerations -------------------------------------------------------------------------

    /// <summary>
    /// The three path errors share entry 6451, so the user sees the same message for each. Only the
    /// member value separates an empty path, a bad folder and a path that is not the DMS
    /// application.
    /// </summary>
    public enum KeystrokeValidationErrors
    {
        /// <summary>
        /// No message; pass it to report that the page passed.
        /// </summary>
        None,
        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the DMS application path is not set
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6451, "Please enter a valid application path.")]
        PathEmpty,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the DMS application path is not a valid folder path 
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6451, "Please enter a valid application path.")]
        PathLocationInvalid,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the DMS application path is not a valid DMS application path
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6451, "Please enter a valid application path.")]
        PathInvalid,
        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the connection has no window title
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6463, "Please enter the text that appears in the title bar of the DMS application window.")]
        WindowTitleEmpty,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when no answer has been provided to the question Is your DMS application currently running?
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6619, "Select Yes if your DMS application is currently running. Select No if it is not.")]
        YesOrNoNotSelected,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the user attempts to move on to the next wizard page with no names selected from the list of running applications.
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6416, "Select your DMS application from the list of running applications.")]
        ApplicationNotSelected,
    }

    /// <summary>
    /// Dms is 0 and PartLocator is 1, by declaration order.
    /// </summary>
    public enum IntegrationConnectionType
    {
        Dms,
        PartLocator
    }

    #endregion Enumerations  -----------------------------------------------------------------

    #region Keystroke Configuration Control ---------------------------

    /// <summary>
    /// Configure a Keystroke connection
    /// </summary>
    public interface IKeystrokeConnectionDetailsView : IBaseConnectionDetailsView
    {
        /// <summary>
        /// Event raised when the user chooses to check their DMS system can be successfully launched with their desired configuration change.
        /// </summary>
        event EventHandler ConfigureClicked;

        /// <summary>
        /// Event raised when the user chooses to select the application path of their DMS application.
        /// </summary>
        event EventHandler SelectApplicationPathClicked;

        /// <summary>
        /// Gets or sets the application path for the DMS connection.
        /// </summary>
        String ApplicationPath { get; set; }

        /// <summary>
        /// Gets or sets the command line arguments for the DMS connection.
        /// </summary>
        String CommandLineArguments { get; set; }

        /// <summary>
        /// Gets or sets the window title the DMS connection.
        /// </summary>
        String WindowTitle { get; set; }

        /// <summary>
        /// Gets or sets the exact match setting for the DMS connection.
        /// </summary>
        Boolean ExactMatch { get; set; }

        /// <summary>
        /// Gets or sets the match case setting for the DMS connection.
        /// </summary>
        Boolean MatchCase { get; set; }

        /// <summary>
        /// Gets or sets the send keys using setting for the DMS connection.
        /// </summary>
        Boolean SendKeysUsing { get; set; }

        /// <summary>
        /// Gets or sets the send keys using method setting for the DMS connection.
        /// </summary>
        SendKeysUsing SendKeysUsingMethod { get; set; }

        /// <summary>
        /// Gets or sets the delay keystrokes by setting for the DMS connection.
        /// </summary>
        Boolean DelayKeystrokesBy { get; set; }

        /// <summary>
        /// Gets or sets the delay by amount for the DMS connection.
        /// </summary>
        Int32 DelayKeystrokesByAmount { get; set; }

        /// <summary>
        /// Gets or sets the initiate transfer automatically setting for the DMS connection.
        /// </summary>
        Boolean InitiateTransferAutomatically { get; set; }

        /// <summary>
        /// Gets or sets the hide transfer list for the DMS connection.
        /// </summary>
        Boolean HideTransferList { get; set; }

        /// <summary>
        /// Gets or sets the delete line after transfer for the DMS connection.
        /// </summary>
        bool DeleteLineAfterTransfer { get; set; }

        /// <summary>
        /// Gets or sets the window mode setting for the DMS connection.
        /// </summary>
        WindowMode WindowMode { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating that the application cannot be launched.
        /// </summary>
        Boolean DoNotLaunchApplication { get; set; }

        /// <summary>
        /// Gets or sets the error message to display when the application cannot be launched.
        /// </summary>
        String DoNotLaunchApplicationMessage { get; set; }

        /// <summary>
        /// Gets or sets whether the Transfer All action is disabled.
        /// </summary>
        Boolean DisableTransferAll { get; set; }

        /// <summary>
        /// Set the validation error on the page 
        /// </summary>
        /// <param name="validationError"></param>
        void SetValidationError(KeystrokeValidationErrors validationError);
    }

    #endregion Keystroke Configuration Control ------------------------

    #region Keystroke -------------------------------------------------------
    /// <summary>
    /// Implementations deliver dataToTransfer to the window whose handle is passed. The handle has
    /// to name a window that still exists when Transfer runs.
    /// </summary>
    public interface IKeystrokeTransfer
    {
        /// <summary>
        /// Determines whether this instance is send keys transfer.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is send keys transfer; otherwise, <c>false</c>.
        /// </returns>
        bool IsSendKeysTransfer { get; }

        /// <summary>
        /// Transfers the specified data to transfer.
        /// </summary>
        /// <param name="dataToTransfer">The data to transfer.</param>
        /// <param name="windowHandle">The window handle.</param>
        void Transfer(string dataToTransfer, IntPtr windowHandle);
    }

    /// <summary>
    /// Send Keys Using type.
    /// </summary>
    public enum SendKeysUsing
    {
        /// <summary>
        /// Clipboard is 0 and the rest follow in declaration order. Adding members at the end keeps
        /// existing values unchanged. SendKeysUsingMethod on the keystroke view holds one of these.
        /// </summary>
        [LexiconDescription(6218, "Clipboard")]
        Clipboard,

        [LexiconDescription(13286, "Clipboard Whole Batch")]
        ClipboardBatch,

        [LexiconDescription(6219, "Clipboard DOS")]
        ClipboardDOS,

        [LexiconDescription(6424, "SendKeys DOS")]
        SendKeysDOS,

        [LexiconDescription(6425, "SendKeys PowerTerm")]
        SendKeysPowerTerm,

        [LexiconDescription(-1, "Keyboard Events")]
        KeyboardEvents,

        [LexiconDescription(-1, "SendKeys SendInput")]
        SendKeysSendInput,

        [LexiconDescription(-1, "SendKeys Shell")]
        SendKeysShell,

        [LexiconDescription(-1, "SendKeys PasteID")]
        SendKeysPasteID,

        [LexiconDescription(-1, "SendKeys Confirm")]
        SendKeysConfirm,

        [LexiconDescription(-1, "SendKeys SetForeground")]
        SendKeysSetForegroundWindow,
    }
    #endregion Keystroke -------------------------------------------------------
}
