/*
 * Holds a client's apps as a concurrent set, using each App as both key and value so adding a
 * duplicate is ignored; enumeration yields the keys, and Remove reports whether the app was
 * present.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    public class ClientAppSet : IEnumerable<App>
    {
        private ConcurrentDictionary<App, App> _map = new ConcurrentDictionary<App, App>();

        public void Add(App app)
        {
            _map.TryAdd(app, app);
        }

        public IEnumerator<App> GetEnumerator()
        {
            return _map.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Remove(App app)
        {
            return _map.TryRemove(app, out _);
        }
    }
}
