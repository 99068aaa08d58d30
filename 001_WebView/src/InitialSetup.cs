/*
 * Boot step that records which version the game last ran under and rewrites the version file when
 * it differs from the current one. It then sets up settings, user data and the muji pool, and
 * waits for the Unity splash screen before loading the Intro scene. LastRunVersion stays in a
 * static for later steps, and 0 means no version file was found.
 */
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitialSetup : MonoBehaviour {
	public static int LastRunVersion;

	private System.Collections.IEnumerator Start () {
		updateVersion();
		setupSettings();

		Userdata.Initialize();
		MujiPool.InitializeMujiPool();

		// Wait for the Unity splash screen to end before loading anything
		yield return new WaitUntil(() => UnityEngine.Rendering.SplashScreen.isFinished);

		SceneManager.LoadScene("Intro");
	}

	private static void updateVersion () {
		int lastRunVersion = loadLastRunVersion();
		LastRunVersion = lastRunVersion;

		// The version file is written only when the stored version differs from the current one.
		if (lastRunVersion != GameVersion.CurrentVersionValue) {
			runCompatibilityUpdates(lastRunVersion);

			const string folder = "Internal";
			var path = folder+"/version.json";

			string versionText = JsonConvert.SerializeObject(
				new SerializableGameVersion {
					Value = GameVersion.CurrentVersionValue,
				},
				Formatting.Indented
			);

			UnifiedIO.Directory.Create(folder);
			UnifiedIO.File.WriteText(path, versionText);
		}
	}

	private static int loadLastRunVersion () {
		string text = null;
		if (UnifiedIO.File.Exists(GameVersion.VersionFullPath)) {
			text = UnifiedIO.File.ReadText(GameVersion.VersionFullPath);
		}

		// A missing file gives version 0, which the intro treats as a first run.
		if (text == null) {
			return 0;
		}

		var serializable = JsonConvert.DeserializeObject<SerializableGameVersion>(text);
		return serializable.Value;
	}

	private static void runCompatibilityUpdates (int lastRunVersion) {
	}

	private static void setupSettings () {
		DOTween.Init();

		FramerateManager.PerformanceMode();

		// Prevent screen from dimming (on mobile)
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
}
