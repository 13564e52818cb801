namespace Belrera.Common
{
	/// <summary>
	/// The environment a build is meant for (appSettings key "EnvironmentType").
	/// </summary>
	public enum EnvironmentType
	{
		Unknown,
		Development,
		Test,
		Production
	}

	/// <summary>
	/// The configuration a build was made with (appSettings key "BuildType").
	/// </summary>
	public enum BuildType
	{
		Unknown,
		Debug,
		Release
	}
}
