/*
 * A ListBox that draws its own fixed-height rows, treating each item as a ComboItem. Rows whose
 * Handler is a HeaderCustomiser are drawn bold, underlined and steel blue and cannot stay
 * selected. Other rows show their Description with a focus rectangle, and an empty list shows the
 * control's Name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core.AddField;
using Belrera.DMSIntegration.BOM;

namespace Belrera.DMSIntegration.UI.SetupWizard
{
	public class CustomListBox : System.Windows.Forms.ListBox
	{
		#region Constructors

		public CustomListBox()
		{
			InitializeComponent();
			// Without an owner-draw mode the ListBox never raises OnDrawItem.
			this.DrawMode = DrawMode.OwnerDrawFixed;
		}

		#endregion
		#region Overriden Event Handlers

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			try
			{
				Brush br = Brushes.Black;

				if (!this.Enabled)
					br = Brushes.Gray;


				if (this.Items.Count > 0)
				{
					// Any item that is not a ComboItem makes this cast throw.
					ComboItem item = (ComboItem)this.Items[e.Index];

					bool isHeader = item.Handler is HeaderCustomiser;

					Font f = e.Font;

					if (isHeader)
					{
						br = Brushes.SteelBlue;
						f = new Font(e.Font, FontStyle.Bold | FontStyle.Underline);
					}

					e.DrawBackground();

					e.Graphics.DrawString(item.Description, f, br,
						e.Bounds, StringFormat.GenericDefault);

					if ((e.State & DrawItemState.Selected) == DrawItemState.Selected && isHeader)
					{
						// Clearing the selection whenever a header draws as selected keeps headers
						// unselectable, and Invalidate repaints the row without the highlight.
						this.SelectedIndex = -1;
						this.Invalidate();
					}
					else if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
					{
						br = Brushes.White;

						// The text is drawn a second time, now in white, so it reads over the
						// selection highlight.
						e.Graphics.DrawString(item.Description, f, br,
							e.Bounds, StringFormat.GenericDefault);

						e.DrawFocusRectangle();
					}
					else if (!isHeader)
					{
						e.DrawFocusRectangle();
					}
				}
				else
				{
					// With no items, the control's Name is drawn as the row text.
					e.Graphics.DrawString(this.Name.ToString(), e.Font, br,
						e.Bounds, StringFormat.GenericDefault);
					e.DrawFocusRectangle();

				}

				base.OnDrawItem(e);
			}
			catch (Exception e1)
			{
				throw e1;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		#endregion
		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
