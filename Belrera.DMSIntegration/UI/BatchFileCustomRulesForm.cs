using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Checked list of the batch file custom rules. IntegrationViewManager fills it with the
	/// possible rules, ticks the connection's current ones and reads the ticked ones back on OK.
	/// </summary>
	public class BatchFileCustomRulesForm : Form
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Custom Rules")]
			FormTitle,
			[LexiconDescription(-1, "OK")]
			OK,
			[LexiconDescription(30, "Cancel")]
			Cancel
		}

		private CheckedListBox checkedListBoxCustomRules;
		private Button buttonOK;
		private Button buttonCancel;

		public BatchFileCustomRulesForm()
		{
			InitializeComponent();
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle);
			this.buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.OK);
			this.buttonCancel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Cancel);
		}

		/// <summary>
		/// Replaces the whole list, so call it before SetSelectedCustomRules. Each rule is wrapped
		/// in a LexiconEnumBinder so the list shows its lexicon text.
		/// </summary>
		public void SetData(List<BatchFileCustomRules> customRules)
		{
			this.checkedListBoxCustomRules.Items.Clear();
			foreach (BatchFileCustomRules customRule in customRules)
				this.checkedListBoxCustomRules.Items.Add(new LexiconEnumBinder(customRule));
		}

		public void SetSelectedCustomRules(List<BatchFileCustomRules> selectedCustomRules)
		{
			for (int i = 0; i < this.checkedListBoxCustomRules.Items.Count; i++)
			{
				// Every item must be a LexiconEnumBinder holding a BatchFileCustomRules, as
				// SetData adds them. Selected rules that are not in the list are ignored.
				BatchFileCustomRules customRule = (BatchFileCustomRules)((LexiconEnumBinder)this.checkedListBoxCustomRules.Items[i]).Value;
				this.checkedListBoxCustomRules.SetItemChecked(i, selectedCustomRules.Contains(customRule));
			}
		}

		public List<BatchFileCustomRules> GetSelectedCustomRules()
		{
			List<BatchFileCustomRules> selectedCustomRules = new List<BatchFileCustomRules>();
			// CheckedItems is in list order, so the result follows the order given to SetData, not
			// the order of ticking.
			foreach (LexiconEnumBinder item in this.checkedListBoxCustomRules.CheckedItems)
				selectedCustomRules.Add((BatchFileCustomRules)item.Value);
			return selectedCustomRules;
		}

		private void InitializeComponent()
		{
			this.checkedListBoxCustomRules = new CheckedListBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			//
			// checkedListBoxCustomRules
			//
			this.checkedListBoxCustomRules.CheckOnClick = true;
			this.checkedListBoxCustomRules.Location = new System.Drawing.Point(12, 12);
			this.checkedListBoxCustomRules.Name = "checkedListBoxCustomRules";
			this.checkedListBoxCustomRules.Size = new System.Drawing.Size(360, 154);
			this.checkedListBoxCustomRules.TabIndex = 0;
			//
			// buttonOK
			//
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(216, 176);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(297, 176);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			//
			// BatchFileCustomRulesForm
			//
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(384, 211);
			this.Controls.Add(this.checkedListBoxCustomRules);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BatchFileCustomRulesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
