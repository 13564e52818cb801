using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    /// <summary>
    /// The apps of one DMS connection. At most one of them is active: the one that gets the DMS
    /// initiated messages.
    /// </summary>
    public class ActiveAppSet : IEnumerable<App>
    {
        private readonly object _activationLock = new object();
        private ConcurrentDictionary<App, App> _map = new ConcurrentDictionary<App, App>();

        public void Add(App app)
        {
            _map.TryAdd(app, app);
        }

        public bool Remove(App app)
        {
            lock (_activationLock)
            {
                app.IsActive = false;
                return _map.TryRemove(app, out _);
            }
        }

        /// <summary>
        /// Makes the app the active one and deactivates the one active before.
        /// </summary>
        /// <returns>activated is false when the app was already active; oldApp is the app deactivated, if any.</returns>
        public (bool activated, App oldApp) Activate(App app)
        {
            lock (_activationLock)
            {
                if (app.IsActive)
                {
                    return (false, null);
                }

                var oldApp = _map.Keys.FirstOrDefault(item => item.IsActive);
                if (oldApp != null)
                {
                    oldApp.IsActive = false;
                }

                app.IsActive = true;
                return (true, oldApp);
            }
        }

        public IEnumerable<App> Find(Func<App, bool> filter)
        {
            return _map.Keys.Where(filter).ToList();
        }

        public App GetActiveAndNotDropped()
        {
            return _map.Keys.FirstOrDefault(item => item.IsActive && !item.IsClientDropped);
        }

        public IEnumerator<App> GetEnumerator()
        {
            return _map.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
