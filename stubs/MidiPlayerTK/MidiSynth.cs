// Stand-in for Maestro MidiPlayerTK's MidiSynth, the base of its players: per-channel volume and
// forced preset. No sound is made; each note a player sounds is recorded for the host
// (UnityHost.MidiNotesPlayed), with the channel's volume at that moment.
using UnityEngine;

namespace MidiPlayerTK
{
    public abstract class MidiSynth : MonoBehaviour
    {
        const int Channels = 16;

        [SerializeField] float[] channelVolumes = NewVolumes();
        [SerializeField] int[] channelForcedPresets = NewPresets();

        static float[] NewVolumes()
        {
            var v = new float[Channels];
            for (int i = 0; i < Channels; i++) v[i] = 1f;
            return v;
        }

        static int[] NewPresets()
        {
            var p = new int[Channels];
            for (int i = 0; i < Channels; i++) p[i] = -1;
            return p;
        }

        public int MPTK_ChannelCount() => Channels;

        /// <summary>Volume of one channel, 0..1 (values outside are clamped).</summary>
        public void MPTK_ChannelVolumeSet(int channel, float volume)
        {
            if (!ValidChannel(channel)) return;
            channelVolumes[channel] = Mathf.Clamp01(volume);
        }

        /// <summary>Forces a preset (program) on a channel; -1 gives the channel back to the file's own programs.</summary>
        public bool MPTK_ChannelForcedPresetSet(int channel, int preset, int bank)
        {
            if (!ValidChannel(channel)) return false;
            channelForcedPresets[channel] = preset;
            return true;
        }

        internal float ChannelVolume(int channel) => ValidChannel(channel) ? channelVolumes[channel] : 0f;

        internal int ChannelForcedPreset(int channel) => ValidChannel(channel) ? channelForcedPresets[channel] : -1;

        bool ValidChannel(int channel)
        {
            if (channel >= 0 && channel < Channels) return true;
            Debug.LogWarning($"MidiSynth: channel {channel} is out of range 0..{Channels - 1}");
            return false;
        }

        /// <summary>"Sounds" a note: the record the host reads.</summary>
        internal void Sound(MPTKEvent note, int noteNumber)
        {
            UnityHost.RecordMidiNote(new UnityHost.MidiNote
            {
                Time = Time.time,
                Player = name,
                Channel = note.Channel,
                Note = noteNumber,
                Velocity = note.Velocity,
                Volume = ChannelVolume(note.Channel),
                Preset = ChannelForcedPreset(note.Channel),
                Duration = note.Duration,
            });
        }
    }
}
