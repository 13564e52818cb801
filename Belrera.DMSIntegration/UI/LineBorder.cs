/*
 * A user control that draws a horizontal rule with a caption at its left edge. A 7-pixel-tall
 * group box anchored left and right stretches the line with the control's width. The height is
 * capped at 14 pixels. Text reads and writes the caption label, so setting it changes the visible
 * caption.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Summary description for LineBorder.
	/// </summary>
	public class LineBorder : System.Windows.Forms.UserControl
	{
		#region Variables

		private System.Windows.Forms.GroupBox groupBoxLine;
		private System.Windows.Forms.Label captionLabel;
		/// <summary>
		/// Sits at x 246, overlapping the last 4 pixels of the 250-pixel line, and stays pinned to
		/// the right edge.
		/// </summary>
		private System.Windows.Forms.Label labelGap;
		private System.ComponentModel.Container components = null;

		#endregion

		#region Constructor

		/// <summary>
		/// The Constructor method
		/// </summary>
		public LineBorder()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		#endregion

		#region Disposed Method

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Properties

        /// <summary>
        /// Gets or sets the Text value
        /// </summary>
		[ Browsable(true),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 
		public override string Text
		{
			// The caption label auto-sizes, so its width follows this text.
			get { return captionLabel.Text; }
			set { captionLabel.Text = value; }
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBoxLine = new System.Windows.Forms.GroupBox();
            this.captionLabel = new System.Windows.Forms.Label();
            this.labelGap = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // groupBoxLine
            // 
            this.groupBoxLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxLine.Location = new System.Drawing.Point(0, 1);
            this.groupBoxLine.Name = "groupBoxLine";
            this.groupBoxLine.Size = new System.Drawing.Size(250, 7);
            this.groupBoxLine.TabIndex = 0;
            this.groupBoxLine.TabStop = false;
            // 
            // captionLabel
            // 
            this.captionLabel.AutoSize = true;
            this.captionLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.captionLabel.Location = new System.Drawing.Point(0, -1);
            this.captionLabel.Name = "captionLabel";
            this.captionLabel.Size = new System.Drawing.Size(43, 13);
            this.captionLabel.TabIndex = 1;
            this.captionLabel.Text = "Caption";
            // 
            // labelGap
            // 
            this.labelGap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelGap.Location = new System.Drawing.Point(246, 2);
            this.labelGap.Name = "labelGap";
            this.labelGap.Size = new System.Drawing.Size(18, 10);
            this.labelGap.TabIndex = 2;
            // 
            // LineBorder
            // 
            this.Controls.Add(this.labelGap);
            this.Controls.Add(this.captionLabel);
            this.Controls.Add(this.groupBoxLine);
            this.MaximumSize = new System.Drawing.Size(9999, 14);
            this.Name = "LineBorder";
            this.Size = new System.Drawing.Size(250, 14);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	
	}
}
