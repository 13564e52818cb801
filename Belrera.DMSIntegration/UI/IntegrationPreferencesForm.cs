using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// The settings dialog: hosts the DMS connection list (DmsPreferencesControl) and a Close
	/// button. Every change is saved as it happens (IntegrationViewManager listens to
	/// PreferenceChanged), so closing needs no further step.
	/// </summary>
	public class IntegrationPreferencesForm : Form, IIntegrationPreferencesView
	{
		private enum LexiconText
		{
			[LexiconDescription(6540, "Microcat DMS Preferences")]
			FormTitle,

			[LexiconDescription(-1, "Close")]
			Close
		}

		private DmsPreferencesControl dmsPreferencesControl;
		private Button buttonClose;

		public IntegrationPreferencesForm()
		{
			InitializeComponent();
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle);
			this.buttonClose.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Close);
		}

		#region IIntegrationPreferencesView Members

		public IDmsPreferencesView DmsView
		{
			get { return this.dmsPreferencesControl; }
		}

		#endregion

		/// <summary>
		/// Close is both Accept and Cancel button and returns OK, so Enter, Esc and Close all end
		/// with OK. The result carries no confirmation.
		/// </summary>
		private void InitializeComponent()
		{
			this.dmsPreferencesControl = new DmsPreferencesControl();
			this.buttonClose = new Button();
			this.SuspendLayout();
			//
			// dmsPreferencesControl
			//
			this.dmsPreferencesControl.Location = new System.Drawing.Point(6, 6);
			this.dmsPreferencesControl.Name = "dmsPreferencesControl";
			this.dmsPreferencesControl.TabIndex = 0;
			//
			// buttonClose
			//
			this.buttonClose.DialogResult = DialogResult.OK;
			this.buttonClose.Location = new System.Drawing.Point(429, 457);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 1;
			//
			// IntegrationPreferencesForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AcceptButton = this.buttonClose;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(516, 488);
			this.Controls.Add(this.dmsPreferencesControl);
			this.Controls.Add(this.buttonClose);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IntegrationPreferencesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
