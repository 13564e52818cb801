using System;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    #region Enumerations --------------------------------------------------------------------------

    /// <summary>
    /// The available customisable message version sequences
    /// </summary>
    public enum CustomizeMMPVersionValidationErrors
    {
        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the message format page start sequence is not set
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6447, "Please enter a valid start sequence.")]
        StartSequenceError,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the message format page end sequence is not set
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6262, "Please enter a valid end sequence.")]
        EndSequenceError,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the message format page field delimiter is not set
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6289, "Please enter a valid field delimiter.")]
        FieldDelimiterError,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the message format page repeat field delimiter is not set
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6403, "Please enter a valid repeat field delimiter.")]
        RepeatFieldDelimiterError,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the message format page record delimiter is not set
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6394, "Please enter a valid record delimiter.")]
        RecordDelimiterError,

        #pragma warning disable 1587
        /// <summary>
        /// Error message reported when the message format page repeat record delimiter is not set
        /// </summary>
        #pragma warning restore 1587
        [LexiconDescription(6404, "Please enter a valid repeat record delimiter.")]
        RepeatRecordDelimiterError,
    }

    #endregion Enumerations  ----------------------------------------------------------------------

    #region ICustomizeMMPVersionView --------------------------------------------------------------

    /// <summary>
    /// User interface responsible for presenting the customisable message version sequences
    /// (start sequences, end sequences, field delimiter, record delimiter, etc.)
    /// </summary>
    public interface ICustomizeMMPVersionView
    {
        /// <summary>
        /// Event raised when the user has accepted the changed value in the CustomizeMMPVersionView.  The 
        /// presenters should respond by updating the connection details appropriately and then close the 
        /// view and return to the display connection view.
        /// </summary>
        event EventHandler OkClicked;

        /// <summary>
        /// Event raised when the user has clicked the Set to Defaults button to reset the values for start
        /// sequence, end sequence, field delimiter, repeat field delimiter, record delimiter, and repeat
        /// record delimiter to their default values.
        /// </summary>
        event EventHandler ResetToDefaultsClicked;

        /// <summary>
        /// Event raised when the user has clicked the Format Fields button to display the Message 
        /// Format view.
        /// </summary>
        event EventHandler FormatFieldsClicked;

        /// <summary>
        /// Event raised when the user is trying to leave this message format page
        /// </summary>
        event System.ComponentModel.CancelEventHandler LeavingMessageFormatPage;
        /// <summary>
        /// Gets or sets whether the delimiters are enabled.
        /// </summary>
        Boolean DelimitersEnabled { get; set; }

        /// <summary>
        /// Gets a string representing the Start Sequence.
        /// </summary>
        String StartSequence { get; set; }

        /// <summary>
        /// Gets a string representing the End Sequence.
        /// </summary>
        String EndSequence { get; set; }

        /// <summary>
        /// Gets a string representing the Field Delimiter.
        /// </summary>
        String FieldDelimiter { get; set; }

        /// <summary>
        /// Gets a string representing the Repeat Field Delimiter.
        /// </summary>
        String RepeatFieldDelimiter { get; set; }

        /// <summary>
        /// Gets a string representing the Record Delimiter.
        /// </summary>
        String RecordDelimiter { get; set; }

        /// <summary>
        /// Gets a string representing the Repeat Record Delimiter.
        /// </summary>
        String RepeatRecordDelimiter { get; set; }

        /// <summary>
        /// Set the Validation error
        /// </summary>
        /// <param name="validationError">The error to set</param>
        void SetValidationError(CustomizeMMPVersionValidationErrors validationError);

        /// <summary>
        /// Clear all validation errors
        /// </summary>
        void ClearValidationErrors();

        /// <summary>
        /// The first flag shows or hides the salesman id page. The second chooses the variant that
        /// also shows the host name.
        /// </summary>
        void DisplaySalesmanIdPage(Boolean displaySalesmanIdPage, Boolean displayWithHostName);
        /// <summary>
        /// A non-generic IList, so the view binds whatever element type the presenter supplies.
        /// </summary>
        void SetSalesmanIdDataSource(System.Collections.IList salesmanIds);
    }

    #endregion ICustomizeMMPVersionView -----------------------------------------------------------
}
