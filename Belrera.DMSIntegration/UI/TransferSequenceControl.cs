/*
 * A configurable editor for a transfer sequence: a list of field entries plus buttons that add,
 * edit, reorder and clear them. The control changes no list entries itself; each button,
 * double-click or Ctrl+arrow key raises an event, and the handler edits the live list exposed by
 * TransferSequence. The calls that raise list events run inside beginListUpdate/endListUpdate,
 * which hides redraws and mutes selection-change handling. Most of them then call
 * updateListButtons once to re-derive which list buttons are enabled. FieldGroup and
 * DmsConnectionType decide which field buttons appear in the flow panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Core.AddField;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Summary description for TransferSequenceControl.
	/// </summary>
	public partial class TransferSequenceControl : UserControl, ITransferSequenceView
	{
		/// <summary>
		/// Each member pairs a lexicon id with the English fallback text that translate puts on the
		/// matching button or label at load time.
		/// </summary>
		private enum LexiconText
		{
			[LexiconDescription(1215, "Number")]
			ItemNumber,
            [LexiconDescription(213, "Quantity")]
			QuantityToOrder,
            [LexiconDescription(72, "Description")]
			Description,
            [LexiconDescription(277, "Text")]
			Text,
            [LexiconDescription(224, "Return")]
			Return,
            [LexiconDescription(136, "Line feed")]
			Linefeed,
            [LexiconDescription(270, "Tab")]
			Tab,
            [LexiconDescription(53, "Comma")]
			Comma,
            [LexiconDescription(1679, "Delay")]
			Delay,
            [LexiconDescription(299, "VIN")]
			VIN,
            [LexiconDescription(221, "Rego No.")]
			RegistrationNumber,
            [LexiconDescription(61, "Customer Name")]
			CustomerName,
            [LexiconDescription(8, "Account Number")]
			AccountNumber,
            [LexiconDescription(7577, "Date and Time", Context = "Used on a button. The maximum width is 18 characters.")]
			CurrentDateTime,
            [LexiconDescription(6186, "Advanced")]
			Advanced,
            [LexiconDescription(1016, "Edit")]
			Edit,
            [LexiconDescription(39, "Clear")]
			Clear,
            [LexiconDescription(4484, "Move Up")]
			MoveUp,
            [LexiconDescription(4485, "Move Down")]
			MoveDown,
            [LexiconDescription(5704, "Clear All")]
			ClearAll,
            [LexiconDescription(2973, "Example:")]
			Example,
            [LexiconDescription(6184, "Add sequence")]
			AddSequence,
            [LexiconDescription(6473, "Transfer sequence")]
			TransferSequence
		}
		
		#region Constructor and Destructor

		/// <summary>
		/// updateFieldButtons runs here with the field default of LineItem, so the panel starts in
		/// the line-item layout. The button map is built afterwards; it refers to button objects,
		/// so it stays valid for buttons that are later removed from the panel.
		/// </summary>
		public TransferSequenceControl()
		{
			InitializeComponent();
			updateFieldButtons();
			initialiseButtonMap();
		}

		/// <summary>
		/// Translation and the first button-state refresh are skipped in the designer, where the
		/// lexicon lookup is not needed and the designer's literal texts stay visible.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!DesignMode)
			{
				translate();
				updateListButtons();
			}
		}

		#endregion Constructor and Destructor

		private bool isInquiry;
		private DmsConnectionTypes dmsConnectionType;

		/// <summary>
		/// This replaces the designer's literal captions, so text set in the designer is only what
		/// shows at design time; for example, the date button's caption becomes the lexicon's "Date
		/// and Time" entry.
		/// </summary>
		private void translate()
		{
			buttonNumber.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.ItemNumber);
			buttonQuantity.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.QuantityToOrder);
			buttonDescription.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Description);
			buttonText.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Text);
			buttonReturn.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Return);
			buttonLinefeed.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Linefeed);
			buttonTab.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Tab);
			buttonComma.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Comma);
			buttonDelay.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Delay);
			buttonVIN.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.VIN);
			buttonRegistrationNumber.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.RegistrationNumber);
			buttonCustomerName.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.CustomerName);
			buttonAccountNumber.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.AccountNumber);
			buttonCurrentDateTime.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.CurrentDateTime);
			buttonEdit.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Edit);
			buttonAdvanced.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Advanced);
			buttonClear.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Clear);
			buttonMoveUp.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.MoveUp);
			buttonMoveDown.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.MoveDown);
			buttonClearAll.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.ClearAll);

			labelExample.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Example);
			labelAddSequence.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.AddSequence);
			labelTransferSequence.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.TransferSequence);
		}

		/// <summary>
		/// This maps every field button to the FieldType that fieldButton_Click passes to
		/// AddWellKnownField. Advanced has its own handler, so it is not in the map.
		/// </summary>
		private Dictionary<Button, FieldType> buttonFieldTypes;
		private void initialiseButtonMap()
		{
			buttonFieldTypes = new Dictionary<Button, FieldType>();

			buttonFieldTypes.Add(buttonVIN, FieldType.VIN);
			buttonFieldTypes.Add(buttonNumber, FieldType.ItemNumber);
			buttonFieldTypes.Add(buttonQuantity, FieldType.QuantityToOrder);
			buttonFieldTypes.Add(buttonDescription, FieldType.Description);
			buttonFieldTypes.Add(buttonText, FieldType.Text);
			buttonFieldTypes.Add(buttonReturn, FieldType.Return);
			buttonFieldTypes.Add(buttonTab, FieldType.Tab);
			buttonFieldTypes.Add(buttonLinefeed, FieldType.Linefeed);
			buttonFieldTypes.Add(buttonComma, FieldType.Comma);
			buttonFieldTypes.Add(buttonDelay, FieldType.Delay);
			
			buttonFieldTypes.Add(buttonRegistrationNumber, FieldType.RegistrationNumber);
			buttonFieldTypes.Add(buttonCustomerName, FieldType.CustomerName);
			buttonFieldTypes.Add(buttonAccountNumber, FieldType.AccountNumber);
			buttonFieldTypes.Add(buttonCurrentDateTime, FieldType.CurrentDateTime);
		}

        /// <summary>
        /// Setting this reruns updateFieldButtons, so a designer-serialized value changes the
        /// visible buttons as soon as it is assigned.
        /// </summary>
        [Browsable(true)]
        [Category("Sequence Type")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	    public FieldGroup FieldGroup
	    {
            get { return fieldGroup; }
            set { fieldGroup = value; updateFieldButtons(); }
	    }

        [Browsable(true)]
        [Category("Sequence Type")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	    public bool IsInquiry
	    {
            get { return isInquiry; }
            // Unlike the other two properties, this setter only stores the value and does not
            // touch the buttons.
            set { isInquiry = value; }
	    }

        [Browsable(true)]
        [Category("Sequence Type")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	    public DmsConnectionTypes DmsConnectionType
	    {
            get { return dmsConnectionType; }
            // This also reruns updateFieldButtons, which adds or removes the Delay button.
            set { dmsConnectionType = value; updateFieldButtons(); }
	    }


        private FieldGroup fieldGroup = FieldGroup.LineItem;

		/// <summary>
		/// While this is true, SelectedIndexChanged does not recompute button states. Changes the
		/// handler makes, such as setting CurrentSelectedSequence, wait for the single refresh that
		/// runs after endListUpdate.
		/// </summary>
		private bool updatingList;

		[Browsable(false)]
		public event EventHandler AcceptChangesCalled;
		/// <summary>
		/// The view forwards this call as the AcceptChangesCalled event, so the caller doesn't need
		/// to know who listens.
		/// </summary>
		public void AcceptChanges()
		{
			if (AcceptChangesCalled != null)
			{
				AcceptChangesCalled(this, EventArgs.Empty);
			}
		}

		[Browsable(false)]
		public event AddWellKnownFieldDelegate AddWellKnownField;

		[Browsable(false)]
		public event EventHandler AddAdvanced;

		[Browsable(false)]
		public event EventHandler Clear;

		[Browsable(false)]
		public event EventHandler Edit;

		[Browsable(false)]
		public event EventHandler MoveUp;

		[Browsable(false)]
		public event EventHandler MoveDown;

		[Browsable(false)]
		public event EventHandler ClearAll;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList TransferSequence
		{
			get
			{
				return listBoxSequence.Items;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object CurrentSelectedSequence
		{
			get
			{
				return listBoxSequence.SelectedItem;
			}
			// Setting SelectedItem can raise SelectedIndexChanged. Focus returns keyboard input to
			// the list, so Ctrl+Up and Ctrl+Down keep working after a button click.
			set
			{
				listBoxSequence.SelectedItem = value;
				listBoxSequence.Focus();
			}
		}

		/// <summary>
		/// A double-click raises the same Edit event as the Edit button.
		/// </summary>
		private void listBoxSequence_DoubleClick(object sender, EventArgs e)
		{
			if (Edit != null)
			{
				beginListUpdate();
				Edit(sender, e);
				endListUpdate();
			}
		}

		private void buttonEdit_Click(object sender, EventArgs e)
		{
			if (Edit != null)
			{
				beginListUpdate();
				Edit(sender, e);
				endListUpdate();
			}
		}

		private void buttonAdvanced_Click(object sender, System.EventArgs e)
		{
			if (AddAdvanced != null)
			{
				beginListUpdate();
				AddAdvanced(sender, e);
				endListUpdate();

				updateListButtons();
			}
		}

		private void buttonClear_Click(object sender, EventArgs e)
		{
			if (Clear != null)
			{
				beginListUpdate();
				Clear(sender, e);
				endListUpdate();

				updateListButtons();
			}
		}

		private void buttonMoveUp_Click(object sender, EventArgs e)
		{
			if (MoveUp != null)
			{
				beginListUpdate();
				MoveUp(sender, e);
				endListUpdate();

				updateListButtons();
			}
		}

		private void buttonMoveDown_Click(object sender, EventArgs e)
		{
			if (MoveDown != null)
			{
				beginListUpdate();
				MoveDown(sender, e);
				endListUpdate();

				updateListButtons();
			}
		}

		/// <summary>
		/// Unlike the other list actions, this raises ClearAll without beginListUpdate, so
		/// selection changes during the handler refresh the buttons as they happen.
		/// </summary>
		private void buttonClearAll_Click(object sender, EventArgs e)
		{
			if (ClearAll != null)
			{
				ClearAll(sender, e);

				updateListButtons();
			}
		}

		/// <summary>
		/// The sender is looked up in the map, so one handler serves every field button. A sender
		/// that is not a mapped Button raises nothing.
		/// </summary>
		private void fieldButton_Click(object sender, EventArgs e)
		{
			if (AddWellKnownField != null)
			{
				Button button = sender as Button;

				if (button != null && buttonFieldTypes.ContainsKey(button))
				{
					FieldType type = buttonFieldTypes[button];

					beginListUpdate();
					AddWellKnownField(type);
					endListUpdate();

					updateListButtons();
				}
			}
		}

		private void listBoxSequence_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!updatingList)
			{
				updateListButtons();
			}
		}

		/// <summary>
		/// Ctrl+Up and Ctrl+Down reuse the move handlers only when the matching button is enabled,
		/// so the keyboard keeps the same bounds as the buttons. Handled is set only in that case,
		/// so otherwise the list box handles the arrow key as usual.
		/// </summary>
		private void listBoxSequence_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control)
			{
				switch (e.KeyCode)
				{
					case Keys.Up:
						if (buttonMoveUp.Enabled)
						{
							buttonMoveUp_Click(sender, e);
							e.Handled = true;
						}

						break;
					case Keys.Down:
						if (buttonMoveDown.Enabled)
						{
							buttonMoveDown_Click(sender, e);
							e.Handled = true;
						}

						break;
				}
			}
		}

		/// <summary>
		/// This reverses beginListUpdate in the opposite order: the flag is cleared before
		/// redrawing resumes.
		/// </summary>
		private void endListUpdate()
		{
			updatingList = false;
			listBoxSequence.EndUpdate();
		}

		private void beginListUpdate()
		{
			listBoxSequence.BeginUpdate();
			updatingList = true;
		}

		/// <summary>
		/// With no selection, only Clear All can be enabled, and only when the list has entries.
		/// With a selection, Edit, Clear and Clear All are enabled, and the move buttons depend on
		/// position. For example, with 3 items and index 2 selected, Up is enabled and Down
		/// disabled; with a single item selected, both are disabled.
		/// </summary>
		private void updateListButtons()
		{
			if (listBoxSequence.SelectedIndex == -1)
			{
				buttonEdit.Enabled = false;
				buttonClear.Enabled = false;
				buttonMoveUp.Enabled = false;
				buttonMoveDown.Enabled = false;

				if (listBoxSequence.Items.Count == 0)
				{
					buttonClearAll.Enabled = false;
				}
				else
				{
					buttonClearAll.Enabled = true;
				}
			}
			else
			{
				buttonClearAll.Enabled = true;

				buttonEdit.Enabled = true;
				buttonClear.Enabled = true;

				if (listBoxSequence.SelectedIndex == 0)
				{
					buttonMoveUp.Enabled = false;
				}
				else
				{
					buttonMoveUp.Enabled = true;
				}

				if (listBoxSequence.SelectedIndex == listBoxSequence.Items.Count - 1)
				{
					buttonMoveDown.Enabled = false;
				}
				else
				{
					buttonMoveDown.Enabled = true;
				}
			}
		}
        /// <summary>
        /// Buttons already in the panel keep their position, because insertAt only places buttons
        /// that are missing. Starting from the constructor's line-item layout, switching to Header
        /// adds VIN, Rego No., Customer Name and Account Number at indexes 0 to 3 and drops Number,
        /// Quantity and Description. Switching from Header to Footer changes nothing.
        /// </summary>
        private void updateFieldButtons()
	    {
            // Header and Footer show the same buttons. Any other group leaves the panel as it
            // is.
            switch (fieldGroup)
            {
                case FieldGroup.Header:
                case FieldGroup.Footer:
					insertAt(buttonVIN, 0);
					insertAt(buttonRegistrationNumber, 1);
					insertAt(buttonCustomerName, 2);
					insertAt(buttonAccountNumber, 3);

					remove(buttonNumber);
					remove(buttonQuantity);
					remove(buttonDescription);

                    break;
                case FieldGroup.LineItem:
					insertAt(buttonNumber, 0);
					insertAt(buttonQuantity, 1);
					insertAt(buttonDescription, 2);

					remove(buttonVIN);
					remove(buttonRegistrationNumber);
					remove(buttonCustomerName);
					remove(buttonAccountNumber);

                    break;
            }

			switch (dmsConnectionType)
			{
				case DmsConnectionTypes.KeystrokeLineByLine:
				case DmsConnectionTypes.KeystrokeBatch:
					// Delay goes straight after Comma's current position; for example, with Comma
					// at index 7, Delay is inserted at 8. Comma is never removed from the panel,
					// so GetChildIndex always finds it.
					insertAt(buttonDelay, flowLayoutPanelButtons.Controls.GetChildIndex(buttonComma) + 1);
					break;
				default:
					remove(buttonDelay);
					break;
			}
        }

		/// <summary>
		/// Add appends the button at the end, then SetChildIndex moves it to the requested
		/// position. If the button is already in the panel, its position is left as it is.
		/// </summary>
		private void insertAt(Button button, int index)
		{
			if (!flowLayoutPanelButtons.Controls.Contains(button))
			{
				flowLayoutPanelButtons.Controls.Add(button);
				flowLayoutPanelButtons.Controls.SetChildIndex(button, index);
			}
		}

		/// <summary>
		/// The Contains check makes removing a button that is already absent do nothing, so
		/// updateFieldButtons can run repeatedly.
		/// </summary>
		private void remove(Button button)
		{
			if (flowLayoutPanelButtons.Controls.Contains(button))
			{
				flowLayoutPanelButtons.Controls.Remove(button);
			}
		}

		/// <summary>
		/// The text box is read-only, so this setter is the only way its text changes.
		/// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Example
		{
			get
			{
				return textBoxExampleDetail.Text;
			}
			set
			{
				textBoxExampleDetail.Text = value;
			}
		}
	}
}
