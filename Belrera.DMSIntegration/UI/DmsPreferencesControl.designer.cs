namespace Belrera.DMSIntegration.UI
{
    partial class DmsPreferencesControl
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button buttonSettings;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.Button buttonSetAsDefault;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label labelCurrentConnections;
        private System.Windows.Forms.DataGridView gridViewConnectionsList;
        private System.Windows.Forms.Button buttonAddConnectionSettings;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;
        private System.Windows.Forms.DataGridViewTextBoxColumn Port;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn Connection;
        private System.Windows.Forms.DataGridViewTextBoxColumn Protocol;
        private System.Windows.Forms.DataGridViewTextBoxColumn ClientUniqueKey;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonSetAsDefault = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonAddConnectionSettings = new System.Windows.Forms.Button();
            this.gridViewConnectionsList = new System.Windows.Forms.DataGridView();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Protocol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Port = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Connection = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ClientUniqueKey = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelCurrentConnections = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewConnectionsList)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonSettings
            // 
            this.buttonSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSettings.Location = new System.Drawing.Point(252, 408);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(117, 23);
            this.buttonSettings.TabIndex = 4;
            this.buttonSettings.Text = "Settings...";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // buttonExport
            // 
            this.buttonExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonExport.Location = new System.Drawing.Point(129, 408);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(117, 23);
            this.buttonExport.TabIndex = 7;
            this.buttonExport.Text = "Export...";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonSetAsDefault
            // 
            this.buttonSetAsDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSetAsDefault.Location = new System.Drawing.Point(375, 408);
            this.buttonSetAsDefault.Name = "buttonSetAsDefault";
            this.buttonSetAsDefault.Size = new System.Drawing.Size(117, 23);
            this.buttonSetAsDefault.TabIndex = 8;
            this.buttonSetAsDefault.Text = "Start";
            this.buttonSetAsDefault.UseVisualStyleBackColor = true;
            this.buttonSetAsDefault.Click += new System.EventHandler(this.buttonSetAsDefault_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.Location = new System.Drawing.Point(6, 408);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(117, 23);
            this.buttonDelete.TabIndex = 9;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.buttonAddConnectionSettings);
            this.groupBox2.Controls.Add(this.gridViewConnectionsList);
            this.groupBox2.Controls.Add(this.labelCurrentConnections);
            this.groupBox2.Controls.Add(this.buttonDelete);
            this.groupBox2.Controls.Add(this.buttonSetAsDefault);
            this.groupBox2.Controls.Add(this.buttonExport);
            this.groupBox2.Controls.Add(this.buttonSettings);
            this.groupBox2.Location = new System.Drawing.Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(498, 437);
            this.groupBox2.TabIndex = 17;
            this.groupBox2.TabStop = false;
            // 
            // buttonAddConnectionSettings
            // 
            this.buttonAddConnectionSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAddConnectionSettings.Location = new System.Drawing.Point(375, 11);
            this.buttonAddConnectionSettings.Name = "buttonAddConnectionSettings";
            this.buttonAddConnectionSettings.Size = new System.Drawing.Size(117, 23);
            this.buttonAddConnectionSettings.TabIndex = 39;
            this.buttonAddConnectionSettings.Text = "Add New";
            this.buttonAddConnectionSettings.UseVisualStyleBackColor = true;
            this.buttonAddConnectionSettings.Click += new System.EventHandler(this.buttonAddConnectionSettings_Click);
            // 
            // gridViewConnectionsList
            // 
            this.gridViewConnectionsList.AllowUserToAddRows = false;
            this.gridViewConnectionsList.AllowUserToDeleteRows = false;
            this.gridViewConnectionsList.AllowUserToResizeColumns = false;
            this.gridViewConnectionsList.AllowUserToResizeRows = false;
            this.gridViewConnectionsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridViewConnectionsList.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridViewConnectionsList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridViewConnectionsList.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.gridViewConnectionsList.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.gridViewConnectionsList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.gridViewConnectionsList.ColumnHeadersVisible = false;
            this.gridViewConnectionsList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Status,
            this.Protocol,
            this.Port,
            this.Description,
            this.ID,
            this.Connection,
            this.ClientUniqueKey});
            this.gridViewConnectionsList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridViewConnectionsList.EnableHeadersVisualStyles = false;
            this.gridViewConnectionsList.Location = new System.Drawing.Point(6, 40);
            this.gridViewConnectionsList.MultiSelect = false;
            this.gridViewConnectionsList.Name = "gridViewConnectionsList";
            this.gridViewConnectionsList.ReadOnly = true;
            this.gridViewConnectionsList.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.gridViewConnectionsList.RowHeadersVisible = false;
            this.gridViewConnectionsList.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.gridViewConnectionsList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridViewConnectionsList.ShowCellErrors = false;
            this.gridViewConnectionsList.ShowEditingIcon = false;
            this.gridViewConnectionsList.ShowRowErrors = false;
            this.gridViewConnectionsList.Size = new System.Drawing.Size(486, 362);
            this.gridViewConnectionsList.TabIndex = 38;
            this.gridViewConnectionsList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridViewConnectionsList_CellDoubleClick);
            this.gridViewConnectionsList.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.gridViewConnectionsList_RowsAdded);
            this.gridViewConnectionsList.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.gridViewConnectionsList_RowStateChanged);
            // 
            // Status
            // 
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.ForestGreen;
            this.Status.DefaultCellStyle = dataGridViewCellStyle1;
            this.Status.HeaderText = "Status";
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            this.Status.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Status.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Status.Width = 80;
            // 
            // Protocol
            // 
            this.Protocol.HeaderText = "Protocol";
            this.Protocol.Name = "Protocol";
            this.Protocol.ReadOnly = true;
            this.Protocol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Protocol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Protocol.Width = 50;
            // 
            // Port
            // 
            this.Port.HeaderText = "Port";
            this.Port.Name = "Port";
            this.Port.ReadOnly = true;
            this.Port.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Port.Width = 50;
            // 
            // Description
            // 
            this.Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.Description.DefaultCellStyle = dataGridViewCellStyle2;
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            this.Description.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Description.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ID
            // 
            this.ID.HeaderText = "ID";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            this.ID.Visible = false;
            // 
            // Connection
            // 
            this.Connection.Name = "Connection";
            this.Connection.ReadOnly = true;
            this.Connection.Visible = false;
            // 
            // ClientUniqueKey
            // 
            this.ClientUniqueKey.HeaderText = "ClientKey";
            this.ClientUniqueKey.Name = "ClientUniqueKey";
            this.ClientUniqueKey.ReadOnly = true;
            this.ClientUniqueKey.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ClientUniqueKey.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ClientUniqueKey.Visible = false;
            // 
            // labelCurrentConnections
            // 
            this.labelCurrentConnections.AutoSize = true;
            this.labelCurrentConnections.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCurrentConnections.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelCurrentConnections.Location = new System.Drawing.Point(6, 16);
            this.labelCurrentConnections.Name = "labelCurrentConnections";
            this.labelCurrentConnections.Size = new System.Drawing.Size(132, 13);
            this.labelCurrentConnections.TabIndex = 37;
            this.labelCurrentConnections.Text = "Available connections";
            // 
            // DmsPreferencesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Name = "DmsPreferencesControl";
            this.Size = new System.Drawing.Size(504, 445);
            this.Load += new System.EventHandler(this.DmsPreferencesControl_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewConnectionsList)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
