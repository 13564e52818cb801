using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Batch file (fixed or delimited) connection details: output folder and file, encoding, custom
	/// rules and the header, line item and footer sequences.
	/// </summary>
	public class BatchFileSettingsControl : ConnectionDetailsControl, IBatchFileSettingsView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Folder location:")]
			FolderLocation,
			[LexiconDescription(-1, "File name:")]
			FileName,
			[LexiconDescription(-1, "Text encoding:")]
			TextEncoding,
			[LexiconDescription(-1, "Remove double byte characters")]
			RemoveDoubleByteCharacters,
			[LexiconDescription(-1, "Custom rules:")]
			CustomRules,
			[LexiconDescription(-1, "Select...")]
			Select,
			[LexiconDescription(-1, "Header")]
			Header,
			[LexiconDescription(-1, "Line Item")]
			LineItem,
			[LexiconDescription(-1, "Footer")]
			Footer,
		}

		private TextBox textBoxFolderLocation;
		private TextBox textBoxFileName;
		private ComboBox comboBoxTextEncoding;
		private CheckBox checkBoxRemoveDoubleByteCharacters;
		private TextBox textBoxCustomRules;
		private TransferSequenceControl headerSequenceControl;
		private TransferSequenceControl lineItemSequenceControl;
		private TransferSequenceControl footerSequenceControl;

		public BatchFileSettingsControl()
		{
			// The browse and Select buttons only raise events. The listener picks the folder or
			// rules and writes them back through FolderLocation and CustomRules.
			textBoxFolderLocation = addRow(LexiconText.FolderLocation, new TextBox(),
				newBrowseButton((sender, e) => SelectFolderLocation?.Invoke(this, e)));
			textBoxFileName = addRow(LexiconText.FileName, new TextBox());
			comboBoxTextEncoding = addRow(LexiconText.TextEncoding, newEncodingComboBox());
			checkBoxRemoveDoubleByteCharacters = addCheckBox(LexiconText.RemoveDoubleByteCharacters);
			textBoxCustomRules = addRow(LexiconText.CustomRules, new TextBox(),
				newButton(LexiconText.Select, (sender, e) => SelectCustomRules?.Invoke(this, e)));
			// The rules text only shows what the Select dialog chose, so typing into it is
			// blocked.
			textBoxCustomRules.ReadOnly = true;

			headerSequenceControl = addSequence(LexiconText.Header, FieldGroup.Header, false);
			lineItemSequenceControl = addSequence(LexiconText.LineItem, FieldGroup.LineItem, false);
			footerSequenceControl = addSequence(LexiconText.Footer, FieldGroup.Footer, false);
		}

		public event EventHandler SelectFolderLocation;
		public event EventHandler SelectCustomRules;

		/// <summary>
		/// Fixed or delimited; passed on to the sequence editors.
		/// </summary>
		public new DmsConnectionTypes ConnectionType
		{
			get { return connectionType; }
			// Being declared new, this setter does not run when called through a
			// ConnectionDetailsControl reference, and then the sequence editors keep their old
			// type.
			set
			{
				connectionType = value;
				// All three editors get the same type, so header, line item and footer stay
				// formatted alike.
				foreach (TransferSequenceControl sequenceControl in SequenceControls)
				{
					sequenceControl.DmsConnectionType = value;
				}
			}
		}

		public string FolderLocation
		{
			get { return textBoxFolderLocation.Text; }
			set { textBoxFolderLocation.Text = value; }
		}

		public string FileName
		{
			get { return textBoxFileName.Text; }
			set { textBoxFileName.Text = value; }
		}

		/// <summary>
		/// This is a code page number, not a combo index. The helper maps it to and from the
		/// selected entry.
		/// </summary>
		public int TextEncoding
		{
			get { return EncodingComboHelper.GetSelectedCodePage(comboBoxTextEncoding); }
			set { EncodingComboHelper.SetSelectedCodePage(comboBoxTextEncoding, value); }
		}

		public bool RemoveDoubleByteCharacters
		{
			get { return checkBoxRemoveDoubleByteCharacters.Checked; }
			set { checkBoxRemoveDoubleByteCharacters.Checked = value; }
		}

		public string CustomRules
		{
			get { return textBoxCustomRules.Text; }
			set { textBoxCustomRules.Text = value; }
		}

		public ITransferSequenceView HeaderSequenceView
		{
			get { return headerSequenceControl; }
		}

		public ITransferSequenceView LineItemSequenceView
		{
			get { return lineItemSequenceControl; }
		}

		public ITransferSequenceView FooterSequenceView
		{
			get { return footerSequenceControl; }
		}

		/// <summary>
		/// Only errors tied to one field point at that control. Any other error is shown with no
		/// control (null).
		/// </summary>
		public void SetValidationError(BatchFileValidationErrors validationError)
		{
			switch (validationError)
			{
				case BatchFileValidationErrors.FolderLocationInvalid:
					showValidationError(textBoxFolderLocation, validationError);
					break;
				case BatchFileValidationErrors.FileNameInvalid:
					showValidationError(textBoxFileName, validationError);
					break;
				case BatchFileValidationErrors.NoLineItemSequence:
					showValidationError(lineItemSequenceControl, validationError);
					break;
				default:
					showValidationError(null, validationError);
					break;
			}
		}
	}
}
