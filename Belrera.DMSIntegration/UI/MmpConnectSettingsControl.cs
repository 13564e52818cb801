using System;
using System.Windows.Forms;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// MMP connection that connects out to a server.
	/// </summary>
	public class MmpConnectSettingsControl : MmpSettingsControl, IMmpConnectView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Server:")]
			Server,
			[LexiconDescription(-1, "Choose...")]
			ChooseServer,
			[LexiconDescription(-1, "Test Connection")]
			TestConnection,
		}

		private TextBox textBoxServer;

		public MmpConnectSettingsControl()
			: base(DmsConnectionTypes.MmpConnectToServer)
		{
			// The Choose button only raises ChooseServer. Filling the server box is left to the
			// handler.
			textBoxServer = addRow(LexiconText.Server, new TextBox(),
				newButton(LexiconText.ChooseServer, (sender, e) => ChooseServer?.Invoke(this, e)));
			// Creates textBoxPort, which SetValidationError relies on, and puts the Test
			// Connection button on the port row.
			addPortRow(newButton(LexiconText.TestConnection, (sender, e) => TestConnection?.Invoke(this, e)));
			addLogonRows();
		}

		public event EventHandler ChooseServer;
		public event EventHandler TestConnection;

		public string Server
		{
			get { return textBoxServer.Text; }
			set { textBoxServer.Text = value; }
		}

		/// <summary>
		/// Both port errors point at the port box created in the constructor.
		/// </summary>
		public void SetValidationError(MmpConnectValidationErrors validationError)
		{
			switch (validationError)
			{
				case MmpConnectValidationErrors.EmptyServer:
					showValidationError(textBoxServer, validationError);
					break;
				case MmpConnectValidationErrors.InvalidPort:
				case MmpConnectValidationErrors.PortNotAvailable:
					showValidationError(textBoxPort, validationError);
					break;
				default:
					showValidationError(null, validationError);
					break;
			}
		}
	}
}
