/*
 * Copies configuration files from an old folder into a new one, at most once per process, and then
 * rewrites the copies for the new setup. EnsureConfigurationMigrated guards this with a static
 * flag and logs any failure. Migration runs only when the new folder has no top-level files and
 * the old folder has some. After copying, portsMapping*.xml files get every Protocol set to WS and
 * their franchise names changed. Then DmsConnections*.xml files have the MicrocateLive text
 * replaced by MicrocaEPC in connection names that are stored as XML text. The old files are never
 * modified.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Belrera.Common
{
	public static class DMSi7To8Migrator
	{
		private const string MicrocateLive = "Microcat LIVE";
		private const string MicrocaEPC = "Microcat EPC";
		private static readonly XNamespace DMSConnectionNS = "http://tempuri.org/DmsConnection.xsd";
		private static bool _dataMigrantionChecked = false; 

		public static void EnsureConfigurationMigrated(string oldPath, string newPath)
		{
			if (_dataMigrantionChecked)
			{
				return;
			}
			// The flag is set before the attempt, so a migration that throws is not retried on
			// later calls.
			_dataMigrantionChecked = true;
			try
			{
				MigrateConfiguration(oldPath, newPath);
			}
			catch(Exception exc)
			{
				Log.Warn.Write("Unable to perform migration:\r\n" + exc.ToString());
			}
		}

		private static void MigrateConfiguration(string oldPath, string newPath)
		{
			string[] oldFiles;
			if (NeedMigration(oldPath, newPath, out oldFiles))
			{
				CopyConfigurationFiles(oldFiles, newPath);
				ChangeConnectionToWS(newPath);
				ChangeConnectionNameToMicrocatEPC(newPath);
			}
		}

		private static bool NeedMigration(string oldPath, string newPath, out string[] oldFiles)
		{
			// Creating both folders keeps GetFiles from throwing; on a first run the old folder is
			// new and empty, so nothing migrates.
			Directory.CreateDirectory(oldPath);
			Directory.CreateDirectory(newPath);
			oldFiles = null;
			if (Directory.GetFiles(newPath, "*.*", SearchOption.TopDirectoryOnly).Length != 0)
			{
				return false;
			}
			return (oldFiles = Directory.GetFiles(oldPath, "*.*", SearchOption.TopDirectoryOnly)).Length != 0;
		}

		private static void ChangeConnectionNameToMicrocatEPC(string newPath)
		{
			foreach (string file in Directory.GetFiles(newPath, "DmsConnections*.xml", SearchOption.TopDirectoryOnly))
			{
				string xml;
				using(FileStream stream = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
				{
					xml = new StreamReader(stream).ReadToEnd();
				}

				XDocument doc = XDocument.Parse(xml);
				foreach (XElement descendant in doc.Descendants(XName.Get("string")))
				{
					// Each string element carries a whole XML document as text. It is
					// re-serialized only when its Name changed, but the outer file is saved either
					// way.
					XDocument connectionSetting = XDocument.Parse(descendant.Value);
					if (TryChangeLiveToEPC(connectionSetting.Root.Element(DMSConnectionNS + "ConnectionSettings").Element(DMSConnectionNS + "Name")))
					{
						descendant.Value = connectionSetting.ToString();
					}
				}
				doc.Save(file);
			}
		}

		private static bool TryChangeLiveToEPC(XElement name)
		{
			string nameValue = name.Value;
			int liveIndex = nameValue.IndexOf(MicrocateLive, StringComparison.OrdinalIgnoreCase);
			if (liveIndex < 0)
			{
				return false;
			}
			// The search ignores case but Replace does not, so the substring as actually found, in
			// whatever casing, is what gets swapped for MicrocaEPC; any other copies in that same
			// casing are replaced too.
			name.Value = nameValue.Replace(nameValue.Substring(liveIndex, MicrocateLive.Length), MicrocaEPC);
			return true;
		}

		private static void ChangeConnectionToWS(string newPath)
		{
			foreach (string file in Directory.GetFiles(newPath, "portsMapping*.xml", SearchOption.TopDirectoryOnly))
			{
				XDocument doc = XDocument.Load(file);
				foreach (XElement protocol in doc.Descendants(XName.Get("Protocol")))
				{
					protocol.Value = "WS";
				}
				foreach (XElement franchise in doc.Descendants(XName.Get("franchise")))
				{
					TryChangeLiveToEPC(franchise);
				}
				doc.Save(file);
			}
		}

		private static void CopyConfigurationFiles(string[] oldFiles, string newPath)
		{
			var filesPair = oldFiles.Select(item => new { Old = item, New = Path.Combine(newPath, Path.GetFileName(item)) });
			Directory.CreateDirectory(newPath);
			foreach (var file in filesPair)
			{
				File.Copy(file.Old, file.New, true);
			}
		}
	}
}
