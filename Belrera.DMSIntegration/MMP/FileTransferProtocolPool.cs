/*
 * Keeps one shared FileTransferProtocol per connection UID and direction, behind a single lazily
 * built instance. Get builds a candidate protocol and, under a lock, either stores and initialises
 * it or returns the one already pooled. A failed Initialise takes the entry out again. ShutdownAll
 * force-cleans every pooled protocol but leaves them in the dictionary.
 */
using Belrera.Common;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Belrera.DMSIntegration.MMP
{
    public class FileTransferProtocolPool
    {
        private bool _shuttingDown = false;
        private ConcurrentDictionary<string, FileTransferProtocol> _pool = new ConcurrentDictionary<string, FileTransferProtocol>();

        /// <summary>
        /// PublicationOnly lets racing first callers each build a pool, but only one instance is
        /// published and returned to all of them.
        /// </summary>
        private static Lazy<FileTransferProtocolPool> _instance = new Lazy<FileTransferProtocolPool>(() => { return new FileTransferProtocolPool(); }, LazyThreadSafetyMode.PublicationOnly);

        private FileTransferProtocolPool()
        {
        }

        public static FileTransferProtocolPool Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        public FileTransferProtocol Get(Specification specification)
        {
            if (_shuttingDown)
            {
                return null;
            }

            if (specification == null)
            {
                throw new ArgumentNullException("specification");
            }

            var key = GetKey(specification);

            Log.Debug.Write("Start creating a new file transport protocol: " + key);

            try
            {
                // A candidate is built on every call, even when the key already exists. The
                // constructor only reads settings and starts no watcher, so a discarded candidate
                // needs no cleanup.
                var value = new FileTransferProtocol(specification);

                // Held until Initialise is done, so no other thread gets the protocol before then.
                lock (_pool)
                {
                    var newValue = _pool.GetOrAdd(key, value);

                    // Reference equality shows whether this call's candidate was stored. Only then
                    // is Initialise run, so an already pooled protocol is handed back without
                    // being initialised again.
                    if (newValue == value)
                    {
                        Log.Debug.Write("A file transport protocol added into the pool: " + key);

                        try
                        {
                            value.Initialise();
                        }
                        catch
                        {
                            // A protocol that failed to start leaves the pool, so the next Get makes a new one.
                            _pool.TryRemove(key, out _);
                            throw;
                        }
                    }

                    return newValue;
                }
            }
            finally
            {
                Log.Debug.Write("End creating a new file transport protocol: " + key);
            }
        }

        public void TryRemove(Specification specification)
        {
            FileTransferProtocol item;

            // Removing the entry does not clean up the protocol, so a caller still holding it
            // keeps its watcher.
            _pool.TryRemove(GetKey(specification), out item);
        }

        public void ShutdownAll()
        {
            Log.Info.Write($"Shutting down MMP file transport protocols: {_pool.Count}");

            try
            {
                foreach (var item in _pool.Values)
                {
                    try
                    {
                        // ForceCleanUp clears owners and the user count however many callers still
                        // hold the protocol. A failure is logged and the loop continues.
                        item.ForceCleanUp();
                    }
                    catch (Exception exc)
                    {
                        Log.Debug.Write($"Error when shutting down file transport protocols:\r\n{exc}");
                    }
                }
            }
            finally
            {
                Log.Info.Write($"MMP file transport protocols are all shut down.");
            }
        }

        private static string GetKey(Specification specification)
        {
            // A null Settings or UniqueId both give a null uid here.
            var uid = specification.Settings?.UniqueId?.ToLower();

            if (uid == null)
            {
                throw new ArgumentException("Does not specify connection UID.", "specification");
            }

            // For example, UID "ABC" with a direction whose numeric value is 1 gives "abc-1", so
            // UIDs that differ only in case share an entry.
            return $"{uid}-{specification.Direction:D}";
        }
    }
}
