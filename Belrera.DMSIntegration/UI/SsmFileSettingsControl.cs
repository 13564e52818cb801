using System;
using System.Collections;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// SSM file transfer connection details: the export folder and the optional vehicle import.
	/// </summary>
	public class SsmFileSettingsControl : ConnectionDetailsControl, ISsmFileView
	{
		/// <summary>
		/// Each member is one row label here, and its attribute holds the English text for that
		/// label.
		/// </summary>
		private enum LexiconText
		{
			[LexiconDescription(-1, "Export folder:")]
			ExportFolderLocation,
			[LexiconDescription(-1, "Text encoding:")]
			TextEncoding,
			[LexiconDescription(-1, "Import vehicles")]
			ImportEnabled,
			[LexiconDescription(-1, "Import folder:")]
			ImportFolderLocation,
			[LexiconDescription(-1, "Import file name:")]
			ImportFileName,
			[LexiconDescription(-1, "Import file type:")]
			ImportFileType,
		}

		private TextBox textBoxExportFolderLocation;
		private ComboBox comboBoxTextEncoding;
		private CheckBox checkBoxImportEnabled;
		private TextBox textBoxImportFolderLocation;
		private TextBox textBoxImportFileName;
		private ComboBox comboBoxImportFileType;

		public SsmFileSettingsControl()
		{
			connectionType = DmsConnectionTypes.SsmFileTransfer;

			textBoxExportFolderLocation = addRow(LexiconText.ExportFolderLocation, new TextBox(),
				newBrowseButton((sender, e) => SelectExportFolderLocation?.Invoke(this, e)));
			comboBoxTextEncoding = addRow(LexiconText.TextEncoding, newEncodingComboBox());
			checkBoxImportEnabled = addCheckBox(LexiconText.ImportEnabled);
			textBoxImportFolderLocation = addRow(LexiconText.ImportFolderLocation, new TextBox(),
				newBrowseButton((sender, e) => SelectImportFolderLocation?.Invoke(this, e)));
			textBoxImportFileName = addRow(LexiconText.ImportFileName, new TextBox());
			// No file types are added here. They come in through ImportFileTypes, which hands out
			// the combo's live item list.
			comboBoxImportFileType = addRow(LexiconText.ImportFileType, newComboBox(null));
			// This also fires when the selection is changed from code, for example through the
			// ImportFileType setter.
			comboBoxImportFileType.SelectedIndexChanged += (sender, e) => ImportTypeChanged?.Invoke(this, e);
		}

		public event EventHandler SelectImportFolderLocation;
		public event EventHandler SelectExportFolderLocation;
		public event EventHandler ImportTypeChanged;

		public bool ImportEnabled
		{
			get { return checkBoxImportEnabled.Checked; }
			set { checkBoxImportEnabled.Checked = value; }
		}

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

		public SsmVehicleTransferFileType ImportFileType
		{
			// This assumes an item is selected and that the list holds only
			// SsmVehicleTransferFileType values.
			get { return (SsmVehicleTransferFileType)comboBoxImportFileType.SelectedItem; }
			set { comboBoxImportFileType.SelectedItem = value; }
		}

		public IList ImportFileTypes
		{
			// Adding to or clearing this list changes the choices shown at once.
			get { return comboBoxImportFileType.Items; }
		}

		public string ExportFolderLocation
		{
			get { return textBoxExportFolderLocation.Text; }
			set { textBoxExportFolderLocation.Text = value; }
		}

		public int TextEncoding
		{
			// The encoding crosses the view boundary only as an integer code page.
			get { return EncodingComboHelper.GetSelectedCodePage(comboBoxTextEncoding); }
			set { EncodingComboHelper.SetSelectedCodePage(comboBoxTextEncoding, value); }
		}

		public void SetValidationError(SsmFileValidationErrors validationError)
		{
			// An error that belongs to no single field is passed with a null control.
			switch (validationError)
			{
				case SsmFileValidationErrors.ImportFolderLocationInvalid:
					showValidationError(textBoxImportFolderLocation, validationError);
					break;
				case SsmFileValidationErrors.ImportFileNameInvalid:
					showValidationError(textBoxImportFileName, validationError);
					break;
				case SsmFileValidationErrors.ExportFolderLocationInvalid:
					showValidationError(textBoxExportFolderLocation, validationError);
					break;
				default:
					showValidationError(null, validationError);
					break;
			}
		}
	}
}
