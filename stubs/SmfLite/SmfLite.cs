// Stand-in for SmfLite (a small Standard MIDI File reader and track sequencer), in the form this
// project renamed it (MidiFileLoaderSmf). The parsing is handed to NAudio.Midi; the sequencer
// plays one track at a fixed tempo (it ignores the file's tempo events) as the caller advances it.
using System;
using System.Collections.Generic;
using System.IO;

namespace SmfLite
{
    /// <summary>One channel message: status byte (command and channel 0..15) and two data bytes.</summary>
    public struct MidiEvent
    {
        public byte status;
        public byte data1;
        public byte data2;

        public MidiEvent(byte status, byte data1, byte data2)
        {
            this.status = status;
            this.data1 = data1;
            this.data2 = data2;
        }

        public override string ToString() => $"[{status:X2},{data1},{data2}]";
    }

    /// <summary>A track's channel messages with their positions in ticks, in file order.</summary>
    public class MidiTrack
    {
        internal readonly List<(long tick, MidiEvent midiEvent)> events = new List<(long, MidiEvent)>();

        public override string ToString() => $"MidiTrack ({events.Count} events)";
    }

    public class MidiFileContainer
    {
        /// <summary>Ticks per quarter note.</summary>
        public int division;
        public List<MidiTrack> tracks;

        public MidiFileContainer(int division, List<MidiTrack> tracks)
        {
            this.division = division;
            this.tracks = tracks;
        }
    }

    public static class MidiFileLoaderSmf
    {
        /// <summary>Reads a Standard MIDI File; throws on data that is not one.</summary>
        public static MidiFileContainer Load(byte[] data)
        {
            NAudio.Midi.MidiFile file;
            using (var stream = new MemoryStream(data, false))
                file = new NAudio.Midi.MidiFile(stream, false);

            var tracks = new List<MidiTrack>();
            for (int t = 0; t < file.Tracks; t++)
            {
                var track = new MidiTrack();
                foreach (var e in file.Events[t])
                {
                    int code = (int)e.CommandCode;
                    if (code < 0x80 || code > 0xE0) continue;
                    int message = e.GetAsShortMessage();
                    track.events.Add((e.AbsoluteTime, new MidiEvent((byte)(message & 0xFF), (byte)((message >> 8) & 0x7F), (byte)((message >> 16) & 0x7F))));
                }
                tracks.Add(track);
            }
            return new MidiFileContainer(file.DeltaTicksPerQuarterNote, tracks);
        }
    }

    /// <summary>Plays one track: each call hands back the events whose time has come.</summary>
    public class MidiTrackSequencer
    {
        readonly MidiTrack track;
        readonly float pulsesPerSecond;
        double pulse;
        int next;

        public bool Playing { get; private set; }

        /// <param name="ppqn">The file's ticks per quarter note (MidiFileContainer.division).</param>
        /// <param name="bpm">Quarter notes per minute.</param>
        public MidiTrackSequencer(MidiTrack track, int ppqn, float bpm)
        {
            this.track = track ?? throw new ArgumentNullException(nameof(track));
            pulsesPerSecond = bpm / 60f * ppqn;
        }

        /// <summary>Plays from the start; returns the events up to startTime seconds (null when none).</summary>
        public List<MidiEvent> Start(float startTime = 0f)
        {
            pulse = 0;
            next = 0;
            Playing = true;
            return Advance(startTime);
        }

        /// <summary>Moves on by deltaTime seconds; returns the events passed (null when none). Playing ends after the last event.</summary>
        public List<MidiEvent> Advance(float deltaTime)
        {
            if (!Playing) return null;
            pulse += (double)deltaTime * pulsesPerSecond;
            List<MidiEvent> passed = null;
            while (next < track.events.Count && track.events[next].tick <= pulse)
            {
                (passed ??= new List<MidiEvent>()).Add(track.events[next].midiEvent);
                next++;
            }
            if (next >= track.events.Count) Playing = false;
            return passed;
        }
    }
}
