/*
 * Holds tuning values for chord detection, pitch recognition and game control in one static
 * Instance deserialized from JSON. Load reads config.json from StreamingAssets only while Instance
 * is null. If the loaded config names a ConfigServerUrl, Load then fetches that URL, and the
 * server's JSON can replace Instance. Every parse goes through DeserializeConfig. A failed parse
 * or fetch only logs, which leaves Instance as it was, possibly null.
 */
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Converters;
using System.Threading.Tasks;

/// <summary>
/// Config object
/// This file holds values defined in config.json located in StreamingAssets
/// </summary>
public class Config {
    public static Config Instance { get; private set; }

    /// <summary>
    /// When true in the parsed JSON, DeserializeConfig drops that config and keeps the current
    /// Instance.
    /// </summary>
    public bool ShouldDiscard = false; // if it should be discarded

    public ChordDetectionData ChordDetection = new ChordDetectionData();

    public PitchesRecognizerData PitchesRecognizer = new PitchesRecognizerData();

    public GameControllerData GameController = new GameControllerData();

    /// <summary>
    /// Read by Load after the file step; a later config with this field empty inherits the previous
    /// value in DeserializeConfig.
    /// </summary>
    public string ConfigServerUrl = null;

    /// <summary>
    /// Because this is async void, callers cannot await it; right after it returns, Instance may
    /// still be null or may hold only the file values.
    /// </summary>
    public static async void Load() {
        if (Instance == null) {
            await LoadFromStreamingAssetsFile("config.json");
        }
        if (Instance != null && Instance.ConfigServerUrl != null) {
            await LoadFromServer_Routine(Instance.ConfigServerUrl);
        }
    }

    private static async Task LoadFromStreamingAssetsFile(string fileName) {
        string path = Application.streamingAssetsPath + "/" + fileName;
        // A streaming assets path that is a URL cannot be read with System.IO, so it is fetched
        // with a web request instead.
        if (path.Contains("://")) {
            await LoadFromServer_Routine(path);
        } else {
            LoadFromFile(path);
        }
    }

    private static void LoadFromFile(string path) {
        if (!System.IO.File.Exists(path)) {
            Debug.LogError("DOES NOT EXIST: " + path);
            return;
        }
        DeserializeConfig(System.IO.File.ReadAllText(path));
    }

    private static async Task LoadFromServer_Routine(string url) {
        using UnityWebRequest uw = UnityWebRequest.Get(url);
        await uw.SendWebRequest();

        // A network or HTTP error, any status other than 200, or an empty body each log the URL
        // and leave Instance unchanged.
        if (uw.isNetworkError || uw.isHttpError || uw.responseCode != 200 || string.IsNullOrEmpty(uw.downloadHandler?.text)) {
            Debug.LogError("DOES NOT EXIST: " + url);
        } else {
            DeserializeConfig(uw.downloadHandler.text);
        }
    }

    private static void DeserializeConfig(string configContents) {
        try {
            // StringEnumConverter lets enum fields such as ThresholdType appear as names in the
            // JSON; fields absent from the JSON keep their initializers or C# defaults.
            Config config = JsonConvert.DeserializeObject<Config>(configContents, new StringEnumConverter());
            if (config.ShouldDiscard) {
                return;
            }
            // Keeps the known server URL when a replacement config omits it, so a server config
            // need not repeat its own address.
            if (Instance != null && string.IsNullOrEmpty(config.ConfigServerUrl)) {
                config.ConfigServerUrl = Instance.ConfigServerUrl;
            }
            Instance = config;
            // Re-serializes the accepted config for the log, showing the values after defaults are
            // applied.
            string json = JsonConvert.SerializeObject(Instance, Formatting.Indented, new StringEnumConverter());
            Debug.Log("CONFIG LOADED\n\n" + json + "\n\n");
        } catch (System.Exception exc) {
            Debug.LogWarning(exc.ToString());
            Debug.LogWarning("configContents:\n" + configContents);
        }
    }

    public class ChordDetectionData {
        public bool OverrideIntensityRankTolerance = false;
        public int IntensityRankTolerance;

        public float MultiplierOfMinIntensityFoundToCountAsNote;

        public int MinSemitonesAboveMean = 0;
        public float MinMeanMultiplierForSemitonesAboveMean;
    }

    /// <summary>
    /// The explicit numbers keep numeric JSON values bound to the same members if the members are
    /// reordered.
    /// </summary>
    public enum ThresholdType {
        Energy = 0,
        MaxInRange = 1,
        MedianInRange = 2,
        MinInRange = 3,
        MinGlobal = 4,
        MinBelowRange = 5,
        Baseline = 6,
        Fixed = 7
    }

    public class PitchesRecognizerData {
        public bool UseMoreThanInstrumentFrequencyRange = false;

        public bool ConvertIntensityToLinear;
        public ThresholdType Threshold;
        public float MedianThresholdLocation01;

        public bool OverrideThresholdBaselineMultiplier = false;
        public float ThresholdBaselineMultiplier;

        public int SemitonesHistoryMeanSize;
    }

    public enum GlobalVolumeThresholdType {
        None = 0,
        Mean = 1,
        Sum = 2
    }

    public class GameControllerData {
        public bool ForceUnityYouTubePlayer = false;

        public bool ForbidReleasingOneNoteFromChord = false;

        public bool OverrideTimers = false;
        public float TimeToleranceAfterReleasingChord;
        public float TimeToleranceAfterReleasingNoteInChord = 0;
        public float MinTimeToCountAsCorrectChord;

        public GlobalVolumeThresholdType GlobalVolumeThreshold = GlobalVolumeThresholdType.None;
        public float GlobalVolumeThresholdBaselineMultiplier;
    }
}
