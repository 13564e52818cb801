using System.IO;
using Belrera.Common;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Presenter for MMP over files: an import folder and file name, and an export folder and file
	/// name. It gets no connection list, so nothing is checked against other connections.
	/// </summary>
	public class MmpFileSettingsPresenter : MmpPresenter
	{
		#region Events

		public event GetPathDelegate ChooseExportFolder;

		public event GetPathDelegate ChooseImportFolder;
		
		#endregion //Events

		#region Data

		#endregion //Data

		#region Properties

		private IMmpFileView view
		{
			get
			{
				return (IMmpFileView)base.view;
			}
		}
		
		#endregion //Properties

		#region Public Methods

		public MmpFileSettingsPresenter(DmsConnection model, IMmpFileView view)
			: base(model, view)
		{
			// Handle the view's events.
			view.SelectExportFolderLocation += new System.EventHandler(this.view_SelectExportFolderLocation);
			view.SelectImportFolderLocation += new System.EventHandler(this.view_SelectImportFolderLocation);
		}

		#endregion //Public Methods

		#region Private Methods

		private void view_SelectImportFolderLocation(object sender, System.EventArgs e)
		{
			if (this.ChooseImportFolder != null)
			{
				string newPath;
				// The path changes only when the chooser returns true. With no subscriber, the
				// button does nothing.
				if (this.ChooseImportFolder(out newPath))
				{
					this.view.ImportFolderLocation = newPath;
				}
			}
		}

		private void view_SelectExportFolderLocation(object sender, System.EventArgs e)
		{
			if (this.ChooseExportFolder != null)
			{
				string newPath;
				if (this.ChooseExportFolder(out newPath))
				{
					this.view.ExportFolderLocation = newPath;
				}
			}
		}

		#endregion //Private Methods

		protected override void InitializeModel()
		{
			// The base adds the settings row, and these values then overwrite its file and logon
			// defaults.
			base.InitializeModel();

			// Set the default model values
			this.model.MmpSettings[0].ImportFolderLocation = string.Empty;
			this.model.MmpSettings[0].ImportFileName = string.Empty;
			this.model.MmpSettings[0].ExportFolderLocation = string.Empty;
			this.model.MmpSettings[0].ExportFileName = string.Empty;
			this.model.MmpSettings[0].LogonDetails = LogonDetails.UseFixedDetails.ToString();
			this.model.MmpSettings[0].Username = string.Empty;
			this.model.MmpSettings[0].Password = string.Empty;
			this.model.MmpSettings[0].AutomaticLogon = false;
			this.model.MmpSettings[0].FileTransferUseTimer = false;
		}

		protected override void UpdateModel()
		{
			base.UpdateModel();

			this.model.MmpSettings[0].ImportFolderLocation = this.view.ImportFolderLocation;
			this.model.MmpSettings[0].ImportFileName = this.view.ImportFileName;
			this.model.MmpSettings[0].ExportFolderLocation = this.view.ExportFolderLocation;
			this.model.MmpSettings[0].ExportFileName = this.view.ExportFileName;
			this.model.MmpSettings[0].LogonDetails = this.view.LogonDetails.ToString();
			this.model.MmpSettings[0].Username = this.view.Username;
			// Stored encrypted. UpdateView decrypts it, so the two calls must stay paired.
			this.model.MmpSettings[0].Password = PasswordSettingHelper.EncryptPassword(
				this.view.Password);
			this.model.MmpSettings[0].AutomaticLogon = this.view.AutomaticLogon;
			this.model.MmpSettings[0].FileTransferUseTimer = this.view.UsePollingTimer;
		}

		protected override void UpdateView()
		{
			base.UpdateView();

			this.view.ImportFolderLocation = this.model.MmpSettings[0].ImportFolderLocation;
			this.view.ImportFileName = this.model.MmpSettings[0].ImportFileName;
			this.view.ExportFolderLocation = this.model.MmpSettings[0].ExportFolderLocation;
			this.view.ExportFileName = this.model.MmpSettings[0].ExportFileName;
			this.view.LogonDetails = this.model.MmpSettings[0].LogonDetails.StringToEnum(LogonDetails.UseFixedDetails);
			this.view.Username = this.model.MmpSettings[0].Username;
			this.view.Password = PasswordSettingHelper.DecryptPassword(
				this.model.MmpSettings[0].Password);
			this.view.AutomaticLogon = this.model.MmpSettings[0].AutomaticLogon;
			this.view.UsePollingTimer = this.model.MmpSettings[0].FileTransferUseTimer;
		}

		/// <summary>
		/// Checks run in a fixed order and stop at the first failure, so only one error shows at a
		/// time. The error is cleared only when every check passes.
		/// </summary>
		protected override bool ValidateViewCalled()
		{
			// Check that Import File Location is not empty.
			if (this.view.ImportFolderLocation == null || this.view.ImportFolderLocation.Length == 0)
			{
				view.SetValidationError(MmpFileValidationErrors.ImportFolderLocationInvalid);
				return false;
			}
			// Folders are checked against the invalid path characters and names against the
			// stricter invalid file name characters. A name such as "a\b.txt" is rejected, while a
			// folder may contain separators.
			if (this.view.ImportFolderLocation.IndexOfAny(Path.GetInvalidPathChars()) != -1)
			{
				view.SetValidationError(MmpFileValidationErrors.ImportFolderLocationInvalid);
				return false;
			}
			
			// Check that Import File Name is not empty, or invalid
			if (this.view.ImportFileName == null || this.view.ImportFileName.Length == 0)
			{
				view.SetValidationError(MmpFileValidationErrors.ImportFileNameInvalid);
				return false;
			}
			if (this.view.ImportFileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
			{
				view.SetValidationError(MmpFileValidationErrors.ImportFileNameInvalid);
				return false;
			}

			// Check that Export File Location is not empty.
			if (this.view.ExportFolderLocation == null || this.view.ExportFolderLocation.Length == 0)
			{
				view.SetValidationError(MmpFileValidationErrors.ExportFolderLocationInvalid);
				return false;
			}
			if (this.view.ExportFolderLocation.IndexOfAny(Path.GetInvalidPathChars()) != -1)
			{
				view.SetValidationError(MmpFileValidationErrors.ExportFolderLocationInvalid);
				return false;
			}

			// Check that Export File Name is not empty, or invalid
			if (this.view.ExportFileName == null || this.view.ExportFileName.Length == 0)
			{
				view.SetValidationError(MmpFileValidationErrors.ExportFileNameInvalid);
				return false;
			}
			if (this.view.ExportFileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
			{
				view.SetValidationError(MmpFileValidationErrors.ExportFileNameInvalid);
				return false;
			}

			// Check that Import and Export Files are not the same file paths.
			if (this.view.ImportFolderLocation == this.view.ExportFolderLocation &&
				this.view.ImportFileName == this.view.ExportFileName)
			{
				view.SetValidationError(MmpFileValidationErrors.SameFile);
				return false;
			}

			view.SetValidationError(MmpFileValidationErrors.None);
			// Base validation is reached only after all file checks pass.
			return base.ValidateViewCalled();
		}
	}
}
