/*
 * A modal WinForms dialog for editing six delimiter strings: start and end sequences, field,
 * record, repeating field and repeating record delimiters. Callers set the properties before
 * showing the dialog and read them back afterwards. OK, or Enter through AcceptButton, closes the
 * dialog with DialogResult.OK only when every box has text. Cancel, or Escape through
 * CancelButton, closes it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SystemEx = System;

namespace MMPTest
{
	public class DelimitersForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		private TextBox textBoxStartSequence;
		private TextBox textBoxRepeatRecordDelimiter;
		private TextBox textBoxEndSequence;
		private TextBox textBoxRecordDelimiter;
		private TextBox textBoxFieldDelimiter;
		private TextBox textBoxRepeatFieldDelimiter;
		private Label labelStartSequence;
		private Label labelEndSequence;
		private Label labelRepeatRecordDelimiter;
		private Label labelFieldDelimiter;
		private Label labelRecordDelimiter;
		private Label labelRepeatFieldDelimiter;
		private Button buttonOK;
		private Button buttonCancel;

		public DelimitersForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			buttonOK.Focus();
		}

		/// <summary>
		/// Each of the six properties below reads and writes its text box directly, so a value set
		/// before showing is what the user sees and edits.
		/// </summary>
		public string StartDelimiter
		{
			get
			{
				return textBoxStartSequence.Text;
			}
			set
			{
				textBoxStartSequence.Text = value;
			}
		}

		public string EndDelimiter
		{
			get
			{
				return textBoxEndSequence.Text;
			}
			set
			{
				textBoxEndSequence.Text = value;
			}
		}

		public string FieldDelimiter
		{
			get
			{
				return textBoxFieldDelimiter.Text;
			}
			set
			{
				textBoxFieldDelimiter.Text = value;
			}
		}

		public string RecordDelimiter
		{
			get
			{
				return textBoxRecordDelimiter.Text;
			}
			set
			{
				textBoxRecordDelimiter.Text = value;
			}
		}

		public string RepeatingFieldDelimiter
		{
			get
			{
				return textBoxRepeatFieldDelimiter.Text;
			}
			set
			{
				textBoxRepeatFieldDelimiter.Text = value;
			}
		}

		public string RepeatingRecordDelimiter
		{
			get
			{
				return textBoxRepeatRecordDelimiter.Text;
			}
			set
			{
				textBoxRepeatRecordDelimiter.Text = value;
			}
		}

		private void buttonOK_Click(object sender, SystemEx.EventArgs e)
		{
			// A single empty box blocks closing: the error box appears and the dialog stays open.
			// Whitespace counts as text, so " " passes.
			if(textBoxStartSequence.Text == null || textBoxStartSequence.Text == string.Empty ||
				textBoxEndSequence.Text == null || textBoxEndSequence.Text == string.Empty ||
				textBoxFieldDelimiter.Text == null || textBoxFieldDelimiter.Text == string.Empty ||
				textBoxRecordDelimiter.Text == null || textBoxRecordDelimiter.Text == string.Empty ||
				textBoxRepeatFieldDelimiter.Text == null || textBoxRepeatFieldDelimiter.Text == string.Empty ||
				textBoxRepeatRecordDelimiter.Text == null || textBoxRepeatRecordDelimiter.Text == string.Empty)
			{
				MessageBox.Show(this, "All delimiters are required", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// ShowDialog returns this result. The form is hidden rather than disposed, so the
			// caller can still read the properties after it closes.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void buttonCancel_Click(object sender, SystemEx.EventArgs e)
		{
			// The typed text is kept after Cancel, so callers must check the result before
			// trusting the properties.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBoxStartSequence = new System.Windows.Forms.TextBox();
			this.textBoxRepeatRecordDelimiter = new System.Windows.Forms.TextBox();
			this.textBoxEndSequence = new System.Windows.Forms.TextBox();
			this.textBoxRecordDelimiter = new System.Windows.Forms.TextBox();
			this.textBoxFieldDelimiter = new System.Windows.Forms.TextBox();
			this.textBoxRepeatFieldDelimiter = new System.Windows.Forms.TextBox();
			this.labelStartSequence = new System.Windows.Forms.Label();
			this.labelEndSequence = new System.Windows.Forms.Label();
			this.labelRepeatRecordDelimiter = new System.Windows.Forms.Label();
			this.labelFieldDelimiter = new System.Windows.Forms.Label();
			this.labelRecordDelimiter = new System.Windows.Forms.Label();
			this.labelRepeatFieldDelimiter = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBoxStartSequence
			// 
			this.textBoxStartSequence.Location = new System.Drawing.Point(135, 6);
			this.textBoxStartSequence.Name = "textBoxStartSequence";
			this.textBoxStartSequence.Size = new System.Drawing.Size(184, 20);
			this.textBoxStartSequence.TabIndex = 13;
			// 
			// textBoxRepeatRecordDelimiter
			// 
			this.textBoxRepeatRecordDelimiter.Location = new System.Drawing.Point(135, 136);
			this.textBoxRepeatRecordDelimiter.Name = "textBoxRepeatRecordDelimiter";
			this.textBoxRepeatRecordDelimiter.Size = new System.Drawing.Size(184, 20);
			this.textBoxRepeatRecordDelimiter.TabIndex = 23;
			// 
			// textBoxEndSequence
			// 
			this.textBoxEndSequence.Location = new System.Drawing.Point(135, 32);
			this.textBoxEndSequence.Name = "textBoxEndSequence";
			this.textBoxEndSequence.Size = new System.Drawing.Size(184, 20);
			this.textBoxEndSequence.TabIndex = 15;
			// 
			// textBoxRecordDelimiter
			// 
			this.textBoxRecordDelimiter.Location = new System.Drawing.Point(135, 110);
			this.textBoxRecordDelimiter.Name = "textBoxRecordDelimiter";
			this.textBoxRecordDelimiter.Size = new System.Drawing.Size(184, 20);
			this.textBoxRecordDelimiter.TabIndex = 21;
			// 
			// textBoxFieldDelimiter
			// 
			this.textBoxFieldDelimiter.Location = new System.Drawing.Point(135, 58);
			this.textBoxFieldDelimiter.Name = "textBoxFieldDelimiter";
			this.textBoxFieldDelimiter.Size = new System.Drawing.Size(184, 20);
			this.textBoxFieldDelimiter.TabIndex = 17;
			// 
			// textBoxRepeatFieldDelimiter
			// 
			this.textBoxRepeatFieldDelimiter.Location = new System.Drawing.Point(135, 84);
			this.textBoxRepeatFieldDelimiter.Name = "textBoxRepeatFieldDelimiter";
			this.textBoxRepeatFieldDelimiter.Size = new System.Drawing.Size(184, 20);
			this.textBoxRepeatFieldDelimiter.TabIndex = 19;
			// 
			// labelStartSequence
			// 
			this.labelStartSequence.AutoSize = true;
			this.labelStartSequence.Location = new System.Drawing.Point(47, 9);
			this.labelStartSequence.Name = "labelStartSequence";
			this.labelStartSequence.Size = new System.Drawing.Size(82, 13);
			this.labelStartSequence.TabIndex = 12;
			this.labelStartSequence.Text = "Start sequence:";
			// 
			// labelEndSequence
			// 
			this.labelEndSequence.AutoSize = true;
			this.labelEndSequence.Location = new System.Drawing.Point(50, 35);
			this.labelEndSequence.Name = "labelEndSequence";
			this.labelEndSequence.Size = new System.Drawing.Size(79, 13);
			this.labelEndSequence.TabIndex = 14;
			this.labelEndSequence.Text = "End sequence:";
			// 
			// labelRepeatRecordDelimiter
			// 
			this.labelRepeatRecordDelimiter.AutoSize = true;
			this.labelRepeatRecordDelimiter.Location = new System.Drawing.Point(6, 139);
			this.labelRepeatRecordDelimiter.Name = "labelRepeatRecordDelimiter";
			this.labelRepeatRecordDelimiter.Size = new System.Drawing.Size(123, 13);
			this.labelRepeatRecordDelimiter.TabIndex = 22;
			this.labelRepeatRecordDelimiter.Text = "Repeat record delimeter:";
			// 
			// labelFieldDelimiter
			// 
			this.labelFieldDelimiter.AutoSize = true;
			this.labelFieldDelimiter.Location = new System.Drawing.Point(56, 61);
			this.labelFieldDelimiter.Name = "labelFieldDelimiter";
			this.labelFieldDelimiter.Size = new System.Drawing.Size(73, 13);
			this.labelFieldDelimiter.TabIndex = 16;
			this.labelFieldDelimiter.Text = "Field delimiter:";
			// 
			// labelRecordDelimiter
			// 
			this.labelRecordDelimiter.AutoSize = true;
			this.labelRecordDelimiter.Location = new System.Drawing.Point(43, 113);
			this.labelRecordDelimiter.Name = "labelRecordDelimiter";
			this.labelRecordDelimiter.Size = new System.Drawing.Size(86, 13);
			this.labelRecordDelimiter.TabIndex = 20;
			this.labelRecordDelimiter.Text = "Record delimiter:";
			// 
			// labelRepeatFieldDelimiter
			// 
			this.labelRepeatFieldDelimiter.AutoSize = true;
			this.labelRepeatFieldDelimiter.Location = new System.Drawing.Point(21, 87);
			this.labelRepeatFieldDelimiter.Name = "labelRepeatFieldDelimiter";
			this.labelRepeatFieldDelimiter.Size = new System.Drawing.Size(108, 13);
			this.labelRepeatFieldDelimiter.TabIndex = 18;
			this.labelRepeatFieldDelimiter.Text = "Repeat field delimiter:";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(116, 172);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(100, 23);
			this.buttonOK.TabIndex = 24;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(221, 172);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(100, 23);
			this.buttonCancel.TabIndex = 25;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// DelimitersForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(333, 207);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.textBoxStartSequence);
			this.Controls.Add(this.textBoxRepeatRecordDelimiter);
			this.Controls.Add(this.textBoxEndSequence);
			this.Controls.Add(this.textBoxRecordDelimiter);
			this.Controls.Add(this.textBoxFieldDelimiter);
			this.Controls.Add(this.textBoxRepeatFieldDelimiter);
			this.Controls.Add(this.labelStartSequence);
			this.Controls.Add(this.labelEndSequence);
			this.Controls.Add(this.labelRepeatRecordDelimiter);
			this.Controls.Add(this.labelFieldDelimiter);
			this.Controls.Add(this.labelRecordDelimiter);
			this.Controls.Add(this.labelRepeatFieldDelimiter);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DelimitersForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "MMP Message Delimiters";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
