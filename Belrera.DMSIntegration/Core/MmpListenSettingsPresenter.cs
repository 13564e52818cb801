using Belrera.Common;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Presenter for an MMP connection that listens on ListeningPort, stored in row 0 of
	/// model.MmpSettings.
	/// </summary>
	public class MmpListenSettingsPresenter : MmpPortPresenter
	{
		#region Constants
		public const string DefaultMmpListeningPort = "1997";
		#endregion

		#region Events
		public event ConfigureConnectionDelegate AssignUserPorts;
		#endregion

		#region Data

		#endregion //Data

		#region Properties

		private IMmpListenView view
		{
			get
			{
				return (IMmpListenView)base.view;
			}
		}

		#endregion //Properties

		#region Public Methods

		public MmpListenSettingsPresenter(DmsConnection model, IMmpListenView view, List<DmsConnection> connections)
			: base(model, view, connections)
		{
			// Handle the view's events.
			view.AssignUserPorts += new System.EventHandler(this.view_AssignUserPorts);
		}

		#endregion //Public Methods

		#region Private Methods

		private void view_AssignUserPorts(object sender, System.EventArgs e)
		{
			if (this.AssignUserPorts != null)
			{
				// The model itself is handed to the handler, which may change it directly.
				this.AssignUserPorts(this.model);
			}
		}

		protected override void InitializeModel()
		{
			base.InitializeModel();

			// Set the default model values
			this.model.MmpSettings[0].ListeningPort = DefaultMmpListeningPort;
		}

		protected override void UpdateModel()
		{
			base.UpdateModel();

			this.model.MmpSettings[0].ListeningPort = this.view.Port;
		}

		protected override void UpdateView()
		{
			base.UpdateView();

			this.view.Port = this.model.MmpSettings[0].ListeningPort;
		}
		
		protected override bool ValidateViewCalled()
		{
			// Check that the Tcp Port is in valid range
			if (!validateTcpPort(view.Port))
			{
				view.SetValidationError(MmpListenValidationErrors.InvalidPort);
				return false;
			}

			// Check that the Tcp port can be got by the process.
			if (!EnsurePortNotOccupied(view.Port?.Trim()))
			{
				view.SetValidationError(MmpListenValidationErrors.PortNotAvailable);
				return false;
			}

			this.view.SetValidationError(MmpListenValidationErrors.None);
			return base.ValidateViewCalled();
		}

		private bool EnsurePortNotOccupied(string port)
		{
			// Make sure there are no existing connections occupying the port set to the model.
			// If not then ensure the current port in the view doesn't exist
			foreach (DmsConnection connection in this._connections)
			{
				switch (connection.GetConnectionType())
				{
					case DmsConnectionTypes.MmpConnectToServer:
						// Check it isn't a connect connection sending to this listening port
						// Since this listen and connect would be on local machine.
						if (connection.MmpSettings[0].ServerPort == port && IsLocalHost(connection.MmpSettings[0].Server))
						{
							return false;
						}
						break;
					// Another listen connection on the same port string is a clash wherever it
					// runs.
					case DmsConnectionTypes.MmpListenForConnection:
						if (connection.MmpSettings[0].ListeningPort == port)
						{
							return false;
						}
						break;
				}
			}

			// A port equal to the model's stored value is accepted without a bind test. Only a
			// changed port is probed, so a new connection keeping the default "1997" is never
			// probed.
			if (this.model.MmpSettings[0].ListeningPort == port)
			{
				return true;
			}
			else
			{
				return CanOpenThisPort(port);
			}
		}

		private bool CanOpenThisPort(string port)
		{
			// First, check if we can bind to the port to see if any other socket is using it.
			IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, int.Parse(port));
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				socket.Bind(endPoint);
				return true;
			}
			catch (Exception ex)
			{
				Log.Debug.Write(String.Format("Try binding port {0} failed:\r\n{1}", port, ex ));
				return false;
			}
			finally
			{
				socket.Close();
			}
		}

		/// <summary>
		/// Accepts 1 to 65535. Null, empty, non-numeric and overflowing input return false.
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
		#endregion //Private Methods
	}
}
