/*
 * Keeps process-wide STOMP settings in static state: a name, ZENNETRA credentials, a refresh
 * token, and companies keyed by topic with one current company. Load reads one or more XML files
 * under a read lock and overwrites the static values file by file, so for scalar settings the last
 * file wins; outside the service, companies are read too and accumulate. Save rewrites a single
 * file under the write lock, encrypting secrets with a key derived from ClientConfig.key.
 * IsService and ConnectsToService decide which files are read and written.
 */
using Belrera.Common;
using Belrera.Common.Languages;
using static Belrera.Common.Log;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Belrera.DMSIntegration.Core
{
	public class StompConfig
	{
		public static event EventHandler NameChanged;

		public static bool HasNameInitialized { get; private set; }

		private static string _name;
		public static string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// Fires NameChanged on a change, and also on the first assignment even if the
				// value is unchanged; LoadOne sets _name directly and fires nothing.
				if (_name != value || !HasNameInitialized)
				{
					_name = value;
					HasNameInitialized = true;
					NameChanged?.Invoke(null, EventArgs.Empty);
				}
			}
		}

		public static string ZENNETRAUserName { get; set; }
		public static string ZENNETRAPassword { get; set; }
		public static string ZENNETRAAccessCode { get; set; }
		public static bool SaveLoginDetails { get; set; }

		private static StompCompanyInfo _currentCompany;
		public static StompCompanyInfo CurrentCompany
		{
			get { return _currentCompany; }
			set
			{
				if (_currentCompany != value)
				{
					// The company is stored first so ChangeCurrentCompany sees it among the
					// entries; setting null just clears Preferred everywhere.
					if (value != null)
					{
						AddOrUpdateOneCompany(value);
					}
					ChangeCurrentCompany(value);
					CurrentCompanyChanged?.Invoke(null, value);
				}
			}
		}

		public static event EventHandler<StompCompanyInfo> CompanyAdded;
		public static event EventHandler<StompCompanyInfo> CompanyUpdated;
		public static event EventHandler<StompCompanyInfo> CurrentCompanyChanged;

		private static ConcurrentDictionary<string, StompCompanyInfo> _companies = new ConcurrentDictionary<string, StompCompanyInfo>();
		/// <summary>
		/// A read-only view over the live dictionary, not a copy, so later adds and removals show
		/// through it.
		/// </summary>
		public static IDictionary<string, StompCompanyInfo> Companies { get { return new ReadOnlyDictionary<string, StompCompanyInfo>(_companies); } }

		public const string ConfigFileNamePrefix = "StompConfig";

		public static string ConfigFilePath { get { return Paths.BelreraApplicationData; } }

		/// <summary>
		/// Even with SupportsRecursion, a thread holding the read lock cannot enter the write lock,
		/// so code running inside Load saves through CreateInternal(false).
		/// </summary>
		private static ReaderWriterLockSlim FileReadWriteLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		/// <summary>
		/// Opens every file before reading any. Streams are disposed in finally, and each failure
		/// to dispose is swallowed so the rest still close.
		/// </summary>
		public static void Load()
		{
			FileReadWriteLock.EnterReadLock();
			try
			{
				var files = OpenAllFiles();
				try
				{
					if (!ClientConfig.IsService)
					{
						// Clears companies before reloading; the current company survives because
						// TryRemoveCompany refuses to remove it.
						foreach (StompCompanyInfo companyInfo in _companies.Values.ToList())
						{
							TryRemoveCompany(companyInfo);
						}
					}

					foreach (FileStream stream in files)
					{
						LoadOne(stream);
					}
				}
				finally
				{
					foreach (FileStream stream in files)
					{
						try
						{
							stream.Dispose();
						}
						catch
						{
						}
					}
				}
			}
			finally
			{
				FileReadWriteLock.ExitReadLock();
			}
		}
		/// <summary>
		/// Service modes read every StompConfig-*.xml in ConfigFilePath and then StompConfig.xml,
		/// so the shared file's scalar values win. Otherwise only the per-user file named after
		/// ClientConfig.key is read, first copied from the shared file if it is absent.
		/// </summary>
		private static IEnumerable<FileStream> OpenAllFiles()
		{
			var result = new List<FileStream>();
			if (ClientConfig.ConnectsToService || ClientConfig.IsService)
			{
				foreach (var file in System.IO.Directory.GetFiles(ConfigFilePath, $"{ConfigFileNamePrefix}-*.xml"))
				{
					result.Add(OpenOne(file));
				}
				result.Add(OpenOne(ServerConfigFileName));
			}
			else
			{
				if (!System.IO.File.Exists(LocalConfigFileName))
				{
					if (System.IO.File.Exists(ServerConfigFileName))
					{
						System.IO.File.Copy(ServerConfigFileName, LocalConfigFileName, true);
					}
				}
				result.Add(OpenOne(LocalConfigFileName));
			}
			// Drops nulls; the lazy Where runs over a list, so Load's two passes see the same
			// stream objects.
			return result.Where(item => item != null);
		}
		/// <summary>
		/// Opens read-only while sharing reads, with up to three attempts: attempts 0 and 1 log and
		/// wait a second, and attempt 2 logs and rethrows.
		/// </summary>
		private static FileStream OpenOne(string filePath)
		{

			if (System.IO.File.Exists(filePath))
			{
				for (int i = 0; i < 3; i++)
				{
					try
					{
						return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
					}
					catch (IOException ex)
					{
						Warn.Write($"Cannot open configuration file {filePath} (retry count = {i}): {ex.ToString()}");
						if (i < 2)
						{
							System.Threading.Thread.Sleep(1000);
						}
						else
						{
							throw;
						}
					}
				}
				return null;
			}
			else
			{
				// A missing file is created with defaults at ServerOrLocalConfigFileName, which
				// matches filePath for both names OpenAllFiles passes here. CreateInternal
				// swallows write errors, in which case the open below throws.
				CreateInternal(false);
				return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
		}

		public static bool IsService()
		{
			return ClientConfig.IsService;
		}

		private static string ServerOrLocalConfigFileName
		{
			get
			{
				if (ClientConfig.ConnectsToService || ClientConfig.IsService)
				{
					return ServerConfigFileName;
				}
				else
				{
					return LocalConfigFileName;
				}
			}
		}


		private static string ServerConfigFileName
		{
			get
			{
				return System.IO.Path.Combine(Paths.BelreraApplicationData, ConfigFileNamePrefix + ".xml");
			}
		}

		private static string LocalConfigFileName
		{
			get
			{
				return System.IO.Path.Combine(Paths.BelreraUserApplicationData, $"{ConfigFileNamePrefix}-{ClientConfig.key}.xml");
			}
		}

		/// <summary>
		/// Only IOException is caught: malformed XML, or SaveLoginDetails text other than true or
		/// false, propagates out of Load.
		/// </summary>
		private static void LoadOne(FileStream stream)
		{
			XmlDocument settingXML = new XmlDocument();
			try
			{
				settingXML.Load(stream);
				if (settingXML.DocumentElement != null)
				{
					XmlNode setting = settingXML.DocumentElement.SelectSingleNode("//setting/Name");
					HasNameInitialized = !string.IsNullOrWhiteSpace(setting?.InnerText);
					// A blank or missing name falls back to SERVER-<key> or LOCAL-<key> and leaves
					// HasNameInitialized false.
					_name = HasNameInitialized ? setting.InnerText : GetDefaultName();

					setting = settingXML.DocumentElement.SelectSingleNode("//setting/SaveLoginDetails");
					// A missing value means True. Missing credentials, and ones Decrypt cannot
					// read (it returns null), become empty strings, whereas RefreshToken may stay
					// null.
					SaveLoginDetails = bool.Parse(setting?.InnerText ?? "True");
					setting = settingXML.DocumentElement.SelectSingleNode("//setting/ZENNETRAUserName");
					ZENNETRAUserName = setting?.InnerText ?? "";
					setting = settingXML.DocumentElement.SelectSingleNode("//setting/ZENNETRAPassword");
					ZENNETRAPassword = Decrypt(setting?.InnerText) ?? "";
					setting = settingXML.DocumentElement.SelectSingleNode("//setting/ZENNETRAAccessCode");
					ZENNETRAAccessCode = Decrypt(setting?.InnerText) ?? "";
					if (ClientConfig.IsService || ClientConfig.ConnectsToService)
					{
						setting = settingXML.DocumentElement.SelectSingleNode("//setting/RefreshToken");
						ApplicationConfigSettings.ZENNETRARefreshToken = Decrypt(setting?.InnerText);
					}

					if (!ClientConfig.IsService)
						LoadCompanies(settingXML);
				}
			}
			catch (IOException e)
			{
				Warn.Write("Cannot read configuration file " + stream.Name + ": " + e.ToString());
			}
		}

		/// <summary>
		/// Each Company element is stored under its topic attribute, with a later duplicate
		/// replacing an earlier one. Preferred is not persisted, so loaded entries start unflagged,
		/// and no CompanyAdded events fire.
		/// </summary>
		private static void LoadCompanies(XmlDocument settingXML)
		{
			// Get companies
			foreach (XmlElement c in settingXML.DocumentElement.SelectNodes("//setting/Company"))
			{
				StompCompanyInfo companyInfo = new StompCompanyInfo
				{
					Name = c.GetAttribute("name"),
					Topic = c.GetAttribute("topic")
				};
				Trace.Write("Loading one company: " + companyInfo.Topic + ".");
				_companies[companyInfo.Topic] = companyInfo;
			}
		}

		public static void Create()
		{
			CreateInternal(true);
		}
		/// <summary>
		/// Resets Name to the default, which fires NameChanged, then writes the file; exceptions
		/// are logged and swallowed. Pass false only when the caller already holds the lock.
		/// </summary>
		private static void CreateInternal(bool accuireLock)
		{
			try
			{
				Name = GetDefaultName();
				SaveInternal(accuireLock);
			}
			catch (Exception e)
			{
				Error.Exception("Failed to write ClientKey settings", e);
			}
		}

		public static void Save()
		{
			SaveInternal(true);
		}
		private static void SaveInternal(bool accuireLock)
		{
			if (!accuireLock)
			{
				SaveWithoutLock();
				return;
			}

			FileReadWriteLock.EnterWriteLock();
			try
			{
				SaveWithoutLock();
			}
			finally
			{
				FileReadWriteLock.ExitWriteLock();
			}
		}
		/// <summary>
		/// Rewrites the whole file in the layout LoadOne reads: Name, then RefreshToken in service
		/// modes or Company elements otherwise, then SaveLoginDetails. The credentials are written
		/// only while SaveLoginDetails is true, so turning it off drops stored credentials on the
		/// next save.
		/// </summary>
		private static void SaveWithoutLock()
		{
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.LoadXml("<settings></settings>");
			if (xml.DocumentElement != null)
			{
				System.Xml.XmlNode setting = xml.CreateElement("setting");
				setting.AppendChild(xml.CreateElement("Name")).InnerText = Name;
				if (ClientConfig.ConnectsToService || ClientConfig.IsService)
				{
					setting.AppendChild(xml.CreateElement("RefreshToken")).InnerText = Encrypt(ApplicationConfigSettings.ZENNETRARefreshToken);
				}
				else
				{
					SaveCompanies(setting);
				}

				setting.AppendChild(xml.CreateElement("SaveLoginDetails")).InnerText = SaveLoginDetails.ToString();
				if (SaveLoginDetails)
				{
					setting.AppendChild(xml.CreateElement("ZENNETRAUserName")).InnerText = ZENNETRAUserName;
					setting.AppendChild(xml.CreateElement("ZENNETRAPassword")).InnerText = Encrypt(ZENNETRAPassword);
					setting.AppendChild(xml.CreateElement("ZENNETRAAccessCode")).InnerText = Encrypt(ZENNETRAAccessCode);
				}

				xml.DocumentElement.AppendChild(setting);
			}

			if (xml.DocumentElement != null)
			{
				if (Log.IsTraceEnabled)
				{

					string tracedXml = xml.OuterXml;
					if (!string.IsNullOrEmpty(tracedXml))
					{
						// Only the traced copy loses elements named ifmpassword or ifmaccesscode,
						// ignoring case; the document that is saved keeps every element.
						if (tracedXml.ToLower().Contains("ifmpassword") || tracedXml.ToLower().Contains("ifmaccesscode"))
						{
							var doc = XDocument.Parse(tracedXml);

							var elementsToRemove = doc.Descendants().Where(e => e.Name.ToString().ToLower().Trim() == "ifmpassword");
							elementsToRemove.Remove();

							elementsToRemove = doc.Descendants().Where(e => e.Name.ToString().ToLower().Trim() == "ifmaccesscode");
							elementsToRemove.Remove();

							tracedXml = doc.ToString();
						}
					}

					Trace.Write("Saving '" + ServerOrLocalConfigFileName + "':\r\n" + tracedXml);
				}
				// CONAUTO-1077: Fix cross thread exceptions by opening stream and using using block then saving using the stream rather than save using the filename
				using (FileStream stream = new FileStream(ServerOrLocalConfigFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
				{
					// OpenOrCreate keeps the old bytes, so the stream is truncated first to stop a
					// shorter document leaving stale content after its end.
					stream.SetLength(0);
					xml.Save(stream);
				}
			}
		}

		private static void SaveCompanies(System.Xml.XmlNode setting)
		{
			// Save companies
			foreach (StompCompanyInfo c in _companies.Values)
			{
				AddCompanyXml(setting, c);
			}
		}

		private static void AddCompanyXml(System.Xml.XmlNode setting, StompCompanyInfo company)
		{
			XmlElement c = setting.OwnerDocument.CreateElement("Company");
			c.SetAttribute("name", company.Name);
			c.SetAttribute("topic", company.Topic);
			setting.AppendChild(c);
		}

		public static event EventHandler<StompCompanyInfo> CompanyRemoved;
		/// <summary>
		/// Leaves the current company in place. CompanyRemoved fires only when an entry with that
		/// topic existed, and it carries the stored instance.
		/// </summary>
		public static void TryRemoveCompany(StompCompanyInfo companyInfo)
		{
			if (CanRemoveCompany(companyInfo))
			{
				Trace.Write("Removing company " + companyInfo.Topic);
				if (_companies.TryRemove(companyInfo?.Topic, out var removed))
				{
					CompanyRemoved?.Invoke(null, removed);
				}
			}
		}
		public static void TryAddOrUpdateCompanies(IEnumerable<StompCompanyInfo> companyInfos)
		{
			foreach (StompCompanyInfo companyInfo in companyInfos)
			{
				AddOrUpdateOneCompany(companyInfo);
			}
		}
		/// <summary>
		/// Replaces any entry with the same topic and fires CompanyAdded only if the add factory
		/// ran, otherwise CompanyUpdated. A Preferred company becomes current unless the current
		/// one has the same topic.
		/// </summary>
		private static void AddOrUpdateOneCompany(StompCompanyInfo companyInfo)
		{
			Trace.Write("Add or updating company " + companyInfo.Topic);

			bool added = false;
			_companies.AddOrUpdate(companyInfo.Topic, _ => { added = true; return companyInfo; }, (_, __) => companyInfo);
			if (added)
			{
				CompanyAdded?.Invoke(null, companyInfo);
			}
			else
			{
				CompanyUpdated?.Invoke(null, companyInfo);
			}
			if (companyInfo.Preferred)
			{
				if (_currentCompany?.Topic != companyInfo.Topic)
				{
					ChangeCurrentCompany(companyInfo);
				}
			}
		}

		/// <summary>
		/// Flags the given company Preferred and unflags every entry under another topic; null
		/// unflags all entries and leaves no current company.
		/// </summary>
		private static void ChangeCurrentCompany(StompCompanyInfo companyInfo)
		{
			Trace.Write("Changing current company to " + companyInfo?.Topic);
			if (companyInfo != null)
			{
				companyInfo.Preferred = true;
			}
			foreach (var item in _companies)
			{
				if (item.Key != companyInfo?.Topic)
				{
					item.Value.Preferred = false;
				}
			}
			_currentCompany = companyInfo;
			CurrentCompanyChanged?.Invoke(null, companyInfo);
		}

		public static bool CanRemoveCompany(StompCompanyInfo companyInfo)
		{
			return CurrentCompany == null || companyInfo?.Topic != CurrentCompany.Topic;
		}

		/// <summary>
		/// Null or empty input passes through. The key is the first 8 bytes (DES KeySize 64 / 8) of
		/// the SHA-256 hash of ClientConfig.key's UTF-8 text, used as both key and IV; the variable
		/// IV holds the plaintext. Output is padded to 8-byte blocks and Base64-encoded: 5 input
		/// bytes give one block, which is 12 characters.
		/// </summary>
		private static string Encrypt(string password)
		{
			if (string.IsNullOrEmpty(password))
			{
				return password;
			}

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			byte[] key = Encoding.UTF8.GetBytes(ClientConfig.key.ToString());
			byte[] IV = Encoding.UTF8.GetBytes(password);
			key = SHA256.Create().ComputeHash(key).Take(des.KeySize / 8).ToArray();

			ICryptoTransform encryptor = des.CreateEncryptor(key, key);
			CryptoStreamMode mode = CryptoStreamMode.Write;

			using (var memStream = new MemoryStream())
			using (var cryptoStream = new CryptoStream(memStream, encryptor, mode))
			{
				cryptoStream.Write(IV, 0, IV.Length);
				cryptoStream.FlushFinalBlock();
				return Convert.ToBase64String(memStream.ToArray());
			}
		}

		/// <summary>
		/// Mirrors Encrypt with the same key and IV. Null or empty input passes through; any
		/// exception, such as from bad Base64 or padding that fails under this key, yields null.
		/// </summary>
		private static string Decrypt(string encryptedPassword)
		{
			if (string.IsNullOrEmpty(encryptedPassword))
			{
				return encryptedPassword;
			}

			try
			{
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] key = Encoding.UTF8.GetBytes(ClientConfig.key.ToString());

				key = SHA256.Create().ComputeHash(key).Take(des.KeySize / 8).ToArray();

				byte[] IV = Convert.FromBase64String(encryptedPassword);

				ICryptoTransform decryptor = des.CreateDecryptor(key, key);
				CryptoStreamMode mode = CryptoStreamMode.Write;

				using (var memStream = new MemoryStream())
				using (var cryptoStream = new CryptoStream(memStream, decryptor, mode))
				{
					cryptoStream.Write(IV, 0, IV.Length);
					cryptoStream.FlushFinalBlock();
					return Encoding.UTF8.GetString(memStream.ToArray());
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Checks ConnectsToService only, so a process with IsService set but ConnectsToService
		/// clear gets LOCAL-&lt;key&gt;.
		/// </summary>
		private static string GetDefaultName()
		{
			return $@"{(ClientConfig.ConnectsToService ? "SERVER" : "LOCAL")}-{ClientConfig.key}";
		}
	}
	/// <summary>
	/// Topic is the company's identity in StompConfig's dictionary; the JSON names map this type
	/// from companyName, companyTopic and preferred.
	/// </summary>
	public class StompCompanyInfo
	{
		[JsonProperty("companyName")]
		public string Name { get; set; }

		[JsonProperty("companyTopic")]
		public string Topic { get; set; }

		[JsonProperty("preferred")]
		public bool Preferred { get; set; }
	}
}
