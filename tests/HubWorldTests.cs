using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The hub's world map and what it opens (W8-W13): the scene's controllers are built as the scene
/// holds them, the dialogs open through their Create, and the test acts as the user.
/// </summary>
public class HubWorldTests : HostTest
{
    static string ProfilePath => Path.Combine(UnityHost.DataFolder, "Profile.json");

    static ProfileHandler.ProfileData Saved => JsonUtility.FromJson<ProfileHandler.ProfileData>(File.ReadAllText(ProfilePath));

    /// <summary>The scene's "Profile" object loads the saved profile (written first if given).</summary>
    static void LoadProfile(string json = null)
    {
        if (json != null) File.WriteAllText(ProfilePath, json);
        new GameObject("Profile").AddComponent<ProfileHandler>();
        UnityHost.Step();
    }

    static TextMeshProUGUI Text(Component dialog, string field) => Get<TextMeshProUGUI>(dialog, field);

    static string[] AppButtons = { "buttonBabyComposer", "buttonHelloMusic", "buttonRhythmicVillage", "buttonFluteMaster",
        "buttonCorneliusComposer", "buttonHarmonyCity", "buttonAstroWhack" };

    /// <summary>
    /// The world map: its controller on "Controller", the app buttons, the notifications (welcome
    /// and the balloon), the click blocker, the planets, the tour and the countdown.
    /// </summary>
    static WorldSceneController BuildWorld()
    {
        var root = Ui("WorldOfMusic", null, typeof(Canvas));
        root.SetActive(false);
        var transitions = root.AddComponent<SceneTransitions>();
        var world = Ui("Controller", root.transform).AddComponent<WorldSceneController>();
        Set(world, "SceneTransitions", transitions);
        Set(world, "whiteOverlay", Ui("White Overlay", root.transform, typeof(Image)));
        foreach (var field in AppButtons.Concat(new[] { "buttonLinkZalnorix", "buttonPortal", "buttonYoutube" }))
            Set(world, field, Ui(field, root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        foreach (var field in new[] { "buttonBehaviourGoodPlanet", "buttonBehaviourBadPlanet" })
            Set(world, field, Ui(field, root.transform, typeof(Image), typeof(Button), typeof(ButtonAddons)).GetComponent<Button>());

        var notifications = Ui("Notifications", root.transform);
        notifications.SetActive(false);
        Ui("Welcome Balloon", notifications.transform);
        var balloon = Ui("Notification Balloon", notifications.transform);
        balloon.SetActive(false);
        var tour = Ui("Educator Tour", root.transform);
        tour.SetActive(false);
        Set(balloon.AddComponent<NotificationBalloonsController>(), "educatorTour", tour.AddComponent<EducatorTour>());
        Set(world, "notifications", notifications);
        Set(world, "notificationBalloonsController", balloon.GetComponent<NotificationBalloonsController>());
        Set(world, "educatorTourObj", tour);
        Set(world, "ambienceSound", Ui("Ambience Sound", null, typeof(AudioSource)));
        var blocker = Ui("Wom Click Blocker", root.transform, typeof(Image), typeof(Button));
        blocker.SetActive(false);
        Set(world, "womClickBlocker", blocker);
        var countdown = Ui("Countdown", root.transform);
        countdown.SetActive(false);
        Set(world, "countdownObj", countdown);
        root.SetActive(true);
        return world;
    }

    // ---- W8 world map ----

    [Fact]
    public void W8_AppButtonOpensPreDialogWithNotificationAndBlocker()
    {
        LoadProfile("{\"Name\":\"Ana\",\"userType\":\"Student\",\"isProfileCreated\":true}");
        var world = BuildWorld();
        UnityHost.RunFrames(2);

        UnityHost.Click(GameObject.Find("buttonBabyComposer"));

        Assert.Equal(new[] { "Dialogs/App Pre Dialog" }, UnityHost.Instantiated);
        var dialog = UnityEngine.Object.FindObjectOfType<AppPreDialog>();
        var tags = Language.Get("bc-tags").Split('/');
        Assert.Equal("Baby Composer", Text(dialog, "appNameText").text);
        Assert.Equal(Language.Get("bc-tagline"), Text(dialog, "appTaglineText").text);
        Assert.Equal((tags[0], tags[1], tags[2]), (Text(dialog, "appTag1Text").text, Text(dialog, "appTag2Text").text, Text(dialog, "appTag3Text").text));
        Assert.Equal(new Vector3(100, 200, 0), Get<GameObject>(dialog, "dialogBase").transform.localPosition);
        Assert.Same(world.iconBC, Get<Image>(dialog, "appIconImage").sprite);
        Assert.Equal(Language.Get("play-now"), dialog.transform.Find("Play Now Button/Button Text").GetComponent<TextMeshProUGUI>().text);
        Assert.True(GameObject.Find("Wom Click Blocker").activeSelf);
        var balloon = GameObject.Find("Notification Balloon").GetComponent<NotificationBalloonsController>();
        Assert.Equal(Language.Get("notification-game-bc").Replace("<br>", "\n"), balloon.messageText.text);

        UnityHost.RunFrames(2);
        UnityHost.Click(dialog.transform.Find("Close Button").gameObject);
        UnityHost.RunSeconds(0.5f);
        Assert.True(dialog == null);
        Assert.Null(GameObject.Find("Wom Click Blocker"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W8_PlanetsAndTourOnlyForEducators_LinksAndCountdown()
    {
        LoadProfile("{\"userType\":\"Educator\"}");
        var world = BuildWorld();
        var countdown = Get<GameObject>(world, "countdownObj");
        UnityHost.RunFrames(2);
        Assert.True(world.buttonBehaviourBadPlanet.interactable && world.buttonBehaviourBadPlanet.GetComponent<ButtonAddons>().enabled);
        Assert.True(Get<GameObject>(world, "educatorTourObj").activeSelf);
        Assert.False(GameObject.Find("buttonLinkZalnorix") != null);
        Assert.Equal(Vector3.zero, countdown.transform.localScale);
        UnityHost.RunSeconds(0.8f);
        Assert.True(countdown.activeSelf);
        Assert.Equal(Vector3.one, countdown.transform.localScale);
        UnityHost.Click(GameObject.Find("buttonYoutube"));
        Assert.Equal(new[] { "https://www.youtube.com/c/ExampleMusicChannel" }, UnityHost.OpenedUrls);

        // A student in the partner edition: no planets, no tour, the partner link shows.
        UnityHost.Reset();
        AppMode.isZalnoRixVersion = true;
        LoadProfile("{\"userType\":\"Student\"}");
        world = BuildWorld();
        UnityHost.RunFrames(2);
        Assert.False(world.buttonBehaviourGoodPlanet.interactable || world.buttonBehaviourGoodPlanet.GetComponent<ButtonAddons>().enabled);
        Assert.False(Get<GameObject>(world, "educatorTourObj").activeSelf);
        UnityHost.Click(GameObject.Find("buttonLinkZalnorix"));
        Assert.Equal(new[] { "https://www.partner-site.example/" }, UnityHost.OpenedUrls);
    }
}
