// Stand-in for Maestro MidiPlayerTK's MPTKEvent, MPTKCommand and EventEndMidiEnum: one MIDI event
// as the players hand it to the scripts (channels 0..15, times in milliseconds).
namespace MidiPlayerTK
{
    /// <summary>The MIDI command of an event; the values are the MIDI status nibbles.</summary>
    public enum MPTKCommand
    {
        NoteOff = 0x80,
        NoteOn = 0x90,
        KeyAfterTouch = 0xA0,
        ControlChange = 0xB0,
        PatchChange = 0xC0,
        ChannelAfterTouch = 0xD0,
        PitchWheelChange = 0xE0,
    }

    /// <summary>Why a player stopped, as OnEventEndPlayMidi tells it.</summary>
    public enum EventEndMidiEnum
    {
        /// <summary>The last event of the file was reached.</summary>
        MidiEnd,
        /// <summary>MPTK_Stop was called while playing.</summary>
        ApiStop,
        /// <summary>The file could not be read.</summary>
        MidiErr,
    }

    public class MPTKEvent
    {
        /// <summary>Index of the file's track the event comes from (0 is the first track).</summary>
        public long Track;
        /// <summary>Position in ticks from the start of the file.</summary>
        public long Tick;
        /// <summary>Position in milliseconds from the start of the file, at speed 1.</summary>
        public float RealTime;
        public MPTKCommand Command;
        /// <summary>Note number for notes, else the value of the command (controller value, program, pitch bend).</summary>
        public int Value;
        /// <summary>MIDI channel, 0..15 (9 is percussion).</summary>
        public int Channel;
        public int Velocity = 127;
        /// <summary>Length of a note in milliseconds, at speed 1.</summary>
        public long Duration;

        internal MPTKEvent Copy() => (MPTKEvent)MemberwiseClone();

        public override string ToString() => $"{Command} ch{Channel} value {Value} vel {Velocity} tick {Tick} ({RealTime:0} ms, {Duration} ms) track {Track}";
    }
}
