using System;
using System.IO;

namespace Belrera.Common
{
	/// <summary>
	/// The folders the programs keep their settings and logs in, created on first use. The
	/// appSettings keys "BelreraApplicationData" and "BelreraUserApplicationData" replace the
	/// default locations.
	/// </summary>
	public static class Paths
	{
		private static readonly Lazy<string> applicationData = new Lazy<string>(() =>
			folder("BelreraApplicationData", Environment.SpecialFolder.CommonApplicationData));
		private static readonly Lazy<string> userApplicationData = new Lazy<string>(() =>
			folder("BelreraUserApplicationData", Environment.SpecialFolder.ApplicationData));

		/// <summary>
		/// Settings shared by every user and by the service (connections, ports mapping, logs).
		/// </summary>
		public static string BelreraApplicationData
		{
			get { return applicationData.Value; }
		}

		/// <summary>
		/// Settings of the current user.
		/// </summary>
		public static string BelreraUserApplicationData
		{
			get { return userApplicationData.Value; }
		}

		/// <summary>
		/// Joins path parts with the platform's separator.
		/// </summary>
		public static string BuildPath(params string[] parts)
		{
			return Path.Combine(parts);
		}

		/// <summary>
		/// Finds the folder name that ships with the program: beside the program or in a folder above
		/// it.
		/// </summary>
		/// <exception cref="DirectoryNotFoundException">No such folder exists.</exception>
		public static string LocateSubDirectory(string name)
		{
			DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (directory != null)
			{
				string candidate = Path.Combine(directory.FullName, name);
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
				directory = directory.Parent;
			}
			throw new DirectoryNotFoundException("The folder '" + name + "' was not found beside " + AppDomain.CurrentDomain.BaseDirectory + " or above it.");
		}

		internal static string folder(string key, Environment.SpecialFolder defaultRoot)
		{
			string path = ApplicationConfigSettings.Instance[key];
			if (!string.IsNullOrEmpty(path))
			{
				// A relative folder is taken from the program's folder.
				path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
				Directory.CreateDirectory(path);
				return path;
			}
			path = Path.Combine(Environment.GetFolderPath(defaultRoot), "Belrera", "DMSIntegration");
			try
			{
				Directory.CreateDirectory(path);
			}
			catch (UnauthorizedAccessException)
			{
				// A user without write access to the shared folder (/usr/share under Mono) keeps
				// the settings in his own local folder instead.
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Belrera", "DMSIntegration");
				Directory.CreateDirectory(path);
			}
			return path;
		}
	}
}
