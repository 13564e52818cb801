using Belrera.Common;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Presenter for an MMP connection that connects out to Server:Port. All its settings live in
	/// row 0 of model.MmpSettings, which the base presenter creates.
	/// </summary>
	public class MmpConnectSettingsPresenter : MmpPortPresenter
	{
		#region Constants
		public const string DefaultMmpServer = "localhost";
		public const string DefaultMmpServerPort = "1998";
		#endregion

		#region Events
		//define a delegate for the event handler for TestConnectionResult
		//The first parameter indicates whether the Test Connection succeeded or not.
		public delegate void TestConnectionResultDelegate(bool success);

		//define a handler for TestConnectionResult event.
		public event TestConnectionResultDelegate TestConnectionResult;

		public event GetPathDelegate ChooseServer;
		#endregion

		#region Properties
		private IMmpConnectView view
		{
			get
			{
				return (IMmpConnectView)base.view;
			}
		}
		#endregion

		public MmpConnectSettingsPresenter(DmsConnection model, IMmpConnectView view, List<DmsConnection> connections)
			: base(model, view, connections)
		{
			// Handle the view's events.
			view.ChooseServer += new EventHandler(view_ChooseServer);
			view.TestConnection += new EventHandler(view_TestConnection);
		}

		private void view_TestConnection(object sender, EventArgs e)
		{
			// The port is checked before the server, and each check returns early, so only the
			// first failing check is reported.
			if (!validateTcpPort(this.view.Port))
			{
				view.SetValidationError(MmpConnectValidationErrors.InvalidPort);
				return;
			}

			if (this.view.Server == null || this.view.Server.Length == 0)
			{
				view.SetValidationError(MmpConnectValidationErrors.EmptyServer);
				return;
			}
			else
			{
				this.view.SetValidationError(MmpConnectValidationErrors.None);
			}

			bool success;
			try
			{
				// The TcpClient constructor connects synchronously and throws on failure. Any
				// exception is reported as a failed test rather than raised to the view.
				TcpClient client = new TcpClient(this.view.Server, int.Parse(this.view.Port));
				success = client.Connected;
				client.Close();
			}
			catch
			{
				success = false;
			}

			// Without a subscriber the test still runs, but its outcome is dropped.
			if (this.TestConnectionResult != null)
			{
				this.TestConnectionResult(success);
			}
		}

		private void view_ChooseServer(object sender, EventArgs e)
		{
			string newPath;
			if (this.ChooseServer != null)
			{
				// The server is replaced only when the chooser returns true, so a cancelled choice
				// keeps the current value.
				if (this.ChooseServer(out newPath))
				{
					this.view.Server = newPath;
				}
			}
		}

		protected override void InitializeModel()
		{
			// The base adds the settings row first, so index 0 exists for the assignments below.
			base.InitializeModel();

			// Set the default model values
			this.model.MmpSettings[0].Server = DefaultMmpServer;
			this.model.MmpSettings[0].ServerPort = DefaultMmpServerPort;
			this.model.MmpSettings[0].LogonDetails = LogonDetails.UseFixedDetails.ToString();
			this.model.MmpSettings[0].Username = String.Empty;
			this.model.MmpSettings[0].Password = String.Empty;
			this.model.MmpSettings[0].AutomaticLogon = false;
		}

		protected override void UpdateModel()
		{
			base.UpdateModel();

            this.model.MmpSettings[0].Server = view.Server;
            this.model.MmpSettings[0].ServerPort = view.Port;
			this.model.MmpSettings[0].LogonDetails = view.LogonDetails.ToString();
            this.model.MmpSettings[0].Username = view.Username;
            // Stored encrypted. UpdateView decrypts with the matching helper, so the two must stay
            // paired.
            this.model.MmpSettings[0].Password = PasswordSettingHelper.EncryptPassword(view.Password);
            this.model.MmpSettings[0].AutomaticLogon = view.AutomaticLogon;
		}
    
		protected override void UpdateView()
		{
			base.UpdateView();

			this.view.Server = this.model.MmpSettings[0].Server;
			this.view.Port = this.model.MmpSettings[0].ServerPort;
			// An unrecognised stored string falls back to UseFixedDetails.
			this.view.LogonDetails = this.model.MmpSettings[0].LogonDetails.StringToEnum(LogonDetails.UseFixedDetails);
			this.view.Username = this.model.MmpSettings[0].Username;
			this.view.Password = PasswordSettingHelper.DecryptPassword(
				this.model.MmpSettings[0].Password);
			this.view.AutomaticLogon = this.model.MmpSettings[0].AutomaticLogon;
		}

		protected override bool ValidateViewCalled()
		{
			// Check that the Tcp Port is in valid range
			if (!validateTcpPort(view.Port))
			{
				view.SetValidationError(MmpConnectValidationErrors.InvalidPort);
				return false;
			}

			// Check that Server address is not empty.
			if (this.view.Server == null || this.view.Server.Length == 0)
			{
				view.SetValidationError(MmpConnectValidationErrors.EmptyServer);
				return false;
			}

			// Check there isn't another connection on this computer already using the listening port
			if (!EnsurePortNotOccupied(view.Server, view.Port?.Trim()))
			{
				view.SetValidationError(MmpConnectValidationErrors.PortNotAvailable);
				return false;
			}

			this.view.SetValidationError(MmpConnectValidationErrors.None);
			return base.ValidateViewCalled();
		}

		private bool EnsurePortNotOccupied(string server, string port)
		{
			// Only a local server can clash with a listen connection on this computer.
			if (!IsLocalHost(server))
				return true;

			foreach (DmsConnection connection in _connections)
			{
				// Only check MMP Listen connections, we don't care about Connect ports as they are automatically
				// assigned to free ports each time they connect.
				if (connection.GetConnectionType() == DmsConnectionTypes.MmpListenForConnection && connection.MmpSettings[0].ListeningPort == port)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Accepts 1 to 65535. Null, empty, non-numeric and overflowing input return false, as do
		/// "0" and "65536".
		/// </summary>
		private bool validateTcpPort(string portString)
		{
			if (portString == null || portString.Length == 0)
			{
				return false;
			}

			int intport;
			try
			{
				intport = int.Parse(portString);
			}
			catch
			{
				return false;
			}

			if (intport > 0 && intport <= 65535)
			{
				return true;
			}

			return false;
		}
	}
}
