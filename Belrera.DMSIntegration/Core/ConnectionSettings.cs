using Belrera.Common;
using Belrera.DMSIntegration;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Belrera.DMSIntegration.Core {
    /// <summary>
    /// Process-wide set of connections from all DmsConnections*.xml files. With PublicationOnly,
    /// racing threads can each run the constructor, and every run subscribes to the watcher.
    /// </summary>
    public class ConnectionSettings : IEnumerable<DmsConnection> {
        private static readonly Lazy<ConnectionSettings> _instance = new Lazy<ConnectionSettings>(() => new ConnectionSettings(), LazyThreadSafetyMode.PublicationOnly);
        public const string DmsConnectionFileNamePrefix = "DmsConnections";

        public static string DmsConnectionFilePath => Paths.BelreraApplicationData;

        public static ConnectionSettings Instance => _instance.Value;

        List<DmsConnection> connections = new List<DmsConnection>();
        readonly Timer reloadTimer;

        private ConnectionSettings() {
            reloadTimer = new Timer(ReloadAllConnectionSettings, null, Timeout.Infinite, Timeout.Infinite);
            // Runs before the first load, so a legacy file without a key is read once, under the
            // client-key name.
            RenameToClientSpecificFile();
            ConfigFileWatcher.ConnectionFileWatcher.OnChanged += ConnectionFileWatcher_OnChanged;
            ReloadAllConnectionSettings();
        }

        private void ConnectionFileWatcher_OnChanged(object sender, RenamedEventArgs e) {
            // Each event restarts a 100 ms one-shot timer, so a burst of events, this process's
            // own saves included, gives one reload.
            reloadTimer.Change(100, Timeout.Infinite);
        }

        /// <summary>
        /// Marks only the matching connection as default; an unknown id leaves none. Each
        /// connection needs at least one settings row.
        /// </summary>
        public void SetDefaultConnection(string connectionId) {
            foreach(var connection in this.connections) {
                if(connection.UniqueId == connectionId)
                    connection.ConnectionSettings[0].IsDefault = true;
                else
                    connection.ConnectionSettings[0].IsDefault = false;
            }
        }

        /// <summary>
        /// A non-admin with no pairs gets an empty list written to their own file, unless the key
        /// is the empty GUID. An admin writes every key; anyone else writes only their own. Files
        /// of keys not listed stay as they are.
        /// </summary>
        public void SaveConnections(Dictionary<string/*connection id*/, string/*client key*/> clientKeys) {
            TCPIPPool.Instance.Reload(this.connections, TemporaryStaticClass.Instance.CurrentUserName, MMPDirections.Microcat);
            var pairs = clientKeys.Select(e => new { clientKey = e.Value, connectionID = e.Key });
            if(!pairs.Any() && !ClientConfig.IsAdmin) {
                if(!Guid.Empty.Equals(ClientConfig.key)) {
                    List<DmsConnection> list = new List<DmsConnection>();
                    SaveConnection(ClientConfig.key.ToString(), list);
                    return;
                }
            }

            foreach(var clientKey in pairs.Select(e => e.clientKey).Distinct()) {
                if(ClientConfig.IsAdmin || clientKey == ClientConfig.key.ToString()) {
                    var connections = this.connections.Where(e => pairs.Any(l => l.clientKey == clientKey && l.connectionID == e.UniqueId)).ToList();
                    SaveConnection(clientKey, connections);
                }
            }
        }

        public void SaveConnection(string clientKey, List<DmsConnection> connectionSettings) {
            var connectionsXml = ConnectionSerializer.Serialize<DmsConnection>(connectionSettings);

            var filePath = System.IO.Path.Combine(Paths.BelreraApplicationData, DmsConnectionFileNamePrefix + clientKey + ".xml");
            var file = new FileInfo(filePath);
            if(file.Directory != null && !file.Directory.Exists) {
                file.Directory.Create();
            }


            // FileMode.Create truncates. While watching, this write triggers a reload that
            // replaces every in-memory DmsConnection with new objects.
            using(Stream s = File.Open(filePath, FileMode.Create, FileAccess.Write))
            using(StreamWriter sw = new StreamWriter(s)) {
                sw.Write(connectionsXml);
            }
        }

        public bool HasAnyConnection => connections.Any();

        /// <summary>
        /// Returns the live list, which a reload clears and refills on a timer thread.
        /// </summary>
        public List<DmsConnection> Connections { get => connections; }

        public DmsConnection this[int index] { get => connections[index]; set => connections[index] = value; }

        private void RenameToClientSpecificFile() {
            var dir = new DirectoryInfo(Paths.BelreraApplicationData);
            foreach(FileInfo fi in dir.GetFiles($"{DmsConnectionFileNamePrefix}.xml")) {
                if(File.Exists(fi.FullName)) {
                    string newFilePath = System.IO.Path.Combine(Paths.BelreraApplicationData, DmsConnectionFileNamePrefix + ClientConfig.key.ToString() + ".xml");
                    fi.CopyTo(newFilePath, true);
                    fi.Delete();
                }
            }
        }

        private void ReloadAllConnectionSettings(object state = null) {
            // Only reloads take this lock; readers of connections do not.
            lock(this.reloadTimer) {
                this.connections.Clear();

                var dir = new DirectoryInfo(DmsConnectionFilePath);
                foreach(FileInfo fileInfo in dir.GetFiles($"{DmsConnectionFileNamePrefix}*.xml")) {
                    try {
                        string connectionsXmlPerClientKey = null;
                        using(Stream s = File.Open(fileInfo.FullName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                        using(StreamReader sr = new StreamReader(s)) {
                            connectionsXmlPerClientKey = sr.ReadToEnd();
                        }

                        var connectionsPerClientKey = ConnectionSerializer.Deserialize<DmsConnection>(connectionsXmlPerClientKey);

                        // WebSocket connections are made default before the service rule below can
                        // reset them.
                        ResetWebSocketFields(connectionsPerClientKey);

                        // Behind the service, DMS and file connections are never default. An unknown
                        // ConnectionType makes Enum.Parse throw, and the file is skipped.
                        if(ClientConfig.ConnectsToService) {
                            foreach(DmsConnection ds in connectionsPerClientKey) {
                                DmsConnectionTypes connectionType = (DmsConnectionTypes)Enum.Parse(typeof(DmsConnectionTypes), ds.ConnectionSettings[0].ConnectionType);
                                if(ClientConfig.ConnectsToService)
                                    if(ds.ConnectionSettings[0].IsDefault)
                                        if(connectionType == DmsConnectionTypes.KeystrokeLineByLine || connectionType == DmsConnectionTypes.KeystrokeBatch || connectionType == DmsConnectionTypes.BatchFileFixed || connectionType == DmsConnectionTypes.BatchFileDelimited)
                                            ds.ConnectionSettings[0].IsDefault = false;
                            }
                        }
                        this.connections.AddRange(connectionsPerClientKey);
                    }
                    catch(Exception ex) {
                        // A file still being written, or one that cannot be read, is skipped;
                        // the next change to it reloads the connections again.
                        Log.Error.Exception(ex);
                    }
                }
                TCPIPPool.Instance.Reload(this.connections, TemporaryStaticClass.Instance.CurrentUserName, MMPDirections.Microcat);
            }
        }

        private void ResetWebSocketFields(List<DmsConnection> connections) {
            var portsMapping = new PortsMapping();
            foreach(var webSocketConnection in portsMapping.FilterByProtocol(connections, SupportedProtocols.WebSocket)) {
                webSocketConnection.ConnectionSettings[0].IsDefault = true;
            }
        }

        public IEnumerator<DmsConnection> GetEnumerator() {
            return connections.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns the first connection whose UniqueId matches exactly.
        /// </summary>
        public bool TryGet(string uniqueId, out DmsConnection connection) {
            return (connection = connections.Where(item => item.UniqueId == uniqueId).FirstOrDefault()) != null;
        }
    }
}
