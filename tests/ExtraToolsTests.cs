using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The hub's extra tools (T1-T8, C5): the menus built as the sidebar holds them, each tool opened
/// through its Create from its prefab, and the user's clicks, keys and microphone input.
/// </summary>
public class ExtraToolsTests : HostTest
{
    static string Recordings => Path.Combine(UnityHost.DataFolder, "Recordings");

    /// <summary>The world scene with its profile (recordings under the data folder) loaded.</summary>
    static void BootWorld(string tuner = "Ukulele")
    {
        var profile = new ProfileHandler.ProfileData { recordingsPath = Recordings, tuner = tuner, showedRecorderWarning = true };
        File.WriteAllText(Path.Combine(UnityHost.DataFolder, "Profile.json"), JsonUtility.ToJson(profile));
        UnityHost.Boot(typeof(AppStartup).Assembly, "WorldOfMusic", () => new GameObject("Profile").AddComponent<ProfileHandler>());
        UnityHost.Step();
    }

    static Button Button(object owner, string field) => Get<Button>(owner, field);

    static void Click(object owner, string field) => Assert.True(UnityHost.Click(Button(owner, field).gameObject));

    // ---- T1 ----

    /// <summary>The sidebar's extra tools panel with its two submenus, as the world scene holds them.</summary>
    static ExtraToolsController BuildExtraTools(out DigitalInstrumentsController instruments, out GameObject lessons)
    {
        var root = Ui("Sidebar", null, typeof(Canvas));
        root.SetActive(false);
        var sidebar = root.AddComponent<SidebarController>();
        // The world map's own controller (not these tools') stays asleep.
        var world = Ui("Controller", null);
        world.SetActive(false);
        Set(sidebar, "worldSceneController", world.AddComponent<WorldSceneController>());
        var panel = Ui("Extra Tools", root.transform);
        var tools = panel.AddComponent<ExtraToolsController>();
        var instrumentsWindow = Ui("Digital Instruments Window", root.transform);
        instrumentsWindow.SetActive(false);
        instruments = instrumentsWindow.AddComponent<DigitalInstrumentsController>();
        lessons = Ui("Lessons Levels", root.transform);
        lessons.SetActive(false);
        lessons.AddComponent<LessonsLevelsController>();
        foreach (var (field, name) in new[] { ("buttonDigitalInstruments", "Digital Instruments"), ("buttonLessons", "Lessons") })
        {
            var button = Ui(name, panel.transform, typeof(Image), typeof(Button));
            Set(tools, field, button.GetComponent<Button>());
            Set(sidebar, field == "buttonLessons" ? "lessonsLevelsButton" : "digitalInstrumentsButton", button);
        }
        Set(tools, "digitalInstruments", instrumentsWindow);
        Set(tools, "lessonsLevels", lessons);
        Set(tools, "SidebarController", sidebar);
        Set(sidebar, "sideBarExtraTools", panel);
        Set(sidebar, "digitalInstrumentsWindow", instrumentsWindow);
        Set(sidebar, "lessonsLevels", lessons);
        root.SetActive(true);
        UnityHost.Step();
        return tools;
    }

    [Fact]
    public void T1_ToolButtonsOpenTheirDialogsAndOneSubmenuAtATime()
    {
        BootWorld();
        var tools = BuildExtraTools(out var instruments, out var lessons);

        Click(tools, "buttonDigitalInstruments");
        Assert.True(instruments.gameObject.activeSelf);
        Assert.Equal(0.5f, Button(tools, "buttonDigitalInstruments").GetComponent<Image>().color.a);
        UnityHost.Step();
        Click(instruments, "drumsSequencerButton");
        Click(tools, "buttonLessons");
        Assert.False(instruments.gameObject.activeSelf);
        Assert.True(lessons.activeSelf);
        Assert.Equal(1f, Button(tools, "buttonDigitalInstruments").GetComponent<Image>().color.a);
        Click(tools, "buttonMetronome");
        Click(tools, "buttonAudioRecorder");
        Click(tools, "buttonTuner");
        UnityHost.Step();

        Assert.Equal(new[] { "Dialogs/MiniApps/DrumsSequencer", "Dialogs/MiniApps/Metronome", "Dialogs/MiniApps/AudioRecorder", "Dialogs/MiniApps/Tuner Dialog" },
            UnityHost.Instantiated.Where(p => p.StartsWith("Dialogs/MiniApps/") && !p.EndsWith("Microphone")));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void SubmenuBlockersCloseThemAndResetTheSidebarButtons()
    {
        BootWorld();
        var tools = BuildExtraTools(out var instruments, out var lessons);
        Click(tools, "buttonDigitalInstruments");
        UnityHost.Step();
        Click(instruments, "blocker");
        Assert.False(instruments.gameObject.activeSelf);
        Assert.False(tools.digitalInstrumentsSwitch);
        Assert.Equal(1f, Button(tools, "buttonDigitalInstruments").GetComponent<Image>().color.a);

        Click(tools, "buttonLessons");
        UnityHost.Step();
        Assert.True(tools.isLessonsBarVisible);
        Click(lessons.GetComponent<LessonsLevelsController>(), "blocker");
        Assert.False(lessons.activeSelf);
        Assert.False(tools.isLessonsBarVisible);

        Click(tools, "blocker");
        Assert.False(tools.gameObject.activeSelf);
        Assert.Empty(UnityHost.Errors);
    }
}
