using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belrera.Common
{
	/// <summary>
	/// Asks the user for the name of a computer on the network, in a small dialog with a text box.
	/// </summary>
	public class ComputerBrowser
	{
		private IntPtr owner;
		private string title;

		/// <param name="owner">Handle of the window that owns the dialog.</param>
		/// <param name="title">Text shown above the name box.</param>
		public ComputerBrowser(IntPtr owner, string title)
		{
			this.owner = owner;
			this.title = title;
		}

		/// <summary>
		/// Shows the dialog and returns the computer name entered; an empty string when cancelled.
		/// </summary>
		public string BrowseForComputers()
		{
			using (Form dialog = new Form())
			{
				Label label = new Label();
				TextBox nameBox = new TextBox();
				Button okButton = new Button();
				Button cancelButton = new Button();

				label.Text = title;
				label.SetBounds(12, 12, 296, 32);
				nameBox.SetBounds(12, 48, 296, 20);
				okButton.Text = "OK";
				okButton.DialogResult = DialogResult.OK;
				okButton.SetBounds(152, 80, 75, 23);
				cancelButton.Text = "Cancel";
				cancelButton.DialogResult = DialogResult.Cancel;
				cancelButton.SetBounds(233, 80, 75, 23);

				dialog.Text = title;
				dialog.ClientSize = new Size(320, 115);
				dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
				dialog.StartPosition = FormStartPosition.CenterParent;
				dialog.MinimizeBox = false;
				dialog.MaximizeBox = false;
				dialog.ShowInTaskbar = false;
				dialog.Controls.AddRange(new Control[] { label, nameBox, okButton, cancelButton });
				dialog.AcceptButton = okButton;
				dialog.CancelButton = cancelButton;

				DialogResult result = (owner == IntPtr.Zero) ? dialog.ShowDialog() : dialog.ShowDialog(new OwnerWindow(owner));
				return (result == DialogResult.OK) ? nameBox.Text.Trim() : string.Empty;
			}
		}

		private class OwnerWindow : IWin32Window
		{
			private IntPtr handle;

			public OwnerWindow(IntPtr handle)
			{
				this.handle = handle;
			}

			public IntPtr Handle
			{
				get { return handle; }
			}
		}
	}
}
