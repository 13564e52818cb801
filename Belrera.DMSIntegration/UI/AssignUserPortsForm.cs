using System;
using System.Collections;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Lists the Microcat users with the MMP port each one listens on. Apply numbers the ports
	/// (AssignUserPortsPresenter), OK hands the edited list back to the presenter.
	/// </summary>
	public class AssignUserPortsForm : Form, IAssignUserPortsView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Assign User Ports")]
			FormTitle,
			[LexiconDescription(-1, "User")]
			User,
			[LexiconDescription(-1, "Port")]
			Port,
			[LexiconDescription(-1, "Assign a unique port to each user")]
			UniquePortPerUser,
			[LexiconDescription(-1, "Apply")]
			Apply,
			[LexiconDescription(-1, "OK")]
			OK,
			[LexiconDescription(30, "Cancel")]
			Cancel
		}

		private DataGridView gridUserPorts;
		private DataGridViewTextBoxColumn columnUser;
		private DataGridViewTextBoxColumn columnPortNumber;
		private CheckBox checkBoxUniquePortPerUser;
		private Button buttonAutoComplete;
		private Button buttonOK;
		private Button buttonCancel;

		public AssignUserPortsForm()
		{
			InitializeComponent();
			this.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.FormTitle);
			this.columnUser.HeaderText = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.User);
			this.columnPortNumber.HeaderText = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Port);
			this.checkBoxUniquePortPerUser.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UniquePortPerUser);
			this.buttonAutoComplete.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Apply);
			this.buttonOK.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.OK);
			this.buttonCancel.Text = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Cancel);
		}

		#region IAssignUserPortsView Members

		public event EventHandler OkClicked;

		public event EventHandler AutoCompleteClicked;

		public void SetDataSource(IList dataSource)
		{
			// Columns are not generated, so each item must expose User and PortNumber properties
			// for the two columns to bind.
			this.gridUserPorts.DataSource = dataSource;
		}

		public bool UniquePortPerUser
		{
			get { return this.checkBoxUniquePortPerUser.Checked; }
			set
			{
				this.checkBoxUniquePortPerUser.Checked = value;
				// Setting Checked to its current value raises no CheckedChanged, so the button is
				// set here directly to stay in step with the box.
				this.buttonAutoComplete.Enabled = value;
			}
		}

		#endregion

		private void checkBoxUniquePortPerUser_CheckedChanged(object sender, EventArgs e)
		{
			this.buttonAutoComplete.Enabled = this.checkBoxUniquePortPerUser.Checked;
		}

		private void buttonAutoComplete_Click(object sender, EventArgs e)
		{
			// Pushes a port still being typed into the list before the presenter numbers the
			// ports; otherwise that edit could be lost or overwritten.
			commitEdit();
			if (AutoCompleteClicked != null)
				AutoCompleteClicked(this, e);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Same commit before OK, so the list handed back holds the last typed port.
			commitEdit();
			if (OkClicked != null)
				OkClicked(this, e);
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Ends a cell edit in progress so the typed port reaches the data source.
		/// </summary>
		private void commitEdit()
		{
			this.gridUserPorts.EndEdit();
			// The BindingContext indexer throws on a null data source, hence the check.
			if (this.gridUserPorts.DataSource != null)
				this.BindingContext[this.gridUserPorts.DataSource].EndCurrentEdit();
		}

		private void gridUserPorts_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// A port that is not a number from 0 to 65535 is refused and the cell keeps editing.
			e.Cancel = true;
		}

		private void InitializeComponent()
		{
			this.gridUserPorts = new DataGridView();
			this.columnUser = new DataGridViewTextBoxColumn();
			this.columnPortNumber = new DataGridViewTextBoxColumn();
			this.checkBoxUniquePortPerUser = new CheckBox();
			this.buttonAutoComplete = new Button();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.gridUserPorts)).BeginInit();
			this.SuspendLayout();
			//
			// columnUser
			//
			this.columnUser.DataPropertyName = "User";
			this.columnUser.Name = "User";
			this.columnUser.ReadOnly = true;
			this.columnUser.Width = 220;
			//
			// columnPortNumber
			//
			this.columnPortNumber.DataPropertyName = "PortNumber";
			this.columnPortNumber.Name = "PortNumber";
			this.columnPortNumber.Width = 100;
			//
			// gridUserPorts
			//
			this.gridUserPorts.AllowUserToAddRows = false;
			this.gridUserPorts.AllowUserToDeleteRows = false;
			this.gridUserPorts.AutoGenerateColumns = false;
			this.gridUserPorts.Columns.AddRange(new DataGridViewColumn[] { this.columnUser, this.columnPortNumber });
			this.gridUserPorts.Location = new System.Drawing.Point(12, 12);
			this.gridUserPorts.MultiSelect = false;
			this.gridUserPorts.Name = "gridUserPorts";
			this.gridUserPorts.RowHeadersVisible = false;
			this.gridUserPorts.Size = new System.Drawing.Size(360, 240);
			this.gridUserPorts.TabIndex = 0;
			this.gridUserPorts.DataError += new DataGridViewDataErrorEventHandler(this.gridUserPorts_DataError);
			//
			// checkBoxUniquePortPerUser
			//
			this.checkBoxUniquePortPerUser.Location = new System.Drawing.Point(12, 260);
			this.checkBoxUniquePortPerUser.Name = "checkBoxUniquePortPerUser";
			this.checkBoxUniquePortPerUser.Size = new System.Drawing.Size(273, 24);
			this.checkBoxUniquePortPerUser.TabIndex = 1;
			this.checkBoxUniquePortPerUser.CheckedChanged += new EventHandler(this.checkBoxUniquePortPerUser_CheckedChanged);
			//
			// buttonAutoComplete
			//
			this.buttonAutoComplete.Enabled = false;
			this.buttonAutoComplete.Location = new System.Drawing.Point(297, 260);
			this.buttonAutoComplete.Name = "buttonAutoComplete";
			this.buttonAutoComplete.Size = new System.Drawing.Size(75, 23);
			this.buttonAutoComplete.TabIndex = 2;
			this.buttonAutoComplete.Click += new EventHandler(this.buttonAutoComplete_Click);
			//
			// buttonOK
			//
			this.buttonOK.Location = new System.Drawing.Point(216, 296);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(297, 296);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			//
			// AssignUserPortsForm
			//
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(384, 331);
			this.Controls.Add(this.gridUserPorts);
			this.Controls.Add(this.checkBoxUniquePortPerUser);
			this.Controls.Add(this.buttonAutoComplete);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AssignUserPortsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.gridUserPorts)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
