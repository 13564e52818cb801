using System;
using System.IO;
using Belrera.Common;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Who this program is among the clients that share the connection, ports mapping and STOMP
    /// settings. The client key is a GUID kept in the key file of the shared settings folder,
    /// made on first use. The mode comes from the appSettings keys "IsService" (the Windows
    /// service), "ConnectToService" (the tray program drives the service instead of listening
    /// itself) and "IsAdmin" (may change the settings of every client key); each defaults to
    /// false.
    /// </summary>
    public static class ClientConfig
    {
        private const string KeyFileName = "ClientKey.txt";
        private static readonly object keyLock = new object();
        private static Guid? clientKey;

        /// <summary>
        /// The key is read from the key file on first use; LoadKey reads it again.
        /// </summary>
        public static Guid key
        {
            get
            {
                lock (keyLock)
                {
                    if (!clientKey.HasValue)
                    {
                        LoadKey();
                    }
                    return clientKey.Value;
                }
            }
        }

        public static bool IsService
        {
            get { return getBool("IsService"); }
        }

        public static bool ConnectsToService
        {
            get { return getBool("ConnectToService"); }
        }

        public static bool IsAdmin
        {
            get { return getBool("IsAdmin"); }
        }

        public static string KeyFilePath
        {
            get { return Path.Combine(Paths.BelreraApplicationData, KeyFileName); }
        }

        /// <summary>
        /// Reads the key file. When it is missing or holds no GUID, a new key is made and written
        /// to it.
        /// </summary>
        public static void LoadKey()
        {
            lock (keyLock)
            {
                Guid loaded;
                if (!File.Exists(KeyFilePath) || !Guid.TryParse(File.ReadAllText(KeyFilePath).Trim(), out loaded))
                {
                    loaded = Guid.NewGuid();
                    File.WriteAllText(KeyFilePath, loaded.ToString());
                    Log.Info.Write("New client key " + loaded + " written to " + KeyFilePath);
                }
                clientKey = loaded;
            }
        }

        private static bool getBool(string settingKey)
        {
            bool value;
            return bool.TryParse(ApplicationConfigSettings.Instance[settingKey], out value) && value;
        }
    }
}
