/*
 * Edits one transfer field through the view interface: another object subscribes to the events and
 * drives the form through Configure, LoadModel, the panel show and hide calls and the properties.
 * Configure has to run first, because contents_Changed ignores edits until config is set and
 * FieldTypeSelectedComboItem reads from it. The loading flag mutes events while the form fills its
 * own controls, so FieldTypeChanged and ContentsChanged follow only real selections and edits. The
 * option combos hold LexiconEnumBinder items and pass enum member names in and out as strings.
 * Panels that share one screen position are switched by hiding all of them, then showing the ones
 * the chosen type needs.
 */
using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core.AddField;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.UI.SetupWizard;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Adds or edits one field of a transfer sequence. The list holds the field types of the
	/// Configuration (FieldTypeSelected is the index into Configuration.FieldTypeOptions); the
	/// chosen type's Customiser shows the option panel it needs. AddFieldPresenter builds the
	/// example text and copies the values into the field row on OK.
	/// </summary>
	public class AddField : Form, IAddFieldView
	{
		/// <summary>
		/// Each member pairs a lexicon number with its fallback text; translate turns each member
		/// into the caption of one control.
		/// </summary>
		private enum LexiconText
		{
			[LexiconDescription(-1, "Add Field")]
			FormTitle,
			[LexiconDescription(-1, "Field type:")]
			FieldType,
			[LexiconDescription(-1, "Format with")]
			FormatWith,
			[LexiconDescription(-1, "Change case to")]
			ChangeCaseTo,
			[LexiconDescription(-1, "Width:")]
			Width,
			[LexiconDescription(277, "Text")]
			Text,
			[LexiconDescription(6210, "Character Code")]
			CharacterCode,
			[LexiconDescription(6444, "Special Key")]
			SpecialKey,
			[LexiconDescription(-1, "Shift")]
			Shift,
			[LexiconDescription(-1, "Ctrl")]
			Ctrl,
			[LexiconDescription(-1, "Alt")]
			Alt,
			[LexiconDescription(-1, "Delay (milliseconds):")]
			Delay,
			[LexiconDescription(-1, "Layout...")]
			Layout,
			[LexiconDescription(-1, "Example:")]
			Example,
			[LexiconDescription(-1, "OK")]
			OK,
			[LexiconDescription(30, "Cancel")]
			Cancel
		}

		/// <summary>
		/// Stays null until Configure runs; contents_Changed checks for null, and
		/// FieldTypeSelectedComboItem indexes into it.
		/// </summary>
		private Configuration config;
		/// <summary>
		/// Last non-negative index of the list; it starts at 0 and is kept when the list clears its
		/// selection.
		/// </summary>
		private int fieldTypeSelected;
		/// <summary>
		/// Set while the code itself fills controls, so the change handlers raise nothing.
		/// </summary>
		private bool loading;

		private Label labelFieldType;
		private CustomListBox listBoxFieldType;
		private Panel panelFormatWith;
		private CheckBox checkBoxFormatWith;
		private ComboBox comboBoxFormatWith;
		private Panel panelFormatPrice;
		private CheckBox checkBoxFormatPrice;
		private ComboBox comboBoxFormatPrice;
		private Panel panelChangeCase;
		private CheckBox checkBoxChangeCase;
		private ComboBox comboBoxChangeCase;
		private Panel panelText;
		private Label labelText;
		private TextBox textBoxCustomText;
		private Panel panelCharacterCode;
		private Label labelCharacterCode;
		private NumericUpDown numericCharacterCode;
		private Panel panelSpecialKey;
		private Label labelSpecialKey;
		private ComboBox comboBoxSpecialKey;
		private CheckBox checkBoxShift;
		private CheckBox checkBoxCtrl;
		private CheckBox checkBoxAlt;
		private Panel panelDelay;
		private Label labelDelay;
		private NumericUpDown numericDelay;
		private Label labelWidth;
		private NumericUpDown numericFieldWidth;
		private Button buttonLayout;
		private Label labelExample;
		private TextBox textBoxExample;
		private Button buttonOK;
		private Button buttonCancel;

		public AddField()
		{
			// translate has to follow InitializeComponent, because it writes to controls created
			// there.
			InitializeComponent();
			translate();

			// Each combo lists its enum in declaration order, so index i is the i-th member.
			foreach (FormatWith formatWith in Enum.GetValues(typeof(FormatWith)))
				this.comboBoxFormatWith.Items.Add(new LexiconEnumBinder(formatWith));
			foreach (FormatPrice formatPrice in Enum.GetValues(typeof(FormatPrice)))
				this.comboBoxFormatPrice.Items.Add(new LexiconEnumBinder(formatPrice));
			foreach (ChangeCaseTo changeCaseTo in Enum.GetValues(typeof(ChangeCaseTo)))
				this.comboBoxChangeCase.Items.Add(new LexiconEnumBinder(changeCaseTo));
			foreach (SpecialKeys specialKey in Enum.GetValues(typeof(SpecialKeys)))
				this.comboBoxSpecialKey.Items.Add(new LexiconEnumBinder(specialKey));
			// Selecting item 0 means GetOption never returns an empty string for these combos. The
			// change event this fires is dropped, because config is still null.
			this.comboBoxFormatWith.SelectedIndex = 0;
			this.comboBoxFormatPrice.SelectedIndex = 0;
			this.comboBoxChangeCase.SelectedIndex = 0;
			this.comboBoxSpecialKey.SelectedIndex = 0;
		}

		private void translate()
		{
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle);
			this.labelFieldType.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FieldType);
			this.checkBoxFormatWith.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormatWith);
			// The price check box takes the FormatWith caption, so it shows the same text as the
			// other format box.
			this.checkBoxFormatPrice.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormatWith);
			this.checkBoxChangeCase.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.ChangeCaseTo);
			this.labelWidth.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Width);
			this.labelText.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Text);
			this.labelCharacterCode.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.CharacterCode);
			this.labelSpecialKey.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.SpecialKey);
			this.checkBoxShift.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Shift);
			this.checkBoxCtrl.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Ctrl);
			this.checkBoxAlt.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Alt);
			this.labelDelay.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Delay);
			this.buttonLayout.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Layout);
			this.labelExample.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Example);
			this.buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.OK);
			this.buttonCancel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Cancel);
		}

		#region Enum option combos (shared with AddFieldLayout)

		/// <summary>
		/// The enum member name of the selected LexiconEnumBinder, as stored in the field row.
		/// </summary>
		internal static string GetOption(ComboBox comboBox)
		{
			// With nothing selected, the cast yields null and the result is an empty string.
			LexiconEnumBinder item = comboBox.SelectedItem as LexiconEnumBinder;
			return item == null ? string.Empty : item.Value.ToString();
		}

		/// <summary>
		/// Selects the item whose enum member name is value; an unknown name selects the first.
		/// </summary>
		internal static void SetOption(ComboBox comboBox, string value)
		{
			// Matching is exact string equality on the enum member name; for example, "Lowercase"
			// selects that item. Every item must be a LexiconEnumBinder, or the cast throws.
			for (int i = 0; i < comboBox.Items.Count; i++)
			{
				if (((LexiconEnumBinder)comboBox.Items[i]).Value.ToString() == value)
				{
					comboBox.SelectedIndex = i;
					return;
				}
			}
			// An empty or unknown value falls back to item 0 rather than leaving the combo blank.
			if (comboBox.Items.Count > 0)
				comboBox.SelectedIndex = 0;
		}

		#endregion

		#region IAddFieldView Members

		public event EventHandler FieldTypeChanged;
		public event EventHandler ContentsChanged;
		public event EventHandler FormatLayout;
		public event EventHandler OkClicked;
		public event EventHandler CancelClicked;

		public void Configure(Configuration config)
		{
			this.config = config;

			// The width is asked for here only when the whole connection is fixed-width.
			this.labelWidth.Visible = config.FixedWidth;
			this.numericFieldWidth.Visible = config.FixedWidth;

			// The list is cleared and refilled with loading set, so any selection change during
			// the refill raises no events.
			this.loading = true;
			this.listBoxFieldType.Items.Clear();
			this.listBoxFieldType.Items.AddRange(config.FieldTypeOptions);
			this.loading = false;

			// The first type that is not a group heading is chosen to start with.
			for (int i = 0; i < config.FieldTypeOptions.Length; i++)
			{
				if (!(config.FieldTypeOptions[i].Handler is HeaderCustomiser))
				{
					this.listBoxFieldType.SelectedIndex = i;
					break;
				}
			}
		}

		public void LoadModel(AddFieldModel model, Configuration config)
		{
			DmsConnection.FieldRow row = model.Row;

			// All values are copied with events muted; finally clears the flag even if a setter
			// throws.
			this.loading = true;
			try
			{
				// A RetailPrice row keeps its format in the same FormatWith columns but shows it
				// in the price combo; other types use the plain format combo.
				if (row.FieldType == FieldType.RetailPrice.ToString())
				{
					this.FormatPriceSelected = row.IsFormatWith;
					this.FormatPriceOption = row.FormatWithOption;
				}
				else
				{
					this.FormatWithSelected = row.IsFormatWith;
					this.FormatWithOption = row.FormatWithOption;
				}
				this.ChangeCaseToSelected = row.IsChangeCase;
				// The row stores a bool, so false always maps to Uppercase.
				this.ChangeCaseToOption = row.IsChangeCaseToLower ? ChangeCaseTo.Lowercase.ToString() : ChangeCaseTo.Uppercase.ToString();
				this.CustomText = row.CustomText;
				this.CharacterCode = row.CharacterCode;
				this.SpecialKey = row.SpecialKeyOption;
				this.SpecialKeyShift = row.IsSpecialKeyShift;
				this.SpecialKeyCtrl = row.IsSpecialKeyCtrl;
				this.SpecialKeyAlt = row.IsSpecialKeyAlt;
				this.Delay = row.Delay;
				// Clamped because assigning a NumericUpDown value outside its range throws; with
				// the 0 to 9999 range, a stored width of 12000 shows as 9999.
				this.numericFieldWidth.Value = Math.Max(this.numericFieldWidth.Minimum, Math.Min(this.numericFieldWidth.Maximum, row.FixedWidthSize));
			}
			finally
			{
				this.loading = false;
			}

			// The type is selected last and outside loading, so FieldTypeChanged fires once, after
			// every value is in place. If no option matches the row, the earlier selection stays.
			for (int i = 0; i < config.FieldTypeOptions.Length; i++)
			{
				if (config.FieldTypeOptions[i].EnumStringValue == row.FieldType)
				{
					this.listBoxFieldType.SelectedIndex = i;
					break;
				}
			}
		}

		public string ExampleText
		{
			set { this.textBoxExample.Text = value; }
		}

		/// <summary>
		/// panelChangeCase is never hidden; this only re-enables it, undoing DisableFormat.
		/// </summary>
		public void HideAllPanels()
		{
			this.panelFormatWith.Visible = false;
			this.panelFormatPrice.Visible = false;
			this.panelText.Visible = false;
			this.panelCharacterCode.Visible = false;
			this.panelSpecialKey.Visible = false;
			this.panelDelay.Visible = false;
			this.panelChangeCase.Enabled = true;
		}

		public void ShowFormatWithPanel()
		{
			this.panelFormatWith.Visible = true;
		}

		public void ShowFormatPricePanel()
		{
			this.panelFormatPrice.Visible = true;
		}

		public void ShowTextPanel()
		{
			this.panelText.Visible = true;
		}

		public void DisableFormat()
		{
			this.panelChangeCase.Enabled = false;
		}

		public void ShowCharacterCodePanel()
		{
			this.panelCharacterCode.Visible = true;
		}

		public void ShowSpecialKeyPanel()
		{
			this.panelSpecialKey.Visible = true;
		}

		public void ShowDelayPanel()
		{
			this.panelDelay.Visible = true;
		}

		public int FieldTypeSelected
		{
			get { return this.fieldTypeSelected; }
		}

		public ComboItem FieldTypeSelectedComboItem
		{
			// Reads from config by the stored index rather than from the list. The setter selects
			// in the list, which runs the change handler.
			get { return this.config.FieldTypeOptions[this.fieldTypeSelected]; }
			set { this.listBoxFieldType.SelectedItem = value; }
		}

		public int FieldWidthSize
		{
			get { return (int)this.numericFieldWidth.Value; }
		}

		public bool FormatWithSelected
		{
			get { return this.checkBoxFormatWith.Checked; }
			set { this.checkBoxFormatWith.Checked = value; }
		}

		public bool FormatPriceSelected
		{
			get { return this.checkBoxFormatPrice.Checked; }
			set { this.checkBoxFormatPrice.Checked = value; }
		}

		public string FormatWithOption
		{
			get { return GetOption(this.comboBoxFormatWith); }
			set { SetOption(this.comboBoxFormatWith, value); }
		}

		public string FormatPriceOption
		{
			get { return GetOption(this.comboBoxFormatPrice); }
			set { SetOption(this.comboBoxFormatPrice, value); }
		}

		public bool ChangeCaseToSelected
		{
			get { return this.checkBoxChangeCase.Checked; }
			set { this.checkBoxChangeCase.Checked = value; }
		}

		public string ChangeCaseToOption
		{
			get { return GetOption(this.comboBoxChangeCase); }
			set { SetOption(this.comboBoxChangeCase, value); }
		}

		public string CustomText
		{
			get { return this.textBoxCustomText.Text; }
			set { this.textBoxCustomText.Text = value; }
		}

		public int CharacterCode
		{
			get { return (int)this.numericCharacterCode.Value; }
			// Clamped to the control's range of 0 to 65535; for example, -5 becomes 0.
			set { this.numericCharacterCode.Value = Math.Max(this.numericCharacterCode.Minimum, Math.Min(this.numericCharacterCode.Maximum, value)); }
		}

		public string SpecialKey
		{
			get { return GetOption(this.comboBoxSpecialKey); }
			set { SetOption(this.comboBoxSpecialKey, value); }
		}

		public bool SpecialKeyShift
		{
			get { return this.checkBoxShift.Checked; }
			set { this.checkBoxShift.Checked = value; }
		}

		public bool SpecialKeyCtrl
		{
			get { return this.checkBoxCtrl.Checked; }
			set { this.checkBoxCtrl.Checked = value; }
		}

		public bool SpecialKeyAlt
		{
			get { return this.checkBoxAlt.Checked; }
			set { this.checkBoxAlt.Checked = value; }
		}

		public int Delay
		{
			get { return (int)this.numericDelay.Value; }
			// Clamped to 0 to 600000, the delay control's range.
			set { this.numericDelay.Value = Math.Max(this.numericDelay.Minimum, Math.Min(this.numericDelay.Maximum, value)); }
		}

		#endregion

		private void listBoxFieldType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Group headings cannot be chosen (CustomListBox clears the selection), so the last
			// chosen type stays selected.
			if (loading || this.listBoxFieldType.SelectedIndex < 0)
				return;
			// Both events follow each accepted change of type, with FieldTypeChanged first.
			this.fieldTypeSelected = this.listBoxFieldType.SelectedIndex;
			if (FieldTypeChanged != null)
				FieldTypeChanged(this, e);
			if (ContentsChanged != null)
				ContentsChanged(this, e);
		}

		private void contents_Changed(object sender, EventArgs e)
		{
			// Edits made before Configure, or during a load, are dropped.
			if (loading || this.config == null)
				return;
			if (ContentsChanged != null)
				ContentsChanged(this, e);
		}

		private void buttonLayout_Click(object sender, EventArgs e)
		{
			if (FormatLayout != null)
				FormatLayout(this, e);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Handlers run while the form is still open; setting DialogResult afterwards closes a
			// form shown modally.
			if (OkClicked != null)
				OkClicked(this, e);
			this.DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			if (CancelClicked != null)
				CancelClicked(this, e);
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The text, character code, special key and delay panels all sit at the same position, and
		/// so do the two format panels, so only the panels chosen for the type should be visible at
		/// once. Every editing control is wired to contents_Changed, the delay steps by 100 up to
		/// 600000, and the example box is read-only and skipped by Tab. AcceptButton and
		/// CancelButton route Enter and Esc to the OK and Cancel handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelFieldType = new Label();
			this.listBoxFieldType = new CustomListBox();
			this.panelFormatWith = new Panel();
			this.checkBoxFormatWith = new CheckBox();
			this.comboBoxFormatWith = new ComboBox();
			this.panelFormatPrice = new Panel();
			this.checkBoxFormatPrice = new CheckBox();
			this.comboBoxFormatPrice = new ComboBox();
			this.panelChangeCase = new Panel();
			this.checkBoxChangeCase = new CheckBox();
			this.comboBoxChangeCase = new ComboBox();
			this.panelText = new Panel();
			this.labelText = new Label();
			this.textBoxCustomText = new TextBox();
			this.panelCharacterCode = new Panel();
			this.labelCharacterCode = new Label();
			this.numericCharacterCode = new NumericUpDown();
			this.panelSpecialKey = new Panel();
			this.labelSpecialKey = new Label();
			this.comboBoxSpecialKey = new ComboBox();
			this.checkBoxShift = new CheckBox();
			this.checkBoxCtrl = new CheckBox();
			this.checkBoxAlt = new CheckBox();
			this.panelDelay = new Panel();
			this.labelDelay = new Label();
			this.numericDelay = new NumericUpDown();
			this.labelWidth = new Label();
			this.numericFieldWidth = new NumericUpDown();
			this.buttonLayout = new Button();
			this.labelExample = new Label();
			this.textBoxExample = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.numericCharacterCode)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericDelay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericFieldWidth)).BeginInit();
			this.SuspendLayout();
			//
			// labelFieldType
			//
			this.labelFieldType.Location = new System.Drawing.Point(12, 9);
			this.labelFieldType.Name = "labelFieldType";
			this.labelFieldType.Size = new System.Drawing.Size(220, 13);
			//
			// listBoxFieldType
			//
			this.listBoxFieldType.IntegralHeight = false;
			this.listBoxFieldType.Location = new System.Drawing.Point(12, 27);
			this.listBoxFieldType.Name = "listBoxFieldType";
			this.listBoxFieldType.Size = new System.Drawing.Size(220, 290);
			this.listBoxFieldType.TabIndex = 0;
			this.listBoxFieldType.SelectedIndexChanged += new EventHandler(this.listBoxFieldType_SelectedIndexChanged);
			//
			// panelFormatWith
			//
			this.panelFormatWith.Controls.Add(this.checkBoxFormatWith);
			this.panelFormatWith.Controls.Add(this.comboBoxFormatWith);
			this.panelFormatWith.Location = new System.Drawing.Point(244, 27);
			this.panelFormatWith.Name = "panelFormatWith";
			this.panelFormatWith.Size = new System.Drawing.Size(300, 28);
			this.panelFormatWith.TabIndex = 1;
			this.checkBoxFormatWith.Location = new System.Drawing.Point(0, 2);
			this.checkBoxFormatWith.Name = "checkBoxFormatWith";
			this.checkBoxFormatWith.Size = new System.Drawing.Size(120, 24);
			this.checkBoxFormatWith.TabIndex = 0;
			this.checkBoxFormatWith.CheckedChanged += new EventHandler(this.contents_Changed);
			this.comboBoxFormatWith.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxFormatWith.Location = new System.Drawing.Point(126, 3);
			this.comboBoxFormatWith.Name = "comboBoxFormatWith";
			this.comboBoxFormatWith.Size = new System.Drawing.Size(170, 21);
			this.comboBoxFormatWith.TabIndex = 1;
			this.comboBoxFormatWith.SelectedIndexChanged += new EventHandler(this.contents_Changed);
			//
			// panelFormatPrice (same place as panelFormatWith; only one is shown)
			//
			this.panelFormatPrice.Controls.Add(this.checkBoxFormatPrice);
			this.panelFormatPrice.Controls.Add(this.comboBoxFormatPrice);
			this.panelFormatPrice.Location = new System.Drawing.Point(244, 27);
			this.panelFormatPrice.Name = "panelFormatPrice";
			this.panelFormatPrice.Size = new System.Drawing.Size(300, 28);
			this.panelFormatPrice.TabIndex = 2;
			this.panelFormatPrice.Visible = false;
			this.checkBoxFormatPrice.Location = new System.Drawing.Point(0, 2);
			this.checkBoxFormatPrice.Name = "checkBoxFormatPrice";
			this.checkBoxFormatPrice.Size = new System.Drawing.Size(120, 24);
			this.checkBoxFormatPrice.TabIndex = 0;
			this.checkBoxFormatPrice.CheckedChanged += new EventHandler(this.contents_Changed);
			this.comboBoxFormatPrice.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxFormatPrice.Location = new System.Drawing.Point(126, 3);
			this.comboBoxFormatPrice.Name = "comboBoxFormatPrice";
			this.comboBoxFormatPrice.Size = new System.Drawing.Size(170, 21);
			this.comboBoxFormatPrice.TabIndex = 1;
			this.comboBoxFormatPrice.SelectedIndexChanged += new EventHandler(this.contents_Changed);
			//
			// panelChangeCase
			//
			this.panelChangeCase.Controls.Add(this.checkBoxChangeCase);
			this.panelChangeCase.Controls.Add(this.comboBoxChangeCase);
			this.panelChangeCase.Location = new System.Drawing.Point(244, 61);
			this.panelChangeCase.Name = "panelChangeCase";
			this.panelChangeCase.Size = new System.Drawing.Size(300, 28);
			this.panelChangeCase.TabIndex = 3;
			this.checkBoxChangeCase.Location = new System.Drawing.Point(0, 2);
			this.checkBoxChangeCase.Name = "checkBoxChangeCase";
			this.checkBoxChangeCase.Size = new System.Drawing.Size(120, 24);
			this.checkBoxChangeCase.TabIndex = 0;
			this.checkBoxChangeCase.CheckedChanged += new EventHandler(this.contents_Changed);
			this.comboBoxChangeCase.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxChangeCase.Location = new System.Drawing.Point(126, 3);
			this.comboBoxChangeCase.Name = "comboBoxChangeCase";
			this.comboBoxChangeCase.Size = new System.Drawing.Size(170, 21);
			this.comboBoxChangeCase.TabIndex = 1;
			this.comboBoxChangeCase.SelectedIndexChanged += new EventHandler(this.contents_Changed);
			//
			// panelText
			//
			this.panelText.Controls.Add(this.labelText);
			this.panelText.Controls.Add(this.textBoxCustomText);
			this.panelText.Location = new System.Drawing.Point(244, 95);
			this.panelText.Name = "panelText";
			this.panelText.Size = new System.Drawing.Size(300, 28);
			this.panelText.TabIndex = 4;
			this.panelText.Visible = false;
			this.labelText.Location = new System.Drawing.Point(0, 6);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(120, 13);
			this.textBoxCustomText.Location = new System.Drawing.Point(126, 3);
			this.textBoxCustomText.Name = "textBoxCustomText";
			this.textBoxCustomText.Size = new System.Drawing.Size(170, 20);
			this.textBoxCustomText.TabIndex = 0;
			this.textBoxCustomText.TextChanged += new EventHandler(this.contents_Changed);
			//
			// panelCharacterCode
			//
			this.panelCharacterCode.Controls.Add(this.labelCharacterCode);
			this.panelCharacterCode.Controls.Add(this.numericCharacterCode);
			this.panelCharacterCode.Location = new System.Drawing.Point(244, 95);
			this.panelCharacterCode.Name = "panelCharacterCode";
			this.panelCharacterCode.Size = new System.Drawing.Size(300, 28);
			this.panelCharacterCode.TabIndex = 5;
			this.panelCharacterCode.Visible = false;
			this.labelCharacterCode.Location = new System.Drawing.Point(0, 6);
			this.labelCharacterCode.Name = "labelCharacterCode";
			this.labelCharacterCode.Size = new System.Drawing.Size(120, 13);
			this.numericCharacterCode.Location = new System.Drawing.Point(126, 3);
			this.numericCharacterCode.Maximum = new decimal(65535);
			this.numericCharacterCode.Name = "numericCharacterCode";
			this.numericCharacterCode.Size = new System.Drawing.Size(80, 20);
			this.numericCharacterCode.TabIndex = 0;
			this.numericCharacterCode.ValueChanged += new EventHandler(this.contents_Changed);
			//
			// panelSpecialKey
			//
			this.panelSpecialKey.Controls.Add(this.labelSpecialKey);
			this.panelSpecialKey.Controls.Add(this.comboBoxSpecialKey);
			this.panelSpecialKey.Controls.Add(this.checkBoxShift);
			this.panelSpecialKey.Controls.Add(this.checkBoxCtrl);
			this.panelSpecialKey.Controls.Add(this.checkBoxAlt);
			this.panelSpecialKey.Location = new System.Drawing.Point(244, 95);
			this.panelSpecialKey.Name = "panelSpecialKey";
			this.panelSpecialKey.Size = new System.Drawing.Size(300, 56);
			this.panelSpecialKey.TabIndex = 6;
			this.panelSpecialKey.Visible = false;
			this.labelSpecialKey.Location = new System.Drawing.Point(0, 6);
			this.labelSpecialKey.Name = "labelSpecialKey";
			this.labelSpecialKey.Size = new System.Drawing.Size(120, 13);
			this.comboBoxSpecialKey.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxSpecialKey.Location = new System.Drawing.Point(126, 3);
			this.comboBoxSpecialKey.Name = "comboBoxSpecialKey";
			this.comboBoxSpecialKey.Size = new System.Drawing.Size(170, 21);
			this.comboBoxSpecialKey.TabIndex = 0;
			this.comboBoxSpecialKey.SelectedIndexChanged += new EventHandler(this.contents_Changed);
			this.checkBoxShift.Location = new System.Drawing.Point(126, 28);
			this.checkBoxShift.Name = "checkBoxShift";
			this.checkBoxShift.Size = new System.Drawing.Size(56, 24);
			this.checkBoxShift.TabIndex = 1;
			this.checkBoxShift.CheckedChanged += new EventHandler(this.contents_Changed);
			this.checkBoxCtrl.Location = new System.Drawing.Point(184, 28);
			this.checkBoxCtrl.Name = "checkBoxCtrl";
			this.checkBoxCtrl.Size = new System.Drawing.Size(56, 24);
			this.checkBoxCtrl.TabIndex = 2;
			this.checkBoxCtrl.CheckedChanged += new EventHandler(this.contents_Changed);
			this.checkBoxAlt.Location = new System.Drawing.Point(242, 28);
			this.checkBoxAlt.Name = "checkBoxAlt";
			this.checkBoxAlt.Size = new System.Drawing.Size(56, 24);
			this.checkBoxAlt.TabIndex = 3;
			this.checkBoxAlt.CheckedChanged += new EventHandler(this.contents_Changed);
			//
			// panelDelay
			//
			this.panelDelay.Controls.Add(this.labelDelay);
			this.panelDelay.Controls.Add(this.numericDelay);
			this.panelDelay.Location = new System.Drawing.Point(244, 95);
			this.panelDelay.Name = "panelDelay";
			this.panelDelay.Size = new System.Drawing.Size(300, 28);
			this.panelDelay.TabIndex = 7;
			this.panelDelay.Visible = false;
			this.labelDelay.Location = new System.Drawing.Point(0, 6);
			this.labelDelay.Name = "labelDelay";
			this.labelDelay.Size = new System.Drawing.Size(120, 13);
			this.numericDelay.Increment = new decimal(100);
			this.numericDelay.Location = new System.Drawing.Point(126, 3);
			this.numericDelay.Maximum = new decimal(600000);
			this.numericDelay.Name = "numericDelay";
			this.numericDelay.Size = new System.Drawing.Size(80, 20);
			this.numericDelay.TabIndex = 0;
			this.numericDelay.ValueChanged += new EventHandler(this.contents_Changed);
			//
			// labelWidth
			//
			this.labelWidth.Location = new System.Drawing.Point(244, 166);
			this.labelWidth.Name = "labelWidth";
			this.labelWidth.Size = new System.Drawing.Size(120, 13);
			this.labelWidth.Visible = false;
			//
			// numericFieldWidth
			//
			this.numericFieldWidth.Location = new System.Drawing.Point(370, 163);
			this.numericFieldWidth.Maximum = new decimal(9999);
			this.numericFieldWidth.Name = "numericFieldWidth";
			this.numericFieldWidth.Size = new System.Drawing.Size(80, 20);
			this.numericFieldWidth.TabIndex = 8;
			this.numericFieldWidth.Visible = false;
			this.numericFieldWidth.ValueChanged += new EventHandler(this.contents_Changed);
			//
			// buttonLayout
			//
			this.buttonLayout.Location = new System.Drawing.Point(244, 195);
			this.buttonLayout.Name = "buttonLayout";
			this.buttonLayout.Size = new System.Drawing.Size(100, 23);
			this.buttonLayout.TabIndex = 9;
			this.buttonLayout.Click += new EventHandler(this.buttonLayout_Click);
			//
			// labelExample
			//
			this.labelExample.Location = new System.Drawing.Point(244, 266);
			this.labelExample.Name = "labelExample";
			this.labelExample.Size = new System.Drawing.Size(300, 13);
			//
			// textBoxExample
			//
			this.textBoxExample.Location = new System.Drawing.Point(244, 284);
			this.textBoxExample.Name = "textBoxExample";
			this.textBoxExample.ReadOnly = true;
			this.textBoxExample.Size = new System.Drawing.Size(300, 20);
			this.textBoxExample.TabIndex = 10;
			this.textBoxExample.TabStop = false;
			//
			// buttonOK
			//
			this.buttonOK.Location = new System.Drawing.Point(388, 329);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 11;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.Location = new System.Drawing.Point(469, 329);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 12;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			//
			// AddField
			//
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(556, 364);
			this.Controls.Add(this.labelFieldType);
			this.Controls.Add(this.listBoxFieldType);
			this.Controls.Add(this.panelFormatWith);
			this.Controls.Add(this.panelFormatPrice);
			this.Controls.Add(this.panelChangeCase);
			this.Controls.Add(this.panelText);
			this.Controls.Add(this.panelCharacterCode);
			this.Controls.Add(this.panelSpecialKey);
			this.Controls.Add(this.panelDelay);
			this.Controls.Add(this.labelWidth);
			this.Controls.Add(this.numericFieldWidth);
			this.Controls.Add(this.buttonLayout);
			this.Controls.Add(this.labelExample);
			this.Controls.Add(this.textBoxExample);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddField";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.numericCharacterCode)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericDelay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericFieldWidth)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
