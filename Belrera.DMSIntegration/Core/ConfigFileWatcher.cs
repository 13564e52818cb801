using System;
using System.IO;
using System.Threading;
using Belrera.Common;

namespace Belrera.DMSIntegration.Core {
    /// <summary>
    /// One Worker per config file group, created on first use of this class. None raises events
    /// until StartWatching.
    /// </summary>
    public static class ConfigFileWatcher {
        public class Worker : IDisposable {
            public event RenamedEventHandler OnChanged;
            public event ErrorEventHandler OnError;

            private bool watching = false;
            private const int _retryMonitoringTimeout = 5000;
            private readonly Timer _retryMonitoringTimer;

            /// <summary>
            /// A single file is watched through its absolute directory with the file name as the
            /// filter.
            /// </summary>
            public Worker(string file) : this(Path.GetFullPath(Path.GetDirectoryName(file)), Path.GetFileName(file)) { }

            private FileSystemWatcher watcher = new FileSystemWatcher();
            public Worker(string path, string filter) {
                Log.Debug.Write("Watching path=" + path + ", filter=" + filter);
                // Created disabled; only an error arms it.
                _retryMonitoringTimer = new Timer(RetryMonitoring, null, Timeout.Infinite, Timeout.Infinite);
                watcher.Path = path;
                watcher.Filter = filter;
                watcher.IncludeSubdirectories = false;

                watcher.Created += watcher_NormalEvent;
                watcher.Deleted += watcher_NormalEvent;
                watcher.Changed += watcher_NormalEvent;
                watcher.Renamed += watcher_RenamedEvent;
                watcher.Error += Watcher_Error;
            }

            void Watcher_Error(object sender, ErrorEventArgs e) {
                Log.Warn.Write("File watcher error: " + e.GetException().ToString());

                // One-shot retry after 5000 ms. RetryMonitoring re-enables raising only if Start
                // was the last request and raising has stopped.
                _retryMonitoringTimer.Change(_retryMonitoringTimeout, Timeout.Infinite);

                if(OnError != null)
                    OnError(sender, e);
            }

            void watcher_RenamedEvent(object sender, RenamedEventArgs e) {
                Log.Debug.Write(String.Format("Changed type = {0}, Path = {1}, Filter = {2}, OnChanged is null = {3}", e.ChangeType, watcher.Path, watcher.Filter, (OnChanged == null)));

                if(OnChanged != null)
                    OnChanged(sender, e);
            }

            void watcher_NormalEvent(object sender, FileSystemEventArgs e) {
                // Normal events are passed on as RenamedEventArgs with a null old name, so
                // subscribers handle a single event type.
                watcher_RenamedEvent(sender, new RenamedEventArgs(e.ChangeType, Path.GetDirectoryName(e.FullPath), e.Name, null));
            }

            public void Start() {
                // watching keeps the requested state, so a pending retry does not resume watching
                // after Stop.
                watching = watcher.EnableRaisingEvents = true;
            }

            public void Stop() {
                watching = watcher.EnableRaisingEvents = false;
            }

            public void Dispose() {
                if(watcher != null) {
                    watcher.Created -= watcher_NormalEvent;
                    watcher.Deleted -= watcher_NormalEvent;
                    watcher.Changed -= watcher_NormalEvent;
                    watcher.Renamed -= watcher_RenamedEvent;
                    watcher.Error -= Watcher_Error;
                    // Start, Stop and the retry callback use watcher without a null check, so none
                    // may run after Dispose.
                    watcher.Dispose();
                    watcher = null;
                }
            }

            private void RetryMonitoring(object state) {
                if(watching && !watcher.EnableRaisingEvents) {
                    watcher.EnableRaisingEvents = true;
                }
            }
        }

        public static readonly Worker ClientKeyFileWatcher;
        public static readonly Worker ConnectionFileWatcher;
        public static readonly Worker PortMappingFileWatcher;
        public static readonly Worker StompConfigFileWatcher;

        /// <summary>
        /// The connection watcher's prefix*.xml filter covers the file of every client key.
        /// </summary>
        static ConfigFileWatcher() {
            Log.Info.Write("Init config file watcher.");
            ClientKeyFileWatcher = new Worker(ClientConfig.KeyFilePath);
            ConnectionFileWatcher = new Worker(ConnectionSettings.DmsConnectionFilePath, $"{ConnectionSettings.DmsConnectionFileNamePrefix}*.xml");
            PortMappingFileWatcher = new Worker(PortsMapping.PortsMappingFilePath, "portsMapping*.xml");
            StompConfigFileWatcher = new Worker(StompConfig.ConfigFilePath, "StompConfig*.xml");
        }

        public static void StartWatching() {
            Log.Info.Write("Start watching...");
            ClientKeyFileWatcher.Start();
            ConnectionFileWatcher.Start();
            PortMappingFileWatcher.Start();
            StompConfigFileWatcher.Start();
        }

        public static void StopWatching() {
            ClientKeyFileWatcher.Stop();
            ConnectionFileWatcher.Stop();
            PortMappingFileWatcher.Stop();
            StompConfigFileWatcher.Stop();
        }
    }
}
