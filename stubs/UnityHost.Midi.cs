// The host's part (not Unity API) for the MIDI players (MidiPlayerTK stand-in): they make no
// sound, so each note they would sound is recorded here for the host to read.
using System.Collections.Generic;
using UnityEngine;

public static partial class UnityHost
{
    /// <summary>A note a MIDI player sounded.</summary>
    public sealed class MidiNote
    {
        /// <summary>Time.time when it sounded.</summary>
        public float Time;
        /// <summary>Name of the player's GameObject.</summary>
        public string Player;
        /// <summary>0..15.</summary>
        public int Channel;
        /// <summary>The note sounded, after the player's transpose.</summary>
        public int Note;
        public int Velocity;
        /// <summary>The channel's volume then (0 = muted).</summary>
        public float Volume;
        /// <summary>The channel's forced preset then (-1 = none).</summary>
        public int Preset;
        /// <summary>Milliseconds.</summary>
        public long Duration;

        public override string ToString() => $"{Time:0.000}s {Player} ch{Channel} note {Note} vel {Velocity} vol {Volume}";
    }

    static readonly List<MidiNote> midiNotesPlayed = new List<MidiNote>();
    static readonly bool midiResetHooked = HookMidiReset(() => midiNotesPlayed.Clear());

    /// <summary>The notes the MIDI players sounded since the world was reset, in order.</summary>
    public static IReadOnlyList<MidiNote> MidiNotesPlayed => midiNotesPlayed;

    internal static void RecordMidiNote(MidiNote note) => midiNotesPlayed.Add(note);

    static bool HookMidiReset(System.Action clear)
    {
        World.Resetting += clear;
        return true;
    }
}
