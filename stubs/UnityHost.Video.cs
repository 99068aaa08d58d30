// The host's part (not Unity API) for video: clips made by the host (a length, frame rate and
// size; nothing is decoded), as a scene or Resources would give them to a VideoPlayer.
using UnityEngine.Video;

public static partial class UnityHost
{
    /// <summary>A video clip of the given length in seconds.</summary>
    public static VideoClip CreateVideoClip(string name, double lengthSeconds, double frameRate = 30, uint width = 1920, uint height = 1080, ushort audioTracks = 1) =>
        VideoClip.Create(name, lengthSeconds, frameRate, width, height, audioTracks);
}
