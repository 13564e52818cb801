/*
 * Keeps a process-wide registry of apps, one per client id and connection id pair, indexed three
 * ways: by combined key, by client in ClientAppSet, and by connection in ActiveAppSet. Apps are
 * created through GetOrCreateApp, which adds each new app to all three indexes and can activate it
 * on its connection, and all of one client's apps are removed together through TryRemoveClient.
 * Adds and single activations take the shared read side of one lock and may overlap. Client
 * removal takes the write side, so it never interleaves with an add. Lookups read the concurrent
 * dictionaries without taking the lock.
 */
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.DMSiMessaging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Connectivity
{
    public class AppManager
    {
        /// <summary>
        /// With PublicationOnly, several threads may each build an AppManager on first access, but
        /// only one instance is published and returned by Instance.
        /// </summary>
        private static Lazy<AppManager> _instance = new Lazy<AppManager>(() => new AppManager(), LazyThreadSafetyMode.PublicationOnly);
        /// <summary>
        /// Connection id to the set of apps sharing that connection, from which one active app is
        /// picked.
        /// </summary>
        private ConcurrentDictionary<string, ActiveAppSet> _activeAppSet = new ConcurrentDictionary<string, ActiveAppSet>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The read side guards adds and single activations and the write side guards client
        /// removal; recursion is allowed so an operation running under the lock can call another
        /// method that takes it.
        /// </summary>
        private ReaderWriterLockSlim _addRemoveLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Every app, keyed by GetKey(clientId, connectionId) and compared ignoring case.
        /// </summary>
        private ConcurrentDictionary<string, App> _apps = new ConcurrentDictionary<string, App>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Client id to the set of that client's apps, used to find and remove all of them at once.
        /// </summary>
        private ConcurrentDictionary<string, ClientAppSet> _clientApps = new ConcurrentDictionary<string, ClientAppSet>(StringComparer.OrdinalIgnoreCase);

        private AppManager()
        {
        }

        public static AppManager Instance => _instance.Value;

        public void Activate(string clientId, string connectionId, ISender sender)
        {
            // Activates only an app that already existed, since a new app was already handled by
            // GetOrCreateApp with activateIfNew true, and a null app means the client is not in
            // DMSiClientPool.
            if (!GetOrCreateApp(clientId, connectionId, sender, true, out App app) && app != null)
            {
                Activate(app);
            }
        }

        /// <summary>
        /// Activate the app, so that it can receive DMSi messages.
        /// </summary>
        public (bool activated, App oldApp) Activate(App app)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));

            // An app without a connection id has no active set, so nothing is activated and no
            // previous app is reported.
            if (string.IsNullOrEmpty(app.ConnectionId))
            {
                return (false, null);
            }

            // Runs under the read lock so it cannot overlap TryRemoveClient removing the app's
            // set.
            return SafeSingleOp(() =>
            {
                _activeAppSet.TryGetValue(app.ConnectionId, out var set);

                var r = set.Activate(app);
                return r;
            });
        }

        /// <summary>
        /// Create the app for the clientId and connectionId (if not exist), and activate it if it is a new one.
        /// </summary>
        /// <returns>Return true if a new app created, false means the app already exist.</returns>
        public bool GetOrCreateApp(string clientId, string connectionId, ISender sender, bool activateIfNew, out App app)
        {
            if (DMSiClientPool.Instance[clientId] == null)
            {// Won't create new app for disconnected client (because of the dropping).
                app = null;
                return false;
            }

            // Simply try get the app first, so that avoid the locking.
            var key = GetKey(clientId, connectionId);
            if (_apps.TryGetValue(key, out app))
            {
                return false;
            }

            var result = SafeSingleOp(() =>
            {
                bool isNew = false;
                // The key is recomputed from the same arguments; isNew becomes true only when the
                // factory runs for this call.
                var item = _apps.GetOrAdd(GetKey(clientId, connectionId), key =>
                {
                    isNew = true;
                    return App.Create(clientId, connectionId, sender);
                });

                // Only the caller that created the app registers it in the client and connection
                // indexes, so an existing app is not added twice. With activateIfNew false, or no
                // connection id, the app is indexed but not activated.
                if (isNew)
                {
                    AddToClientAppsUnsafe(item);
                    var set = AddToActiveSetUnsafe(item);
                    if (activateIfNew && set != null)
                    {
                        set.Activate(item);
                    }
                }
                return (isNew, item);
            });
            app = result.item;
            return result.isNew;
        }

        public IEnumerable<App> GetAppsByClientId(string clientId)
        {
            // A null id throws; an unknown id yields an empty sequence rather than null.
            _clientApps.TryGetValue(clientId ?? throw new ArgumentNullException(nameof(clientId)), out var set);

            return set ?? Enumerable.Empty<App>();
        }

        public IEnumerable<App> GetAppsByConnectionId(string connectionId, Func<App, bool> filter)
        {
            // A null id throws; an unknown connection gives an empty sequence, otherwise the set
            // applies the filter.
            _activeAppSet.TryGetValue(connectionId ?? throw new ArgumentNullException(nameof(connectionId)), out var set);

            if (set == null)
            {
                return Enumerable.Empty<App>();
            }

            return set.Find(filter);
        }

        public IEnumerable<ClientAppSet> GetClientAppSet()
        {
            return _clientApps.Values;
        }

        /// <summary>
        /// Holds the write lock for the whole removal so no app for this client can be added while
        /// its apps are disconnected and unindexed. Returns false with apps null when the client
        /// had no set.
        /// </summary>
        public bool TryRemoveClient(string clientId, out IList<App> apps)
        {
            apps = SafeBatchOp(() =>
            {
                _clientApps.TryGetValue(clientId, out var set);
                if (set == null)
                {
                    return null;
                }

                foreach (var app in set)
                {
                    app.Disconnect();
                    RemoveFromActiveSetUnsafe(app);
                    _apps.TryRemove(GetKey(app.ClientId, app.ConnectionId), out _);
                }

                // Remove all
                _clientApps.TryRemove(clientId, out _);
                // Returns a list copy of the apps that were removed.
                return set.ToList();
            });

            return apps != null;
        }

        private ActiveAppSet AddToActiveSetUnsafe(App app)
        {
            if (string.IsNullOrEmpty(app.ConnectionId))
            {
                return null;
            }

            // The first app on a connection creates that connection's set.
            var set = _activeAppSet.GetOrAdd(app.ConnectionId, key =>
            {
                return new ActiveAppSet();
            });
            set.Add(app);
            return set;
        }

        private void AddToClientAppsUnsafe(App app)
        {
            var appSet = _clientApps.GetOrAdd(app.ClientId, key =>
            {
                return new ClientAppSet();
            });
            appSet.Add(app);
        }

        private string GetKey(string clientId, string connectionId)
        {
            // For example, "c1" and "conn9" give "c1-conn9"; lookups on this key ignore case.
            return clientId + "-" + connectionId;
        }

        private void RemoveFromActiveSetUnsafe(App app)
        {
            if (string.IsNullOrEmpty(app.ConnectionId))
            {
                return;
            }

            if (_activeAppSet.TryGetValue(app.ConnectionId, out var activeSet))
            {
                if (activeSet != null)
                {
                    activeSet.Remove(app);
                    // Drops an emptied set so the connection no longer appears in _activeAppSet
                    // lookups.
                    if (!activeSet.Any())
                    {
                        _activeAppSet.TryRemove(app.ConnectionId, out _);
                    }
                }
            }
        }

        /// <summary>
        /// Exclusive: waits for every running single op to finish and blocks new ones until op
        /// returns.
        /// </summary>
        private T SafeBatchOp<T>(Func<T> op)
        {
            _addRemoveLock.EnterWriteLock();
            try
            {
                return op();
            }
            finally
            {
                _addRemoveLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Shared: many single ops may run at once, but none while a batch op holds the write lock.
        /// </summary>
        private T SafeSingleOp<T>(Func<T> op)
        {
            _addRemoveLock.EnterReadLock();
            try
            {
                return op();
            }
            finally
            {
                _addRemoveLock.ExitReadLock();
            }
        }

        public void Disconnect(App app)
        {
            // Skips null apps and apps without a connection id; otherwise disables DMS message
            // handling before deactivating.
            if (app?.ConnectionId == null)
            {
                return;
            }

            app.TryDisableDmsMessageHandling();
            app.TryDeactivate();
        }

        public App GetSendBackApp(string fromClientId, string connectionId)
        {
            ConnectionSettings.Instance.TryGet(connectionId, out DmsConnection connection);

            var capabilities = CapabilitiesFactory.Instance.Create(connection);
            // When the connection requires activation, replies go to whichever app is active on
            // that connection, whatever client sent the message; otherwise they go to the sender's
            // own app.
            if (capabilities.RequireActivation)
            {
                return GetActiveApp(connectionId);
            }

            var key = GetKey(fromClientId, connectionId);
            _apps.TryGetValue(key, out var app);

            return app;
        }

        public App GetActiveApp(string connectionId)
        {
            _activeAppSet.TryGetValue(connectionId, out var set);
            if (set == null)
            {
                return null;
            }

            return set.GetActiveAndNotDropped();
        }

        /// <summary>
        /// Forces logout of other clients' apps on the same connection that are logged on as the
        /// same user. This happens only when the current app exists, its DMS supports DMS-initiated
        /// messages, requires logon but not multiple sessions, and is itself logged on.
        /// </summary>
        internal void TryLogoutAllOthers(string clientId, string connectionId)
        {
            var key = GetKey(clientId, connectionId);
            _apps.TryGetValue(key, out var current);
            if (current == null)
            {
                return;
            }
            if (!current.DmsCapabilities.SupportDMSInitiatedMessage)
            {
                return;
            }
            if (!current.DmsCapabilities.RequireLogon)
            {
                return;
            }
            if (current.DmsCapabilities.SupportMultiSessions)
            {
                return;
            }
            if (current.DMS.DmsManager.ActiveConnection?.State?.IsLoggedOn != true)
            {
                return;
            }

            var loggedOnUserName = current.DMS.DmsManager.LoggedOnUserName;

            // Picks apps of other clients that support unisession and are logged on under the
            // current user name; the current client's own apps are never matched.
            var matchedApps = GetAppsByConnectionId(connectionId, item =>
            {
                if (item.ClientId == clientId)
                {
                    return false;
                }

                if (!item.ClientCapabilities.SupportUnisession)
                {
                    return false;
                }

                if (item.DMS.DmsManager.ActiveConnection?.State?.IsLoggedOn == true)
                {
                    return item.DMS.DmsManager.LoggedOnUserName == loggedOnUserName;
                }

                return false;
            });

            // Disconnect!
            foreach (var app in matchedApps)
            {
                app.ForceLogout(true);
            }
        }
    }
}
