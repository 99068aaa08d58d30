/// <summary>
/// The edition of a game that is installed or launched: Windows installer, Mac App Store (normal or
/// school) or Microsoft Store (normal or school). None means not known.
/// </summary>
public enum AppInstallType
{
    None,
    WindowsStandalone,
    MacAppStore,
    MacAppStoreSchool,
    UWPNormal,
    UWPSchools
}
