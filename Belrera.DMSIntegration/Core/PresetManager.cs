/*
 * Builds a map from each local franchise preset folder name to the preset files the HTTP server
 * lists for that name, with each file's downloaded content. ServerPresets fetches this map on
 * first read and caches it in serverPresets. GetServerPresets requests one listing page per
 * folder, takes file names from its links, then downloads each file through GetHTTPResponse. A
 * failed request gives an empty string, so that folder simply ends up with fewer or no entries.
 */
using Belrera.Common;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace Belrera.DMSIntegration.Core {
    public class PresetManager {

        private const string presetsFolderName = "DMS Connection Presets";
        /// <summary>
        /// Folder name → (file name → file content).
        /// </summary>
        Dictionary<string/*folderName := Franchise.GemeinschaftId*/, Dictionary<string /*fileName := Presetname.xml*/, string/*fileContent*/>> serverPresets = null;

        public PresetManager() {
        }

        public Dictionary<string, Dictionary<string, string>> ServerPresets {
            get {
                // The map is fetched only on the first read, and the same instance is returned
                // afterwards, even when it is empty.
                if(serverPresets == null) {
                    serverPresets = GetServerPresets("http://localhost:8080/DMSiPresets/");
                }
                return serverPresets;
            }
        }

        public void UpdateLocalPresets() {
            foreach(var franchise in ServerPresets) {
                string franchiseDirectoryPath = Path.Combine(Path.Combine(CommonPaths.Data, presetsFolderName), franchise.Key);
                if(Directory.Exists(franchiseDirectoryPath)) {
                    foreach(var presetFile in franchise.Value) {
                        if(File.Exists(Path.Combine(franchiseDirectoryPath, presetFile.Key))) {

                        }
                    }
                }
            }
        }

        public void UploadPreset() {

        }

        /// <summary>
        /// Returns all presets stored on the server
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> GetServerPresets(string presetServerUrl) {
            var presets = new Dictionary<string, Dictionary<string, string>>();
            string preconfiguredConnectionsDirectoryPath = Path.Combine(CommonPaths.Data, presetsFolderName);
            // Only folders that already exist locally are queried, so when the presets root is
            // missing the result is an empty map and no request is made.
            if(Directory.Exists(preconfiguredConnectionsDirectoryPath)) {
                foreach(var directoryPath in Directory.GetDirectories(preconfiguredConnectionsDirectoryPath)) {
                    Dictionary<string, string> directoryPresets = new Dictionary<string, string>();
                    string directory = Path.GetFileName(directoryPath); // Franchise code
                    var reply = GetHTTPResponse(presetServerUrl + directory);
                    // Each anchor whose text is wrapped in tt is taken as a file name. An empty
                    // reply has no matches.
                    Regex re = new Regex(@"<a href="".*""><tt>(?<name>.*)</tt></a></td>", RegexOptions.IgnoreCase);
                    foreach(Match match in re.Matches(reply)) {
                        if(match.Success) {
                            var fileName = match.Groups["name"].ToString();
                            string fileContent = GetHTTPResponse(presetServerUrl + directory + "/" + fileName);
                            // A file name listed twice for one folder makes Add throw, and nothing
                            // in this method catches it.
                            directoryPresets.Add(match.Groups["name"].ToString(), fileContent);
                        }
                    }
                    // A folder is added even when its listing failed, so it maps to an empty inner
                    // dictionary.
                    presets.Add(directory, directoryPresets);
                }
            }
            return presets;
        }

        /// <summary>
        /// Any failure, including an error status that makes GetResponse throw, returns "", which
        /// cannot be told apart from an empty body.
        /// </summary>
        private string GetHTTPResponse(string url) {
            try {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                using(HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
                    using(StreamReader sr = new StreamReader(response.GetResponseStream())) {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch {
                return string.Empty;
            }
        }
    }
}
