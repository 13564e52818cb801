/*
 * Wraps the DMS manager of a new IntegrationView for one client id and connection id pair. The
 * constructor binds it to the configured connection whose id matches. Activate and Deactivate then
 * switch that connection for DMS-initiated messages depending on its state.
 */
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.UI;
using System;
using System.Linq;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    public class DMSInstance
    {
        public IDmsMessages DmsManager { get; internal set; }

        public string ClientId { get; }

        public string ConnectionId { get; }

        public DMSInstance(string clientId, string connectionId)
        {
            ClientId = clientId;
            ConnectionId = connectionId;
            SetupDMSManager();
        }

        private void SetupDMSManager()
        {
            IntegrationView dmsForm = new IntegrationView(StompClient.ParentForm);
            DmsManager = dmsForm.DmsManager;

            if (string.IsNullOrEmpty(ConnectionId))
            {
                return;
            }

            // Compares ids with surrounding parentheses stripped and ignoring case, so "(Abc)"
            // matches "abc"; when no setting matches, SetActiveConnection is not called.
            var connection = ConnectionSettings.Instance.Where(item => string.Equals(Unbracket(ConnectionId), Unbracket(item?.UniqueId), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (connection != null)
            {
                PortsMapping map = new PortsMapping();
                PortsMapping.MappingItem portMap = map.FindByUID(connection.UniqueId);
                if (portMap == null)
                {
                    // A matching connection without a port mapping makes construction throw.
                    throw new Exception(string.Format("No channel for the connection id {0} can be found", ConnectionId));
                }

                dmsForm.Username = portMap.name;
                dmsForm.FranchiseCode = Products.GetFranchiseCode(portMap.franchise);
                DmsManager.SetActiveConnection(portMap.connectionUID);
            }
        }

        private static string Unbracket(string connectionId)
        {
            // Trims every leading '(' and every trailing ')', so "((x))" gives "x"; null stays
            // null.
            return connectionId?.TrimStart('(').TrimEnd(')');
        }

        /// <summary>
        /// Actiavte the DMS connection if the connection hasn't been activated.
        /// </summary>
        internal bool Activate()
        {
            // Returns true only when this call activated the connection. It returns false if there
            // is no state, the connection is already active, it does not support DMS-initiated
            // messages, or logon is required and possible.
            var state = DmsManager?.ActiveConnection?.State;
            if (state == null)
            {
                return false;
            }

            if (state.IsActive)
            {
                return false;
            }

            if (!state.SupportDMSInitiatedMessage)
            {
                return false;
            }
            if (state.RequireLogon && state.CanLogon)
            {
                return false;
            }

            DmsManager.ActiveConnection.Activate();
            return state.IsActive;
        }

        /// <summary>
        /// Deactivate the connection when the client app has disconnected and the DMS connection has activated for DMS initiated message.
        /// </summary>
        internal void Deactivate()
        {
            var state = DmsManager?.ActiveConnection?.State;
            if (state == null)
            {
                return;
            }

            if (!state.IsActive)
            {
                return;
            }

            // Only deactivates an active connection that supports DMS-initiated messages or
            // requires activation.
            if (!state.SupportDMSInitiatedMessage && !state.RequireActivation)
            {
                return;
            }

            // Deactive Dms Connection.
            DmsManager.ActiveConnection.Deactivate();
        }
    }
}
