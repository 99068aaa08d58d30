/// <summary>
/// The backing tracks; Random picks one of the others. The order sets the int values.
/// </summary>
public enum BackingTrackType
{
    Random,
    CaribbeanDisco,
    CatchThePirate,
    HippoLatino,
    JukeBox,
    Plane,
    ReggaeNight,
    ShapeTheXylo,
    StringOrchestra,
    TeddyReggae,
    WakaAfrica
}
