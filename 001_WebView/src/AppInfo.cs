/// <summary>
/// Plain data holders: AppInfo keeps one app's launch identifiers, null where absent;
/// AppInstallInfo reports installation, and WindowsAppInstallInfo adds the registry install path.
/// </summary>
public class AppInfo
{
    public string WindowsExecutableName;
    public string MacExecutableName;
    public string WindowsInstallId;
    public string UWPNormalVersionId;
    public string UWPSchoolVersionId;
    public string MacStoreId;
    public string MacStoreSchoolId;
    public string DeepLinkUrl;
}

public class AppInstallInfo
{
    public bool IsInstalled;
}

public class WindowsAppInstallInfo : AppInstallInfo
{
    public string InstallPath;
}
