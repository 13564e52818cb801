using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Dialog that edits the details of an existing connection. IntegrationViewManager.loadDmsView
	/// places the details page for the connection's type here; OK validates the page and lets its
	/// presenter copy the values into the connection.
	/// </summary>
	public class DmsSettingsForm : Form, IDisplayDmsSettingsView
	{
		private enum LexiconText
		{
			[LexiconDescription(5670, "Settings...")]
			FormTitle,
			[LexiconDescription(-1, "OK")]
			OK,
			[LexiconDescription(30, "Cancel")]
			Cancel
		}

		private IBaseConnectionDetailsView connectionDetailsView;
		private Panel panelConnectionDetails;
		private Panel panelButtons;
		private Button buttonOK;
		private Button buttonCancel;

		public DmsSettingsForm()
		{
			InitializeComponent();
			// Trailing dots are trimmed: "Settings..." becomes "Settings". This title stays until
			// a details page is set.
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle).TrimEnd('.');
			this.buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.OK);
			this.buttonCancel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Cancel);
		}

		#region IDisplayDmsSettingsView Members

		public IBaseConnectionDetailsView ConnectionDetailsView
		{
			get
			{
				return this.connectionDetailsView;
			}
			set
			{
				this.connectionDetailsView = value;
				// Clear removes the previous page without disposing it.
				this.panelConnectionDetails.Controls.Clear();
				if (this.connectionDetailsView != null)
				{
					this.panelConnectionDetails.Controls.Add(this.connectionDetailsView.Control);
					this.connectionDetailsView.Control.Dock = DockStyle.Fill;
					// With a null page the panel empties but the previous title stays.
					this.Text = this.connectionDetailsView.ConnectionType.GetLexiconizedDescription();
				}
			}
		}

		#endregion

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (this.connectionDetailsView != null)
			{
				// The dialog stays open while the page reports a problem.
				if (!this.connectionDetailsView.ValidateView())
					return;
				this.connectionDetailsView.AcceptChanges();
			}
			// With no details page, OK closes without any validation.
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.panelConnectionDetails = new Panel();
			this.panelButtons = new Panel();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			//
			// panelConnectionDetails
			//
			this.panelConnectionDetails.Dock = DockStyle.Fill;
			this.panelConnectionDetails.Name = "panelConnectionDetails";
			this.panelConnectionDetails.TabIndex = 0;
			//
			// panelButtons
			//
			this.panelButtons.Controls.Add(this.buttonOK);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(640, 40);
			this.panelButtons.TabIndex = 1;
			//
			// buttonOK
			//
			this.buttonOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonOK.Location = new System.Drawing.Point(472, 8);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(553, 8);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			//
			// DmsSettingsForm
			//
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(640, 560);
			this.Controls.Add(this.panelConnectionDetails);
			this.Controls.Add(this.panelButtons);
			this.MinimizeBox = false;
			this.Name = "DmsSettingsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
