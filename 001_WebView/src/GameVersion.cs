/// <summary>
/// The version of the running game (003's Version), and where InitialSetup records the last
/// version run.
/// </summary>
public static class GameVersion {
	public static int CurrentVersionValue => Version.AsInt;

	public const string VersionFullPath = "Internal/version.json";
}
