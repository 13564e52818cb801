/*
 * Builds one shared snapshot of build metadata, read from application config settings and the
 * WinForms product version, and substitutes Unknown, "unknown" or 0.0 for anything missing or
 * unparseable. The private constructor runs only through the lazy Instance, so every caller sees
 * the same values. Data-contract and XML serialization emit Version as a string.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml.Serialization;
namespace Belrera.Common;

[DataContract(Namespace = "")]
public record BuildInfo
{
    private BuildInfo()
    {
        // A missing value or a name that matches no enum member leaves the environment as Unknown.
        if (!Enum.TryParse(ApplicationConfigSettings.Instance["EnvironmentType"],
                out EnvironmentType environmentType))
        {
            environmentType = EnvironmentType.Unknown;
        }

        EnvironmentType = environmentType;

        if (!Enum.TryParse(ApplicationConfigSettings.Instance["BuildType"], out BuildType buildType))
        {
            buildType = BuildType.Unknown;
        }

        BuildType = buildType;

        string branchname = ApplicationConfigSettings.Instance["BranchName"];
        // A null, empty or whitespace-only setting becomes the literal "unknown".
        BranchName = string.IsNullOrWhiteSpace(branchname) ? "unknown" : branchname;

        string commithash = ApplicationConfigSettings.Instance["CommitHash"];
        CommitHash = string.IsNullOrWhiteSpace(commithash) ? "unknown" : commithash;

        string buildDate = ApplicationConfigSettings.Instance["BuildDate"];
        BuildDate = string.IsNullOrWhiteSpace(buildDate) ? "unknown" : buildDate;

        // A suffix such as "-beta" or "+<commit hash>" is cut off before parsing; a version that
        // still does not parse gives 0.0.
        Version = Version.TryParse(Application.ProductVersion.Split('-', '+')[0], out Version version) ? version : new Version(0, 0);
    }

    [DataMember] public EnvironmentType EnvironmentType { get; private init; }
    [DataMember] public BuildType BuildType { get; private init; }
    [DataMember] public string BranchName { get; private init; }
    [DataMember] public string CommitHash { get; private init; }
    [DataMember] public string BuildDate { get; private init; }

    [XmlIgnore]
    [IgnoreDataMember]
    public Version Version { get; private init; }

    [XmlElement("Version")][DataMember(Name = "Version")]
    public string VersionString { get => Version.ToString(); private set { } }
    public static BuildInfo Instance => _instance.Value;
    /// <summary>
    /// Lazy's default thread-safe mode builds the snapshot once, on the first read of Instance.
    /// </summary>
    private static Lazy<BuildInfo> _instance = new(() => new BuildInfo());
}
