using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    public abstract class MmpPortPresenter : MmpPresenter
    {
        protected IEnumerable<DmsConnection> _connections;

        protected MmpPortPresenter(DmsConnection model, IMmpView view, List<DmsConnection> connections)
            : base(model, view)
        {
            // Deferred filter: later changes to the passed list show up here. The model's own
            // connection is left out, so it is never compared with itself.
            _connections = connections.Where(item => item.UniqueId != model.UniqueId);
        }

        /// <summary>
        /// Tries a literal address match first, then resolves the name through DNS. A null or blank
        /// server, or a name that cannot be resolved, is not treated as local.
        /// </summary>
        protected bool IsLocalHost(string server)
        {
            var tmpServer = server?.Trim();
            HashSet<string> addresses = GetLocalAddresses();

            if (addresses.Contains(tmpServer))
                return true;

            if (string.IsNullOrEmpty(tmpServer))
                return false;

            try
            {
                return Dns.GetHostAddresses(tmpServer)
                        .Any(address => addresses.Contains(address.ToString()));
            }
            catch (Exception ex) when (ex is SocketException || ex is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Only interfaces that are up count. Link-local IPv6 strings include the scope suffix, so
        /// an address given without it only matches after DNS resolution.
        /// </summary>
        private HashSet<string> GetLocalAddresses()
        {
            return new HashSet<string>(
                NetworkInterface.GetAllNetworkInterfaces()
                .Where(face => face.OperationalStatus == OperationalStatus.Up)
                .SelectMany(face => face.GetIPProperties().UnicastAddresses,
                    (face, ip) => new { face, ip })
                .Where(a => a.ip.Address.AddressFamily == AddressFamily.InterNetwork
                    || a.ip.Address.AddressFamily == AddressFamily.InterNetworkV6)
                .Select(a => a.ip.Address.ToString()).Distinct()
            );
        }
    }
}
