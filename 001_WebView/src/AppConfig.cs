/// <summary>
/// Holds mutable static fields that any code can read or write: the song file names and paths,
/// playback speed and tempo, a set of playback-state flags, transpose amount, mode switches and an
/// aspect-ratio string. Each starts at the default given here, and nothing keeps the flags
/// consistent with each other.
/// </summary>
public static class AppConfig
{
    public static string midiFile = "song.mid";
    public static int libraryFileNumber = 1;
    public static string originalMidiFileName = "song.mid";
    public static string importedFilePath = "";
    public static string customBackgroundFile = "";
    public static float speedMultiplier = 1.0f;
    public static float songBpm = 100f;
    public static bool songStarted = false;
    public static bool isSongPlaying = false;
    public static bool isSongPaused = false;
    public static bool isSongReady = false;
    public static bool isSongSeeking = false;
    public static bool isPointerDownOnSeek = false;
    public static bool isKeysOn = false;
    public static bool showedSplashScreen = false;
    public static int transposeValue = 0;
    public static bool gameMode = true;
    public static bool tooManyNotes = false;
    public static bool fixedBadTrack = false;
    public static bool songStartedPlayFirstTime = false;
    public static string screenAspectRatio = "16_9";
}
