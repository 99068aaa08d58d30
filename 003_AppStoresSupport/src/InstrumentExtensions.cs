using System;
using UnityEngine;
using UnityEngine.Audio;

public static class InstrumentExtensions
{
    /// <summary>
    /// The spectrum range per intrument
    /// </summary>
    private static readonly float[][] spectrumRangePerInstrument = new float[][]
    {
        new float[] {3100,3500}, //Bass
        new float[] {100,300}, //Kick
        new float[] {1400,2000}, //Snare
        new float[] {5000,7000}, //Hihat
        new float[] {5000,7000} //Clap        
    };

    /// <summary>
    /// Returns the instrument as a sentence in the currently used language
    /// </summary>
    /// <param name="instrument">The instrument.</param>
    /// <returns></returns>
    public static string ToLocalizedName(this Instrument instrument)
    {
        return Language.Get(instrument.ToString().ToLower());
    }

    /// <summary>
    /// Returns the image.
    /// </summary>
    /// <param name="instrument">The instrument.</param>
    /// <returns></returns>
    public static Sprite ToInstrumentImage(this Instrument instrument)
    {
        return Resources.Load<Sprite>("Images/Instruments/" + instrument.ToString().ToLower());
    }

    /// <summary>
    /// Returns the spectrum range.
    /// </summary>
    /// <param name="instrument">The instrument.</param>
    /// <returns></returns>
    public static float[] ToSpectrumRange(this Instrument instrument)
    {
        // An enum value beyond the table throws IndexOutOfRangeException.
        return spectrumRangePerInstrument[(int)instrument];
    }

    /// <summary>
    /// Loads the audio mixer.
    /// </summary>
    /// <param name="instrument">The instrument.</param>
    /// <returns></returns>
    public static AudioMixerGroup LoadAudioMixer(this Instrument instrument)
    {
        // The asset name is the enum name plus "AudioMixer", case-sensitive, unlike the
        // lower-cased icon and name keys.
        AudioMixer audioMixer = Resources.Load<AudioMixer>("Audio/Mixers/" + instrument + "AudioMixer");
        // Takes the first group matching "Master"; a missing mixer or group throws here.
        return audioMixer.FindMatchingGroups("Master")[0];
    }
}
