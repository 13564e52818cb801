using System;
using System.IO;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Binds the view to the first and only BatchFileSettings row; every read and write below uses
    /// index 0.
    /// </summary>
    public class BatchFileSettingsPresenter
    {
        private IBatchFileSettingsView view;
        private DmsConnection model;

        public BatchFileSettingsPresenter(IBatchFileSettingsView view, DmsConnection model)
        {
            this.view = view;
            this.model = model;

            //Check to see if Model contains a DataRow for BatchFileSettings
            if (model.BatchFileSettings.Count == 0)
            {
                // An empty table gets a default row first, so the [0] lookups here and in
                // updateModel do not throw.
                initializeModel();
            }

            //Populate the View with the model values
            updateView(model.BatchFileSettings[0]);

            view.AcceptChangesCalled += new EventHandler(view_AcceptChangesCalled);
            view.SelectFolderLocation += new EventHandler(view_SelectFolderLocation);
            view.ValidateViewCalled += new ValidateViewCalledDelegate(view_ValidateViewCalled);
            view.SelectCustomRules += new EventHandler(view_SelectCustomRules);
        }

        void view_SelectCustomRules(object sender, EventArgs e)
        {            
            if (SelectCustomRules != null)
            {
                string customRules = view.CustomRules;
                // The rules travel by ref; the view keeps its old rules unless the handler returns
                // true.
                if (SelectCustomRules(ref customRules))
                {
                    view.CustomRules = customRules;
                }
            }
        }

        bool view_ValidateViewCalled()
        {
            // Checks run in order and stop at the first failure, so only one error is shown at a
            // time; passing all of them clears it with None.
            if (view.FolderLocation == null || view.FolderLocation.Length == 0)
            {
                view.SetValidationError(BatchFileValidationErrors.FolderLocationInvalid);
                return false;
            }

            char[] invalidPathChar = Path.GetInvalidPathChars();
            if (view.FolderLocation.IndexOfAny(invalidPathChar) != -1)
            {
                view.SetValidationError(BatchFileValidationErrors.FolderLocationInvalid);
                return false;
            }

            if (view.FileName == null || view.FileName.Length == 0)
            {
                view.SetValidationError(BatchFileValidationErrors.FileNameInvalid);
                return false;
            }
            
            // File names are checked against the invalid file-name characters, which include the
            // path separators that the folder check allows.
            if (view.FileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                view.SetValidationError(BatchFileValidationErrors.FileNameInvalid);
                return false;
            }

            // At least one transfer sequence entry is required even though updateModel does not
            // store the sequence.
            if (view.LineItemSequenceView.TransferSequence.Count == 0)
            {
                view.SetValidationError(BatchFileValidationErrors.NoLineItemSequence);
                return false;
            }

            view.SetValidationError(BatchFileValidationErrors.None);
            return true;
        }

        private void view_SelectFolderLocation(object sender, EventArgs e)
        {
            string folderLocation;
            if (SelectFolderLocation != null && SelectFolderLocation(out folderLocation))
            {
                view.FolderLocation = folderLocation;
            }
        }

        private void view_AcceptChangesCalled(object sender, EventArgs e)
        {
            updateModel();
        }

        /// <summary>
        /// Copies the view into row 0 as it stands; this method runs no checks of its own.
        /// </summary>
        private void updateModel()
        {
            DmsConnection.BatchFileSettingsRow batchFileSettingsRow = model.BatchFileSettings[0];
            batchFileSettingsRow.FileName = view.FileName;
            batchFileSettingsRow.FolderLocation = view.FolderLocation;
            batchFileSettingsRow.TextEncoding = view.TextEncoding;
            batchFileSettingsRow.RemoveDoubleByteCharacters = view.RemoveDoubleByteCharacters;
            batchFileSettingsRow.CustomRules = view.CustomRules;
        }

        private void updateView(DmsConnection.BatchFileSettingsRow batchFileSettingsRow)
        {
            view.FileName = batchFileSettingsRow.FileName;
            view.FolderLocation = batchFileSettingsRow.FolderLocation;
            view.TextEncoding = batchFileSettingsRow.TextEncoding;
            view.RemoveDoubleByteCharacters = batchFileSettingsRow.RemoveDoubleByteCharacters;
            view.CustomRules = batchFileSettingsRow.CustomRules;
        }

        /// <summary>
        /// Adds a batch file settings row with default values to the model
        /// </summary>
        private void initializeModel()
        {
            // New rows start with empty strings, 0 and false, so the view opens blank.
            model.BatchFileSettings.AddBatchFileSettingsRow(string.Empty, 
                string.Empty, 
                0, 
                false,
                string.Empty,
                false);
        }

        /// <summary>
        /// With no subscriber the folder and custom-rules buttons do nothing.
        /// </summary>
        public event GetPathDelegate SelectFolderLocation;
        public event SelectCustomRulesDelegate SelectCustomRules;
    }
}
