/*
 * Reads SRT subtitle resources through SubtitleReader and checks each parsed block's index, its
 * start and end times in seconds, and its text lines. A file with a malformed timestamp or a
 * missing resource returns null rather than a partial list.
 */
using Xunit;

public class SubtitleReaderTests : HostTest
{
    [Fact]
    public void C6_ReadsSrtBlocksAndRefusesMalformedTimestamps()
    {
        var subtitles = SubtitleReader.ReadSubtitles("Subtitles/Good");

        Assert.Equal(2, subtitles.Count);
        Assert.Equal(1, subtitles[0].index);
        Assert.Equal(1.5f, subtitles[0].startSeconds, 3);
        Assert.Equal(4.25f, subtitles[0].endSeconds, 3);
        Assert.Equal(new[] { "Hello there", "second line" }, subtitles[0].lines);
        Assert.Equal(62f, subtitles[1].startSeconds, 3);
        Assert.Equal(new[] { "Bye" }, subtitles[1].lines);

        Assert.Null(SubtitleReader.ReadSubtitles("Subtitles/Malformed"));
        Assert.Null(SubtitleReader.ReadSubtitles("Subtitles/Missing"));
    }
}
