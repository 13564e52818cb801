using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core.AddField;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// The fixed-width layout of one field: width, alignment and padding. AddFieldLayoutPresenter
	/// fills it and copies the values into the field row on OK.
	/// </summary>
	public class AddFieldLayout : Form, IAddFieldLayoutView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Field Layout")]
			FormTitle,
			[LexiconDescription(-1, "Fixed width")]
			FixedWidth,
			[LexiconDescription(-1, "Width:")]
			Width,
			[LexiconDescription(-1, "Aligned to:")]
			AlignTo,
			[LexiconDescription(-1, "Padded with:")]
			PadWith,
			[LexiconDescription(-1, "OK")]
			OK,
			[LexiconDescription(30, "Cancel")]
			Cancel
		}

		private CheckBox checkBoxFixedWidth;
		private Label labelWidth;
		private NumericUpDown numericFieldWidth;
		private Label labelAlignTo;
		private ComboBox comboBoxAlignTo;
		private Label labelPadWith;
		private ComboBox comboBoxPadWith;
		private Button buttonOK;
		private Button buttonCancel;

		public AddFieldLayout()
		{
			InitializeComponent();
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle);
			this.checkBoxFixedWidth.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FixedWidth);
			this.labelWidth.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Width);
			this.labelAlignTo.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.AlignTo);
			this.labelPadWith.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.PadWith);
			this.buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.OK);
			this.buttonCancel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Cancel);

			foreach (AlignTo alignTo in Enum.GetValues(typeof(AlignTo)))
				this.comboBoxAlignTo.Items.Add(new LexiconEnumBinder(alignTo));
			foreach (PadWith padWith in Enum.GetValues(typeof(PadWith)))
				this.comboBoxPadWith.Items.Add(new LexiconEnumBinder(padWith));
			// Starts each list on its first enum value so the getters never see an empty
			// selection; an enum with no members would make this throw.
			this.comboBoxAlignTo.SelectedIndex = 0;
			this.comboBoxPadWith.SelectedIndex = 0;
			// CheckedChanged does not fire for the initial unchecked state, so this call is what
			// starts the width, alignment and padding controls disabled.
			updateLayoutControls();
		}

		#region IAddFieldLayoutView Members

		public event EventHandler OkClicked;

		public bool FixedWidthSelected
		{
			get { return this.checkBoxFixedWidth.Checked; }
			set { this.checkBoxFixedWidth.Checked = value; }
		}

		public bool FixedWidthEnabled
		{
			get { return this.checkBoxFixedWidth.Enabled; }
			set { this.checkBoxFixedWidth.Enabled = value; }
		}

		public int FieldWidthSize
		{
			get { return (int)this.numericFieldWidth.Value; }
			// NumericUpDown.Value throws outside Minimum..Maximum, so the value is clamped first:
			// with Minimum 0 and Maximum 9999, 12000 is stored as 9999 and -5 as 0.
			set { this.numericFieldWidth.Value = Math.Max(this.numericFieldWidth.Minimum, Math.Min(this.numericFieldWidth.Maximum, value)); }
		}

		public string AlignToOption
		{
			get { return AddField.GetOption(this.comboBoxAlignTo); }
			set { AddField.SetOption(this.comboBoxAlignTo, value); }
		}

		public string PadWithOption
		{
			get { return AddField.GetOption(this.comboBoxPadWith); }
			set { AddField.SetOption(this.comboBoxPadWith, value); }
		}

		#endregion

		private void checkBoxFixedWidth_CheckedChanged(object sender, EventArgs e)
		{
			updateLayoutControls();
		}

		private void updateLayoutControls()
		{
			this.numericFieldWidth.Enabled = this.checkBoxFixedWidth.Checked;
			this.comboBoxAlignTo.Enabled = this.checkBoxFixedWidth.Checked;
			this.comboBoxPadWith.Enabled = this.checkBoxFixedWidth.Checked;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// The presenter handles OkClicked while the form is still open; setting DialogResult
			// next closes it, since the OK button has no DialogResult of its own.
			if (OkClicked != null)
				OkClicked(this, e);
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.checkBoxFixedWidth = new CheckBox();
			this.labelWidth = new Label();
			this.numericFieldWidth = new NumericUpDown();
			this.labelAlignTo = new Label();
			this.comboBoxAlignTo = new ComboBox();
			this.labelPadWith = new Label();
			this.comboBoxPadWith = new ComboBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.numericFieldWidth)).BeginInit();
			this.SuspendLayout();
			//
			// checkBoxFixedWidth
			//
			this.checkBoxFixedWidth.Location = new System.Drawing.Point(12, 12);
			this.checkBoxFixedWidth.Name = "checkBoxFixedWidth";
			this.checkBoxFixedWidth.Size = new System.Drawing.Size(260, 24);
			this.checkBoxFixedWidth.TabIndex = 0;
			this.checkBoxFixedWidth.CheckedChanged += new EventHandler(this.checkBoxFixedWidth_CheckedChanged);
			//
			// labelWidth
			//
			this.labelWidth.Location = new System.Drawing.Point(12, 47);
			this.labelWidth.Name = "labelWidth";
			this.labelWidth.Size = new System.Drawing.Size(100, 13);
			//
			// numericFieldWidth
			//
			this.numericFieldWidth.Location = new System.Drawing.Point(118, 44);
			this.numericFieldWidth.Maximum = new decimal(9999);
			this.numericFieldWidth.Name = "numericFieldWidth";
			this.numericFieldWidth.Size = new System.Drawing.Size(80, 20);
			this.numericFieldWidth.TabIndex = 1;
			//
			// labelAlignTo
			//
			this.labelAlignTo.Location = new System.Drawing.Point(12, 74);
			this.labelAlignTo.Name = "labelAlignTo";
			this.labelAlignTo.Size = new System.Drawing.Size(100, 13);
			//
			// comboBoxAlignTo
			//
			this.comboBoxAlignTo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxAlignTo.Location = new System.Drawing.Point(118, 71);
			this.comboBoxAlignTo.Name = "comboBoxAlignTo";
			this.comboBoxAlignTo.Size = new System.Drawing.Size(154, 21);
			this.comboBoxAlignTo.TabIndex = 2;
			//
			// labelPadWith
			//
			this.labelPadWith.Location = new System.Drawing.Point(12, 101);
			this.labelPadWith.Name = "labelPadWith";
			this.labelPadWith.Size = new System.Drawing.Size(100, 13);
			//
			// comboBoxPadWith
			//
			this.comboBoxPadWith.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxPadWith.Location = new System.Drawing.Point(118, 98);
			this.comboBoxPadWith.Name = "comboBoxPadWith";
			this.comboBoxPadWith.Size = new System.Drawing.Size(154, 21);
			this.comboBoxPadWith.TabIndex = 3;
			//
			// buttonOK
			//
			this.buttonOK.Location = new System.Drawing.Point(116, 136);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(197, 136);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			//
			// AddFieldLayout
			//
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(284, 171);
			this.Controls.Add(this.checkBoxFixedWidth);
			this.Controls.Add(this.labelWidth);
			this.Controls.Add(this.numericFieldWidth);
			this.Controls.Add(this.labelAlignTo);
			this.Controls.Add(this.comboBoxAlignTo);
			this.Controls.Add(this.labelPadWith);
			this.Controls.Add(this.comboBoxPadWith);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddFieldLayout";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.numericFieldWidth)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
