using System;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.UI
{
	public partial class TransferSequenceControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label labelAddSequence;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button buttonNumber;
		private System.Windows.Forms.Button buttonQuantity;
		private System.Windows.Forms.Button buttonDescription;
		private System.Windows.Forms.Button buttonText;
		private System.Windows.Forms.Button buttonReturn;
		private System.Windows.Forms.Button buttonTab;
		private System.Windows.Forms.Button buttonLinefeed;
		private System.Windows.Forms.Button buttonComma;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
		private System.Windows.Forms.Button buttonDelay;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelTransferSequence;
		private System.Windows.Forms.ListBox listBoxSequence;
		private System.Windows.Forms.Button buttonAdvanced;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonMoveDown;
		private System.Windows.Forms.Button buttonClearAll;
		private System.Windows.Forms.Button buttonVIN;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonRegistrationNumber;
		private System.Windows.Forms.Button buttonCustomerName;
		private System.Windows.Forms.Button buttonAccountNumber;
		private System.Windows.Forms.Label labelExample;
		private System.Windows.Forms.TextBox textBoxExampleDetail;
		private System.Windows.Forms.Button buttonCurrentDateTime;
		private System.Windows.Forms.Button buttonEdit;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label11 = new System.Windows.Forms.Label();
			this.labelAddSequence = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.buttonNumber = new System.Windows.Forms.Button();
			this.buttonQuantity = new System.Windows.Forms.Button();
			this.buttonDescription = new System.Windows.Forms.Button();
			this.buttonText = new System.Windows.Forms.Button();
			this.buttonReturn = new System.Windows.Forms.Button();
			this.buttonTab = new System.Windows.Forms.Button();
			this.buttonLinefeed = new System.Windows.Forms.Button();
			this.buttonComma = new System.Windows.Forms.Button();
			this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.buttonVIN = new System.Windows.Forms.Button();
			this.buttonDelay = new System.Windows.Forms.Button();
			this.buttonRegistrationNumber = new System.Windows.Forms.Button();
			this.buttonCustomerName = new System.Windows.Forms.Button();
			this.buttonAccountNumber = new System.Windows.Forms.Button();
			this.buttonCurrentDateTime = new System.Windows.Forms.Button();
			this.buttonAdvanced = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelTransferSequence = new System.Windows.Forms.Label();
			this.listBoxSequence = new System.Windows.Forms.ListBox();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.buttonClearAll = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.labelExample = new System.Windows.Forms.Label();
			this.textBoxExampleDetail = new System.Windows.Forms.TextBox();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.flowLayoutPanelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// label11
			// 
			this.label11.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(491, 13);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(22, 13);
			this.label11.TabIndex = 63;
			this.label11.Text = "     ";
			// 
			// labelAddSequence
			// 
			this.labelAddSequence.AutoSize = true;
			this.labelAddSequence.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.labelAddSequence.Location = new System.Drawing.Point(12, 13);
			this.labelAddSequence.Name = "labelAddSequence";
			this.labelAddSequence.Size = new System.Drawing.Size(76, 13);
			this.labelAddSequence.TabIndex = 0;
			this.labelAddSequence.Text = "Add sequence";
			this.labelAddSequence.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox3.Location = new System.Drawing.Point(19, 20);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(479, 2);
			this.groupBox3.TabIndex = 61;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "groupBox3";
			// 
			// buttonNumber
			// 
			this.buttonNumber.Location = new System.Drawing.Point(120, 3);
			this.buttonNumber.Name = "buttonNumber";
			this.buttonNumber.Size = new System.Drawing.Size(111, 23);
			this.buttonNumber.TabIndex = 64;
			this.buttonNumber.Text = "Number";
			this.buttonNumber.UseVisualStyleBackColor = true;
			this.buttonNumber.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonQuantity
			// 
			this.buttonQuantity.Location = new System.Drawing.Point(237, 3);
			this.buttonQuantity.Name = "buttonQuantity";
			this.buttonQuantity.Size = new System.Drawing.Size(111, 23);
			this.buttonQuantity.TabIndex = 64;
			this.buttonQuantity.Text = "Quantity";
			this.buttonQuantity.UseVisualStyleBackColor = true;
			this.buttonQuantity.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonDescription
			// 
			this.buttonDescription.Location = new System.Drawing.Point(354, 3);
			this.buttonDescription.Name = "buttonDescription";
			this.buttonDescription.Size = new System.Drawing.Size(111, 23);
			this.buttonDescription.TabIndex = 64;
			this.buttonDescription.Text = "Description";
			this.buttonDescription.UseVisualStyleBackColor = true;
			this.buttonDescription.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonText
			// 
			this.buttonText.Location = new System.Drawing.Point(3, 32);
			this.buttonText.Name = "buttonText";
			this.buttonText.Size = new System.Drawing.Size(111, 23);
			this.buttonText.TabIndex = 64;
			this.buttonText.Text = "Text";
			this.buttonText.UseVisualStyleBackColor = true;
			this.buttonText.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonReturn
			// 
			this.buttonReturn.Location = new System.Drawing.Point(120, 32);
			this.buttonReturn.Name = "buttonReturn";
			this.buttonReturn.Size = new System.Drawing.Size(111, 23);
			this.buttonReturn.TabIndex = 64;
			this.buttonReturn.Text = "Return";
			this.buttonReturn.UseVisualStyleBackColor = true;
			this.buttonReturn.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonTab
			// 
			this.buttonTab.Location = new System.Drawing.Point(354, 32);
			this.buttonTab.Name = "buttonTab";
			this.buttonTab.Size = new System.Drawing.Size(111, 23);
			this.buttonTab.TabIndex = 64;
			this.buttonTab.Text = "Tab";
			this.buttonTab.UseVisualStyleBackColor = true;
			this.buttonTab.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonLinefeed
			// 
			this.buttonLinefeed.Location = new System.Drawing.Point(237, 32);
			this.buttonLinefeed.Name = "buttonLinefeed";
			this.buttonLinefeed.Size = new System.Drawing.Size(111, 23);
			this.buttonLinefeed.TabIndex = 64;
			this.buttonLinefeed.Text = "Linefeed";
			this.buttonLinefeed.UseVisualStyleBackColor = true;
			this.buttonLinefeed.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonComma
			// 
			this.buttonComma.Location = new System.Drawing.Point(3, 61);
			this.buttonComma.Name = "buttonComma";
			this.buttonComma.Size = new System.Drawing.Size(111, 23);
			this.buttonComma.TabIndex = 64;
			this.buttonComma.Text = "Comma";
			this.buttonComma.UseVisualStyleBackColor = true;
			this.buttonComma.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// flowLayoutPanelButtons
			// 
			this.flowLayoutPanelButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.flowLayoutPanelButtons.Controls.Add(this.buttonVIN);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonNumber);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonQuantity);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonDescription);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonText);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonReturn);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonLinefeed);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonTab);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonComma);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonDelay);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonRegistrationNumber);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonCustomerName);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonAccountNumber);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonCurrentDateTime);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonAdvanced);
			this.flowLayoutPanelButtons.Location = new System.Drawing.Point(15, 29);
			this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
			this.flowLayoutPanelButtons.Size = new System.Drawing.Size(473, 118);
			this.flowLayoutPanelButtons.TabIndex = 1;
			// 
			// buttonVIN
			// 
			this.buttonVIN.Location = new System.Drawing.Point(3, 3);
			this.buttonVIN.Name = "buttonVIN";
			this.buttonVIN.Size = new System.Drawing.Size(111, 23);
			this.buttonVIN.TabIndex = 65;
			this.buttonVIN.Text = "VIN";
			this.buttonVIN.UseVisualStyleBackColor = true;
			this.buttonVIN.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonDelay
			// 
			this.buttonDelay.Location = new System.Drawing.Point(120, 61);
			this.buttonDelay.Name = "buttonDelay";
			this.buttonDelay.Size = new System.Drawing.Size(111, 23);
			this.buttonDelay.TabIndex = 64;
			this.buttonDelay.Text = "Delay";
			this.buttonDelay.UseVisualStyleBackColor = true;
			this.buttonDelay.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonRegistrationNumber
			// 
			this.buttonRegistrationNumber.Location = new System.Drawing.Point(237, 61);
			this.buttonRegistrationNumber.Name = "buttonRegistrationNumber";
			this.buttonRegistrationNumber.Size = new System.Drawing.Size(111, 23);
			this.buttonRegistrationNumber.TabIndex = 65;
			this.buttonRegistrationNumber.Text = "Rego No.";
			this.buttonRegistrationNumber.UseVisualStyleBackColor = true;
			this.buttonRegistrationNumber.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonCustomerName
			// 
			this.buttonCustomerName.Location = new System.Drawing.Point(354, 61);
			this.buttonCustomerName.Name = "buttonCustomerName";
			this.buttonCustomerName.Size = new System.Drawing.Size(111, 23);
			this.buttonCustomerName.TabIndex = 65;
			this.buttonCustomerName.Text = "Customer Name";
			this.buttonCustomerName.UseVisualStyleBackColor = true;
			this.buttonCustomerName.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonAccountNumber
			// 
			this.buttonAccountNumber.Location = new System.Drawing.Point(3, 90);
			this.buttonAccountNumber.Name = "buttonAccountNumber";
			this.buttonAccountNumber.Size = new System.Drawing.Size(111, 23);
			this.buttonAccountNumber.TabIndex = 65;
			this.buttonAccountNumber.Text = "Account Number";
			this.buttonAccountNumber.UseVisualStyleBackColor = true;
			this.buttonAccountNumber.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonCurrentDateTime
			// 
			this.buttonCurrentDateTime.Location = new System.Drawing.Point(120, 90);
			this.buttonCurrentDateTime.Name = "buttonCurrentDateTime";
			this.buttonCurrentDateTime.Size = new System.Drawing.Size(111, 23);
			this.buttonCurrentDateTime.TabIndex = 66;
			this.buttonCurrentDateTime.Text = "Current Date Time";
			this.buttonCurrentDateTime.UseVisualStyleBackColor = true;
			this.buttonCurrentDateTime.Click += new System.EventHandler(this.fieldButton_Click);
			// 
			// buttonAdvanced
			// 
			this.buttonAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonAdvanced.Location = new System.Drawing.Point(237, 90);
			this.buttonAdvanced.Name = "buttonAdvanced";
			this.buttonAdvanced.Size = new System.Drawing.Size(111, 23);
			this.buttonAdvanced.TabIndex = 4;
			this.buttonAdvanced.Text = "Advanced";
			this.buttonAdvanced.UseVisualStyleBackColor = true;
			this.buttonAdvanced.Click += new System.EventHandler(this.buttonAdvanced_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Location = new System.Drawing.Point(19, 159);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(479, 2);
			this.groupBox1.TabIndex = 61;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "groupBox3";
			// 
			// labelTransferSequence
			// 
			this.labelTransferSequence.AutoSize = true;
			this.labelTransferSequence.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.labelTransferSequence.Location = new System.Drawing.Point(12, 152);
			this.labelTransferSequence.Name = "labelTransferSequence";
			this.labelTransferSequence.Size = new System.Drawing.Size(96, 13);
			this.labelTransferSequence.TabIndex = 2;
			this.labelTransferSequence.Text = "Transfer sequence";
			this.labelTransferSequence.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// listBoxSequence
			// 
			this.listBoxSequence.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listBoxSequence.Location = new System.Drawing.Point(19, 169);
			this.listBoxSequence.Name = "listBoxSequence";
			this.listBoxSequence.Size = new System.Drawing.Size(346, 134);
			this.listBoxSequence.TabIndex = 3;
			this.listBoxSequence.SelectedIndexChanged += new System.EventHandler(this.listBoxSequence_SelectedIndexChanged);
			this.listBoxSequence.DoubleClick += new System.EventHandler(this.listBoxSequence_DoubleClick);
			this.listBoxSequence.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxSequence_KeyDown);
			// 
			// buttonClear
			// 
			this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClear.Location = new System.Drawing.Point(371, 198);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(111, 23);
			this.buttonClear.TabIndex = 5;
			this.buttonClear.Text = "Clear";
			this.buttonClear.UseVisualStyleBackColor = true;
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonMoveUp.Location = new System.Drawing.Point(371, 227);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Size = new System.Drawing.Size(111, 23);
			this.buttonMoveUp.TabIndex = 6;
			this.buttonMoveUp.Text = "Move Up";
			this.buttonMoveUp.UseVisualStyleBackColor = true;
			this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonMoveDown.Location = new System.Drawing.Point(371, 256);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.Size = new System.Drawing.Size(111, 23);
			this.buttonMoveDown.TabIndex = 7;
			this.buttonMoveDown.Text = "Move Down";
			this.buttonMoveDown.UseVisualStyleBackColor = true;
			this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
			// 
			// buttonClearAll
			// 
			this.buttonClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClearAll.Location = new System.Drawing.Point(371, 285);
			this.buttonClearAll.Name = "buttonClearAll";
			this.buttonClearAll.Size = new System.Drawing.Size(111, 23);
			this.buttonClearAll.TabIndex = 8;
			this.buttonClearAll.Text = "Clear All";
			this.buttonClearAll.UseVisualStyleBackColor = true;
			this.buttonClearAll.Click += new System.EventHandler(this.buttonClearAll_Click);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(491, 152);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(22, 13);
			this.label1.TabIndex = 70;
			this.label1.Text = "     ";
			// 
			// labelExample
			// 
			this.labelExample.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelExample.Location = new System.Drawing.Point(16, 316);
			this.labelExample.Name = "labelExample";
			this.labelExample.Size = new System.Drawing.Size(71, 13);
			this.labelExample.TabIndex = 72;
			this.labelExample.Text = "Example:";
			// 
			// textBoxExampleDetail
			// 
			this.textBoxExampleDetail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxExampleDetail.BackColor = System.Drawing.SystemColors.Window;
			this.textBoxExampleDetail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxExampleDetail.Location = new System.Drawing.Point(67, 312);
			this.textBoxExampleDetail.Name = "textBoxExampleDetail";
			this.textBoxExampleDetail.ReadOnly = true;
			this.textBoxExampleDetail.Size = new System.Drawing.Size(295, 20);
			this.textBoxExampleDetail.TabIndex = 73;
			// 
			// buttonEdit
			// 
			this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonEdit.Location = new System.Drawing.Point(371, 169);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(111, 23);
			this.buttonEdit.TabIndex = 5;
			this.buttonEdit.Text = "Edit...";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// TransferSequenceControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textBoxExampleDetail);
			this.Controls.Add(this.labelExample);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonClearAll);
			this.Controls.Add(this.buttonMoveDown);
			this.Controls.Add(this.buttonMoveUp);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.listBoxSequence);
			this.Controls.Add(this.flowLayoutPanelButtons);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.labelTransferSequence);
			this.Controls.Add(this.labelAddSequence);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.MinimumSize = new System.Drawing.Size(384, 309);
			this.Name = "TransferSequenceControl";
			this.Size = new System.Drawing.Size(501, 335);
			this.flowLayoutPanelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
