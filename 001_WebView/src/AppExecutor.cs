/*
 * Starts other desktop apps by install route and reports whether they are installed. Every method
 * first indexes the static apps table by AppName, so a name with no entry throws
 * KeyNotFoundException. ExecuteApp calls SearchAppInstallInfo before launching, so install types
 * that lookup does not handle (anything but WindowsStandalone, MacAppStore, UWPNormal and
 * UWPSchools) throw there before any process starts. Windows builds run an executable bundled in
 * StreamingAssets, Mac builds run a bundle under /Applications, and UWP builds hand a package
 * family name to Explorer. A missing Mac bundle goes to RedirectToLinkInstallVersion, which opens
 * a store or web page instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class AppExecutor
{
    /// <summary>
    /// Launch data keyed by AppName. A null field means that route has no identifier for the app,
    /// and IsAppAvailable, SearchAppInstallInfo and the redirect treat null as unavailable, not
    /// installed or nothing to open. Fields left out of an initializer, such as MacStoreId on one
    /// entry, are null as well.
    /// </summary>
    public static readonly Dictionary<AppName, AppInfo> apps = new ()
    {
        {
            AppName.FluteMaster, new AppInfo
            {
                WindowsExecutableName = "Flute Master.exe",
                MacExecutableName = "Flute Master.app",
                WindowsInstallId = "D89189A3-8740-4931-B6CB-3EEE78A8790A",
                UWPNormalVersionId = "Cyrolia.85138480AF17_avrvw92ebwzvp",
                UWPSchoolVersionId = null,
                MacStoreId = "id1473417794",
                MacStoreSchoolId = null
            }
        },
        {
            AppName.RhythmicVillage, new AppInfo
            {
                WindowsExecutableName = "Rhythmic Village.exe",
                MacExecutableName = "Rhythmic Village.app",
                WindowsInstallId = "5DE5E5F9-EFB1-4271-BB03-19244D23679B",
                UWPNormalVersionId = "Cyrolia.RhythmicVillage-LearnMusic_avrvw92ebwzvp",
                UWPSchoolVersionId = null,
                MacStoreSchoolId = null
            }
        },
        {
            AppName.CorneliusComposer, new AppInfo
            {
                WindowsExecutableName = "Cornelius Composer.exe",
                MacExecutableName = "Cornelius Composer.app",
                WindowsInstallId = "F1C7CCBF-EDC0-4906-8A34-818CA839821F",
                UWPNormalVersionId = "Cyrolia.CorneliusComposer_avrvw92ebwzvp",
                UWPSchoolVersionId = "Cyrolia.CorneliusComposerforSchools_avrvw92ebwzvp",
                MacStoreId = "id1441976944",
                MacStoreSchoolId = "id1483073255"
            }
        },
        {
            AppName.BabyComposer, new AppInfo
            {
                WindowsExecutableName = "Baby Composer.exe",
                MacExecutableName = "Baby Composer.app",
                WindowsInstallId = "DC1AAF4A-4CDB-4563-99A0-76D5E91210D4",
                UWPNormalVersionId = "Cyrolia.BabyComposer-Becomethenextmusicprodigy_avrvw92ebwzvp",
                UWPSchoolVersionId = null,
                MacStoreId = "id1407303705",
                MacStoreSchoolId = null
            }
        },
        {
            AppName.HelloMusic, new AppInfo
            {
                WindowsExecutableName = "Hello Music.exe",
                MacExecutableName = "Hello Music.app",
                WindowsInstallId = "6E0ACA93-A724-42A4-AC42-A417D02C167C",
                UWPNormalVersionId = "Cyrolia.HelloMusic_avrvw92ebwzvp",
                UWPSchoolVersionId = null,
                MacStoreId = "id1395323207",
                MacStoreSchoolId = null
            }
        },
        {
            AppName.HarmonyCity, new AppInfo
            {
                WindowsExecutableName = "Harmony City.exe",
                MacExecutableName = "Harmony City.app",
                WindowsInstallId = null,
                UWPNormalVersionId = null,
                UWPSchoolVersionId = null,
                MacStoreId = null,
                MacStoreSchoolId = null
            }
        }, {
            AppName.AstroWhacker, new AppInfo
            {
                WindowsExecutableName = "Astro Whacker.exe",
                MacExecutableName = "Astro Whacker.app",
                WindowsInstallId = null,
                UWPNormalVersionId = null,
                UWPSchoolVersionId = null,
                MacStoreId = null,
                MacStoreSchoolId = null
            }
        }
    };
    
    public static bool IsAppAvailable(AppName appName, AppInstallType appInstallType)
    {
        // Only Harmony City depends on the install type; every other app is always available
        var appInfo = apps[appName];

        switch (appName)
        {
            case AppName.HarmonyCity:
                switch (appInstallType)
                {
                    case AppInstallType.WindowsStandalone:
                        return appInfo.WindowsExecutableName != null;
                    case AppInstallType.MacAppStore:
                        return appInfo.MacExecutableName != null;
                    // The school Mac type checks the same executable name as the normal Mac store
                    // type, not MacStoreSchoolId, so for HarmonyCity both give true.
                    case AppInstallType.MacAppStoreSchool:
                        return appInfo.MacExecutableName != null;
                    case AppInstallType.UWPNormal:
                        return appInfo.UWPNormalVersionId != null;
                    case AppInstallType.UWPSchools:
                        return appInfo.UWPSchoolVersionId != null;
                    case AppInstallType.None:
                        return false;
                    default:
                        return false;
                }
            default:
                return true;
        }
    }

    /// <summary>
    /// Returns true on every path that does not throw, including when a Mac bundle is missing and a
    /// store page is opened instead, so callers learn of a failure only through exceptions from the
    /// lookups or from Process.Start.
    /// </summary>
    public static bool ExecuteApp(AppName appName, AppInstallType appInstallType)
    {
        // Search in the app info centre
        var appInfo = apps[appName];
    
        // Look up the install info for the app
        SearchAppInstallInfo(appName, appInstallType);
    
        // Convert app name to lowercase with hyphens for executing it's name correctly
        var appNameLower = ConvertAppNameToLowerCaseWithHyphens(appName.ToString());

        switch (appInstallType)
        {
            // For an AppName AbcDef the path is StreamingAssets, then the bundled apps folder,
            // then abc-def, then WindowsExecutableName.
            case AppInstallType.WindowsStandalone:
                Debug.Log("App Pack Version");
                // Windows games are launched from the bundled "cyrolia-apps" folder, not from the
                // install location recorded in the registry.
                var appPath = Path.Combine(Application.streamingAssetsPath, "cyrolia-apps", appNameLower, appInfo.WindowsExecutableName);
                Debug.Log("Path: " + appPath);
                Process.Start(appPath);
                return true;

            case AppInstallType.MacAppStore:
                Debug.Log("/Applications/" + appInfo.MacExecutableName);
                // A .app bundle is a directory, so Directory.Exists is the presence check; only
                // the fixed /Applications location is looked at.
                if (Directory.Exists("/Applications/" + appInfo.MacExecutableName))
                {
                    // Splitting on '.' gives the bundle name without its extension, e.g. "Some
                    // Game.app" gives "Some Game", which is taken as the binary name under
                    // Contents/MacOS; a bundle name with a second dot is cut at the first one.
                    var appArguments = appInfo.MacExecutableName.ToString().Split(new char[] { '.' });
                    Debug.Log(appArguments[0]);
                    var process = new Process();
                    // Baby Composer is started through its .app path itself (by macOS's "open"),
                    // while every other game runs the binary inside the bundle.
                    switch (appArguments[0])
                    {
                        case "Baby Composer":
                            process.StartInfo.FileName = "open";
                            process.StartInfo.ArgumentList.Add("/Applications/" + appInfo.MacExecutableName);
                            break;
                        default:
                            process.StartInfo.FileName = "/Applications/" + appInfo.MacExecutableName +
                                                         "/Contents/MacOS/" + appArguments[0];
                            break;
                    }

                    // With shell execution off, the file name must be an executable file, which is
                    // why the inner MacOS binary path (or "open" for the bundle) is run.
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                }
                else
                    RedirectToLinkInstallVersion(appName, AppInstallType.MacAppStore);
                return true;

            case AppInstallType.UWPNormal:
                // Explorer's shell:AppsFolder path takes the package family name followed by !App,
                // the application id inside the package; unlike SearchAppInstallInfo, no install
                // check is made here.
                Process.Start("explorer.exe", "shell:AppsFolder\\" + appInfo.UWPNormalVersionId + "!App");
                return true;

            case AppInstallType.UWPSchools:
                Process.Start("explorer.exe", "shell:AppsFolder\\" + appInfo.UWPSchoolVersionId + "!App");
                return true;
            
            default:
                // Install types other than the four above have already thrown inside
                // SearchAppInstallInfo, so this branch is only a guard.
                throw new Exception(string.Format($"ERROR: Unknown {nameof(appInstallType)} {appInstallType} in switch statement!"));
        }
    }

    /// <summary>
    /// Puts a hyphen before each capital letter except the first and lowercases every character:
    /// "AbcDef" gives "abc-def", and a run of capitals is split letter by letter, so "ABc" gives
    /// "a-bc".
    /// </summary>
    private static string ConvertAppNameToLowerCaseWithHyphens(string appName)
    {
        var appNameWithHyphens = new StringBuilder();
        for (int i = 0; i < appName.Length; i++)
        {
            if (i > 0 && char.IsUpper(appName[i]))
            {
                appNameWithHyphens.Append('-');
            }
            appNameWithHyphens.Append(char.ToLower(appName[i]));
        }
        return appNameWithHyphens.ToString();
    }
    
    /// <summary>
    /// Never returns null: each route fills in an installed result only when its identifier is
    /// present and its check succeeds, and every other outcome falls through to a not-installed
    /// result below.
    /// </summary>
    public static AppInstallInfo SearchAppInstallInfo(AppName appName, AppInstallType appInstallType)
    {
        AppInstallInfo appInstallInfo = null;

        var appInfo = apps[appName];
        
        switch (appInstallType)
        {
            case AppInstallType.WindowsStandalone:
                // The key name is WindowsInstallId wrapped in braces plus an _is1 suffix, under
                // the 32-bit view of the uninstall list on HKEY_LOCAL_MACHINE; a null id skips the
                // registry read by short-circuit.
                if (appInfo.WindowsInstallId != null && RegistryEditorSearcher.GetAppInstalledPath("SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{" + appInfo.WindowsInstallId + "}_is1", "InstallLocation", out string path))
                {
                    appInstallInfo = new WindowsAppInstallInfo
                    {
                        IsInstalled = true,
                        InstallPath = path
                    };
                }

                break;
            
            case AppInstallType.MacAppStore:
                // The Mac route counts an app as installed whenever it has an executable name,
                // without looking in /Applications; ExecuteApp does that directory check itself.
                if (appInfo.MacExecutableName != null)
                {
                    appInstallInfo = new AppInstallInfo
                    {
                        IsInstalled = true
                    };
                    break;
                }
                break;
            
            case AppInstallType.UWPNormal:
                if (appInfo.UWPNormalVersionId != null && IsUWPAppInstalled(appInfo.UWPNormalVersionId))
                {
                    appInstallInfo = new AppInstallInfo
                    {
                        IsInstalled = true
                    };
                }
                break;

            case AppInstallType.UWPSchools:
                if (appInfo.UWPSchoolVersionId != null && IsUWPAppInstalled(appInfo.UWPSchoolVersionId))
                {
                    appInstallInfo = new AppInstallInfo
                    {
                        IsInstalled = true
                    };
                }
                break;
            
            default:
                throw new Exception(string.Format($"ERROR: Unknown {nameof(appInstallType)} {appInstallType} in switch statement!"));
        }

        if (appInstallInfo == null)
        {
            // The fallback is a WindowsAppInstallInfo with a null InstallPath on every route, so a
            // type check on the result does not tell the route apart.
            appInstallInfo = new WindowsAppInstallInfo
            {
                IsInstalled = false
            };
        }
        return appInstallInfo;
    }

    /// <summary>
    /// Opens a page where the app can be obtained: a web page named after the AppName for Windows,
    /// the Microsoft Store page by package family name for UWP, and the App Store listing by store
    /// id for Mac. Each case opens nothing when its identifier is null, and MacAppStoreSchool and
    /// None match no case.
    /// </summary>
    private static void RedirectToLinkInstallVersion(AppName appName, AppInstallType appInstallType)
    {
        Debug.Log("Redirect");
        var appInfo = apps[appName];
        switch (appInstallType)
        {
            case AppInstallType.WindowsStandalone:
                if (appInfo.WindowsExecutableName != null)
                {
                    // The page name is the raw enum name, e.g. AbcDef, with no lowercasing or
                    // hyphens.
                    Application.OpenURL("https://cyrolia.com/" + appName);
                }
                break;
            
            case AppInstallType.UWPNormal:
                if (appInfo.UWPNormalVersionId != null)
                {
                    Application.OpenURL("ms-windows-store://pdp/?PFN=" + appInfo.UWPNormalVersionId);
                }
                break;

            case AppInstallType.UWPSchools:
                if (appInfo.UWPSchoolVersionId != null)
                {
                    Application.OpenURL("ms-windows-store://pdp/?PFN=" + appInfo.UWPSchoolVersionId);
                }
                break;

            case AppInstallType.MacAppStore:
                // HarmonyCity has no Mac store ids, so it is skipped here and gets its own page
                // after the switch.
                if (appName.ToString() != "HarmonyCity")
                {
                    // Educator profiles are sent to the school listing; games with a null school
                    // ID send them to the normal listing.
                    if (ProfileHandler.loadedProfileData.userType == "Educator")
                        Application.OpenURL("https://apps.apple.com/app/apple-store-id/" +
                                            (appInfo.MacStoreSchoolId ?? appInfo.MacStoreId));
                    else
                        Application.OpenURL("https://apps.apple.com/app/apple-store-id/" +
                                            appInfo.MacStoreId);
                }
                break;
        }
        // Runs after the switch for any install type.
        if (appName.ToString() == "HarmonyCity")
        {
            Application.OpenURL("https://cyrolia.com/harmonycity");
        }
    }

    /// <summary>
    /// Looks for a folder named by the package family name under the user's LocalApplicationData
    /// Packages folder; only the folder's existence is checked.
    /// </summary>
    private static bool IsUWPAppInstalled(string appId)
    {
        return Directory.Exists(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages"), appId));
    }

    
}
