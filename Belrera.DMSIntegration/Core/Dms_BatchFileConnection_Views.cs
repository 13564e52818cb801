using System;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Each rule names its franchise code through ApplicableToFranchise. The explicit values keep 0
    /// and 1 fixed if members are added or reordered.
    /// </summary>
    public enum BatchFileCustomRules
    {
        [LexiconDescription(6400, "Remove spaces from parts longer than 13 characters")]
        [ApplicableToFranchise("MAZ")]
        RemoveSpacesFromPartsLongerThan13 = 0,

        [LexiconDescription(-1, "Append to file")]
        [ApplicableToFranchise("DMC")]
        AppendToFile = 1
    }

    public enum BatchFileValidationErrors
    {
        /// <summary>
        /// No message; the value meaning the page passed.
        /// </summary>
        None,

        [LexiconDescription(6381, "The folder location is not set to a valid folder location, please set it to a valid path for your DMS application. E.g. \u2018C:\\MicrocatLIVE\u2019.")]
        FolderLocationInvalid,

        [LexiconDescription(6380, "Please enter a valid file name.")]
        FileNameInvalid,

        /// <summary>
        /// Reported when the line item sequence in LineItemSequenceView is empty.
        /// </summary>
        [LexiconDescription(6379, "Please fill out the transfer sequence for a line item.")]
        NoLineItemSequence,
    }

    /// <summary>
    /// Configure a BatchFile connection
    /// </summary>
    public interface IBatchFileSettingsView : IBaseConnectionDetailsView
    {
        /// <summary>
        /// Event raised when the user chooses to change the selected folder location
        /// </summary>
        event EventHandler SelectFolderLocation;

        /// <summary>
        /// Event raised when the user chooses to change the custom rules
        /// </summary>
        event EventHandler SelectCustomRules;

        /// <summary>
        /// Get or set the folder location
        /// </summary>
        String FolderLocation { get; set; }

        /// <summary>
        /// Get or set the file name
        /// </summary>        
        String FileName { get; set; }

        /// <summary>
        /// Get or set the text encoding
        /// </summary>
        Int32 TextEncoding { get; set; }

        /// <summary>
        /// Get or set whether double byte characters will be removed or not
        /// </summary>
        Boolean RemoveDoubleByteCharacters { get; set; }

        /// <summary>
        /// Held as one string. SelectCustomRulesDelegate edits it.
        /// </summary>
        String CustomRules { get; set; }

        /// <summary>
        /// Gets the view setting the line item's transfer sequence
        /// </summary>
        ITransferSequenceView LineItemSequenceView { get; }

        void SetValidationError(BatchFileValidationErrors validationError);
    }

    /// <summary>
    /// Receives the current rules by ref, and any new value is written back into the caller's
    /// variable. The Boolean result is reported alongside it.
    /// </summary>
    public delegate Boolean SelectCustomRulesDelegate(ref String customRules);
}
