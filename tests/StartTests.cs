/*
 * Boots each app through the test host and checks where its first scene leads: the hub with no
 * profile, the hub with a saved profile in both editions, and the Muji app's initial setup.
 * RunSeconds and RunFrames advance the host's time so the scheduled scene loads happen. Each test
 * then reads the host's list of loaded scenes and the files written under DataFolder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : HostTest
{
    [Fact]
    public void P1_HubFirstRunGoesToLanguageSetup()
    {
        BootHub();
        UnityHost.RunSeconds(1.5f);

        Assert.Equal("Setup Language", UnityHost.ScenesLoaded.Last());
        // A first run writes a new profile file and leaves loaded profile data in memory, even
        // though no profile was set up.
        Assert.True(File.Exists(Path.Combine(UnityHost.DataFolder, "Profile.json")));
        Assert.NotNull(ProfileHandler.loadedProfileData);
    }

    [Fact]
    public void P1_HubWithFinishedProfileGoesToSplash_AndTheEditionToItsSplash()
    {
        File.WriteAllText(Path.Combine(UnityHost.DataFolder, "Profile.json"), "{\"Name\":\"Ana\",\"isProfileCreated\":true}");
        BootHub();
        // At 0.9 seconds only AppStartup has loaded. The splash arrives by 1.2 seconds, so the
        // extra 0.3-second step brackets its delay.
        UnityHost.RunSeconds(0.9f);
        Assert.Equal(new[] { "AppStartup" }, UnityHost.ScenesLoaded);
        UnityHost.RunSeconds(0.3f);
        Assert.Equal("Splash", UnityHost.ScenesLoaded.Last());
        Assert.Equal("Ana", ProfileHandler.loadedProfileData.Name);

        UnityHost.Reset();
        // The flag is set after Reset and before the second boot, so the same start path is sent
        // to the other edition's splash.
        AppMode.isZalnoRixVersion = true;
        BootHub();
        UnityHost.RunSeconds(1.2f);
        Assert.Equal("JP Splash", UnityHost.ScenesLoaded.Last());
    }

    [Fact]
    public void P2_MujiWritesItsVersionFileAndGoesToIntro()
    {
        UnityHost.Boot(typeof(InitialSetup).Assembly, "InitialSetup", () => new GameObject("InitialSetup").AddComponent<InitialSetup>());
        UnityHost.RunFrames(3);

        Assert.Equal("Intro", UnityHost.ScenesLoaded.Last());
        // InitialSetup writes its version number into Internal/version.json and creates the
        // userdata file beside it within three frames.
        Assert.Contains("10003", File.ReadAllText(Path.Combine(UnityHost.DataFolder, "Internal", "version.json")));
        Assert.Equal(0, InitialSetup.LastRunVersion);
        Assert.True(File.Exists(Path.Combine(UnityHost.DataFolder, "Internal", "userdata")));
        Assert.Empty(UnityHost.Errors);
    }
}
