/// <summary>
/// The videos VideoDialog plays. The hub has one trailer (Resources "Videos/WomTrailer"), named
/// Trailer by TrailerController and WomTrailer by VideoDialog.
/// </summary>
public enum Video
{
    WomTrailer,
    Trailer = WomTrailer
}
