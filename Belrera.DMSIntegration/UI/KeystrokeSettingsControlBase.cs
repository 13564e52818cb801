using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Keystroke connection details (IKeystrokeConnectionDetailsView): the DMS application, how to
	/// find its window, how keys are sent and how the transfer list behaves. Subclasses add the
	/// transfer sequence editors.
	/// </summary>
	public class KeystrokeSettingsControlBase : ConnectionDetailsControl, IKeystrokeConnectionDetailsView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Select DMS Application...")]
			SelectDmsApplication,
			[LexiconDescription(-1, "Application path:")]
			ApplicationPath,
			[LexiconDescription(-1, "Command line arguments:")]
			CommandLineArguments,
			[LexiconDescription(-1, "Window title:")]
			WindowTitle,
			[LexiconDescription(-1, "Exact match")]
			ExactMatch,
			[LexiconDescription(-1, "Match case")]
			MatchCase,
			[LexiconDescription(-1, "Send keys using:")]
			SendKeysUsing,
			[LexiconDescription(-1, "Delay keystrokes by (ms):")]
			DelayKeystrokesBy,
			[LexiconDescription(-1, "Initiate transfer automatically")]
			InitiateTransferAutomatically,
			[LexiconDescription(-1, "Hide transfer list")]
			HideTransferList,
			[LexiconDescription(-1, "Delete line after transfer")]
			DeleteLineAfterTransfer,
			[LexiconDescription(-1, "Disable Transfer All")]
			DisableTransferAll,
			[LexiconDescription(-1, "Window mode:")]
			WindowMode,
			[LexiconDescription(-1, "Do not launch the application, show:")]
			DoNotLaunchApplication,
		}

		private TextBox textBoxApplicationPath;
		private TextBox textBoxCommandLineArguments;
		private TextBox textBoxWindowTitle;
		private CheckBox checkBoxExactMatch;
		private CheckBox checkBoxMatchCase;
		private CheckBox checkBoxSendKeysUsing;
		private ComboBox comboBoxSendKeysUsingMethod;
		private CheckBox checkBoxDelayKeystrokesBy;
		private NumericUpDown numericUpDownDelayKeystrokesByAmount;
		private CheckBox checkBoxInitiateTransferAutomatically;
		private CheckBox checkBoxHideTransferList;
		private CheckBox checkBoxDeleteLineAfterTransfer;
		private CheckBox checkBoxDisableTransferAll;
		private ComboBox comboBoxWindowMode;
		private CheckBox checkBoxDoNotLaunchApplication;
		private TextBox textBoxDoNotLaunchApplicationMessage;

		/// <summary>
		/// The connection type is stored before any row is built.
		/// </summary>
		public KeystrokeSettingsControlBase(DmsConnectionTypes connectionType)
		{
			this.connectionType = connectionType;

			// The cast to Control selects the addRow overload that takes a label control, leaving
			// this row without a caption. Anchoring only to the left keeps the button at its own
			// width instead of stretching it.
			addRow((Control)null, newButton(LexiconText.SelectDmsApplication, (sender, e) => ConfigureClicked?.Invoke(this, e)))
				.Anchor = AnchorStyles.Left;
			// The browse button only raises SelectApplicationPathClicked with this control as
			// sender. Whoever handles it must write the chosen path back through ApplicationPath.
			textBoxApplicationPath = addRow(LexiconText.ApplicationPath, new TextBox(),
				newBrowseButton((sender, e) => SelectApplicationPathClicked?.Invoke(this, e)));
			textBoxCommandLineArguments = addRow(LexiconText.CommandLineArguments, new TextBox());
			textBoxWindowTitle = addRow(LexiconText.WindowTitle, new TextBox());
			checkBoxExactMatch = addCheckBox(LexiconText.ExactMatch);
			checkBoxMatchCase = addCheckBox(LexiconText.MatchCase);

			// The check box is built with newCheckBox rather than addCheckBox because it becomes
			// the caption of the combo's row, so the two share one line.
			checkBoxSendKeysUsing = newCheckBox(LexiconText.SendKeysUsing);
			// The combo lists every SendKeysUsing value, in enum order.
			comboBoxSendKeysUsingMethod = addRow(checkBoxSendKeysUsing, newComboBox(Enum.GetValues(typeof(SendKeysUsing))));
			checkBoxDelayKeystrokesBy = newCheckBox(LexiconText.DelayKeystrokesBy);
			// Same layout as above: the check box captions the row holding the delay amount.
			numericUpDownDelayKeystrokesByAmount = addRow(checkBoxDelayKeystrokesBy, newNumericUpDown());

			checkBoxInitiateTransferAutomatically = addCheckBox(LexiconText.InitiateTransferAutomatically);
			checkBoxHideTransferList = addCheckBox(LexiconText.HideTransferList);
			checkBoxDeleteLineAfterTransfer = addCheckBox(LexiconText.DeleteLineAfterTransfer);
			checkBoxDisableTransferAll = addCheckBox(LexiconText.DisableTransferAll);
			comboBoxWindowMode = addRow(LexiconText.WindowMode, newComboBox(Enum.GetValues(typeof(WindowMode))));

			// Same layout again: the check box captions the row holding the message text box.
			checkBoxDoNotLaunchApplication = newCheckBox(LexiconText.DoNotLaunchApplication);
			textBoxDoNotLaunchApplicationMessage = addRow(checkBoxDoNotLaunchApplication, new TextBox());
		}

		public event EventHandler ConfigureClicked;
		public event EventHandler SelectApplicationPathClicked;

		public string ApplicationPath
		{
			get { return textBoxApplicationPath.Text; }
			set { textBoxApplicationPath.Text = value; }
		}

		public string CommandLineArguments
		{
			get { return textBoxCommandLineArguments.Text; }
			set { textBoxCommandLineArguments.Text = value; }
		}

		public string WindowTitle
		{
			get { return textBoxWindowTitle.Text; }
			set { textBoxWindowTitle.Text = value; }
		}

		public bool ExactMatch
		{
			get { return checkBoxExactMatch.Checked; }
			set { checkBoxExactMatch.Checked = value; }
		}

		public bool MatchCase
		{
			get { return checkBoxMatchCase.Checked; }
			set { checkBoxMatchCase.Checked = value; }
		}

		/// <summary>
		/// This is the check box state only. SendKeysUsingMethod is read separately and keeps its
		/// value even while the box is unchecked.
		/// </summary>
		public bool SendKeysUsing
		{
			get { return checkBoxSendKeysUsing.Checked; }
			set { checkBoxSendKeysUsing.Checked = value; }
		}

		public SendKeysUsing SendKeysUsingMethod
		{
			// An item must be selected. A null SelectedItem cannot be unboxed to the enum.
			get { return (SendKeysUsing)comboBoxSendKeysUsingMethod.SelectedItem; }
			set { comboBoxSendKeysUsingMethod.SelectedItem = value; }
		}

		public bool DelayKeystrokesBy
		{
			get { return checkBoxDelayKeystrokesBy.Checked; }
			set { checkBoxDelayKeystrokesBy.Checked = value; }
		}

		/// <summary>
		/// NumericUpDown.Value is a decimal, so the getter drops any fraction. The setter throws
		/// ArgumentOutOfRangeException outside the control's Minimum..Maximum.
		/// </summary>
		public int DelayKeystrokesByAmount
		{
			get { return (int)numericUpDownDelayKeystrokesByAmount.Value; }
			set { numericUpDownDelayKeystrokesByAmount.Value = value; }
		}

		public bool InitiateTransferAutomatically
		{
			get { return checkBoxInitiateTransferAutomatically.Checked; }
			set { checkBoxInitiateTransferAutomatically.Checked = value; }
		}

		public bool HideTransferList
		{
			get { return checkBoxHideTransferList.Checked; }
			set { checkBoxHideTransferList.Checked = value; }
		}

		public bool DeleteLineAfterTransfer
		{
			get { return checkBoxDeleteLineAfterTransfer.Checked; }
			set { checkBoxDeleteLineAfterTransfer.Checked = value; }
		}

		/// <summary>
		/// As with SendKeysUsingMethod, an item must be selected before this is read.
		/// </summary>
		public WindowMode WindowMode
		{
			get { return (WindowMode)comboBoxWindowMode.SelectedItem; }
			set { comboBoxWindowMode.SelectedItem = value; }
		}

		public bool DoNotLaunchApplication
		{
			get { return checkBoxDoNotLaunchApplication.Checked; }
			set { checkBoxDoNotLaunchApplication.Checked = value; }
		}

		public string DoNotLaunchApplicationMessage
		{
			get { return textBoxDoNotLaunchApplicationMessage.Text; }
			set { textBoxDoNotLaunchApplicationMessage.Text = value; }
		}

		public bool DisableTransferAll
		{
			get { return checkBoxDisableTransferAll.Checked; }
			set { checkBoxDisableTransferAll.Checked = value; }
		}

		/// <summary>
		/// The three path errors point at the path box and an empty title at the title box. Every
		/// other value, including any added to the enum later, is shown against no control.
		/// </summary>
		public void SetValidationError(KeystrokeValidationErrors validationError)
		{
			switch (validationError)
			{
				case KeystrokeValidationErrors.PathEmpty:
				case KeystrokeValidationErrors.PathLocationInvalid:
				case KeystrokeValidationErrors.PathInvalid:
					showValidationError(textBoxApplicationPath, validationError);
					break;
				case KeystrokeValidationErrors.WindowTitleEmpty:
					showValidationError(textBoxWindowTitle, validationError);
					break;
				default:
					showValidationError(null, validationError);
					break;
			}
		}
	}
}
