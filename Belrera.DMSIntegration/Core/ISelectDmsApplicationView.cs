using System;
using Belrera.Common;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core
{
    #region ISelectDmsApplicationView ------------------------------------------------------------

    /// <summary>
    /// The Select DMS application and pass the application title so I can find the window handle
    /// </summary>
    public interface ISelectDmsApplicationView
    {
        /// <summary>
        /// Event raised when the user has clicked the Launch DMS application button
        /// </summary>
        event EventHandler LaunchDMSClicked;

        /// <summary>
        /// Event raised when the user has clicked the Finish button.
        /// </summary>
        event System.ComponentModel.CancelEventHandler FinishedClicked;

        /// <summary>
        /// Event raised when the user has clicked the Next button
        /// </summary>
        event System.ComponentModel.CancelEventHandler NextClicked;

        /// <summary>
        /// Gets the answer to the question is your DMS application running
        /// </summary>
        Boolean? DmsIsRunning { get; }

        /// <summary>
        /// Gets the index of the selected item in the list box, or -1 if none are selected
        /// </summary>
        Int32 ListSelectedIndex { get; }

        /// <summary>
        /// Gets or sets the application window title, should match the window title identified in the list
        /// of available applications.
        /// </summary>
        String ApplicationWindowTitle { get; set; }

        /// <summary>
        /// Gets or sets the application path
        /// </summary>
        String ApplicationPath { get; set; }

        /// <summary>
        /// Gets or sets the application command line argument
        /// </summary>
        String ApplicationCommandLineArgs { get; set; }

        /// <summary>
        /// Sets the datasource for the list box
        /// </summary>
        void SetListData(System.Collections.Generic.IList<ApplicationInfo> dataSource, String displayMember);

        /// <summary>
        /// Set the validation error
        /// </summary>
        /// <param name="validationError">The error to set</param>
        void SetValidationError(KeystrokeValidationErrors validationError);

        /// <summary>
        /// CLear all validation errors
        /// </summary>
        void ClearValidationErrors();
    }

    #endregion ISelectDmsApplicationView ---------------------------------------------------------
}
