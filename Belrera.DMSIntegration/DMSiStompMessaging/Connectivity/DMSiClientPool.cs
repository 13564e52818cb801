/*
 * Singleton map of DMSiClient objects by client id, compared ignoring case; AppManager consults it
 * to refuse new apps for clients not in the pool.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    public class DMSiClientPool
    {
        private static Lazy<DMSiClientPool> _instance = new Lazy<DMSiClientPool>(() => new DMSiClientPool(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        private ConcurrentDictionary<string, DMSiClient> _pool = new ConcurrentDictionary<string, DMSiClient>(StringComparer.OrdinalIgnoreCase);

        private DMSiClientPool()
        {
        }

        public static DMSiClientPool Instance => _instance.Value;

        public DMSiClient GetOrCreateClient(string clientId)
        {
            // Every call builds a candidate, but only the one stored by GetOrAdd starts
            // monitoring; a losing candidate is discarded without subscribing.
            var candidate = new DMSiClient(clientId);
            var client = _pool.GetOrAdd(clientId, candidate);

            if (client == candidate)
            {
                client.StartMonitoring();
            }

            return client;
        }

        public DMSiClient Disconnect(string clientId)
        {
            // Removes the client first, then tears down its apps and subscription; returns null
            // when the id was absent.
            _pool.TryRemove(clientId, out var client);

            if (client != null)
            {
                client.RemoveAllApps();
                client.StopMonitoring();
            }

            return client;
        }

        public void Cleanup()
        {
            // Clears the pool before cleaning clients, so each client's own Disconnect call finds
            // nothing; an exception from one client is ignored so the rest are still cleaned.
            var clients = _pool.Values.ToList();
            _pool.Clear();

            foreach (var client in clients)
            {
                try
                {
                    client.Cleanup();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// A null id returns null instead of throwing.
        /// </summary>
        public DMSiClient this[string clientId] => clientId == null ? null : _pool.TryGetValue(clientId, out var client) ? client : null;

        public void ReconnectAll()
        {
            foreach (var item in _pool.Values)
            {
                item?.TryReconnect();
            }
        }
    }
}
