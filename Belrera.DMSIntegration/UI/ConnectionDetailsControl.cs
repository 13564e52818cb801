using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Shared base of the connection details pages (IBaseConnectionDetailsView). The settings sit in
	/// a three column table (label, value, button); pages with transfer sequences get a tab control
	/// whose first tab holds the table and one tab per sequence.
	/// </summary>
	public class ConnectionDetailsControl : UserControl
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Settings")]
			Settings,
			[LexiconDescription(-1, "Browse...")]
			Browse,
		}

		private IContainer components;
		private ErrorProvider errorProvider;
		private TableLayoutPanel tableLayoutPanelSettings;
		private TabControl tabControlSequences;
		private List<TransferSequenceControl> sequenceControls = new List<TransferSequenceControl>();

		protected DmsConnectionTypes connectionType;

		public ConnectionDetailsControl()
		{
			components = new Container();
			errorProvider = new ErrorProvider(components);
			errorProvider.ContainerControl = this;

			tableLayoutPanelSettings = new TableLayoutPanel();
			tableLayoutPanelSettings.Dock = DockStyle.Top;
			tableLayoutPanelSettings.AutoSize = true;
			tableLayoutPanelSettings.ColumnCount = 3;
			tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanelSettings.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutPanelSettings.RowCount = 0;

			AutoScroll = true;
			Size = new Size(560, 460);
			Controls.Add(tableLayoutPanelSettings);
		}

		public event EventHandler AcceptChangesCalled;
		public event ValidateViewCalledDelegate ValidateViewCalled;

		public DmsConnectionTypes ConnectionType
		{
			get { return connectionType; }
		}

		public Control Control
		{
			get { return this; }
		}

		/// <summary>
		/// Passes validation when nothing is subscribed.
		/// </summary>
		public bool ValidateView()
		{
			if (ValidateViewCalled != null)
				return ValidateViewCalled();
			else
				return true;
		}

		/// <summary>
		/// The sequence pages are accepted too, so their presenters write the sequences back.
		/// </summary>
		public void AcceptChanges()
		{
			foreach (TransferSequenceControl sequenceControl in sequenceControls)
			{
				sequenceControl.AcceptChanges();
			}

			if (AcceptChangesCalled != null)
				AcceptChangesCalled(this, EventArgs.Empty);
		}

		#region Layout helpers

		/// <summary>
		/// Adds a row to the settings table. first goes in the label column (may be null), second
		/// fills the value column and third (a button, may be null) goes on the right.
		/// </summary>
		protected T addRow<T>(Control first, T second, Control third = null) where T : Control
		{
			int row = tableLayoutPanelSettings.RowCount++;
			tableLayoutPanelSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			if (first != null)
				tableLayoutPanelSettings.Controls.Add(first, 0, row);

			second.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanelSettings.Controls.Add(second, 1, row);

			if (third != null)
				tableLayoutPanelSettings.Controls.Add(third, 2, row);

			return second;
		}

		protected T addRow<T>(Enum label, T control, Control button = null) where T : Control
		{
			return addRow(newLabel(label), control, button);
		}

		protected CheckBox addCheckBox(Enum text)
		{
			return addRow((Control)null, newCheckBox(text));
		}

		protected static Label newLabel(Enum text)
		{
			Label label = new Label();
			label.Text = text.GetLexiconizedDescription();
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			return label;
		}

		protected static CheckBox newCheckBox(Enum text)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = text.GetLexiconizedDescription();
			checkBox.AutoSize = true;
			checkBox.Anchor = AnchorStyles.Left;
			return checkBox;
		}

		protected static Button newButton(Enum text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text.GetLexiconizedDescription();
			button.AutoSize = true;
			button.Click += click;
			return button;
		}

		protected static Button newBrowseButton(EventHandler click)
		{
			return newButton(LexiconText.Browse, click);
		}

		protected static NumericUpDown newNumericUpDown()
		{
			NumericUpDown numericUpDown = new NumericUpDown();
			numericUpDown.Minimum = 0;
			numericUpDown.Maximum = int.MaxValue;
			return numericUpDown;
		}

		/// <summary>
		/// Drop-down list showing enum items by their lexicon text. values may be null when the
		/// presenter fills the items.
		/// </summary>
		protected static ComboBox newComboBox(Array values)
		{
			ComboBox comboBox = new ComboBox();
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.FormattingEnabled = true;
			comboBox.Format += (sender, e) =>
			{
				Enum value = e.ListItem as Enum;
				if (value != null)
					e.Value = value.GetLexiconizedDescription();
			};

			if (values != null)
			{
				foreach (object value in values)
				{
					comboBox.Items.Add(value);
				}
			}

			return comboBox;
		}

		protected static ComboBox newEncodingComboBox()
		{
			ComboBox comboBox = new ComboBox();
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			EncodingComboHelper.PopulateEncodings(comboBox);
			return comboBox;
		}

		/// <summary>
		/// Adds a tab holding a transfer sequence editor. The first call moves the settings table
		/// onto a tab of its own.
		/// </summary>
		protected TransferSequenceControl addSequence(Enum title, FieldGroup fieldGroup, bool isInquiry)
		{
			if (tabControlSequences == null)
			{
				tabControlSequences = new TabControl();
				tabControlSequences.Dock = DockStyle.Fill;

				TabPage settingsPage = new TabPage(LexiconText.Settings.GetLexiconizedDescription());
				settingsPage.AutoScroll = true;
				tabControlSequences.TabPages.Add(settingsPage);
				tableLayoutPanelSettings.Parent = settingsPage;

				Controls.Add(tabControlSequences);
			}

			TransferSequenceControl sequenceControl = new TransferSequenceControl();
			sequenceControl.FieldGroup = fieldGroup;
			sequenceControl.IsInquiry = isInquiry;
			sequenceControl.DmsConnectionType = connectionType;
			sequenceControl.Dock = DockStyle.Fill;

			TabPage page = new TabPage(title.GetLexiconizedDescription());
			page.Controls.Add(sequenceControl);
			tabControlSequences.TabPages.Add(page);
			sequenceControls.Add(sequenceControl);

			return sequenceControl;
		}

		protected IEnumerable<TransferSequenceControl> SequenceControls
		{
			get { return sequenceControls; }
		}

		/// <summary>
		/// Clears the shown error, then shows validationError next to control (none when control is
		/// null) and brings its tab forward.
		/// </summary>
		protected void showValidationError(Control control, Enum validationError)
		{
			errorProvider.Clear();

			if (control == null)
				return;

			errorProvider.SetError(control, validationError.GetLexiconizedDescription());

			for (Control parent = control.Parent; parent != null; parent = parent.Parent)
			{
				TabPage page = parent as TabPage;
				if (page != null && tabControlSequences != null)
					tabControlSequences.SelectedTab = page;
			}
		}

		#endregion Layout helpers

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
