/*
 * Caches one DMSInstance per client id and connection id pair in a singleton, keyed
 * "clientId-connectionId" and ignoring case. GetOrCreateDMS returns a cached instance with false,
 * or builds and stores one and returns true.
 */
using System;
using System.Collections.Concurrent;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    // Manage dms instances.
    public class DMSInstanceManager
    {
        private static Lazy<DMSInstanceManager> _instance = new Lazy<DMSInstanceManager>(() => new DMSInstanceManager(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        private ConcurrentDictionary<string, DMSInstance> _dmsPool = new ConcurrentDictionary<string, DMSInstance>(StringComparer.OrdinalIgnoreCase);

        private DMSInstanceManager()
        {
        }

        public static DMSInstanceManager Instance => _instance.Value;

        internal bool GetOrCreateDMS(string clientId, string connectionId, out DMSInstance dms)
        {
            // Simply try get the app first, so that avoid the locking.
            var key = GetKey(clientId, connectionId);
            if (_dmsPool.TryGetValue(key, out dms))
            {
                return false;
            }

            bool isNew = false;
            // A DMSInstance, which creates a view, is built only when the key is still absent;
            // isNew reports that the factory ran.
            dms = _dmsPool.GetOrAdd(GetKey(clientId, connectionId), key =>
            {
                isNew = true;
                return new DMSInstance(clientId, connectionId);
            });
            return isNew;
        }

        private string GetKey(string clientId, string connectionId)
        {
            return clientId + "-" + connectionId;
        }
    }
}
