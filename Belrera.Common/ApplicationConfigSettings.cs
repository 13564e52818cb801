using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;

namespace Belrera.Common
{
	/// <summary>
	/// The program's appSettings, read once from its configuration file. A missing key reads as null
	/// through the indexer, and as the stated default through the typed properties. The ZENNETRA
	/// tokens are held in memory only.
	/// </summary>
	public class ApplicationConfigSettings
	{
		private static readonly Lazy<ApplicationConfigSettings> instance = new Lazy<ApplicationConfigSettings>(() => new ApplicationConfigSettings());
		private readonly NameValueCollection settings;

		private ApplicationConfigSettings()
		{
			settings = new NameValueCollection(ConfigurationManager.AppSettings);
		}

		public static ApplicationConfigSettings Instance
		{
			get { return instance.Value; }
		}

		/// <summary>
		/// The value of an appSettings key, or null when it is not set.
		/// </summary>
		public string this[string key]
		{
			get { return settings[key]; }
		}

		/// <summary>
		/// Only the web-socket (STOMP) connection is used; the legacy DMS listeners stay off.
		/// Key "IsWSOnly", default false.
		/// </summary>
		public static bool IsWSOnly
		{
			get { return getBool("IsWSOnly", false); }
		}

		/// <summary>
		/// The Authorization cookie of the last ZENNETRA log-in; null when not logged in.
		/// </summary>
		public static Cookie ZENNETRAToken { get; set; }

		/// <summary>
		/// The refresh token of the last ZENNETRA log-in, used to log in again without a password.
		/// </summary>
		public static string ZENNETRARefreshToken { get; set; }

		/// <summary>
		/// URL of the STOMP web-socket server; {REGION} stands for the user's region. Key
		/// "WebSocketServerUrl", empty when not set.
		/// </summary>
		public static string WebSocketServerUrl
		{
			get { return Instance["WebSocketServerUrl"] ?? string.Empty; }
		}

		/// <summary>
		/// URL that large message contents are posted to; {REGION} stands for the user's region. Key
		/// "BigDataPostUrl", empty when not set.
		/// </summary>
		public static string BigDataPostUrl
		{
			get { return Instance["BigDataPostUrl"] ?? string.Empty; }
		}

		/// <summary>
		/// Shortest time before the STOMP connection is moved to another server. Key "ServerFlipMin"
		/// (a TimeSpan such as 12:00:00), default 12 hours.
		/// </summary>
		public static TimeSpan ServerFlipMin
		{
			get { return getTimeSpan("ServerFlipMin", TimeSpan.FromHours(12)); }
		}

		/// <summary>
		/// Longest time before the STOMP connection is moved to another server. Key "ServerFlipMax",
		/// default 24 hours.
		/// </summary>
		public static TimeSpan ServerFlipMax
		{
			get { return getTimeSpan("ServerFlipMax", TimeSpan.FromHours(24)); }
		}

		/// <summary>
		/// Whether the STOMP inactivity check times writes exactly. Key "StompPreciseWriteCheck",
		/// default false.
		/// </summary>
		public static bool StompPreciseWriteCheck
		{
			get { return getBool("StompPreciseWriteCheck", false); }
		}

		/// <summary>
		/// Seconds without traffic before the STOMP connection counts as dead. Key
		/// "StompInactiveCheckTime", default 30.
		/// </summary>
		public static int StompInactiveCheckTime
		{
			get
			{
				int seconds;
				return int.TryParse(Instance["StompInactiveCheckTime"], out seconds) ? seconds : 30;
			}
		}

		private static bool getBool(string key, bool defaultValue)
		{
			bool value;
			return bool.TryParse(Instance[key], out value) ? value : defaultValue;
		}

		private static TimeSpan getTimeSpan(string key, TimeSpan defaultValue)
		{
			TimeSpan value;
			return TimeSpan.TryParse(Instance[key], out value) ? value : defaultValue;
		}
	}
}
