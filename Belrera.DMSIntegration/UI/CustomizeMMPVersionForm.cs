/*
 * Shows a fixed-size dialog for editing a message format, made of start and end sequences and four
 * delimiters, and, when asked, a grid pairing users with sales IDs. A presenter drives it through
 * the ICustomizeMMPVersionView members. It writes and reads the six delimiter strings as text-box
 * text, and it enables the delimiter area or disables it. It also adds or removes the sales ID
 * page, binds that page's list and reports failures through SetValidationError. Button clicks and
 * leaving the format tab only raise events back to that presenter. OK closes the dialog only if no
 * validation error was set while OkClicked ran, and the Load handler swaps designer captions for
 * lexicon text.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Belrera.DMSIntegration.Core;
using Belrera.Common.Languages;
using Janus.Windows.GridEX;
using System.ComponentModel;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// A view only. It raises events for a presenter and shows whatever values and errors that
	/// presenter sets.
	/// </summary>
	public class CustomizeMMPVersionForm : Form, ICustomizeMMPVersionView
	{
        #region Fields

        /// <summary>
        /// Set by SetValidationError and reset only by ClearValidationErrors. A stale true keeps OK
        /// from closing the dialog.
        /// </summary>
        bool hasValidationErrors;
        #endregion

		#region Constructor
		
		/// <summary>
		/// InitializeComponent must run before any presenter call, because every property and
		/// method here reads controls and grid columns that it creates.
		/// </summary>
		public CustomizeMMPVersionForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion
		#region Enumeration
		/// <summary>
		/// Each value carries a lexicon id and fallback text. SalesmanId labels both the tab page
		/// and its grid column.
		/// </summary>
		enum LexiconText
		{
			[LexiconDescription(6248, "Customise Version")]
			CustomizeVersion,
			[LexiconDescription(168, "OK")]
			OK,
			[LexiconDescription(30, "Cancel")]
			Cancel,
			[LexiconDescription(6405, "Reset to Defaults")]
			ResetToDefaults,
			[LexiconDescription(6296, "Format Fields...")]
			FormatFields,
			[LexiconDescription(6337, "Message Format")]
			MessageFormat,
			[LexiconDescription(1395, "Start sequence:")]
			StartSequence,
			[LexiconDescription(1871, "End sequence:")]
			EndSequence,
			[LexiconDescription(6290, "Field delimiter:")]
			FieldDelimiter,
			[LexiconDescription(1692, "Repeat field delimiter:")]
			RepeatFieldDelimiter,
			[LexiconDescription(1307, "Record delimiter:")]
			RecordDelimiter,
			[LexiconDescription(1693, "Repeat record delimiter:")]
			RepeatRecordDelimiter,
			[LexiconDescription(229, "Sales ID")]
			SalesmanId,
			[LexiconDescription(1495, "User")]
			User,
            /// <summary>
            /// Caption for the grid's third column, which DisplaySalesmanIdPage may hide.
            /// </summary>
            [LexiconDescription(118, "Host Name")]
            HostName
		}
		#endregion

		#region Event Subscription
		/// <summary>
		/// Raised from okButton_Click after the grid's pending cell edit is committed. What its
		/// handlers report decides whether the dialog closes.
		/// </summary>
		public event EventHandler OkClicked;
		/// <summary>
		/// Raised by the reset button, which DelimitersEnabled disables together with the delimiter
		/// panel, so this cannot fire while delimiters are disabled.
		/// </summary>
		public event EventHandler ResetToDefaultsClicked;
		/// <summary>
		/// The view raises this and does nothing else on that click. The dialog result is
		/// untouched, so the dialog stays open.
		/// </summary>
		public event EventHandler FormatFieldsClicked;
		/// <summary>
		/// Raised only when the message format page is being deselected. Setting Cancel keeps that
		/// page selected.
		/// </summary>
		public event CancelEventHandler LeavingMessageFormatPage;
		#endregion 
		#region Properties
		/// <summary>
		/// The reset button sits outside the panel, so it is toggled alongside it. The getter
		/// reports only the panel.
		/// </summary>
		public bool DelimitersEnabled
		{
			get { return panelDelimiters.Enabled; }
			set { panelDelimiters.Enabled = value; resetDefaultsButton.Enabled = value; }
		}

		/// <summary>
		/// Each delimiter property reads and writes its text box directly, with no trimming or
		/// checks. Checking the values is left to the presenter, which reports problems through
		/// SetValidationError.
		/// </summary>
		public string StartSequence
		{
			get
			{
				return startSequenceTextBox.Text;
			}
			set
			{
				startSequenceTextBox.Text = value;
			}
		}

		public string EndSequence
		{
			get
			{
				return endSequenceTextBox.Text;
			}
			set
			{
				endSequenceTextBox.Text = value;
			}
		}

		public string FieldDelimiter
		{
			get
			{
				return fieldDelimiterTextBox.Text;
			}
			set
			{
				fieldDelimiterTextBox.Text = value;
			}
		}

		public string RepeatFieldDelimiter
		{
			get
			{
				return repeatFieldDelimiterTextBox.Text;
			}
			set
			{
				repeatFieldDelimiterTextBox.Text = value;
			}
		}

		public string RecordDelimiter
		{
			get
			{
				return recordDelimiterTextBox.Text;
			}
			set
			{
				recordDelimiterTextBox.Text = value;
			}
		}

		public string RepeatRecordDelimiter
		{
			get
			{
				return repeatRecordDelimiterTextBox.Text;
			}
			set
			{
				repeatRecordDelimiterTextBox.Text = value;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Any call marks the form as having errors, even a value with no case here. Such a value
		/// shows no error icon.
		/// </summary>
		public void SetValidationError(CustomizeMMPVersionValidationErrors validationError)
		{
			hasValidationErrors = true;
			// Each case attaches the error's lexicon text to its own text box. Setting an error
			// that is already shown replaces that box's message rather than adding a second one.
			switch(validationError)
			{
				case CustomizeMMPVersionValidationErrors.StartSequenceError:
					errorProvider.SetError(startSequenceTextBox, validationError.GetLexiconizedDescription());
					break;

				case CustomizeMMPVersionValidationErrors.EndSequenceError:
					errorProvider.SetError(endSequenceTextBox, validationError.GetLexiconizedDescription());
					break;

				case CustomizeMMPVersionValidationErrors.FieldDelimiterError:
					errorProvider.SetError(fieldDelimiterTextBox, validationError.GetLexiconizedDescription());
					break;

				case CustomizeMMPVersionValidationErrors.RepeatFieldDelimiterError:
					errorProvider.SetError(repeatFieldDelimiterTextBox, validationError.GetLexiconizedDescription());
					break;

				case CustomizeMMPVersionValidationErrors.RecordDelimiterError:
					errorProvider.SetError(recordDelimiterTextBox, validationError.GetLexiconizedDescription());
					break;

				case CustomizeMMPVersionValidationErrors.RepeatRecordDelimiterError:
					errorProvider.SetError(repeatRecordDelimiterTextBox, validationError.GetLexiconizedDescription());
					break;
			}
		}

		/// <summary>
		/// A presenter should call this at the start of each validation pass, because it removes
		/// every error icon at once and resets the flag that okButton_Click reads.
		/// </summary>
		public void ClearValidationErrors()
		{
			errorProvider.Clear();
			hasValidationErrors = false;
		}

        /// <summary>
        /// displayWithHostName matters only while the page is shown. Hiding the page leaves column
        /// widths and visibility as they were.
        /// </summary>
        public void DisplaySalesmanIdPage(bool displaySalesmanIdPage, bool displayWithHostName)
		{
            if(displaySalesmanIdPage)
			{
				// The Contains check stops the page being added twice on repeated calls. A
				// re-added page goes after the existing pages.
				if (!tabControl.TabPages.Contains(salesmanIdTabPage))
				{
					tabControl.TabPages.Add(salesmanIdTabPage);
				}

                // Widths apply only when the layout has a host name column. Otherwise the grid
                // keeps its layout widths. With the grid 340 wide, user = 204 - 5 = 199 and sales
                // ID = 136. With host name shown, they become 136 - 5 = 131, 102 and 102.
                if (!displayWithHostName && salesmanGridEx.RootTable.Columns.Contains(hostName))
				{
                    salesmanGridEx.RootTable.Columns[hostName].Visible = false;
                    salesmanGridEx.RootTable.Columns[user].Width = Convert.ToInt32(salesmanGridEx.Width * 0.6) - 5;
                    salesmanGridEx.RootTable.Columns[salesmanId].Width = Convert.ToInt32(salesmanGridEx.Width * 0.4);
                    salesmanGridEx.RootTable.Columns[hostName].Width = Convert.ToInt32(salesmanGridEx.Width * 0);
				}
                else if (displayWithHostName && salesmanGridEx.RootTable.Columns.Contains(hostName))
				{
                    // Visibility is restored before the widths are set, so all three columns take
                    // their share of the grid width at once.
                    salesmanGridEx.RootTable.Columns[hostName].Visible = true;
                    salesmanGridEx.RootTable.Columns[user].Width = Convert.ToInt32(salesmanGridEx.Width * 0.4) - 5;
                    salesmanGridEx.RootTable.Columns[salesmanId].Width = Convert.ToInt32(salesmanGridEx.Width * 0.3);
                    salesmanGridEx.RootTable.Columns[hostName].Width = Convert.ToInt32(salesmanGridEx.Width * 0.3);
				}
			}
			else if (tabControl.TabPages.Contains(salesmanIdTabPage))
			{
				// The page object stays in its field after removal, so a later call with true can
				// add it back with its grid and bindings intact.
				tabControl.TabPages.Remove(salesmanIdTabPage);
			}
		}

		/// <summary>
		/// The column keys double as data member names. The list items must expose properties named
		/// User, SalesmanId and HostName for the columns to bind.
		/// </summary>
		public void SetSalesmanIdDataSource(IList salesmanIds)
		{
			// The list is used as given, not copied. Cell edits that UpdateData commits therefore
			// reach the items the presenter passed in. Data members are set after the data source,
			// and Refresh repaints with the bound values.
			salesmanGridEx.DataSource = salesmanIds;
            salesmanGridEx.RootTable.Columns[user].DataMember = user;
            salesmanGridEx.RootTable.Columns[salesmanId].DataMember = salesmanId;
            salesmanGridEx.RootTable.Columns[hostName].DataMember = hostName;
			salesmanGridEx.Refresh();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Translation runs only at run time, so the designer keeps the literal texts set in
		/// InitializeComponent.
		/// </summary>
		private void CustomizeMMPVersionForm_Load(object sender, EventArgs e)
		{
			if(!DesignMode)
			{
				translate();
			}
		}

		/// <summary>
		/// Turning edit mode off first commits any pending grid cell edit, so OkClicked handlers
		/// see the final salesman data. The handler is expected to call ClearValidationErrors and
		/// then SetValidationError for each failure before it returns. The flag is read only
		/// afterwards, and any error keeps the dialog open.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			salesmanGridEx.EditMode = EditMode.Off;
			if (OkClicked != null)
			{
				OkClicked(sender, e);
			}
			// If no handler is attached, or none set an error, the dialog closes with OK. Setting
			// DialogResult on a modal form ends its ShowDialog call.
			if (!hasValidationErrors)
			{
				DialogResult = DialogResult.OK;
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			// The designer also gives this button DialogResult.Cancel and makes it the form's
			// CancelButton, so pressing Escape closes the dialog the same way.
			DialogResult = DialogResult.Cancel;
		}

		private void resetDefaultsButton_Click(object sender, EventArgs e)
		{
			// Only forwards the click. Refilling the text boxes with defaults is up to the
			// handler, through the view's properties.
			if (ResetToDefaultsClicked != null)
			{
				ResetToDefaultsClicked(sender, e);
			}
		}

		private void formatFieldsButton_Click(object sender, EventArgs e)
		{
			if (FormatFieldsClicked != null)
			{
				FormatFieldsClicked(sender, e);
			}
		}


		private void CustomizeMMPVersionForm_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			// The designer turns HelpButton on, so this runs from the help button in the caption
			// bar.
			HelpFile.Show();
		}

		/// <summary>
		/// Pushes each edited cell into the data source at once, not only when the row changes.
		/// </summary>
		private void salesmanGridEx_CellEdited(object sender, ColumnActionEventArgs e)
		{
			salesmanGridEx.UpdateData();
		}
		/// <summary>
		/// Subscribers get their own CancelEventArgs and set Cancel to keep the user on the message
		/// format page. With no subscriber, leaving is always allowed.
		/// </summary>
		private void tabControl_Deselecting(object sender, TabControlCancelEventArgs e)
		{
			// Only the message format page is guarded. Leaving the sales ID page is never blocked
			// here.
			if (e.TabPage == messageFormatTabPage)
			{
				CancelEventArgs e2 = new CancelEventArgs();
				if (LeavingMessageFormatPage != null)
				{
					LeavingMessageFormatPage(sender, e2);
				}
				// Every subscriber shares e2, so a later handler can clear a Cancel set by an
				// earlier one. Only the final value reaches the tab control.
				e.Cancel = e2.Cancel;
			}
		}

		/// <summary>
		/// Ends editing when focus leaves the grid, so a half-typed cell is not left open.
		/// </summary>
		private void salesmanGridEx_Leave(object sender, EventArgs e)
		{
			salesmanGridEx.EditMode = EditMode.Off;
		}
		/// <summary>
		/// Replaces every designer caption with its lexicon text, including the grid column
		/// captions looked up by the keys below.
		/// </summary>
		private void translate()
		{																			   				 		
			// Called only from the Load handler, so captions are translated once, before the
			// dialog is first shown.
			this.Text = 	LexiconText.CustomizeVersion.GetLexiconizedDescription();
			okButton.Text = LexiconText.OK.GetLexiconizedDescription();
			cancelButton.Text = LexiconText.Cancel.GetLexiconizedDescription();
			resetDefaultsButton.Text = LexiconText.ResetToDefaults.GetLexiconizedDescription();
			formatFieldsButton.Text = LexiconText.FormatFields.GetLexiconizedDescription();
			messageFormatTabPage.Text = LexiconText.MessageFormat.GetLexiconizedDescription();
			startSequenceLabel.Text = LexiconText.StartSequence.GetLexiconizedDescription();
			endSequenceLabel.Text = LexiconText.EndSequence.GetLexiconizedDescription();
			fieldDelimiterLabel.Text = LexiconText.FieldDelimiter.GetLexiconizedDescription();
			repeatFieldDelimiterLabel.Text = LexiconText.RepeatFieldDelimiter.GetLexiconizedDescription();
			recordDelimiterLabel.Text = LexiconText.RecordDelimiter.GetLexiconizedDescription();
			repeatRecordDelimiterLabel.Text = LexiconText.RepeatRecordDelimiter.GetLexiconizedDescription();
			salesmanIdTabPage.Text = LexiconText.SalesmanId.GetLexiconizedDescription();
            // These lookups need all three column keys to exist in the designer layout string. The
            // host name column is therefore expected in the layout, even though
            // DisplaySalesmanIdPage checks for it.
            salesmanGridEx.RootTable.Columns[user].Caption = LexiconText.User.GetLexiconizedDescription();
            salesmanGridEx.RootTable.Columns[salesmanId].Caption = LexiconText.SalesmanId.GetLexiconizedDescription();
            salesmanGridEx.RootTable.Columns[hostName].Caption = LexiconText.HostName.GetLexiconizedDescription();
		}		
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// The error provider was created with this container, so disposing the
					// container also disposes it.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizeMMPVersionForm));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.messageFormatTabPage = new System.Windows.Forms.TabPage();
			this.panelDelimiters = new System.Windows.Forms.Panel();
			this.startSequenceTextBox = new System.Windows.Forms.TextBox();
			this.repeatRecordDelimiterTextBox = new System.Windows.Forms.TextBox();
			this.endSequenceTextBox = new System.Windows.Forms.TextBox();
			this.recordDelimiterTextBox = new System.Windows.Forms.TextBox();
			this.fieldDelimiterTextBox = new System.Windows.Forms.TextBox();
			this.repeatFieldDelimiterTextBox = new System.Windows.Forms.TextBox();
			this.startSequenceLabel = new System.Windows.Forms.Label();
			this.endSequenceLabel = new System.Windows.Forms.Label();
			this.repeatRecordDelimiterLabel = new System.Windows.Forms.Label();
			this.fieldDelimiterLabel = new System.Windows.Forms.Label();
			this.recordDelimiterLabel = new System.Windows.Forms.Label();
			this.repeatFieldDelimiterLabel = new System.Windows.Forms.Label();
			this.formatFieldsButton = new System.Windows.Forms.Button();
			this.salesmanIdTabPage = new System.Windows.Forms.TabPage();
			this.salesmanGridEx = new Janus.Windows.GridEX.GridEX();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.resetDefaultsButton = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabControl.SuspendLayout();
			this.messageFormatTabPage.SuspendLayout();
			this.panelDelimiters.SuspendLayout();
			this.salesmanIdTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.salesmanGridEx)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.messageFormatTabPage);
			this.tabControl.Controls.Add(this.salesmanIdTabPage);
			this.tabControl.Location = new System.Drawing.Point(12, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(397, 394);
			this.tabControl.TabIndex = 0;
			this.tabControl.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl_Deselecting);
			// 
			// messageFormatTabPage
			// 
			this.messageFormatTabPage.Controls.Add(this.resetDefaultsButton);
			this.messageFormatTabPage.Controls.Add(this.panelDelimiters);
			this.messageFormatTabPage.Controls.Add(this.formatFieldsButton);
			this.messageFormatTabPage.Location = new System.Drawing.Point(4, 22);
			this.messageFormatTabPage.Name = "messageFormatTabPage";
			this.messageFormatTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.messageFormatTabPage.Size = new System.Drawing.Size(389, 368);
			this.messageFormatTabPage.TabIndex = 0;
			this.messageFormatTabPage.Text = "Message Format";
			this.messageFormatTabPage.UseVisualStyleBackColor = true;
			// 
			// panelDelimiters
			// 
			this.panelDelimiters.Controls.Add(this.startSequenceTextBox);
			this.panelDelimiters.Controls.Add(this.repeatRecordDelimiterTextBox);
			this.panelDelimiters.Controls.Add(this.endSequenceTextBox);
			this.panelDelimiters.Controls.Add(this.recordDelimiterTextBox);
			this.panelDelimiters.Controls.Add(this.fieldDelimiterTextBox);
			this.panelDelimiters.Controls.Add(this.repeatFieldDelimiterTextBox);
			this.panelDelimiters.Controls.Add(this.startSequenceLabel);
			this.panelDelimiters.Controls.Add(this.endSequenceLabel);
			this.panelDelimiters.Controls.Add(this.repeatRecordDelimiterLabel);
			this.panelDelimiters.Controls.Add(this.fieldDelimiterLabel);
			this.panelDelimiters.Controls.Add(this.recordDelimiterLabel);
			this.panelDelimiters.Controls.Add(this.repeatFieldDelimiterLabel);
			this.panelDelimiters.Location = new System.Drawing.Point(7, 7);
			this.panelDelimiters.Name = "panelDelimiters";
			this.panelDelimiters.Size = new System.Drawing.Size(376, 307);
			this.panelDelimiters.TabIndex = 0;
			// 
			// startSequenceTextBox
			// 
			this.startSequenceTextBox.Location = new System.Drawing.Point(21, 31);
			this.startSequenceTextBox.Name = "startSequenceTextBox";
			this.startSequenceTextBox.Size = new System.Drawing.Size(332, 20);
			this.startSequenceTextBox.TabIndex = 1;
			// 
			// repeatRecordDelimiterTextBox
			// 
			this.repeatRecordDelimiterTextBox.Location = new System.Drawing.Point(21, 266);
			this.repeatRecordDelimiterTextBox.Name = "repeatRecordDelimiterTextBox";
			this.repeatRecordDelimiterTextBox.Size = new System.Drawing.Size(332, 20);
			this.repeatRecordDelimiterTextBox.TabIndex = 11;
			// 
			// endSequenceTextBox
			// 
			this.endSequenceTextBox.Location = new System.Drawing.Point(21, 78);
			this.endSequenceTextBox.Name = "endSequenceTextBox";
			this.endSequenceTextBox.Size = new System.Drawing.Size(332, 20);
			this.endSequenceTextBox.TabIndex = 3;
			// 
			// recordDelimiterTextBox
			// 
			this.recordDelimiterTextBox.Location = new System.Drawing.Point(21, 219);
			this.recordDelimiterTextBox.Name = "recordDelimiterTextBox";
			this.recordDelimiterTextBox.Size = new System.Drawing.Size(332, 20);
			this.recordDelimiterTextBox.TabIndex = 9;
			// 
			// fieldDelimiterTextBox
			// 
			this.fieldDelimiterTextBox.Location = new System.Drawing.Point(21, 125);
			this.fieldDelimiterTextBox.Name = "fieldDelimiterTextBox";
			this.fieldDelimiterTextBox.Size = new System.Drawing.Size(332, 20);
			this.fieldDelimiterTextBox.TabIndex = 5;
			// 
			// repeatFieldDelimiterTextBox
			// 
			this.repeatFieldDelimiterTextBox.Location = new System.Drawing.Point(21, 172);
			this.repeatFieldDelimiterTextBox.Name = "repeatFieldDelimiterTextBox";
			this.repeatFieldDelimiterTextBox.Size = new System.Drawing.Size(332, 20);
			this.repeatFieldDelimiterTextBox.TabIndex = 7;
			// 
			// startSequenceLabel
			// 
			this.startSequenceLabel.AutoSize = true;
			this.startSequenceLabel.Location = new System.Drawing.Point(21, 15);
			this.startSequenceLabel.Name = "startSequenceLabel";
			this.startSequenceLabel.Size = new System.Drawing.Size(82, 13);
			this.startSequenceLabel.TabIndex = 0;
			this.startSequenceLabel.Text = "Start sequence:";
			// 
			// endSequenceLabel
			// 
			this.endSequenceLabel.AutoSize = true;
			this.endSequenceLabel.Location = new System.Drawing.Point(21, 62);
			this.endSequenceLabel.Name = "endSequenceLabel";
			this.endSequenceLabel.Size = new System.Drawing.Size(79, 13);
			this.endSequenceLabel.TabIndex = 2;
			this.endSequenceLabel.Text = "End sequence:";
			// 
			// repeatRecordDelimiterLabel
			// 
			this.repeatRecordDelimiterLabel.AutoSize = true;
			this.repeatRecordDelimiterLabel.Location = new System.Drawing.Point(21, 250);
			this.repeatRecordDelimiterLabel.Name = "repeatRecordDelimiterLabel";
			this.repeatRecordDelimiterLabel.Size = new System.Drawing.Size(123, 13);
			this.repeatRecordDelimiterLabel.TabIndex = 10;
			this.repeatRecordDelimiterLabel.Text = "Repeat record delimeter:";
			// 
			// fieldDelimiterLabel
			// 
			this.fieldDelimiterLabel.AutoSize = true;
			this.fieldDelimiterLabel.Location = new System.Drawing.Point(21, 109);
			this.fieldDelimiterLabel.Name = "fieldDelimiterLabel";
			this.fieldDelimiterLabel.Size = new System.Drawing.Size(73, 13);
			this.fieldDelimiterLabel.TabIndex = 4;
			this.fieldDelimiterLabel.Text = "Field delimiter:";
			// 
			// recordDelimiterLabel
			// 
			this.recordDelimiterLabel.AutoSize = true;
			this.recordDelimiterLabel.Location = new System.Drawing.Point(21, 203);
			this.recordDelimiterLabel.Name = "recordDelimiterLabel";
			this.recordDelimiterLabel.Size = new System.Drawing.Size(86, 13);
			this.recordDelimiterLabel.TabIndex = 8;
			this.recordDelimiterLabel.Text = "Record delimiter:";
			// 
			// repeatFieldDelimiterLabel
			// 
			this.repeatFieldDelimiterLabel.AutoSize = true;
			this.repeatFieldDelimiterLabel.Location = new System.Drawing.Point(21, 156);
			this.repeatFieldDelimiterLabel.Name = "repeatFieldDelimiterLabel";
			this.repeatFieldDelimiterLabel.Size = new System.Drawing.Size(108, 13);
			this.repeatFieldDelimiterLabel.TabIndex = 6;
			this.repeatFieldDelimiterLabel.Text = "Repeat field delimiter:";
			// 
			// formatFieldsButton
			// 
			this.formatFieldsButton.Location = new System.Drawing.Point(233, 320);
			this.formatFieldsButton.Name = "formatFieldsButton";
			this.formatFieldsButton.Size = new System.Drawing.Size(128, 23);
			this.formatFieldsButton.TabIndex = 1;
			this.formatFieldsButton.Text = "Format Fields...";
			this.formatFieldsButton.UseVisualStyleBackColor = true;
			this.formatFieldsButton.Click += new System.EventHandler(this.formatFieldsButton_Click);
			// 
			// salesmanIdTabPage
			// 
			this.salesmanIdTabPage.Controls.Add(this.salesmanGridEx);
			this.salesmanIdTabPage.Location = new System.Drawing.Point(4, 22);
			this.salesmanIdTabPage.Name = "salesmanIdTabPage";
			this.salesmanIdTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.salesmanIdTabPage.Size = new System.Drawing.Size(389, 368);
			this.salesmanIdTabPage.TabIndex = 1;
			this.salesmanIdTabPage.Text = "Sales ID";
			this.salesmanIdTabPage.UseVisualStyleBackColor = true;
			// 
			// salesmanGridEx
			// 
			this.salesmanGridEx.AllowCardSizing = false;
			this.salesmanGridEx.AllowColumnDrag = false;
			this.salesmanGridEx.AlternatingColors = true;
			this.salesmanGridEx.AlternatingRowFormatStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(222)))), ((int)(((byte)(255)))));
			this.salesmanGridEx.CausesValidation = false;
			Janus.Windows.GridEX.GridEXLayout gridEXLayout1 = new Janus.Windows.GridEX.GridEXLayout();
			gridEXLayout1.LayoutString = resources.GetString("gridEXLayout1.LayoutString");
			this.salesmanGridEx.DesignTimeLayout = gridEXLayout1;
			this.salesmanGridEx.EditorsControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this.salesmanGridEx.GroupByBoxVisible = false;
			this.salesmanGridEx.Location = new System.Drawing.Point(24, 22);
			this.salesmanGridEx.Name = "salesmanGridEx";
			this.salesmanGridEx.Size = new System.Drawing.Size(340, 322);
			this.salesmanGridEx.TabIndex = 0;
			this.salesmanGridEx.Leave += new System.EventHandler(this.salesmanGridEx_Leave);
			this.salesmanGridEx.CellEdited += new Janus.Windows.GridEX.ColumnActionEventHandler(this.salesmanGridEx_CellEdited);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(330, 419);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(249, 419);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "Ok";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// resetDefaultsButton
			// 
			this.resetDefaultsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.resetDefaultsButton.Location = new System.Drawing.Point(28, 320);
			this.resetDefaultsButton.Name = "resetDefaultsButton";
			this.resetDefaultsButton.Size = new System.Drawing.Size(119, 23);
			this.resetDefaultsButton.TabIndex = 1;
			this.resetDefaultsButton.Text = "Reset to Defaults";
			this.resetDefaultsButton.UseVisualStyleBackColor = true;
			this.resetDefaultsButton.Click += new System.EventHandler(this.resetDefaultsButton_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			this.errorProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("errorProvider.Icon")));
			// 
			// CustomizeMMPVersionForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(421, 454);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomizeMMPVersionForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Customise Version";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.CustomizeMMPVersionForm_HelpButtonClicked);
			this.Load += new System.EventHandler(this.CustomizeMMPVersionForm_Load);
			this.tabControl.ResumeLayout(false);
			this.messageFormatTabPage.ResumeLayout(false);
			this.panelDelimiters.ResumeLayout(false);
			this.panelDelimiters.PerformLayout();
			this.salesmanIdTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.salesmanGridEx)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

        #region Designer fields
        /// <summary>
        /// Designer container. Of the controls here, only the error provider is registered in it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage messageFormatTabPage;
		private System.Windows.Forms.TabPage salesmanIdTabPage;
		private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button resetDefaultsButton;
        private System.Windows.Forms.TextBox startSequenceTextBox;
        private System.Windows.Forms.Label startSequenceLabel;
        private System.Windows.Forms.TextBox repeatRecordDelimiterTextBox;
        private System.Windows.Forms.Label repeatRecordDelimiterLabel;
        private System.Windows.Forms.TextBox recordDelimiterTextBox;
        private System.Windows.Forms.Label recordDelimiterLabel;
        private System.Windows.Forms.TextBox repeatFieldDelimiterTextBox;
        private System.Windows.Forms.Label repeatFieldDelimiterLabel;
        private System.Windows.Forms.TextBox fieldDelimiterTextBox;
        private System.Windows.Forms.Label fieldDelimiterLabel;
        private System.Windows.Forms.TextBox endSequenceTextBox;
        private System.Windows.Forms.Label endSequenceLabel;
        private System.Windows.Forms.Button formatFieldsButton;
        /// <summary>
        /// Created with the form as its ContainerControl. SetValidationError and
        /// ClearValidationErrors set and remove its icons beside the delimiter text boxes.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider;
		/// <summary>
		/// Grid whose columns come from the designer layout string, keyed by the user, salesmanId
		/// and hostName fields.
		/// </summary>
		private GridEX salesmanGridEx;
        # endregion
        /// <summary>
        /// These are the grid column keys and bound property names. They must match the keys in the
        /// designer layout string.
        /// </summary>
        string user = "User";
        string salesmanId = "SalesmanId";
        string hostName = "HostName";
        /// <summary>
        /// Disabling this panel disables every delimiter box and label inside it at once. The reset
        /// button sits outside it, so DelimitersEnabled toggles that button separately.
        /// </summary>
        private Panel panelDelimiters;
	}
}
