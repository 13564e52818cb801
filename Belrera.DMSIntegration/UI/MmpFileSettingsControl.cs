using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// MMP connection exchanging files with the DMS.
	/// </summary>
	public class MmpFileSettingsControl : MmpSettingsControl, IMmpFileView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Import folder:")]
			ImportFolderLocation,
			[LexiconDescription(-1, "Import file name:")]
			ImportFileName,
			[LexiconDescription(-1, "Export folder:")]
			ExportFolderLocation,
			[LexiconDescription(-1, "Export file name:")]
			ExportFileName,
			[LexiconDescription(-1, "Use polling timer")]
			UsePollingTimer,
		}

		private TextBox textBoxImportFolderLocation;
		private TextBox textBoxImportFileName;
		private TextBox textBoxExportFolderLocation;
		private TextBox textBoxExportFileName;
		private CheckBox checkBoxUsePollingTimer;

		/// <summary>
		/// This page adds no port row, so the inherited textBoxPort stays null here and none of its
		/// errors route to it.
		/// </summary>
		public MmpFileSettingsControl()
			: base(DmsConnectionTypes.MmpFileTransfer)
		{
			// Each browse button only raises its event with this control as sender. The handler
			// must write the chosen folder back through the matching property.
			textBoxImportFolderLocation = addRow(LexiconText.ImportFolderLocation, new TextBox(),
				newBrowseButton((sender, e) => SelectImportFolderLocation?.Invoke(this, e)));
			textBoxImportFileName = addRow(LexiconText.ImportFileName, new TextBox());
			textBoxExportFolderLocation = addRow(LexiconText.ExportFolderLocation, new TextBox(),
				newBrowseButton((sender, e) => SelectExportFolderLocation?.Invoke(this, e)));
			textBoxExportFileName = addRow(LexiconText.ExportFileName, new TextBox());
			checkBoxUsePollingTimer = addCheckBox(LexiconText.UsePollingTimer);
			// The logon rows come after the polling check box. As a result, they sit at the bottom
			// of the file page.
			addLogonRows();
		}

		public event EventHandler SelectImportFolderLocation;
		public event EventHandler SelectExportFolderLocation;

		public string ImportFolderLocation
		{
			get { return textBoxImportFolderLocation.Text; }
			set { textBoxImportFolderLocation.Text = value; }
		}

		public string ImportFileName
		{
			get { return textBoxImportFileName.Text; }
			set { textBoxImportFileName.Text = value; }
		}

		public string ExportFolderLocation
		{
			get { return textBoxExportFolderLocation.Text; }
			set { textBoxExportFolderLocation.Text = value; }
		}

		public string ExportFileName
		{
			get { return textBoxExportFileName.Text; }
			set { textBoxExportFileName.Text = value; }
		}

		public bool UsePollingTimer
		{
			get { return checkBoxUsePollingTimer.Checked; }
			set { checkBoxUsePollingTimer.Checked = value; }
		}

		/// <summary>
		/// Each error points at the field it names. Errors without a field of their own, and None,
		/// go to no control.
		/// </summary>
		public void SetValidationError(MmpFileValidationErrors validationError)
		{
			switch (validationError)
			{
				case MmpFileValidationErrors.ImportFolderLocationInvalid:
					showValidationError(textBoxImportFolderLocation, validationError);
					break;
				case MmpFileValidationErrors.ImportFileNameInvalid:
					showValidationError(textBoxImportFileName, validationError);
					break;
				case MmpFileValidationErrors.ExportFolderLocationInvalid:
					showValidationError(textBoxExportFolderLocation, validationError);
					break;
				case MmpFileValidationErrors.ExportFileNameInvalid:
				// SameFile is shown on the export file name, not the import one.
				case MmpFileValidationErrors.SameFile:
					showValidationError(textBoxExportFileName, validationError);
					break;
				default:
					showValidationError(null, validationError);
					break;
			}
		}
	}
}
