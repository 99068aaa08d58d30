/// <summary>
/// The companion games the hub launches; the names are used as written in paths, web addresses
/// and deep links. None means no game.
/// </summary>
public enum AppName
{
    None,
    FluteMaster,
    RhythmicVillage,
    CorneliusComposer,
    BabyComposer,
    HelloMusic,
    HarmonyCity,
    AstroWhacker
}
