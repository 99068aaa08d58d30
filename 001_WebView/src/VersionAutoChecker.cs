/*
 * Checks at startup whether a newer build exists by downloading a text file and comparing its
 * contents with Application.version. On success it records today as the last online date and
 * offers an update; when the server text is "x" or "X", it instead opens the download and quits.
 * On failure it falls back to an offline grace period measured from that saved date. The async
 * request fills fields that the coroutines read after a 1.5 second wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class VersionAutoChecker : MonoBehaviour
{
    public bool foundUpdate = false;
    string updatedVersion;
    string deviceVersion;

    public string versionUrl = "https://updates.example/womlauncher/versionchecker/beta/standalone_win.txt?";

    public void Start()
    {
        // A random number from 0 to 99999998 is appended to the query, so each launch requests a
        // differently spelled URL and is less likely to get a cached copy.
        versionUrl = versionUrl + UnityEngine.Random.Range(0, 99999999);
        CheckVersion();
    }

    async public void CheckVersion()
    {
        var www = new UnityWebRequest(versionUrl);
        // Two-second timeout; a timeout counts as a network error and takes the offline path.
        www.timeout = 2;
        www.downloadHandler = new DownloadHandlerBuffer();

        await www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            foundUpdate = false;
            Debug.Log("Can't get version from server.");

            StartCoroutine(ProcessOfflineMode());
        }
        else
        {
            try
            {
                updatedVersion = www.downloadHandler.text;
                deviceVersion = Application.version;

                // Any text that differs from the app version counts as an update, including
                // surrounding whitespace or a trailing newline.
                if (updatedVersion != deviceVersion)
                {
                    foundUpdate = true;
                }
                else
                {
                    foundUpdate = false;
                }

                // An empty body or an HTML page skips version handling entirely, so no dialog is
                // shown and no last-online date is written.
                if (updatedVersion != "" && !updatedVersion.StartsWith("<!DOCTYPE html>"))
                {
                    StartCoroutine(ProcessAppVersions());
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
                foundUpdate = false;
                Debug.Log("Can't get version from server.");

                StartCoroutine(ProcessOfflineMode());
            }
        }
    }

    IEnumerator ProcessAppVersions()
    {
        yield return new WaitForSeconds(1.50f);
        Debug.Log("UPDATED VERSION: " + updatedVersion + "| DEVICE VERSION: " + Application.version);

        if (updatedVersion != "")
        {
            ProfileHandler.loadedProfileData.dateLastTimeInternetConnected = DateTime.Now.ToString("yyyy/MM/dd");
            ProfileHandler.SaveDataToJson();

            // A real new version only offers the download; the "x" marker is handled by the block
            // below.
            if (foundUpdate && updatedVersion != "x" && updatedVersion != "X")
            {
                AppMessageDialog.Create(Language.Get("version-new-found"), Language.Get("version-update")
                    , () => { OpenWomUrl(); }
                    , null
                    );
            }

            if (foundUpdate)
            {
                if (updatedVersion == "X" || updatedVersion == "x")
                {
                    // Both dialog callbacks open the installer download and quit after 1.5
                    // seconds, so either choice ends the app.
                    AppMessageDialog.Create(Language.Get("version-outdated")
                        , null
                        , () => { StartCoroutine(OpenWomUrlAndCloseApp()); }

                        , () => { StartCoroutine(OpenWomUrlAndCloseApp()); }
                        );
                }
            }
        }
    }

    private void OpenWomUrl()
    {
        Application.OpenURL("https://downloads.example/wom-download/builds/World%20of%20Music%20Installer%20(Windows).exe");
    }

    IEnumerator OpenWomUrlAndCloseApp()
    {
        Application.OpenURL("https://downloads.example/wom-download/builds/World%20of%20Music%20Installer%20(Windows).exe");
        yield return new WaitForSeconds(1.50f);
        Application.Quit();
    }

    IEnumerator CloseApp()
    {
        Application.Quit();
        yield return null;
    }

    IEnumerator ProcessOfflineMode()
    {
        yield return new WaitForSeconds(1.50f);

        if (ProfileHandler.loadedProfileData.dateLastTimeInternetConnected == "")
        {
            ProfileHandler.loadedProfileData.dateLastTimeInternetConnected = DateTime.Now.ToString("yyyy/MM/dd");
            ProfileHandler.SaveDataToJson();
        }

        yield return new WaitForSeconds(1f);
        // The stored date has no time part, so it parses as midnight. For example, a date saved 10
        // days and some hours ago truncates to 10, and the message shows 5 days left; 15 days or
        // more shows the outdated dialog and quits.
        DateTime dateTime = DateTime.Parse(ProfileHandler.loadedProfileData.dateLastTimeInternetConnected);
        DateTime now = DateTime.Now;

        if (now > dateTime)
        {
            int daysDifference = (int)now.Subtract(dateTime).TotalDays;
            Debug.Log(daysDifference);

            if (daysDifference >= 15)
            {
                // The banner date is set in memory only; this method saves the profile only in the
                // branch where the stored date was empty.
                ProfileHandler.loadedProfileData.dateLastTimeBannerShowed = now.ToString("yyyy/MM/dd");

                AppMessageDialog.Create(Language.Get("version-outdated")
                        , null
                        , () => { StartCoroutine(CloseApp()); }

                        , () => { StartCoroutine(CloseApp()); }
                        );
            }
            else
            {
                AppMessageDialog.Create(Language.Get("version-cant-check-updates") + (15 - daysDifference) + "</b>", null, null, null);
            }
        }
        else
        {
            // A saved date that is not earlier than now shows the time-limit dialog, and both of
            // its choices open the download and quit.
            AppMessageDialog.Create(Language.Get("version-offline-timelimit")
                , null
                , () => { StartCoroutine(OpenWomUrlAndCloseApp()); }

                , () => { StartCoroutine(OpenWomUrlAndCloseApp()); }
                );
        }
        yield return null;
    }
}
