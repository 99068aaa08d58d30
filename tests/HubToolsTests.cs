using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuplex.WebView;
using Xunit;

/// <summary>
/// The hub's tools on the world map (W14-W21): lesson and sheet browsers, class countdown,
/// behaviour stars and alarm, educator tour, banner and offer, version check, world animations,
/// touch keyboard. Each part is built as its scene or prefab holds it, and the test acts as the user.
/// </summary>
public class HubToolsTests : HostTest
{
    const string Level2 = "https://www.lessons.example/wom-slide-mission-explorer-ENG";

    static string ProfilePath => Path.Combine(UnityHost.DataFolder, "Profile.json");

    static ProfileHandler.ProfileData Saved => JsonUtility.FromJson<ProfileHandler.ProfileData>(File.ReadAllText(ProfilePath));

    /// <summary>The scene's Profile object loads the saved profile (written first when given).</summary>
    static void LoadProfile(string json = null)
    {
        if (json != null) File.WriteAllText(ProfilePath, json);
        new GameObject("Profile").AddComponent<ProfileHandler>();
        UnityHost.Step();
    }

    static Button ButtonOf<T>(T component, string field) => Get<Button>(component, field);

    // ---- W14 lesson and sheet browsers ----

    static void BuildLessonsBar()
    {
        var bar = Ui("Lessons Bar", null);
        bar.SetActive(false);
        var lessons = bar.AddComponent<LessonsLevelsController>();
        // The sidebar's tools bar, which the bar's blocker hands the close to (not woken here).
        var sidebar = Ui("Sidebar", null);
        sidebar.SetActive(false);
        Set(lessons, "ExtraToolsController", sidebar.AddComponent<ExtraToolsController>());
        Set(lessons, "SidebarController", sidebar.AddComponent<SidebarController>());
        for (int level = 1; level <= 4; level++)
            Set(lessons, "buttonLevel" + level, Ui("Level " + level, bar.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        bar.SetActive(true);
    }

    [Fact]
    public void W14_LevelTwoOpensItsLessonInTheBrowserWithBackAndFullscreen()
    {
        LoadProfile();
        BuildLessonsBar();
        UnityHost.Step();

        UnityHost.Click(GameObject.Find("Level 2"));
        UnityHost.RunFrames(4);
        Assert.Equal(new[] { "Dialogs/InlineBrowser" }, UnityHost.Instantiated);
        var browser = UnityEngine.Object.FindObjectOfType<InlineBrowserController>();
        var view = UnityHost.WebViews.Single();
        Assert.Equal(Level2, view.Url);
        Assert.Same(Get<Sprite>(browser, "iconLevel2"), Get<Image>(browser, "levelIcon").sprite);
        Assert.False(Get<Image>(browser, "loadingImage").gameObject.activeSelf);
        var back = ButtonOf(browser, "urlBackButton");
        UnityHost.RunSeconds(1.1f);
        Assert.False(back.interactable);

        UnityHost.WebViewClickLink(view, Level2 + "/slide-3");
        UnityHost.RunSeconds(1.2f);
        Assert.True(back.interactable);
        UnityHost.Click(back.gameObject);
        UnityHost.RunFrames(2);
        Assert.Equal(Level2, view.Url);

        UnityHost.Click(ButtonOf(browser, "fullscreenButton").gameObject);
        Assert.Equal(new[] { Level2 }, UnityHost.OpenedUrls);
        UnityHost.RunSeconds(1.5f);
        Assert.False(Get<GameObject>(browser, "labels").activeSelf);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W14_APopupTakesBackAndFullscreenUntilHomeOrItsCloseRemovesIt()
    {
        LoadProfile();
        InlineBrowserDialog.Create(1);
        UnityHost.RunFrames(4);
        var browser = UnityEngine.Object.FindObjectOfType<InlineBrowserController>();
        var main = UnityHost.WebViews.Single();
        var back = ButtonOf(browser, "urlBackButton");
        var fullscreen = ButtonOf(browser, "fullscreenButton").gameObject;

        UnityHost.WebViewClickLink(main, "https://www.lessons.example/page");
        var popup = UnityHost.WebViewOpenPopup(main, "https://www.lessons.example/quiz");
        UnityHost.RunFrames(4);
        Assert.NotNull(GameObject.Find("WebViewPopup"));
        Assert.Equal("https://www.lessons.example/wom-slide-mission-sailor-ENG", main.Url);
        Assert.False(back.interactable);
        UnityHost.WebViewClickLink(popup, "https://www.lessons.example/quiz/2");
        UnityHost.RunSeconds(1.2f);
        Assert.True(back.interactable);
        UnityHost.Click(fullscreen);
        Assert.Equal("https://www.lessons.example/quiz/2", UnityHost.OpenedUrls.Last());

        // Back goes back in the popup, not in the main view.
        UnityHost.Click(back.gameObject);
        UnityHost.RunFrames(2);
        Assert.Equal("https://www.lessons.example/quiz", popup.Url);
        Assert.Equal(3, UnityHost.WebViewHistory(main).Count);

        // Home drops the popup and reloads the level's page with back off.
        UnityHost.Click(ButtonOf(browser, "homeButton").gameObject);
        UnityHost.RunFrames(2);
        Assert.Null(GameObject.Find("WebViewPopup"));
        Assert.False(back.interactable);
        UnityHost.Click(fullscreen);
        Assert.Equal("https://www.lessons.example/wom-slide-mission-sailor-ENG", UnityHost.OpenedUrls.Last());

        // A popup that asks to close goes too.
        popup = UnityHost.WebViewOpenPopup(main, "https://www.lessons.example/video");
        UnityHost.RunFrames(4);
        UnityHost.WebViewRequestClose(popup);
        UnityHost.RunFrames(2);
        Assert.Null(GameObject.Find("WebViewPopup"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W14_SheetBrowserOpensTheSheetHidesItsLabelsAndClosesOnItsButton()
    {
        LoadProfile();
        var dialog = BrowserDialog.Create();
        UnityHost.RunFrames(4);
        var browser = dialog.GetComponent<BrowserController>();
        var main = UnityHost.WebViews.Single();
        Assert.StartsWith("https://docs.google.com/spreadsheets/", main.Url);
        var popup = UnityHost.WebViewOpenPopup(main, "https://docs.google.com/forms/x");
        UnityHost.RunFrames(4);
        UnityHost.Click(ButtonOf(browser, "fullscreenButton").gameObject);
        Assert.Equal("https://docs.google.com/forms/x", UnityHost.OpenedUrls.Last());
        UnityHost.RunSeconds(2.5f);
        Assert.False(Get<GameObject>(browser, "labels").activeSelf);

        UnityHost.Click(dialog.transform.Find("Close Button").gameObject);
        UnityHost.RunSeconds(0.5f);
        Assert.True(dialog == null);
        Assert.Empty(UnityHost.WebViews);
        Assert.Empty(UnityHost.Errors);
    }
}
