using System;
using System.Collections.Concurrent;


namespace Belrera.Common
{
    /// <summary>
    /// Represents a collection or pool which contains all of
    ///     the FileSystemWatcher objects being used by the application.
    /// Use this to obtain new FileSystemWatcher objects and help in
    ///     preventing overlaps in the file watcher being obtained.
    /// </summary>
    public class FileWatcherPool {

        /// <summary>
        ///     A pool of file watchers keyed by their folder and file name combination.
        /// </summary>
        private ConcurrentDictionary<String, DmsFileWatcher> _pool;

        /// <summary>
        /// PublicationOnly lets racing first accesses each run the factory, but only one pool is
        /// published and returned to every caller.
        /// </summary>
        private static Lazy<FileWatcherPool> _instance = 
            new Lazy<FileWatcherPool>(
                () => new FileWatcherPool(), 
                System.Threading.LazyThreadSafetyMode.PublicationOnly);

        private FileWatcherPool() {
            _pool = new ConcurrentDictionary<String, DmsFileWatcher>();
        }

        public static FileWatcherPool Instance {
            get {
                return _instance.Value;
            }
        }


        /// <summary>
        ///     Check first if this file and folder combination exists on the FileWatcherPool. 
        /// </summary>
        /// <returns>
        ///     Returns a DmsFileWatcher object with the corresponding file and folder combination 
        ///         OR create a new one if it does not exist.
        /// </returns>
        /// <remarks>
        ///     !Note that here the file and folder combination is a 
        ///         unique combination (for filewatcher purposes) per computer.
        /// </remarks>
        public DmsFileWatcher Get(String importFolderLocation, String importFileName) {
            if (importFolderLocation == null) {
                throw new ArgumentNullException("importFolderLocation");
            } else if (importFileName == null) {
                throw new ArgumentNullException("importFileName");
            }

            // The key joins folder and file with "!", so "C:\in" and "a.csv" give "C:\in!a.csv".
            // The default string comparer is case-sensitive, so a different casing gets its own
            // watcher.
            String key = importFolderLocation + "!" + importFileName;
            Log.Debug.Write(String.Format("{0:X8} Start getting a new file watcher: {1}", this.GetHashCode(), key));

            // A watcher is built on every call. When the key already exists, GetOrAdd returns the
            // pooled one, and this one is never enabled.
            DmsFileWatcher newWatcher = new DmsFileWatcher(importFolderLocation, importFileName);
            DmsFileWatcher fwInstance = _pool.GetOrAdd(key, newWatcher);
            
            // Enable runs on every Get, even for a watcher that was already pooled.
            fwInstance.Enable();

            Log.Debug.Write(String.Format("{0:X8} End getting a new file watcher: {1} : {2:X8}", this.GetHashCode(), key, fwInstance.GetHashCode()));
            
            return fwInstance;
        }


        public void ShutdownAll() {
            Log.Info.Write(String.Format("Shutting down file watchers: {0}", _pool.Count));
            try {
                foreach(var fw in _pool.Values) {
                    // Each watcher is caught separately, so one failing clean-up does not stop the
                    // rest.
                    try {
                        fw.ForceCleanUp();

                    } catch (Exception ex) {
                        Log.Debug.Write(String.Format("Error when shutting down file transport protocols:\r\n{0}", ex));
                    }
                }
            } finally {
                Log.Info.Write("File watchers are all shut down.");
            }
        }
    }
}
