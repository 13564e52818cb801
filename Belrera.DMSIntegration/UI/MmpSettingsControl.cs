using System;
using System.Collections;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Settings shared by the MMP connect, listen and file pages (IMmpView). The port and the logon
	/// rows are added only by the pages that use them.
	/// </summary>
	public class MmpSettingsControl : ConnectionDetailsControl, IMmpView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Version:")]
			Version,
			[LexiconDescription(-1, "Customise...")]
			Customise,
			[LexiconDescription(-1, "Text encoding:")]
			TextEncoding,
			[LexiconDescription(-1, "Automatic part inquiry")]
			AutomaticPartInquiry,
			[LexiconDescription(-1, "Integrate DMS pricing in order list")]
			IntegrateDMSPricingInOrderList,
			[LexiconDescription(-1, "Inquiry results limit:")]
			InquiryResultsLimit,
			[LexiconDescription(-1, "Inquiry timeout (seconds):")]
			InquiryTimeout,
			[LexiconDescription(-1, "Port:")]
			Port,
			[LexiconDescription(-1, "Logon details:")]
			LogonDetails,
			[LexiconDescription(-1, "Username:")]
			Username,
			[LexiconDescription(-1, "Password:")]
			Password,
			[LexiconDescription(-1, "Log on automatically")]
			AutomaticLogon,
		}

		private ComboBox comboBoxVersion;
		private ComboBox comboBoxTextEncoding;
		private CheckBox checkBoxAutomaticPartInquiry;
		private CheckBox checkBoxIntegrateDMSPricingInOrderList;
		private NumericUpDown numericUpDownInquiryResultsLimit;
		private NumericUpDown numericUpDownInquiryTimeout;
		/// <summary>
		/// Protected so subclasses can route port errors to it. It stays null until addPortRow
		/// runs.
		/// </summary>
		protected TextBox textBoxPort;
		private ComboBox comboBoxLogonDetails;
		private TextBox textBoxUsername;
		private TextBox textBoxPassword;
		private CheckBox checkBoxAutomaticLogon;

		/// <summary>
		/// The port and logon rows are left to subclasses, so only the shared rows are built here.
		/// </summary>
		public MmpSettingsControl(DmsConnectionTypes connectionType)
		{
			this.connectionType = connectionType;

			// The version combo starts empty. Items are added later through the live Versions
			// collection.
			comboBoxVersion = addRow(LexiconText.Version, newComboBox(null),
				newButton(LexiconText.Customise, (sender, e) => CustomiseVersion?.Invoke(this, e)));
			// SelectedIndexChanged also fires when Version is set in code, so VersionChanged is
			// raised for programmatic changes too.
			comboBoxVersion.SelectedIndexChanged += (sender, e) => VersionChanged?.Invoke(this, e);
			comboBoxTextEncoding = addRow(LexiconText.TextEncoding, newEncodingComboBox());
			checkBoxAutomaticPartInquiry = addCheckBox(LexiconText.AutomaticPartInquiry);
			checkBoxIntegrateDMSPricingInOrderList = addCheckBox(LexiconText.IntegrateDMSPricingInOrderList);
			numericUpDownInquiryResultsLimit = addRow(LexiconText.InquiryResultsLimit, newNumericUpDown());
			numericUpDownInquiryTimeout = addRow(LexiconText.InquiryTimeout, newNumericUpDown());
		}

		public event EventHandler CustomiseVersion;
		public event EventHandler VersionChanged;

		/// <summary>
		/// Returns the combo's own Items collection, so adding to it changes the list on screen.
		/// </summary>
		public IList Versions
		{
			get { return comboBoxVersion.Items; }
		}

		public object Version
		{
			get { return comboBoxVersion.SelectedItem; }
			set { comboBoxVersion.SelectedItem = value; }
		}

		/// <summary>
		/// The value is a code page number, converted to and from the combo's entry by
		/// EncodingComboHelper.
		/// </summary>
		public int TextEncoding
		{
			get { return EncodingComboHelper.GetSelectedCodePage(comboBoxTextEncoding); }
			set { EncodingComboHelper.SetSelectedCodePage(comboBoxTextEncoding, value); }
		}

		public bool AutomaticPartInquiry
		{
			get { return checkBoxAutomaticPartInquiry.Checked; }
			set { checkBoxAutomaticPartInquiry.Checked = value; }
		}

		public bool IntegrateDMSPricingInOrderList
		{
			get { return checkBoxIntegrateDMSPricingInOrderList.Checked; }
			set { checkBoxIntegrateDMSPricingInOrderList.Checked = value; }
		}

		/// <summary>
		/// Both inquiry settings are truncated to int on read and range-checked by NumericUpDown on
		/// write.
		/// </summary>
		public int InquiryResultsLimit
		{
			get { return (int)numericUpDownInquiryResultsLimit.Value; }
			set { numericUpDownInquiryResultsLimit.Value = value; }
		}

		public int InquiryTimeout
		{
			get { return (int)numericUpDownInquiryTimeout.Value; }
			set { numericUpDownInquiryTimeout.Value = value; }
		}

		#region Port and logon rows (connect, listen and file pages)

		/// <summary>
		/// Each call creates a new row and replaces textBoxPort, so call it at most once per page.
		/// </summary>
		protected void addPortRow(Control button = null)
		{
			textBoxPort = addRow(LexiconText.Port, new TextBox(), button);
		}

		/// <summary>
		/// Until this runs, the logon fields are null and the logon properties below cannot be
		/// used.
		/// </summary>
		protected void addLogonRows()
		{
			comboBoxLogonDetails = addRow(LexiconText.LogonDetails, newComboBox(Enum.GetValues(typeof(LogonDetails))));
			textBoxUsername = addRow(LexiconText.Username, new TextBox());
			textBoxPassword = addRow(LexiconText.Password, new TextBox());
			// Masks the typed password with the system password character.
			textBoxPassword.UseSystemPasswordChar = true;
			checkBoxAutomaticLogon = addCheckBox(LexiconText.AutomaticLogon);
		}

		/// <summary>
		/// This can only be used on pages that called addPortRow.
		/// </summary>
		public string Port
		{
			get { return textBoxPort.Text; }
			set { textBoxPort.Text = value; }
		}

		/// <summary>
		/// An item must be selected. A null SelectedItem cannot be unboxed to LogonDetails.
		/// </summary>
		public LogonDetails LogonDetails
		{
			get { return (LogonDetails)comboBoxLogonDetails.SelectedItem; }
			set { comboBoxLogonDetails.SelectedItem = value; }
		}

		public string Username
		{
			get { return textBoxUsername.Text; }
			set { textBoxUsername.Text = value; }
		}

		public string Password
		{
			get { return textBoxPassword.Text; }
			set { textBoxPassword.Text = value; }
		}

		public bool AutomaticLogon
		{
			get { return checkBoxAutomaticLogon.Checked; }
			set { checkBoxAutomaticLogon.Checked = value; }
		}

		#endregion Port and logon rows
	}
}
