namespace Belrera.DMSIntegration.Core
{
    using Belrera.Common;
    using Belrera.DMSIntegration.Data;
    using System;
    using System.IO;

    
    /// <summary>
    /// Edits the first SsmFileTransferSettings row. Row 0 is the only row this presenter reads or
    /// writes.
    /// </summary>
    public class SsmFileSettingsPresenter
    {
        public event GetPathDelegate ChooseExportFolder;
        public event GetPathDelegate ChooseImportFolder;

        protected DmsConnection model;
        protected ISsmFileView view;

        public SsmFileSettingsPresenter(DmsConnection model, ISsmFileView view)
        {
            this.model = model;
            this.view = view;

            // Both file types must be in the view's list before UpdateView selects ImportFileType.
            this.view.ImportFileTypes.Add(SsmVehicleTransferFileType.Xml);
            this.view.ImportFileTypes.Add(SsmVehicleTransferFileType.Text);
          
            // Defaults are written only to an empty table, so saved settings are kept.
            if (model.SsmFileTransferSettings.Count == 0)
            {
                this.InitializeModel();
            }

            // The view is filled before its events are wired. Setting ImportFileName and
            // ImportFileType here therefore does not run view_ImportTypeChanged and rewrite the
            // stored name.
            this.UpdateView();

            this.view.SelectExportFolderLocation += new EventHandler(view_SelectExportFolderLocation);
            this.view.SelectImportFolderLocation += new EventHandler(view_SelectImportFolderLocation);
            this.view.AcceptChangesCalled += new EventHandler(AcceptChangesCalled);
            this.view.ValidateViewCalled += new ValidateViewCalledDelegate(ValidateViewCalled);
            this.view.ImportTypeChanged += new EventHandler(view_ImportTypeChanged);
        }

        private void view_ImportTypeChanged(object sender, EventArgs e)
        {
            // An empty name has no extension to swap.
            if (this.view == null || view.ImportFileName == string.Empty)
            {
                return;
            }

            SsmVehicleTransferFileType fileType = this.view.ImportFileType;

            string oldValue = string.Empty;
            string newValue = string.Empty;

            switch (fileType)
            {
                case SsmVehicleTransferFileType.Xml:
                    oldValue = ".txt";
                    newValue = ".xml";
                    break;
                case SsmVehicleTransferFileType.Text:
                    oldValue = ".xml";
                    newValue = ".txt";
                    break;
            }

            // Both values stay empty for any type outside the two cases, so the name is left as it
            // is.
            if (oldValue != string.Empty && newValue != string.Empty)
            {
                // Swaps the extension text in the current name, e.g. "VIN.xml" becomes "VIN.txt"
                // after choosing Text.
                view.ImportFileName = view.ImportFileName.Replace(oldValue, newValue);
            }
        }

        private void AcceptChangesCalled(object sender, EventArgs e)
        {
            this.UpdateModel();
        }

        private void view_SelectImportFolderLocation(object sender, EventArgs e)
        {
            String newPath;
            // With no subscriber, or when the chooser returns false, the folder shown is left
            // unchanged.
            if (ChooseImportFolder != null && ChooseImportFolder(out newPath))
            {
                view.ImportFolderLocation = newPath;
            }
        }

        private void view_SelectExportFolderLocation(object sender, EventArgs e)
        {
            String newPath;
            if (ChooseExportFolder != null && ChooseExportFolder(out newPath))
            {
                view.ExportFolderLocation = newPath;
            }
        }

        protected virtual void InitializeModel()
        {
            // The row is added before its fields are set through index 0. This is only right
            // because the table was empty when this runs.
            DmsConnection.SsmFileTransferSettingsRow newRow = model.SsmFileTransferSettings.NewSsmFileTransferSettingsRow();
            model.SsmFileTransferSettings.AddSsmFileTransferSettingsRow(newRow);

            this.model.SsmFileTransferSettings[0].EnableVehicleTransfer = false;
            this.model.SsmFileTransferSettings[0].ImportFolderLocation = string.Empty;
            this.model.SsmFileTransferSettings[0].ImportFileName = "VIN.xml";
            this.model.SsmFileTransferSettings[0].ImportFileType = SsmVehicleTransferFileType.Xml.ToString();
            this.model.SsmFileTransferSettings[0].TextEncoding = 0;
            this.model.SsmFileTransferSettings[0].ExportFolderLocation = string.Empty;
        }

        /// <summary>
        /// Does nothing if no row exists. The constructor ensures one does.
        /// </summary>
        protected virtual void UpdateModel()
        {
            if (this.model.SsmFileTransferSettings.Count > 0)
            {
                this.model.SsmFileTransferSettings[0].ExportFolderLocation = this.view.ExportFolderLocation;
                this.model.SsmFileTransferSettings[0].EnableVehicleTransfer = this.view.ImportEnabled;
                this.model.SsmFileTransferSettings[0].ImportFolderLocation = this.view.ImportFolderLocation;
                this.model.SsmFileTransferSettings[0].ImportFileName = this.view.ImportFileName;
                SsmVehicleTransferFileType fileType = this.view.ImportFileType;
                this.model.SsmFileTransferSettings[0].ImportFileType = fileType.ToString();
                this.model.SsmFileTransferSettings[0].TextEncoding = this.view.TextEncoding;
            }
        }

        protected virtual void UpdateView()
        {
            if (this.model.SsmFileTransferSettings.Count > 0)
            {
                this.view.ExportFolderLocation = this.model.SsmFileTransferSettings[0].ExportFolderLocation;
                this.view.ImportEnabled = this.model.SsmFileTransferSettings[0].EnableVehicleTransfer;
                this.view.ImportFolderLocation = this.model.SsmFileTransferSettings[0].ImportFolderLocation;    
                this.view.ImportFileName = this.model.SsmFileTransferSettings[0].ImportFileName;
                // Xml is passed as the fallback type for the stored text.
                this.view.ImportFileType = this.model.SsmFileTransferSettings[0].ImportFileType.StringToEnum<SsmVehicleTransferFileType>(SsmVehicleTransferFileType.Xml);
                this.view.TextEncoding = this.model.SsmFileTransferSettings[0].TextEncoding;
            }
        }

        /// <summary>
        /// The first failed check sets its error and returns, so only one error shows at a time.
        /// Success resets the error to None.
        /// </summary>
        protected virtual bool ValidateViewCalled()
        {
            // Import folder and file name are checked only when vehicle import is enabled. The
            // export folder is always required.
            if (this.view.ImportEnabled)
            {
                if (this.view.ImportFolderLocation == null || this.view.ImportFolderLocation.Length == 0)
                {
                    this.view.SetValidationError(SsmFileValidationErrors.ImportFolderLocationInvalid);
                    return false;
                }
                else if (this.view.ImportFolderLocation.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                {
                    this.view.SetValidationError(SsmFileValidationErrors.ImportFolderLocationInvalid);
                    return false;
                }


                if (this.view.ImportFileName == null || this.view.ImportFileName.Length == 0)
                {
                    this.view.SetValidationError(SsmFileValidationErrors.ImportFileNameInvalid);
                    return false;
                }
                else if (this.view.ImportFileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) != -1)
                {
                    this.view.SetValidationError(SsmFileValidationErrors.ImportFileNameInvalid);
                    return false;
                }
            }

            if (this.view.ExportFolderLocation == null || this.view.ExportFolderLocation.Length == 0)
            {
                this.view.SetValidationError(SsmFileValidationErrors.ExportFolderLocationInvalid);
                return false;
            }
            else if (this.view.ExportFolderLocation.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1)
            {
                this.view.SetValidationError(SsmFileValidationErrors.ExportFolderLocationInvalid);
                return false;
            }

            this.view.SetValidationError(SsmFileValidationErrors.None);
            return true;
        }
    }
}
