using System;

namespace Belrera.Common
{
	/// <summary>
	/// Data shared by every user, such as the preset DMS connections. The appSettings key
	/// "CommonData" replaces the default location.
	/// </summary>
	public static class CommonPaths
	{
		private static readonly Lazy<string> data = new Lazy<string>(() =>
			Paths.folder("CommonData", Environment.SpecialFolder.CommonApplicationData));

		public static string Data
		{
			get { return data.Value; }
		}
	}
}
