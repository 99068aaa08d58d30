/*
 * Holds a custom URL scheme per AppName and opens an app through its scheme. ExecuteAppByDeeplink
 * derives the scheme from the enum name and always returns true, since OpenURL gives no success
 * result.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Debug = UnityEngine.Debug;

public static class AppExecutorByDeeplink
{
    public static readonly Dictionary<AppName, AppInfo> apps = new ()
    {
        {
            AppName.FluteMaster, new AppInfo
            {
                DeepLinkUrl = "flutemaster://"
            }
        },
        {
            AppName.RhythmicVillage, new AppInfo
            {
                DeepLinkUrl = "rhythmicvillage://"
            }
        },
        {
            AppName.CorneliusComposer, new AppInfo
            {
                DeepLinkUrl = "corneliuscomposer://"
            }
        },
        {
            AppName.BabyComposer, new AppInfo
            {
                DeepLinkUrl = "babycomposer://"
            }
        },
        {
            AppName.HelloMusic, new AppInfo
            {
                DeepLinkUrl = "hellomusic://"
            }
        },
        {
            AppName.HarmonyCity, new AppInfo
            {
                DeepLinkUrl = "harmonycity://"
            }
        }, {
            AppName.AstroWhacker, new AppInfo
            {
                DeepLinkUrl = "astrowhacker://"
            }
        }
    };
    
    public static bool ExecuteAppByDeeplink(AppName appName)
    {
        Application.OpenURL(Regex.Replace(appName.ToString(), @"\s+", "").ToLower() + "://");
        return true;
    }
}
