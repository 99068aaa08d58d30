// Stand-in for GroovyCodecs.Types.AudioFormat: the PCM format handed to GroovyCodecs' encoders.
namespace GroovyCodecs.Types
{
    public class AudioFormat
    {
        public int SampleRate { get; set; }
        public short Channels { get; set; }
        public short BitsPerSample { get; set; }
        public short BlockAlign { get; set; }
        public bool IsFloatingPoint { get; set; }
    }
}
