using Belrera.Common;
using static Belrera.Common.Log;
using Belrera.DMSIntegration.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Belrera.DMSIntegration.Core {
    /// <summary>
    /// Presets keyed by franchise folder name, case-insensitive, loaded once at construction.
    /// </summary>
    public class PresetConnectionSettings {
        private static readonly Lazy<PresetConnectionSettings> _instance = new Lazy<PresetConnectionSettings>(() => new PresetConnectionSettings(), LazyThreadSafetyMode.PublicationOnly);
        private const string presetsFolderName = "DMS Connection Presets";
        private const string presetFilter = "*.xml";

        public static PresetConnectionSettings Instance => _instance.Value;

        readonly Dictionary<string, IReadOnlyList<DmsConnection>> preconfiguredConnections = new Dictionary<string, IReadOnlyList<DmsConnection>>(StringComparer.OrdinalIgnoreCase);

        private PresetConnectionSettings() {
            LoadPreconfiguredConnections();
        }

        private void LoadPreconfiguredConnections() {
            try {                
                // If the presets root is missing, the error is logged and no franchise is loaded.
                foreach(var directoryPath in Directory.GetDirectories(Path.Combine(CommonPaths.Data, presetsFolderName)))
                    LoadPreconfiguredConnections(directoryPath);
            }
            catch(Exception ex) {
                Error.Exception(ex);
            }
        }

        void LoadPreconfiguredConnections(string path) {
            string directory = Path.GetFileName(path);
            var directoryConnections = new List<DmsConnection>();

            foreach(var filePath in Directory.GetFiles(path, presetFilter)) {
                try {
                    var connection = new DmsConnection();
                    connection.ReadXml(filePath);
                    ConnectionSerializer.ResetDBNullFields(connection);
                    // A preset is never default, whatever its file says.
                    connection.ConnectionSettings[0].IsDefault = false;
                    directoryConnections.Add(connection);
                }
                catch(Exception ex) {
                    // A bad file is skipped; the rest of the folder still loads.
                    Warn.Write($"Cannot load the preset {filePath}:\r\n" + ex.ToString());
                }
            }
            // Replaces the whole franchise entry, so a reload drops presets that were deleted.
            this.preconfiguredConnections[directory] = new System.Collections.ObjectModel.ReadOnlyCollection<DmsConnection>(directoryConnections);
        }

        /// <summary>
        /// Null gives an empty list; an unknown code throws KeyNotFoundException.
        /// </summary>
        public IReadOnlyList<DmsConnection> this[string franchiseCode] => franchiseCode == null
            ? Enumerable.Empty<DmsConnection>().ToList()
            : preconfiguredConnections[franchiseCode];

        /// <summary>
        /// Deletes each *.xml whose file name is not in validFileNameList (case-sensitive), then
        /// reloads that franchise only if something was deleted. After an error, earlier deletions
        /// stand and no reload happens.
        /// </summary>
        public void DeleteDepracatedPreconfiguredConnections(string franchiseCode, List<string> validFileNameList) {
            bool loadPresets = false;

            try {
                if(!String.IsNullOrEmpty(franchiseCode)) {
                    string franchiseDirectoryPath = Path.Combine(Path.Combine(CommonPaths.Data, presetsFolderName), franchiseCode);
                    if(Directory.Exists(franchiseDirectoryPath)) {
                        var currentFilePathList = new List<string>(Directory.GetFiles(franchiseDirectoryPath, presetFilter));
                        foreach(string presetFilePath in currentFilePathList) {
                            if(!validFileNameList.Contains(Path.GetFileName(presetFilePath))) {
                                // presetFilePath is already absolute, so Path.Combine returns it
                                // unchanged.
                                string deleteFilePath = Path.Combine(franchiseDirectoryPath, presetFilePath);
                                File.Delete(deleteFilePath);
                                loadPresets = true;
                                Log.Info.Write($"Startup - deleted depracated presets file: '{deleteFilePath}'");
                            }
                        }

                        if(loadPresets)
                            LoadPreconfiguredConnections(franchiseDirectoryPath);
                    }
                }
            }
            catch(Exception ex) {
                Error.Exception(ex);
            }
        }
    }
}
