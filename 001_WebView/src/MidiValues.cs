/// <summary>
/// Shared static MIDI track, channel and track-count values, each starting at 1.
/// </summary>
public static class MidiValues
{
    public static int trackNumber = 1;
    public static int channelNumber = 1;
    public static int tracksCount = 1;
}
