using System;
using System.IO;

namespace Belrera.DMSIntegration.Core
{
    public class RAGState
    {
        /// <summary>
        /// Members are stored in the file by name ("Red", "Amber", "Green"), so renaming one makes
        /// existing files unreadable.
        /// </summary>
        public enum State { Red, Amber, Green } // 0, 1, 2
        string _filepath;
        public FileSystemWatcher serviceStateWatcher;
        FileSystemEventHandler _changedHandler;

        public RAGState(string filepath)
        {
            _filepath = filepath;
        }

        public RAGState(string dirpath, string filename)
        {
            _filepath = Path.Combine(dirpath, filename);
        }

        public void Write(State state)
        {
            File.WriteAllText(_filepath, state.ToString());
        }

        /// <summary>
        /// Any failure gives Amber: a missing file, an unreadable file, or text that is not a
        /// member name. Enum.Parse is case-sensitive and also accepts numeric text.
        /// </summary>
        public State Read()
        {
            try
            {
                string state = File.ReadAllText(_filepath);
                return (State)Enum.Parse(typeof(State), state);
            }
            catch (Exception)
            {
                return State.Amber; // important for first run of a service where there's no file containing the last state
            }
        }

        /// <summary>
        /// The directory of the state file must already exist, or setting Path throws. Changed can
        /// fire more than once for a single Write.
        /// </summary>
        public void Watch(FileSystemEventHandler changedHandler)
        {
            this.serviceStateWatcher = new FileSystemWatcher();
            this.serviceStateWatcher.Path = Path.GetDirectoryName(_filepath);
            this.serviceStateWatcher.Filter = Path.GetFileName(_filepath);
            this.serviceStateWatcher.IncludeSubdirectories = false;
            _changedHandler = changedHandler;
            this.serviceStateWatcher.Changed += changedHandler;
            this.serviceStateWatcher.EnableRaisingEvents = true;
        }

        public void StopWatching()
        {
            this.serviceStateWatcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Clears the field, so a second call does nothing. StopWatching after this throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if(this.serviceStateWatcher != null)
            {
                this.serviceStateWatcher.Changed -= _changedHandler;
                this.serviceStateWatcher.Dispose();
                this.serviceStateWatcher = null;
            }
        }



    }
}
