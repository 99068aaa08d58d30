// Stand-in for Maestro MidiPlayerTK's MidiExternalPlayer: plays a MIDI file named by a path or a
// file:// URL. The file is read through NAudio.Midi; its events are raised in time as the host's
// frames advance (Time.deltaTime x MPTK_Speed), from MPTK_Position (ms). No sound: the notes it
// would sound are recorded for the host (UnityHost.MidiNotesPlayed), transposed by `transpose`;
// the events handed to the scripts keep the file's note numbers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace MidiPlayerTK
{
    [Serializable] public class EventStartMidiClass : UnityEvent<string> { }
    [Serializable] public class EventEndMidiClass : UnityEvent<string, EventEndMidiEnum> { }
    [Serializable] public class EventNotesMidiClass : UnityEvent<List<MPTKEvent>> { }

    public class MidiExternalPlayer : MidiSynth
    {
        const int PercussionChannel = 9;

        [SerializeField] string midiName = "";
        [SerializeField] float speed = 1f;

        /// <summary>Semitones added to the notes sounded (not to the events handed to the scripts); the percussion channel is left as it is.</summary>
        public int transpose;

        /// <summary>Raised on the frame after MPTK_Play, with MPTK_MidiName.</summary>
        public EventStartMidiClass OnEventStartPlayMidi = new EventStartMidiClass();
        /// <summary>Raised on the frame after playing ends (end of file, MPTK_Stop, or a file that can't be read).</summary>
        public EventEndMidiClass OnEventEndPlayMidi = new EventEndMidiClass();
        /// <summary>Raised each frame that reaches events, with those events in time order.</summary>
        public EventNotesMidiClass OnEventNotesMidi = new EventNotesMidiClass();

        /// <summary>Called with each event before it is played; a change to it (e.g. Velocity) changes what sounds.</summary>
        public Action<MPTKEvent> OnMidiEvent;

        MidiSong song;
        string songLoadedFrom;
        bool playing, paused;
        double position;
        float pauseLeftMs = -1f;
        int nextEvent;
        readonly List<Action> pending = new List<Action>();

        /// <summary>The file to play: a path, or a file:// URL.</summary>
        public string MPTK_MidiName { get => midiName; set => midiName = value ?? ""; }

        public float MPTK_Speed { get => speed; set => speed = Mathf.Clamp(value, 0.01f, 10f); }

        /// <summary>True from MPTK_Play until the end or MPTK_Stop, also while paused.</summary>
        public bool MPTK_IsPlaying => playing;

        /// <summary>Position in the file in milliseconds (at speed 1); setting it seeks: events before it are skipped.</summary>
        public double MPTK_Position
        {
            get => position;
            set
            {
                position = Math.Max(0d, value);
                nextEvent = song == null ? 0 : song.FirstEventAtOrAfter(position);
            }
        }

        /// <summary>Length of the file in milliseconds at speed 1 (0 when it can't be read).</summary>
        public float MPTK_DurationMS => Song()?.DurationMs ?? 0f;

        /// <summary>Tempo in beats per minute at the current position (120 when the file sets none).</summary>
        public double MPTK_Tempo => Song()?.TempoAt(position) ?? 120d;

        public void MPTK_Play()
        {
            if (playing) Stop(EventEndMidiEnum.ApiStop);
            var loaded = Song();
            if (loaded == null)
            {
                string failed = midiName;
                pending.Add(() => OnEventEndPlayMidi.Invoke(failed, EventEndMidiEnum.MidiErr));
                return;
            }
            playing = true;
            paused = false;
            pauseLeftMs = -1f;
            position = 0d;
            nextEvent = 0;
            string started = midiName;
            pending.Add(() => OnEventStartPlayMidi.Invoke(started));
        }

        public void MPTK_Stop()
        {
            if (playing) Stop(EventEndMidiEnum.ApiStop);
        }

        /// <summary>Pauses; with a time above zero (ms of host time) it plays on by itself after that time.</summary>
        public void MPTK_Pause(float timeToPauseMS = -1f)
        {
            if (!playing) return;
            paused = true;
            pauseLeftMs = timeToPauseMS > 0f ? timeToPauseMS : -1f;
        }

        public void MPTK_UnPause()
        {
            paused = false;
            pauseLeftMs = -1f;
        }

        /// <summary>The file's events from tick fromTicks to tick toTicks (both included), as new objects.</summary>
        public List<MPTKEvent> MPTK_ReadMidiEvents(long fromTicks = 0, long toTicks = long.MaxValue)
        {
            var loaded = Song();
            if (loaded == null) return new List<MPTKEvent>();
            return loaded.Events.Where(e => e.Tick >= fromTicks && e.Tick <= toTicks).Select(e => e.Copy()).ToList();
        }

        void Stop(EventEndMidiEnum reason)
        {
            playing = false;
            paused = false;
            pauseLeftMs = -1f;
            string stopped = midiName;
            pending.Add(() => OnEventEndPlayMidi.Invoke(stopped, reason));
        }

        MidiSong Song()
        {
            if (song != null && songLoadedFrom == midiName) return song;
            song = null;
            songLoadedFrom = midiName;
            if (string.IsNullOrEmpty(midiName)) return null;
            try
            {
                song = MidiSong.Load(PathOf(midiName));
            }
            catch (Exception e)
            {
                Debug.LogError($"MidiExternalPlayer: can't read the MIDI file '{midiName}': {e.Message}");
            }
            return song;
        }

        /// <summary>A path from a path or a file:// URL ("file:///C:/x.mid" gives "C:/x.mid").</summary>
        static string PathOf(string name)
        {
            if (!name.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return name;
            string path = name.Substring("file://".Length);
            if (path.Length >= 3 && path[0] == '/' && char.IsLetter(path[1]) && path[2] == ':') path = path.Substring(1);
            if (!File.Exists(path) && path.Contains('%')) path = Uri.UnescapeDataString(path);
            return path;
        }

        void Update()
        {
            foreach (var action in pending.ToArray())
            {
                pending.Remove(action);
                Raise(action);
            }
            if (!playing) return;
            if (paused)
            {
                if (pauseLeftMs > 0f)
                {
                    pauseLeftMs -= Time.deltaTime * 1000f;
                    if (pauseLeftMs <= 0f) MPTK_UnPause();
                }
                return;
            }

            position += Time.deltaTime * 1000d * speed;
            var reached = new List<MPTKEvent>();
            var events = song.Events;
            while (nextEvent < events.Count && events[nextEvent].RealTime < position)
                reached.Add(events[nextEvent++].Copy());

            foreach (var e in reached)
            {
                if (OnMidiEvent != null) Raise(() => OnMidiEvent(e));
                if (e.Command == MPTKCommand.NoteOn && e.Velocity > 0)
                    Sound(e, e.Channel == PercussionChannel ? e.Value : Mathf.Clamp(e.Value + transpose, 0, 127));
            }
            if (reached.Count > 0) Raise(() => OnEventNotesMidi.Invoke(reached));

            if (playing && nextEvent >= events.Count && position >= song.DurationMs)
            {
                playing = false;
                Raise(() => OnEventEndPlayMidi.Invoke(midiName, EventEndMidiEnum.MidiEnd));
            }
        }

        /// <summary>A listener's exception is logged and playing goes on, as in Unity.</summary>
        static void Raise(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A MIDI file read through NAudio.Midi: its events in time order and its tempo map.</summary>
    internal sealed class MidiSong
    {
        readonly List<(long tick, double ms, int microsPerQuarter)> tempos = new List<(long, double, int)>();
        int ticksPerQuarter;

        public List<MPTKEvent> Events { get; } = new List<MPTKEvent>();
        public float DurationMs { get; private set; }

        public static MidiSong Load(string path)
        {
            NAudio.Midi.MidiFile file;
            using (var stream = File.OpenRead(path))
                file = new NAudio.Midi.MidiFile(stream, false);

            var song = new MidiSong { ticksPerQuarter = Math.Max(1, file.DeltaTicksPerQuarterNote) };
            var tempoEvents = new List<NAudio.Midi.TempoEvent>();
            long lastTick = 0;
            for (int t = 0; t < file.Tracks; t++)
                foreach (var e in file.Events[t])
                {
                    lastTick = Math.Max(lastTick, e.AbsoluteTime);
                    if (e is NAudio.Midi.TempoEvent tempo) tempoEvents.Add(tempo);
                }
            song.BuildTempoMap(tempoEvents.OrderBy(e => e.AbsoluteTime));

            for (int t = 0; t < file.Tracks; t++)
                foreach (var e in file.Events[t])
                {
                    var ev = song.Convert(e, t);
                    if (ev != null) song.Events.Add(ev);
                }
            // Stable: events at one tick keep their track and file order.
            var ordered = song.Events.Select((e, i) => (e, i)).OrderBy(x => x.e.Tick).ThenBy(x => x.i).Select(x => x.e).ToList();
            song.Events.Clear();
            song.Events.AddRange(ordered);
            song.DurationMs = (float)song.MsAt(lastTick);
            return song;
        }

        void BuildTempoMap(IEnumerable<NAudio.Midi.TempoEvent> tempoEvents)
        {
            tempos.Add((0, 0d, 500000));
            foreach (var e in tempoEvents)
            {
                double ms = MsAt(e.AbsoluteTime);
                if (tempos[tempos.Count - 1].tick == e.AbsoluteTime) tempos.RemoveAt(tempos.Count - 1);
                tempos.Add((e.AbsoluteTime, ms, e.MicrosecondsPerQuarterNote));
            }
        }

        public double MsAt(long tick)
        {
            var segment = tempos[0];
            foreach (var t in tempos)
            {
                if (t.tick > tick) break;
                segment = t;
            }
            return segment.ms + (tick - segment.tick) * (double)segment.microsPerQuarter / ticksPerQuarter / 1000d;
        }

        public double TempoAt(double ms)
        {
            var segment = tempos[0];
            foreach (var t in tempos)
            {
                if (t.ms > ms) break;
                segment = t;
            }
            return Math.Round(60000000d / segment.microsPerQuarter, 2);
        }

        public int FirstEventAtOrAfter(double ms)
        {
            int i = 0;
            while (i < Events.Count && Events[i].RealTime < ms) i++;
            return i;
        }

        MPTKEvent Convert(NAudio.Midi.MidiEvent e, int track)
        {
            var ev = new MPTKEvent { Track = track, Tick = e.AbsoluteTime, RealTime = (float)MsAt(e.AbsoluteTime), Channel = e.Channel - 1 };
            switch (e)
            {
                case NAudio.Midi.NoteOnEvent on when e.CommandCode == NAudio.Midi.MidiCommandCode.NoteOn:
                    // A note-on of velocity 0 ends a note: it is folded into the note's Duration, as the note-offs are.
                    if (on.Velocity == 0) return null;
                    ev.Command = MPTKCommand.NoteOn;
                    ev.Value = on.NoteNumber;
                    ev.Velocity = on.Velocity;
                    ev.Duration = on.OffEvent != null ? (long)Math.Round(MsAt(on.OffEvent.AbsoluteTime) - ev.RealTime) : 0;
                    return ev;
                default:
                    return null;
            }
        }
    }
}
